namespace PSNVDTrassir
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Web.Script.Serialization;

    /// <summary>
    /// The server's HTTP API: login gives a session id (sid), get_video gives a stream token for a
    /// channel, archive_play starts an archive token's stream at a position. Every reply is a JSON
    /// object with "success" 1, or 0 and "error_code".
    /// </summary>
    public sealed class TrassirServer
    {
        private object f_lock = new object();
        private string f_sid;

        public Uri Address { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }

        public TrassirServer(Uri address, string login, string password)
        {
            Address = address;
            Login = login;
            Password = password;
        }

        private Dictionary<string, object> Request(string method, string query)
        {
            var url = new UriBuilder(Address) { Path = method, Query = query }.Uri;
            string text;
            using (var client = new WebClient())
                text = client.DownloadString(url);
            var reply = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(text);
            object success, error;
            if (!reply.TryGetValue("success", out success) || Convert.ToInt32(success) != 1)
            {
                reply.TryGetValue("error_code", out error);
                // A refused call may mean the session ended (server restart): log in again next time.
                lock (f_lock)
                    f_sid = null;
                throw new Exception(String.Format("Сервер {0} отказал в запросе {1}: {2}", Address.Authority, method, error));
            }
            return reply;
        }

        /// <summary>
        /// Logs in on first use and keeps the session.
        /// </summary>
        private string Sid
        {
            get
            {
                lock (f_lock)
                {
                    if (f_sid == null)
                        f_sid = (string)Request("login", String.Format("username={0}&password={1}",
                            Uri.EscapeDataString(Login), Uri.EscapeDataString(Password)))["sid"];
                    return f_sid;
                }
            }
        }

        /// <summary>
        /// A token for the channel's live or archive stream, main or sub quality.
        /// </summary>
        public string GetVideoToken(int channel, bool low_quality, bool archive)
        {
            return (string)Request("get_video", String.Format("sid={0}&channel={1}&stream={2}&mode={3}", Sid, channel,
                low_quality ? "sub" : "main", archive ? "archive" : "live"))["token"];
        }

        /// <summary>
        /// The multipart stream of a token.
        /// </summary>
        public Uri CreateStreamUrl(string token)
        {
            return new UriBuilder(Address) { Path = "stream", Query = "token=" + Uri.EscapeDataString(token) }.Uri;
        }

        /// <summary>
        /// Moves the archive token's stream to position and plays it at speed.
        /// </summary>
        public void ArchivePlay(string token, DateTime position, float speed)
        {
            Request("archive_play", String.Format("sid={0}&token={1}&start={2}&speed={3}", Sid, Uri.EscapeDataString(token),
                Uri.EscapeDataString(position.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)),
                speed.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
