// Stands in for a recorder's camera picture: a test image whose colour tells the channel and whose marks tell the moment it shows.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace StandInDevice
{
    public static class Picture
    {
        /// <summary>A 32-bit picture: a colour field that changes with the channel, marks placed by the moment.</summary>
        public static Bitmap Draw(int width, int height, int channel, DateTime moment)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.FromArgb(40 * channel % 256, 90, 160));
                // A square that runs across once every width / 20 seconds and a bar per second of the minute: no text,
                // so no fonts are needed.
                int x = (int)(moment.TimeOfDay.TotalSeconds * 20 % width);
                g.FillRectangle(Brushes.White, x, height / 2, 8, 8);
                g.FillRectangle(Brushes.Yellow, 4, 4, moment.Second * (width - 8) / 60 + 1, 6);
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
