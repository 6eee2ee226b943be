/*
 * Event data that adds a rendered Bitmap to the source and task; unlike the frame args, it accepts
 * a null image.
 */
using System.Drawing;

namespace PSVideoIntrf
{
  public class PSMediaImageRenderedArgs: PSMediaSourceEventArgs
  {
    public Bitmap Image { get; private set; }

    public PSMediaImageRenderedArgs(IPSMediaSource source, PSMediaTask task, Bitmap image)
      : base(source, task)
    {
      Image = image;	 
    }
  }
}
