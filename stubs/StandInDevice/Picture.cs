// Stands in for a recorder's camera picture: a test image stamped with the channel and the moment it shows.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace StandInDevice
{
    public static class Picture
    {
        /// <summary>A 32-bit picture: a colour field that changes with the channel, the moment written on it.</summary>
        public static Bitmap Draw(int width, int height, int channel, DateTime moment)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.FromArgb(40 * channel % 256, 90, 160));
                int x = (int)(moment.TimeOfDay.TotalSeconds * 20 % width);
                g.FillRectangle(Brushes.White, x, height / 2, 8, 8);
                using (var font = new Font(FontFamily.GenericSansSerif, 10))
                    g.DrawString(string.Format("{0} {1:HH:mm:ss.fff}", channel, moment), font, Brushes.Yellow, 4, 4);
            }
            return bitmap;
        }

        public static byte[] Jpeg(int width, int height, int channel, DateTime moment)
        {
            using (var bitmap = Draw(width, height, channel, moment))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
