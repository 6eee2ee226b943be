/*
 * Converts a System.Drawing.Icon into a WPF ImageSource through a GDI bitmap handle, which is
 * deleted once the BitmapSource has been created.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;

namespace LANVETRO
{
    /// <summary>
    /// http://stackoverflow.com/questions/1446547/how-to-convert-an-drawing-icon-to-a-system-windows-media-imagesource
    /// </summary>
    public static class IconUtils
    {
        /// <summary>
        /// SetLastError keeps the Win32 error code, so Win32Exception can report why the delete
        /// failed.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(nint hObject);

        /// <summary>
        /// Преобразовать Icon в ImageSource
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            // GetHbitmap creates a GDI object that the caller owns and must release with
            // DeleteObject.
            nint hBitmap = icon.ToBitmap().GetHbitmap();

            System.Windows.Media.ImageSource result = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // A failed delete throws, so no result is returned in that case.
            if (!DeleteObject(hBitmap))
            {
                throw new Win32Exception();
            }

            return result;
        }
    }
}
