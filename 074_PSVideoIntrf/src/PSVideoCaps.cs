/*
 * Video capability record holding a frame format, X and Y resolution, and average FPS.
 */
namespace PSVideoIntrf
{
  public struct PSVideoCaps
  {
    public PSFrameFormat Format;

    public int ResolutionX;

    public int ResolutionY;

    public int AverageFPS;
  }
}
