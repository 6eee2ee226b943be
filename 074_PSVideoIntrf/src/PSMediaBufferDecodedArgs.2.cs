/*
 * Event data for BufferDecoded that adds a decoded buffer frame to the base source and task; a
 * null frame throws ArgumentNullException.
 */
using System;

namespace PSVideoIntrf
{
  public delegate void PSMediaBufferDecodedHandler(object sender, PSMediaBufferDecodedArgs args);

  public class PSMediaBufferDecodedArgs : PSMediaSourceEventArgs
  {
    public IPSBufferFrame Frame { get; private set; }

    public PSMediaBufferDecodedArgs(IPSMediaSource source, PSMediaTask task, IPSBufferFrame frame)
      : base(source, task)
    {
      Frame = frame ?? throw new ArgumentNullException(nameof(frame));
    }
  }
}
