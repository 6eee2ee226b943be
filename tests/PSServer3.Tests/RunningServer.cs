using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using DataProviders.PostgreSQL;
using PS3Intrf;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;

namespace PSServer3.Tests
{
    /// <summary>
    /// The server as it starts (PSServer3Service.StartServer) from the PSServerConfig.xml it ships, pointed at a
    /// database of its own on the local PostgreSQL (holding the users an earlier start wrote and violations of the
    /// system user) and at a free port, without scenarios, with one more source that
    /// feeds ReceiptTransformer from the tests; its WCF services on another free port, its violation notices to a
    /// local UDP listener. Stopped and dropped at the end.
    /// </summary>
    public sealed class RunningServer : IDisposable
    {
        public readonly PSServer3Service Service = new PSServer3Service();
        public readonly int Port;
        /// <summary>
        /// The port of the WCF services and the listener of the notices (NTFSenderServer).
        /// </summary>
        public readonly int WcfPort;
        public readonly UdpClient Notices = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly string f_config_file;
        private readonly string f_shipped_config;
        private readonly PGSQLProvider f_provider;

        public RunningServer()
        {
            f_config_file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSServerConfig.xml");
            f_shipped_config = File.ReadAllText(f_config_file);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            var wcf_probe = new TcpListener(IPAddress.Loopback, 0);
            wcf_probe.Start();
            WcfPort = ((IPEndPoint)wcf_probe.LocalEndpoint).Port;
            wcf_probe.Stop();
            probe.Stop();

            var connection = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Pooling=false;Database=pss_server_" + Guid.NewGuid().ToString("N");
            var config = XDocument.Parse(f_shipped_config);
            config.Root.Element("ProviderObject").Element("PSObject").Element("ConnectionString").Value = connection;
            config.Root.Element("ServerPort").Value = WcfPort.ToString();
            var graph = config.Root.Element("Graph").Element("PSObject");
            graph.Element("RunScenarios").Value = "False";
            graph.Element("Sources").Element("PSObject").Element("Port").Value = Port.ToString();
            var tests = typeof(RunningServer).Assembly.Location;
            graph.Element("Sources").Add(XElement.Parse(string.Format(
                "<PSObject assembly='{0}' type='{1}'><Destination><PSObject assembly='{0}' type='{2}'>" +
                "<Destination is_null='true' /></PSObject></Destination></PSObject>",
                tests, typeof(PacketSource).FullName, typeof(ReceiptTransformer).FullName)));
            JobSetup.Configure(config);
            config.Save(f_config_file);
            try
            {
                f_provider = new PGSQLProvider { ConnectionString = connection };
                PSStatic.SetDefaultDataProvider(f_provider);
                PSStatic.GetDatabase(false).CreateDatabase(true);
                var parameters = PSStatic.GetDatabase(false).CreateParamManager();
                parameters.NTFSenderServer = "127.0.0.1:" + ((IPEndPoint)Notices.Client.LocalEndPoint).Port;
                parameters.NTFViolationIsActive = true;
                parameters.NTFViolationEMail = "shop@127.0.0.1";
                parameters.NTFStartTime = parameters.NTFEndTime;
                // The users step of an earlier start without users.dat; the violations stored since then are the
                // system user's.
                PSServerStatic.LoadUsers();
                PSLoginService.UpdateDBUsers();
                JobSetup.AddJobs(PSStatic.GetDatabase(false));

                Service.StartServer();
            }
            finally
            {
                // The server has read its settings once it has started (or failed to): the shipped file goes back at
                // once, so that neither a failed start nor a run killed later leaves the test's settings behind.
                File.WriteAllText(f_config_file, f_shipped_config);
            }
        }

        public PacketSource Packets
        {
            get { return (PacketSource)PSServerConfig.Current.Graph.Sources[1]; }
        }

        public void Dispose()
        {
            Service.StopServer();
            f_provider.DropDatabase();
            Notices.Close();
        }

        /// <summary>
        /// Repeats the query until it gives count rows (at most 20 s).
        /// </summary>
        public static T[] WaitFor<T>(Func<SELRABEXDatabase, T[]> query, int count)
        {
            T[] rows = null;
            for (int i = 0; i < 200; i++)
            {
                rows = query(PSStatic.GetDatabase(false));
                if (rows.Length >= count)
                    break;
                Thread.Sleep(100);
            }
            return rows;
        }
    }

    /// <summary>
    /// A driver's source: the tests push packets through it.
    /// </summary>
    public sealed class PacketSource : PSSourceFilter
    {
        public PacketSource() : base("PacketSource") { }

        public void Push(int ev, int cash, string doc, string good = null, decimal? qty = null, decimal? sum = null)
        {
            var packet = new PSPacket();
            packet.Add("Event", ev, PSFieldType.Event);
            packet.Add("Cash", cash, PSFieldType.SourceID);
            packet.Add("Time", DateTime.Now, PSFieldType.DateTime);
            packet.Add("Doc", doc);
            packet.Add("Good", good);
            packet.Add("Qty", qty);
            packet.Add("Sum", sum);
            SendData(new PSData(packet, null));
        }

        public void Send(PSData data)
        {
            SendData(data);
        }

        protected override void FilterStart() { }
        protected override void FilterAskStop() { }
        protected override void FilterStop() { }
    }

    /// <summary>
    /// A driver's transformer: 1 opens a receipt, 2 sells, 3 closes it with its sum, 5 is a queue state.
    /// </summary>
    public sealed class ReceiptTransformer : PSDicPacketTransformer
    {
        public ReceiptTransformer() : base("ReceiptTransformer") { }

        public override void Load()
        {
            var t = PSStatic.GetDatabase(false).Transactions;
            AddEventMapping(1, (int)OperType.НачалоДокумента);
            AddEventMapping(2, (int)OperType.ДобавлениеТовараВДокумент);
            AddEventMapping(3, (int)OperType.КонецДокумента);
            AddEventMapping(5, (int)OperType.СостояниеОчереди);
            AddFieldMapping("Cash", t.GetFieldDef(i => i.CashNo));
            AddFieldMapping("Time", t.GetFieldDef(i => i.Date));
            AddFieldMapping("Doc", t.GetFieldDef(i => i.DocumentNumber));
            AddFieldMapping("Good", t.GetFieldDef(i => i.Good));
            AddFieldMapping("Good", t.GetFieldDef(i => i.Name));
            AddFieldMapping("Qty", t.GetFieldDef(i => i.Quantity));
            AddFieldMapping("Sum", t.GetFieldDef(i => i.TotalDoc), 3);
            AddFieldMapping("Event", t.GetFieldDef(i => i._DocumentType), 1, (p, v) => (int)PSDBDocumentType.Sale);
        }

        protected override void FilterAskStop() { }
    }
}
