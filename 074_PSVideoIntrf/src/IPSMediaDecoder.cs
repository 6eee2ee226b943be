/*
 * A disposable media source and frame source that accepts frames through PushInputFrame, declares
 * its input and output formats, and may raise BufferDecoded where IsBufferDecodedHandlerSupported
 * allows.
 */
using System;

namespace PSVideoIntrf
{
  public interface IPSMediaDecoder: IPSMediaSource, IPSMediaFrameSource, IDisposable
  {
    PSFrameFormat InputFormat { get; }

    PSFrameFormat OutputFormat { get; }

    void PushInputFrame(IPSMediaFrame frame);

    bool IsBufferDecodedHandlerSupported { get; }

    event PSMediaBufferDecodedHandler BufferDecoded;
  }
}
