/*
 * A producer of frames in one format that delivers them through the Received event.
 */
namespace PSVideoIntrf
{
  public delegate void PSMediaFrameReceivedHandler(object sender, PSMediaFrameReceivedArgs args);

  public interface IPSMediaFrameSource
  {
    PSFrameFormat Format { get; }

    event PSMediaFrameReceivedHandler Received;
  }
}
