using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using PS3Intrf;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;

namespace PSDrivers.Tests
{
    /// <summary>
    /// Starts as the server does: PSServerConfig.xml beside the tests (PostgreSQL on 127.0.0.1, role pss, a database
    /// of this run; POS object 1; the time as the cash gives it), the default provider, the model created; every
    /// log line is kept. The database is dropped at the end.
    /// </summary>
    public sealed class DriverDatabase : IDisposable, ILogger
    {
        public static readonly List<string> Log = new List<string>();

        public DriverDatabase()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            File.WriteAllText("PSServerConfig.xml", string.Format(
@"<PSObject assembly=""PSServerBase.dll"" type=""PSServerBase.PSServerConfig"">
  <TimeCorrectionMode is_null=""false"">MachineFully</TimeCorrectionMode>
  <ProviderObject is_null=""false"">
    <PSObject assembly=""DataProvider.PostgreSQL.dll"" type=""DataProviders.PostgreSQL.PGSQLProvider"">
      <ConnectionString is_null=""false"">Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_drv_{0:N}</ConnectionString>
    </PSObject>
  </ProviderObject>
  <ActivePOSObjectCode is_null=""false"">1</ActivePOSObjectCode>
</PSObject>", Guid.NewGuid()));
            PSServerConfig.InitConfig();
            PSStatic.AddLogger(this);
            PSStatic.SetDefaultDataProvider(PSServerConfig.Current.Provider);
            PSStatic.GetDatabase(false).CreateDatabase(true);
        }

        public void Dispose()
        {
            ((DataProviders.PostgreSQL.PGSQLProvider)PSServerConfig.Current.Provider).DropDatabase();
        }

        public int MaxLogLevel { get { return PSObject.LOG_LEVEL_DEBUG; } }

        void ILogger.Log(string sender, string message, int level)
        {
            lock (Log)
                Log.Add(sender + ": " + message);
        }

        /// <summary>
        /// The log so far, for the message of a failed wait.
        /// </summary>
        public static string Text
        {
            get { lock (Log) return string.Join(Environment.NewLine, Log); }
        }

        public static bool Logged(string text)
        {
            lock (Log)
                return Log.Any(i => i.Contains(text));
        }
    }

    /// <summary>
    /// The rest of the server's chain: keeps what reaches it.
    /// </summary>
    public sealed class Sink : PSDestinationFilter
    {
        public readonly List<PSData> Data = new List<PSData>();

        public Sink() : base("Sink") { }

        public IEnumerable<PSDBTransaction> Transactions
        {
            get { lock (Data) return Data.Select(i => i.Data).OfType<PSDBTransaction>().ToArray(); }
        }

        /// <summary>
        /// Loads a source element of the graph (the driver's example) as the server does and joins the open end of
        /// its chain to the sink.
        /// </summary>
        public IPSSourceFilter Load(string file)
        {
            return Load(XDocument.Load(file).Root);
        }

        public IPSSourceFilter Load(XElement element)
        {
            var source = (IPSSourceFilter)PSObject.CreateFromConfig(element);
            IPSSourceFilter end = source;
            while (end.Destination is IPSSourceFilter)
                end = (IPSSourceFilter)end.Destination;
            end.Destination = this;
            return source;
        }

        public bool WaitFor(int count)
        {
            lock (Data)
            {
                while (Data.Count < count)
                    if (!Monitor.Wait(Data, 20000))
                        return false;
                return true;
            }
        }

        /// <summary>
        /// Loads the driver's example (GraphElement.xml, a UDP source at its root) on a free port, sends the records
        /// to it and waits for count items to come through (the log is the message if they don't); the source is
        /// stopped after. Returns the transactions that came.
        /// </summary>
        public PSDBTransaction[] ReceiveUdp(int count, params byte[][] records)
        {
            var udp = (PSNetFilters.UDP)Load("GraphElement.xml");
            udp.Port = FreePort();
            udp.Start();
            try
            {
                SendUdp(udp.Port, records);
                Xunit.Assert.True(WaitFor(count), DriverDatabase.Text);
            }
            finally
            {
                udp.Stop();
            }
            return Transactions.ToArray();
        }

        /// <summary>
        /// Sends each record as one datagram to the UDP source on 127.0.0.1.
        /// </summary>
        public static void SendUdp(int port, params byte[][] records)
        {
            using (var client = new UdpClient())
                foreach (var record in records)
                    client.Send(record, record.Length, new IPEndPoint(IPAddress.Loopback, port));
        }

        public static int FreePort()
        {
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)client.Client.LocalEndPoint).Port;
        }

        protected override void InternalPushData(PSData data)
        {
            lock (Data)
            {
                Data.Add(data);
                Monitor.PulseAll(Data);
            }
        }

        protected override void FilterStart() { }
        protected override void FilterAskStop() { }
        protected override void FilterStop() { }
        protected override void StartChildren() { }
    }
}
