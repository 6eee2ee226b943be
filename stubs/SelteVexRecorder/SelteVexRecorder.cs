// Stands in for the SelteVex network video recorder's HTTP API as 053 SelteVex calls it: Digest login, /live multipart JPEG, /archive JSON requests with MessagePack replies.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace SelteVexRecorder
{
    /// <summary>
    /// Serves each channel as a camera drawing a time bar; its archive holds everything up to the moment
    /// of a request. Usage: SelteVexRecorder.exe port login password.
    /// </summary>
    public sealed class SelteVexRecorder : StandIns.HttpStandIn
    {
        public const int FRAME_INTERVAL = 100;
        const string REALM = "SelteVex";

        sealed class Session
        {
            public int Channel;
            public DateTime Next, End;
        }

        string f_login, f_password;
        HashSet<string> f_nonces = new HashSet<string>();
        Dictionary<string, Session> f_sessions = new Dictionary<string, Session>();

        public SelteVexRecorder(int port, string login, string password)
        {
            f_login = login;
            f_password = password;
            Start(port);
        }

        static void Main(string[] args)
        {
            using (new SelteVexRecorder(int.Parse(args[0]), args[1], args[2]))
                Thread.Sleep(Timeout.Infinite);
        }

        protected override void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                if (!Authorized(request))
                {
                    string nonce = Guid.NewGuid().ToString("N");
                    lock (f_nonces)
                        f_nonces.Add(nonce);
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", String.Format("Digest realm=\"{0}\", nonce=\"{1}\", qop=\"auth\"", REALM, nonce));
                    return;
                }
                switch (request.Url.AbsolutePath)
                {
                    case "/live":
                        Live(response, int.Parse(request.QueryString["channel"]), request.QueryString["stream"] == "sub");
                        break;
                    case "/archive":
                        byte[] reply = Archive(request);
                        response.ContentType = "application/x-msgpack";
                        response.OutputStream.Write(reply, 0, reply.Length);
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

        static string MD5Hex(string text)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// HTTP Digest (RFC 2617, MD5, with or without qop=auth) against the recorder's one user.
        /// </summary>
        bool Authorized(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Digest "))
                return false;
            var p = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(header.Substring(7), "(\\w+)=(?:\"([^\"]*)\"|([^,\\s]*))"))
                p[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
            string nonce, uri, response;
            if (!p.TryGetValue("nonce", out nonce) || !p.TryGetValue("uri", out uri) || !p.TryGetValue("response", out response))
                return false;
            lock (f_nonces)
                if (!f_nonces.Contains(nonce))
                    return false;
            string ha1 = MD5Hex(String.Format("{0}:{1}:{2}", f_login, REALM, f_password));
            string ha2 = MD5Hex(request.HttpMethod + ":" + uri);
            string expected = p.ContainsKey("qop")
                ? MD5Hex(String.Join(":", ha1, nonce, p["nc"], p["cnonce"], p["qop"], ha2))
                : MD5Hex(String.Join(":", ha1, nonce, ha2));
            return p.ContainsKey("username") && p["username"] == f_login && expected == response;
        }

        static void Live(HttpListenerResponse response, int channel, bool low)
        {
            response.ContentType = "multipart/x-mixed-replace; boundary=myboundary";
            response.SendChunked = true;
            var output = response.OutputStream;
            for (;;)
            {
                DateTime time = DateTime.Now;
                byte[] jpeg = Picture(channel, time, low ? 160 : 320, low ? 120 : 240);
                byte[] head = Encoding.ASCII.GetBytes(String.Format(
                    "--myboundary\r\nContent-Type: image/jpeg\r\nContent-Length: {0}\r\nTimestamp: {1}\r\n\r\n",
                    jpeg.Length, new DateTimeOffset(time).ToUnixTimeMilliseconds()));
                output.Write(head, 0, head.Length);
                output.Write(jpeg, 0, jpeg.Length);
                output.Write(new byte[] { 13, 10 }, 0, 2);
                output.Flush();
                Thread.Sleep(FRAME_INTERVAL);
            }
        }

        /// <summary>
        /// open: a session from "start" (Unix ms) for "reserve" seconds (0: to now); next: its next
        /// frame, an empty map at its end; close: ends it.
        /// </summary>
        byte[] Archive(HttpListenerRequest request)
        {
            string json = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var call = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json);
            var args = (Dictionary<string, object>)call["params"];
            string id = args["id"] as string;
            var reply = new List<KeyValuePair<string, object>>();
            Session session;
            lock (f_sessions)
            {
                switch ((string)call["method"])
                {
                    case "open":
                        var start = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(request.QueryString["start"])).LocalDateTime;
                        int reserve = int.Parse(request.QueryString["reserve"]);
                        DateTime end = reserve > 0 && start.AddSeconds(reserve) < DateTime.Now ? start.AddSeconds(reserve) : DateTime.Now;
                        id = Guid.NewGuid().ToString("N").Substring(0, 8);
                        f_sessions[id] = new Session { Channel = (int)args["channel"], Next = start, End = end };
                        reply.Add(new KeyValuePair<string, object>("id", id));
                        break;
                    case "next":
                        if (id == null || !f_sessions.TryGetValue(id, out session))
                            reply.Add(new KeyValuePair<string, object>("error", "no session"));
                        else if (session.Next >= session.End)
                            f_sessions.Remove(id);
                        else
                        {
                            DateTime t = session.Next;
                            session.Next = t.AddMilliseconds(FRAME_INTERVAL);
                            reply.Add(new KeyValuePair<string, object>("time", new[] { t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond }));
                            reply.Add(new KeyValuePair<string, object>("format", "image/jpeg"));
                            reply.Add(new KeyValuePair<string, object>("type", "I"));
                            reply.Add(new KeyValuePair<string, object>("data", Picture(session.Channel, t, 320, 240)));
                        }
                        break;
                    case "close":
                        if (id != null)
                            f_sessions.Remove(id);
                        break;
                }
            }
            return Pack(reply);
        }

        /// <summary>
        /// A MessagePack map of short strings, ints up to 65535, int arrays and raw data.
        /// </summary>
        static byte[] Pack(List<KeyValuePair<string, object>> map)
        {
            var ms = new MemoryStream();
            ms.WriteByte((byte)(0x80 | map.Count));
            Action<int> write_int = i =>
            {
                if (i < 128) ms.WriteByte((byte)i);
                else { ms.WriteByte(0xCD); ms.WriteByte((byte)(i >> 8)); ms.WriteByte((byte)i); }
            };
            Action<string> write_str = s =>
            {
                byte[] b = Encoding.UTF8.GetBytes(s);
                ms.WriteByte((byte)(0xA0 | b.Length));
                ms.Write(b, 0, b.Length);
            };
            foreach (var item in map)
            {
                write_str(item.Key);
                if (item.Value is string)
                    write_str((string)item.Value);
                else if (item.Value is int[])
                {
                    var a = (int[])item.Value;
                    ms.WriteByte((byte)(0x90 | a.Length));
                    foreach (int i in a)
                        write_int(i);
                }
                else
                {
                    var b = (byte[])item.Value;
                    ms.WriteByte(0xDB);
                    ms.Write(new[] { (byte)(b.Length >> 24), (byte)(b.Length >> 16), (byte)(b.Length >> 8), (byte)b.Length }, 0, 4);
                    ms.Write(b, 0, b.Length);
                }
            }
            return ms.ToArray();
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
