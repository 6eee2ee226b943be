using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PSDrivers.Tests;
using SELRABEX;
using Xunit;

namespace Notifications.Tests
{
    /// <summary>
    /// 050's relay senders as the server's notices use them (a listener of the test stands for the device).
    /// </summary>
    public class SendersTests
    {
        [Fact]
        public void Relays_GetTheirCommands()
        {
            // The senders take a device's address alone (port 80): the device is an address of the loopback network.
            var requests = new List<string>();
            string page = "<html>NSLab Prometheus</html>";
            var device = new HttpListener();
            device.Prefixes.Add("http://127.0.0.51:80/");
            device.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = device.GetContext();
                        lock (requests)
                            requests.Add(context.Request.Url.PathAndQuery + " " + context.Request.Headers["Authorization"]);
                        var bytes = Encoding.ASCII.GetBytes(page);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                }
            }) { IsBackground = true }.Start();
            string ip = "127.0.0.51", error, auth = "Basic " + System.Convert.ToBase64String(Encoding.ASCII.GetBytes("admin:pw"));

            Assert.True(SendersClass.NetPingSender.SendInvertLine(ip, "admin", "pw", 2, 3, out error), error);
            Assert.True(SendersClass.RodosRelaySender.SendImpulseRelay(ip, "admin", "pw", 1, out error), error);
            page = "another device";
            Assert.False(SendersClass.RodosRelaySender.SendStateRelay(ip, "", "", 1, 1, out error));
            Assert.Equal("Device not supported", error);
            device.Close();
            Assert.False(SendersClass.NetPingSender.SendStateLine(ip, "admin", "pw", 1, 0, out error));

            Assert.Equal(new[] { "/relay.cgi?r2=f,3 " + auth, "/ ", "/protect/rb0s.cgi " + auth, "/ " }, requests);
        }
    }
}
