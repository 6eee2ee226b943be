/*
 * Lets a caller switch EVR use, set a native target window and its bounds, and request a repaint.
 */
using System.Drawing;

namespace PSVideoIntrf
{
  public interface IPSEVRSupport
  {
    bool UseEVR { get; set; }

    void SetWindow(nint hwnd);

    void SetWindowPos(Rectangle rect);

    void Repaint();
  }
}
