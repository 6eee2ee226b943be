// Stands in for DirectShow.BitmapInfoHeader of the DirectShow base-classes library: the Win32 BITMAPINFOHEADER.
using System.Runtime.InteropServices;

namespace DirectShow
{
  [StructLayout(LayoutKind.Sequential)]
  public class BitmapInfoHeader
  {
    public int Size;
    public int Width;
    public int Height;
    public short Planes;
    public short BitCount;
    public int Compression;
    public int ImageSize;
    public int XPelsPerMeter;
    public int YPelsPerMeter;
    public int ClrUsed;
    public int ClrImportant;

    /// <summary>
    /// Bytes of the image: ImageSize when given, else rows of 4-byte aligned width.
    /// </summary>
    public int GetBitmapSize()
    {
      if (ImageSize != 0)
        return ImageSize;
      int stride = ((Width * BitCount + 31) / 32) * 4;
      return stride * System.Math.Abs(Height);
    }
  }
}
