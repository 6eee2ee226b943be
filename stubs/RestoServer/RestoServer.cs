// Stands in for the restaurant back office's REST API as 026 BRARATRO calls it: /resto/api/auth, /resto/api/events, /resto/api/logout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace RestoServer
{
    /// <summary>
    /// Serves the event feed of a file (an eventsList whose events are numbered by their place in it, the file read
    /// anew on every request, so events appended later are served too) to the holders of a key; a key is given for
    /// the login and the hex SHA-1 of the password. Usage: RestoServer.exe port login password feed.xml
    /// </summary>
    public sealed class RestoServer : StandIns.HttpStandIn
    {
        readonly string f_login;
        readonly string f_pass_hash;
        readonly string f_feed_file;
        readonly HashSet<string> f_keys = new HashSet<string>();
        int f_event_requests;

        public RestoServer(int port, string login, string password, string feed_file)
        {
            f_login = login;
            using (var sha = SHA1.Create())
                f_pass_hash = BitConverter.ToString(sha.ComputeHash(Encoding.ASCII.GetBytes(password))).Replace("-", "").ToLower();
            f_feed_file = feed_file;
            Start(port, true);
        }

        /// <summary>
        /// How many feed requests were served.
        /// </summary>
        public int EventRequests
        {
            get { return f_event_requests; }
        }

        static void Main(string[] args)
        {
            using (new RestoServer(int.Parse(args[0]), args[1], args[2], args[3]))
                Thread.Sleep(Timeout.Infinite);
        }

        protected override void Serve(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var response = context.Response;
            try
            {
                string text;
                switch (context.Request.Url.AbsolutePath.TrimEnd('/'))
                {
                    case "/resto/api/auth":
                        if (query["login"] != f_login || query["pass"] != f_pass_hash)
                        {
                            response.StatusCode = 401;
                            return;
                        }
                        text = Guid.NewGuid().ToString();
                        lock (f_keys)
                            f_keys.Add(text);
                        break;
                    case "/resto/api/logout":
                        lock (f_keys)
                            f_keys.Remove(query["key"]);
                        text = "";
                        break;
                    case "/resto/api/events":
                        lock (f_keys)
                            if (!f_keys.Contains(query["key"] ?? ""))
                            {
                                response.StatusCode = 401;
                                return;
                            }
                        text = Feed(query["from_rev"], query["from_time"]);
                        Interlocked.Increment(ref f_event_requests);
                        break;
                    default:
                        response.StatusCode = 404;
                        return;
                }
                var bytes = Encoding.UTF8.GetBytes(text);
                response.ContentType = "text/xml; charset=utf-8";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// The events from revision from_rev on, or those dated from from_time on, and the feed's revision.
        /// </summary>
        string Feed(string from_rev, string from_time)
        {
            var events = XDocument.Load(f_feed_file).Root.Elements("event").ToArray();
            IEnumerable<XElement> chosen;
            if (from_rev != null)
                chosen = events.Skip(int.Parse(from_rev) - 1);
            else
            {
                var time = DateTime.Parse(from_time, CultureInfo.InvariantCulture);
                chosen = events.Where(i => DateTime.Parse((string)i.Element("date"), CultureInfo.InvariantCulture) >= time);
            }
            return new XElement("eventsList", chosen, new XElement("revision", events.Length)).ToString();
        }
    }
}
