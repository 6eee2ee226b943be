/*
 * Sends commands to network devices. UDPSender and TCPSender open a new IPv4 socket for each call,
 * send a byte array or a string encoded with a given code page, then close it. NetPingSender and
 * RodosRelaySender build an HTTP URL from the device address and a line or relay number. They then
 * issue a blocking GET with Basic authentication and a five-second timeout, and report failure
 * through a false result and an error string instead of throwing. RodosRelaySender first reads the
 * device's root page and stops unless that page contains two marker words.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;

namespace SELRABEX
{
    public static class SendersClass
    {
        public static class UDPSender
        {
            /// <summary>
            /// Each call creates, uses and disposes its own socket, so no state is kept between
            /// calls. IPAddress.Parse throws FormatException on a malformed address, and that
            /// exception reaches the caller.
            /// </summary>
            public static void Send(string ip, int port, byte[] data)
            {
                // InterNetwork limits targets to IPv4 addresses.
                using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    var address = System.Net.IPAddress.Parse(ip);
                    // UDP gives no acknowledgement, so a normal return only means the datagram was
                    // handed to the network stack.
                    sock.SendTo(data, new System.Net.IPEndPoint(address, port));
                }
            }
            public static void Send(string ip, int port, string data, int encoding)
            {
                using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    // encoding is a code page number, e.g. 65001 for UTF-8, and
                    // Encoding.GetEncoding throws for a number it does not support.
                    var bytes = Encoding.GetEncoding(encoding).GetBytes(data);
                    var address = System.Net.IPAddress.Parse(ip);
                    sock.SendTo(bytes, new System.Net.IPEndPoint(address, port));
                }
            }
        }
        public static class TCPSender
        {
            public static void Send(string ip, int port, byte[] data)
            {
                using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    System.Net.IPEndPoint endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), port);
                    // Connect blocks until the TCP handshake succeeds or throws SocketException.
                    sock.Connect(endPoint);
                    var address = System.Net.IPAddress.Parse(ip);
                    sock.Send(data);
                    // Close(5) allows up to five seconds for queued data to be sent before
                    // closing, and the using block then disposes the socket.
                    sock.Close(5);
                }
            }

            public static void Send(string ip, int port, string data, int encoding)
            {
                using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    System.Net.IPEndPoint endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), port);
                    sock.Connect(endPoint);
                    var address = System.Net.IPAddress.Parse(ip);
                    // Encoding happens after Connect, so an unsupported code page still opens a
                    // connection before the call throws.
                    var bytes = Encoding.GetEncoding(encoding).GetBytes(data);
                    sock.Send(bytes);
                    sock.Close(5);
                }
            }
        }
        public static class NetPingSender
        {
            public static bool SendInvertLine(string ip, string login, string password, int LineNum, int activeSec, out string error, int lineType = 0)
            {
                error = "";
                try
                {
                    // The ip string becomes the host of an http URI on the scheme's default port.
                    var builder = new UriBuilder("http", ip);
                    // For any lineType other than 0 or 1, neither branch runs, and the request
                    // goes to the device root with no query.
                    if (lineType == 0)
                    {
                        builder.Path = "relay.cgi";
                        builder.Query = string.Format("r{0}=f,{1}", LineNum, activeSec);
                    }
                    else if (lineType == 1)
                    {
                        builder.Path = "io.cgi";
                        builder.Query = string.Format("io{0}=f,{1}", LineNum, activeSec);
                    }

                    // Send throws on any reply other than 200, so reaching return true means the
                    // device answered 200.
                    Send(builder.Uri.ToString(), login, password);
                    return true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    // The inner exception's ToString text is appended straight after the message,
                    // with no separator.
                    if (ex.InnerException != null)
                        error += ex.InnerException;
                    return false;
                }
            }

            /// <summary>
            /// Works like SendInvertLine but sends state as the value: LineNum 4, state 1 and
            /// lineType 1 give io.cgi?io4=1.
            /// </summary>
            public static bool SendStateLine(string ip, string login, string password, int LineNum, int state, out string error, int lineType = 0)
            {
                error = "";
                try
                {
                    var builder = new UriBuilder("http", ip);
                    if (lineType == 0)
                    {
                        builder.Path = "relay.cgi";
                        builder.Query = string.Format("r{0}={1}", LineNum, state);
                    }
                    else if (lineType == 1)
                    {
                        builder.Path = "io.cgi";
                        builder.Query = string.Format("io{0}={1}", LineNum, state);
                    }

                    Send(builder.Uri.ToString(), login, password);
                    return true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    if (ex.InnerException != null)
                        error += ex.InnerException;
                    return false;
                }
            }

            /// <summary>
            /// Blocking GET used by both NetPing methods; it creates a new HttpClient for each
            /// request.
            /// </summary>
            private static void Send(string uri, string login, string password)
            {
                using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient())
                {
                    // The Basic credential is the Base64 form of the ASCII bytes of
                    // "login:password", and it is attached to every request.
                    var authToken = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(string.Format("{0}:{1}", login, password)));

                    httpClient.DefaultRequestHeaders.Authorization
                        = new AuthenticationHeaderValue("Basic", authToken);

                    // The timeout covers the whole request. When it expires, the task faults and
                    // .Result throws AggregateException, which the calling methods catch and turn
                    // into error text.
                    httpClient.Timeout = TimeSpan.FromSeconds(5);
                    // .Result blocks the calling thread until the response headers arrive.
                    var response = httpClient.GetAsync(uri).Result;
                    var res = (int)response.StatusCode;

                    // Only exactly 200 counts as success; other 2xx codes such as 204 also throw.
                    if (res != 200)
                    {
                        throw new Exception(string.Format("Status : {0} {1}", res, response.ReasonPhrase));
                    }
                }
            }
        }
        public static class RodosRelaySender
        {
            /// <summary>
            /// relayNum is treated as 1-based and shifted down by one for the URL. A value of 0 or
            /// less is used unchanged.
            /// </summary>
            public static bool SendImpulseRelay(string ip, string login, string password, int relayNum, out string error)
            {
                error = "";

                if (relayNum > 0)
                    relayNum--;

                try
                {
                    // The probe request is sent before any command, and its failures, such as a
                    // timeout or an unreachable host, also end up in error.
                    if (!IsPrometheus(ip))
                    {
                        throw new Exception("Device not supported");
                    }

                    // The protect/ prefix is added only when both login and password are
                    // non-empty; Send attaches a Basic header in either case.
                    var isLoginPassword = !string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password);

                    var builder = new UriBuilder("http", ip);
                    // For example, relayNum 3 becomes 2 and gives /rb2s.cgi, or /protect/rb2s.cgi
                    // when credentials are given.
                    builder.Path = string.Format("rb{0}s.cgi", relayNum);

                    if (isLoginPassword)
                        builder.Path = "protect/" + builder.Path;

                    Send(builder.Uri.ToString(), login, password);
                    return true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    if (ex.InnerException != null)
                        error += ex.InnerException;
                    return false;
                }
            }

            public static bool SendStateRelay(string ip, string login, string password, int relayNum, int state, out string error)
            {
                error = "";

                if (relayNum > 0)
                    relayNum--;

                try
                {
                    if (!IsPrometheus(ip))
                    {
                        throw new Exception("Device not supported");
                    }

                    var isLoginPassword = !string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password);

                    var builder = new UriBuilder("http", ip);
                    // A state above zero picks the n suffix, and zero or below picks f; for
                    // example, relay 1 with state 1 gives rb0n.cgi.
                    builder.Path = state > 0 ? string.Format("rb{0}n.cgi", relayNum) : string.Format("rb{0}f.cgi", relayNum);

                    if (isLoginPassword)
                        builder.Path = "protect/" + builder.Path;

                    Send(builder.Uri.ToString(), login, password);
                    return true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    if (ex.InnerException != null)
                        error += ex.InnerException;
                    return false;
                }
            }

            /// <summary>
            /// Reads the device root page without credentials and returns true only when the
            /// lower-cased body contains both marker words.
            /// </summary>
            private static bool IsPrometheus(string ip)
            {
                var builder = new UriBuilder("http", ip);

                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    // Blocks twice, once for the response and once for the body text, and reads
                    // the body whatever the status code; the five-second timeout applies.
                    var page = client.GetAsync(builder.Uri.ToString()).Result.Content.ReadAsStringAsync().Result.ToLower();

                    return (page.Contains("nslab") && page.Contains("prometheus"));
                }
            }

            /// <summary>
            /// Same steps as NetPingSender.Send: a blocking GET with a Basic header and a
            /// five-second timeout, which throws on any status other than 200.
            /// </summary>
            private static void Send(string uri, string login, string password)
            {
                using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient())
                {
                    var authToken = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(string.Format("{0}:{1}", login, password)));

                    httpClient.DefaultRequestHeaders.Authorization
                        = new AuthenticationHeaderValue("Basic", authToken);

                    httpClient.Timeout = TimeSpan.FromSeconds(5);
                    var response = httpClient.GetAsync(uri).Result;
                    var res = (int)response.StatusCode;

                    if (res != 200)
                    {
                        throw new Exception(string.Format("Status : {0} {1}", res, response.ReasonPhrase));
                    }
                }
            }
        }
    }
}
