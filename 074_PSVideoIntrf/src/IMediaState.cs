/*
 * Declares a pair of operations for saving and reloading an implementer's video state.
 */
namespace PSVideoIntrf
{
  public interface IMediaState
  {
    void SaveVideoState();

    void LoadVideoState();
  }
}
