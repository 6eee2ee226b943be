// Stands in for a Macroscop video server's HTTP API as 058 PSNVDMacroscop calls it: /live and /archive multipart JPEG streams.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace MacroscopServer
{
    /// <summary>
    /// Serves each channel as a camera drawing a time bar; its archive holds everything up to the moment
    /// of the request. Usage: MacroscopServer.exe port login password.
    /// </summary>
    public sealed class MacroscopServer : StandIns.HttpStandIn
    {
        public const int FRAME_INTERVAL = 100;

        string f_login, f_password;

        public MacroscopServer(int port, string login, string password)
        {
            f_login = login;
            f_password = password;
            Start(port);
        }

        static void Main(string[] args)
        {
            using (new MacroscopServer(int.Parse(args[0]), args[1], args[2]))
                Thread.Sleep(Timeout.Infinite);
        }

        protected override void Serve(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var response = context.Response;
            try
            {
                if (query["login"] != f_login || query["password"] != f_password)
                {
                    response.StatusCode = 401;
                    return;
                }
                int channel = int.Parse(query["channel"]);
                bool low = query["quality"] == "low";
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/live":
                        Stream(response, channel, low, null, 1, DateTime.MaxValue);
                        break;
                    case "/archive":
                        var start = DateTime.ParseExact(query["start"], "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                        float speed = float.Parse(query["speed"], CultureInfo.InvariantCulture);
                        Stream(response, channel, low, start, speed, DateTime.Now);
                        break;
                    default:
                        response.StatusCode = 404;
                        break;
                }
            }
            catch (Exception)
            {
                // the viewer went away
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// Live (start null) stamps frames with the clock; archive plays from start at speed until the
        /// end of the recording.
        /// </summary>
        static void Stream(HttpListenerResponse response, int channel, bool low, DateTime? start, float speed, DateTime end)
        {
            response.ContentType = "multipart/x-mixed-replace; boundary=myboundary";
            response.SendChunked = true;
            var output = response.OutputStream;
            for (int n = 0; ; n++)
            {
                DateTime time = start.HasValue ? start.Value.AddMilliseconds(n * FRAME_INTERVAL) : DateTime.Now;
                if (time >= end)
                    return;
                byte[] jpeg = Picture(channel, time, low ? 160 : 320, low ? 120 : 240);
                byte[] head = Encoding.ASCII.GetBytes(String.Format(
                    "--myboundary\r\nContent-Type: image/jpeg\r\nContent-Length: {0}\r\nBinaryTimestamp: {1}\r\n\r\n", jpeg.Length, time.ToBinary()));
                output.Write(head, 0, head.Length);
                output.Write(jpeg, 0, jpeg.Length);
                output.Write(new byte[] { 13, 10 }, 0, 2);
                output.Flush();
                Thread.Sleep((int)(FRAME_INTERVAL / Math.Max(speed, 1)));
            }
        }

        /// <summary>
        /// The camera's picture: a white bar whose place shows the time within the minute.
        /// </summary>
        static byte[] Picture(int channel, DateTime time, int width, int height)
        {
            using (var bmp = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.FromArgb((channel * 50) % 256, 90, 140));
                g.FillRectangle(Brushes.White, (time.Second * 1000 + time.Millisecond) * width / 60000, 0, 4, height);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }
    }
}
