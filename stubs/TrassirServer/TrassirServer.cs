// Stands in for a Trassir video server's HTTP API as 060 PSNVDTrassir calls it: login, get_video, stream, archive_play.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace TrassirServer
{
    /// <summary>
    /// Serves each channel as a camera drawing a time bar. An archive token's stream shows a still
    /// picture until archive_play, then plays from the asked start up to the moment of that call.
    /// Usage: TrassirServer.exe port login password.
    /// </summary>
    public sealed class TrassirServer : StandIns.HttpStandIn
    {
        public const int FRAME_INTERVAL = 100;

        sealed class Token
        {
            public int Channel;
            public bool Low, Archive;
            public DateTime Still = DateTime.Now;
            public DateTime? PlayStart;
            public DateTime Start, End;
            public float Speed;
        }

        string f_login, f_password;
        HashSet<string> f_sids = new HashSet<string>();
        Dictionary<string, Token> f_tokens = new Dictionary<string, Token>();

        public TrassirServer(int port, string login, string password)
        {
            f_login = login;
            f_password = password;
            Start(port);
        }

        static void Main(string[] args)
        {
            using (new TrassirServer(int.Parse(args[0]), args[1], args[2]))
                Thread.Sleep(Timeout.Infinite);
        }

        protected override void Serve(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var response = context.Response;
            try
            {
                string reply;
                lock (f_tokens)
                    reply = Answer(context.Request.Url.AbsolutePath, query);
                if (reply != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    response.ContentType = "application/json";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                    return;
                }
                Token token;
                lock (f_tokens)
                    f_tokens.TryGetValue(query["token"] ?? "", out token);
                if (token == null)
                    response.StatusCode = 404;
                else
                    Stream(response, token);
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
        /// The JSON reply of an API call, or null for a stream request.
        /// </summary>
        string Answer(string path, System.Collections.Specialized.NameValueCollection query)
        {
            string id = Guid.NewGuid().ToString("N");
            switch (path)
            {
                case "/login":
                    if (query["username"] != f_login || query["password"] != f_password)
                        return "{\"success\":0,\"error_code\":\"wrong login or password\"}";
                    f_sids.Add(id);
                    return "{\"success\":1,\"sid\":\"" + id + "\"}";
                case "/stream":
                    return null;
            }
            if (!f_sids.Contains(query["sid"] ?? ""))
                return "{\"success\":0,\"error_code\":\"no session\"}";
            switch (path)
            {
                case "/get_video":
                    f_tokens.Add(id, new Token { Channel = int.Parse(query["channel"]), Low = query["stream"] == "sub", Archive = query["mode"] == "archive" });
                    return "{\"success\":1,\"token\":\"" + id + "\"}";
                case "/archive_play":
                    Token token;
                    if (!f_tokens.TryGetValue(query["token"] ?? "", out token) || !token.Archive)
                        return "{\"success\":0,\"error_code\":\"no archive token\"}";
                    lock (token)
                    {
                        token.Start = DateTime.ParseExact(query["start"], "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                        token.Speed = float.Parse(query["speed"], CultureInfo.InvariantCulture);
                        token.End = DateTime.Now;
                        token.PlayStart = DateTime.Now;
                    }
                    return "{\"success\":1}";
                default:
                    return "{\"success\":0,\"error_code\":\"unknown call\"}";
            }
        }

        static void Stream(HttpListenerResponse response, Token token)
        {
            response.ContentType = "multipart/x-mixed-replace; boundary=myboundary";
            response.SendChunked = true;
            var output = response.OutputStream;
            for (;;)
            {
                DateTime time = DateTime.Now;
                if (token.Archive)
                {
                    lock (token)
                    {
                        if (token.PlayStart == null)
                            time = token.Still;
                        else
                        {
                            double played = (DateTime.Now - token.PlayStart.Value).TotalMilliseconds;
                            time = token.Start.AddMilliseconds(token.Speed > 1 ? played * token.Speed : token.Speed < 0 ? played / -token.Speed : played);
                            if (time >= token.End)
                                return;
                        }
                    }
                }
                byte[] jpeg = Picture(token.Channel, time, token.Low ? 160 : 320, token.Low ? 120 : 240);
                byte[] head = Encoding.ASCII.GetBytes(String.Format(
                    "--myboundary\r\nContent-Type: image/jpeg\r\nContent-Length: {0}\r\n\r\n", jpeg.Length));
                output.Write(head, 0, head.Length);
                output.Write(jpeg, 0, jpeg.Length);
                output.Write(new byte[] { 13, 10 }, 0, 2);
                output.Flush();
                Thread.Sleep(FRAME_INTERVAL);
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
