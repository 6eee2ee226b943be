/*
 * Delegate for events that deliver a rendered image along with its source and task.
 */
namespace PSVideoIntrf
{
  public delegate void PSMediaImageRenderedHandler(object sender, PSMediaImageRenderedArgs args);
}
