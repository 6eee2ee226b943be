using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using PSBase;
using PSDrivers.Tests;
using PSServerIntrf;
using Xunit;

namespace Notifications.Tests
{
    [CollectionDefinition("Notifications")]
    public sealed class NotificationsCollection : ICollectionFixture<DriverDatabase>
    {
    }

    /// <summary>
    /// A graph element of a part (graphs/NNN.xml) loaded as the server loads it, with the given values set, started;
    /// stopped at the end.
    /// </summary>
    public sealed class Element : IDisposable
    {
        public readonly IPSSourceFilter Source;

        /// <param name="values">Element name (anywhere in the element) and its new value.</param>
        public Element(XElement element, params string[] values)
        {
            for (int i = 0; i < values.Length; i += 2)
            {
                var field = element.Descendants(values[i]).First();
                field.Value = values[i + 1];
                field.SetAttributeValue("is_null", "false");
            }
            Source = (IPSSourceFilter)PSObject.CreateFromConfig(element);
            Source.Start();
        }

        public Element(string part, params string[] values)
            : this(Graph(part), values)
        {
        }

        public static XElement Graph(string part)
        {
            return XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "graphs", part + ".xml")).Root;
        }

        public void Dispose()
        {
            Source.Stop();
        }
    }

    public static class Wait
    {
        /// <summary>
        /// Waits (up to 20 s) until the condition holds.
        /// </summary>
        public static bool Until(Func<bool> condition)
        {
            for (int i = 0; i < 200; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }
    }

    /// <summary>
    /// An SMTP receiver on 127.0.0.1: takes every session and keeps each mail as its envelope, headers and text
    /// (encoded words, quoted-printable and base64 decoded).
    /// </summary>
    public sealed class SmtpReceiver : IDisposable
    {
        readonly TcpListener f_listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<string> f_mails = new List<string>();

        public SmtpReceiver()
        {
            f_listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)f_listener.LocalEndpoint).Port; }
        }

        public string[] Mails
        {
            get { lock (f_mails) return f_mails.ToArray(); }
        }

        public void Dispose()
        {
            f_listener.Stop();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = f_listener.AcceptTcpClient();
                    new Thread(() => Session(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
        }

        void Session(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var mail = new StringBuilder();
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var command = line.ToUpperInvariant();
                    if (command.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go on");
                        var data = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.Append(line).Append("\r\n");
                        mail.Append(Decode(data.ToString()));
                        lock (f_mails)
                            f_mails.Add(mail.ToString());
                        writer.WriteLine("250 queued");
                    }
                    else if (command.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        return;
                    }
                    else
                    {
                        if (command.StartsWith("MAIL") || command.StartsWith("RCPT"))
                            mail.Append(line).Append("\r\n");
                        writer.WriteLine("250 OK");
                    }
                }
            }
        }

        /// <summary>
        /// Headers with their encoded words decoded, then the body (base64 decoded where it says so).
        /// </summary>
        static string Decode(string data)
        {
            int split = data.IndexOf("\r\n\r\n");
            string headers = data.Substring(0, split), body = data.Substring(split + 4);
            headers = Regex.Replace(headers, @"\?=\s+=\?", "?==?");
            headers = Regex.Replace(headers, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m => m.Groups[2].Value.ToUpper() == "B"
                ? Encoding.GetEncoding(m.Groups[1].Value).GetString(Convert.FromBase64String(m.Groups[3].Value))
                : m.Groups[3].Value);
            // Mono writes a subject as bare quoted-printable.
            headers = Regex.Replace(headers, "(=[0-9A-F]{2})+", m => Encoding.UTF8.GetString(
                m.Value.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries).Select(i => Convert.ToByte(i, 16)).ToArray()));
            if (Regex.IsMatch(headers, "Content-Transfer-Encoding: base64", RegexOptions.IgnoreCase))
                body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r\n", "")));
            return headers + "\r\n\r\n" + body;
        }
    }
}
