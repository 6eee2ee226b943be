// Shared by the tests that start a server or point a client at a free local port (compiled into each of them).
using System.Net;
using System.Net.Sockets;

namespace Shared.Tests
{
    internal static class Ports
    {
        /// <summary>A TCP port on 127.0.0.1 that nothing listens on now.</summary>
        public static int Free()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
