/*
 * Delegate for events that report a changed position through PSMediaPositionChangedArgs.
 */
namespace PSVideoIntrf
{
  public delegate void PSMediaPositionChangedHandler(object sender, PSMediaPositionChangedArgs args);
}
