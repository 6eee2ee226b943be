/*
 * Delegate for media events that carry the generic source-and-task event arguments.
 */
namespace PSVideoIntrf
{
  public delegate void PSMediaEventHandler(object sender, PSMediaSourceEventArgs args);
}
