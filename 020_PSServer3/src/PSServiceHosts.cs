using System;
using System.ServiceModel;
using System.Threading;
using System.Transactions;

using PSServerBase;

namespace PSServer3
{
    /// <summary>
    /// Службы WCF сервера: PSLoginService по net.tcp://host:port/PSServer3/PSLoginService/ и дуплексная
    /// PSServer3Host по net.tcp://host:port/PSServer3/PSServer3Host/, с привязкой клиента
    /// (040 PSServer.CreateTcpBinding). Обе службы - один объект службы PSServer3Host и один приемник на
    /// net.tcp://host:port/PSServer3/ (Mono не делит порт между несколькими ServiceHost). Пока службы
    /// открыты, ключ защиты проверяется раз в минуту.
    /// </summary>
    public static class PSServiceHosts
    {
        private const int KEY_CHECK_PERIOD = 60000;

        private static ServiceHost f_host;
        private static Timer f_key_timer;

        /// <summary>
        /// The binding of the client. Mono's NetTcpBinding has no reliable session (ReliableSession is
        /// null there): under Mono the binding goes without it.
        /// </summary>
        public static NetTcpBinding CreateTcpBinding()
        {
            var binding = new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = 268435456,
                ReaderQuotas = { MaxArrayLength = 268435456 },

                ReceiveTimeout = TimeSpan.FromSeconds(15),
                SendTimeout = TimeSpan.FromSeconds(15)
            };
            if (binding.ReliableSession != null)
            {
                binding.ReliableSession.Enabled = true;
                binding.ReliableSession.InactivityTimeout = TimeSpan.FromMinutes(1);
                binding.ReliableSession.Ordered = true;
            }
            return binding;
        }

        public static void Open(string host, int port)
        {
            var address = new Uri(string.Format("net.tcp://{0}:{1}/PSServer3/", host, port));

            NetTcpBinding binding = CreateTcpBinding();
            f_host = new ServiceHost(typeof(PSServer3Host), address);
            f_host.AddServiceEndpoint(typeof(IPSLoginService), binding, "PSLoginService/", address);
            f_host.AddServiceEndpoint(typeof(IPSServer3Host), binding, "PSServer3Host/", address);
            f_host.Open();
            // Mono's ServiceHost.Open leaves an ambient transaction on the calling thread: the database
            // calls after it would enlist in it and fail ("a transaction is already in progress").
            Transaction.Current = null;

            PSLoginService.KInit(PSServerStatic.GetLicense(false).KeyConnected);
            f_key_timer = new Timer(CheckKey, null, KEY_CHECK_PERIOD, KEY_CHECK_PERIOD);
        }

        private static void CheckKey(object state)
        {
            if (PSServerStatic.GetLicense(true).KeyConnected)
                PSLoginService.KConnected();
            else
                PSLoginService.KDisconnected();
        }

        /// <summary>
        /// Sessions still open are cut after 2 s.
        /// </summary>
        public static void Close()
        {
            if (f_key_timer != null)
            {
                f_key_timer.Dispose();
                f_key_timer = null;
            }
            if (f_host != null)
            {
                try
                {
                    f_host.Close(TimeSpan.FromSeconds(2));
                }
                catch (Exception)
                {
                    f_host.Abort();
                }
                f_host = null;
            }
        }
    }
}
