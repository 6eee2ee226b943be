// Stands in for the HTTP relay controllers that 050's SendersClass drives (NetPing relay.cgi/io.cgi, Rodos rbNs/n/f.cgi): prints each change of a line's state.
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace RelayDevice
{
    /// <summary>
    /// RelayDevice [address [login password]]: listens on http://address:80/ (050's senders give the device's
    /// address without a port). With a login, NetPing requests and Rodos "protect/" requests must carry it
    /// (Basic); the root page names the device as the Rodos sender checks it.
    /// </summary>
    internal static class Program
    {
        private static string f_credentials;

        private static int Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            if (args.Length > 2)
                f_credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(args[1] + ":" + args[2]));

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://{0}:80/", address));
            listener.Start();
            Console.WriteLine("Relay device on http://{0}:80/", address);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = Handle(context.Request);
                context.Response.StatusCode = status;
                byte[] body = Encoding.ASCII.GetBytes(status == 200 ? "NSLab Prometheus relay device stand-in\n" : "Error\n");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static int Handle(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            if (path == "")
                return 200;

            bool is_netping = path == "relay.cgi" || path == "io.cgi";
            if ((is_netping || path.StartsWith("protect/")) && f_credentials != null &&
                request.Headers["Authorization"] != "Basic " + f_credentials)
                return 401;

            if (is_netping)
            {
                // "r2=f,3": line 2 inverted for 3 s; "r1=0": line 1 set to 0 (io.cgi: "io2=...").
                Match m = Regex.Match(request.Url.Query.TrimStart('?'), @"^(r|io)(\d+)=(f,(\d+)|\d+)$");
                if (!m.Success)
                    return 400;
                Change(m.Groups[1].Value + m.Groups[2].Value, m.Groups[4].Success ? "pulse " + m.Groups[4].Value + " s" : m.Groups[3].Value);
                return 200;
            }

            // "rb0s.cgi": relay 0 impulse; "rb0n.cgi" on; "rb0f.cgi" off.
            Match rb = Regex.Match(path, @"^(protect/)?rb(\d+)([snf])\.cgi$");
            if (!rb.Success)
                return 404;
            string state = rb.Groups[3].Value;
            Change("rb" + rb.Groups[2].Value, state == "s" ? "impulse" : state == "n" ? "1" : "0");
            return 200;
        }

        private static void Change(string line, string state)
        {
            Console.WriteLine("{0:HH:mm:ss} {1} = {2}", DateTime.Now, line, state);
        }
    }
}
