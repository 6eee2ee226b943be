/*
 * Creates WCF clients for the server's login service over net.tcp with reliable sessions, taking
 * host and port from PSClientConfig.Current, which must be initialised first. Each call returns a
 * new client, which the caller disposes.
 */
using System;
using System.ServiceModel;
using PSClientBase;
using PSClient2.ServerHost;


namespace PSClient2
{
    public static class PSServer
    {
        public static PSLoginServiceClient GetLoginService()
        {
            var binding = CreateTcpBinding();
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/PSServer3/PSLoginService/",
                                                            PSClientConfig.Current.ServerHost, PSClientConfig.Current.ServerPort));
            return new PSLoginServiceClient(binding, address);
        }

        private static NetTcpBinding CreateTcpBinding()
        {
            // Messages and arrays may reach 268435456 bytes (256 MiB), and sends and receives time
            // out after 15 seconds.
            return new NetTcpBinding(SecurityMode.None)
            {
                ReliableSession =
                {
                    Enabled = true,
                    InactivityTimeout = TimeSpan.FromMinutes(1),
                    Ordered = true
                },
                MaxReceivedMessageSize = 268435456,
                ReaderQuotas =
                {
                    MaxArrayLength = 268435456
                },
                ReceiveTimeout = TimeSpan.FromSeconds(15),
                SendTimeout = TimeSpan.FromSeconds(15)
            };
        }
    }
}
