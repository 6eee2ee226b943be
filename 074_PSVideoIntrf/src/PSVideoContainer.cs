/*
 * Container formats offered by exporters, with Unknown as the zero default.
 */
namespace PSVideoIntrf
{
  public enum PSVideoContainer
  {
    Unknown,
    AVI,
    MP4,
    MKV
  }

}
