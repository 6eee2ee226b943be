/*
 * Event data for Received that adds the delivered frame to the base source and task; only the
 * frame is null-checked.
 */
using System;

namespace PSVideoIntrf
{
  public class PSMediaFrameReceivedArgs: PSMediaSourceEventArgs
  {
    public IPSMediaFrame Frame { get; private set; }

    public PSMediaFrameReceivedArgs(IPSMediaSource source, PSMediaTask task, IPSMediaFrame frame)
      : base(source, task)
    {
      if (frame == null) throw new ArgumentNullException(nameof(frame));
      Frame = frame;	  
    }
  }
}
