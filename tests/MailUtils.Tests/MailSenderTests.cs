using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MailUtils;
using Xunit;

namespace MailUtils.Tests
{
    public class MailSenderTests
    {
        /// <summary>
        /// Minimal SMTP receiver on 127.0.0.1: takes one session and returns the dialogue it saw.
        /// </summary>
        private static async Task<string> ReceiveOne(TcpListener listener)
        {
            using (var client = await listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var seen = new StringBuilder();
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    seen.AppendLine(line);
                    var command = line.ToUpperInvariant();
                    if (command.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go on");
                        while ((line = reader.ReadLine()) != null && line != ".")
                            seen.AppendLine(line);
                        writer.WriteLine("250 queued");
                    }
                    else if (command.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else
                        writer.WriteLine("250 OK");
                }
                return seen.ToString();
            }
        }

        [Fact]
        public void SendMessage_ReachesSmtpReceiver()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var received = ReceiveOne(listener);
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var sender = new MailSender("127.0.0.1", port, "server@shop.example", "", "");
                Assert.True(sender.SendMessage("Daily report", "All tills online", new[] { "boss@shop.example", "", "nobody" }), sender.GetLastError());
                Assert.True(received.Wait(10000));
                var mail = received.Result;
                Assert.Contains("MAIL FROM:<server@shop.example>", mail);
                Assert.Contains("RCPT TO:<boss@shop.example>", mail);
                Assert.DoesNotContain("nobody", mail);
                Assert.Contains("Subject: Daily report", mail);
                // The body with the default signature is UTF-8, so it travels base64-encoded.
                Assert.Contains(System.Convert.ToBase64String(Encoding.UTF8.GetBytes("All tills online\r\n")), mail);
            }
            finally { listener.Stop(); }
        }
    }
}
