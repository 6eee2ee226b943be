/*
 * Builds WCF client proxies for the server's login service and main service over net.tcp, taking
 * host and port from PSClientConfig.Current. Both proxies use one binding setup from
 * CreateTcpBinding: no security, an ordered reliable session, 15-second send and receive timeouts,
 * and raised message and array size limits. Each call returns a new proxy, which the caller then
 * owns.
 */
using PSBase;
using PSClient2.ServerHost;
using PSClient2.LoginService;
using PSClientBase;
using System;
using System.ServiceModel;

namespace PSClient2
{
    public static class PSServer
    {
        public static PSLoginServiceClient GetLoginService()
        {
            var binding = CreateTcpBinding();
            var address = new EndpointAddress($"net.tcp://{PSClientConfig.Current.ServerHost}:{PSClientConfig.Current.ServerPort}/PSServer3/PSLoginService/");
            return new PSLoginServiceClient(binding, address);
        }

        /// <summary>
        /// The InstanceContext holds the callback object this duplex client exposes to the server.
        /// </summary>
        public static PSServer3HostClient GetMainService(InstanceContext context)
        {
            var binding = CreateTcpBinding();
            var address = new EndpointAddress($"net.tcp://{PSClientConfig.Current.ServerHost}:{PSClientConfig.Current.ServerPort}/PSServer3/PSServer3Host/");
            return new PSServer3HostClient(context,binding,  address);
        }


        private static NetTcpBinding CreateTcpBinding()
        {
            return new NetTcpBinding(SecurityMode.None)
            {
                ReliableSession =
                {
                    Enabled = true,
                    InactivityTimeout = TimeSpan.FromMinutes(1),
                    Ordered = true
                },
                
                MaxReceivedMessageSize = 268435456,
                ReaderQuotas = { MaxArrayLength = 268435456 },

                ReceiveTimeout = TimeSpan.FromSeconds(15),
                SendTimeout = TimeSpan.FromSeconds(15)
            };
        }

    }
}
