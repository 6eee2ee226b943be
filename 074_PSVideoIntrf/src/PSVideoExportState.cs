/*
 * States an exporter reports; Error is the zero default value.
 */
namespace PSVideoIntrf
{
  public enum PSVideoExportState
  {
    Error,
    Stopped,
    Running
  }
}
