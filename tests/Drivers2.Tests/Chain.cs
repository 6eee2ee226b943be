using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DataProviders.PostgreSQL;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using Xunit;

namespace Drivers2.Tests
{
    /// <summary>
    /// A database of its own on the local PostgreSQL (role pss) with the model and its default rows (POS object 1, the
    /// opers), the server's config with POS object 1 active, the test folder as the working folder (the graph names
    /// the drivers by file). Dropped at the end.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        readonly PGSQLProvider f_provider;

        public TestDatabase()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            f_provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_drv_" + Guid.NewGuid().ToString("N") };
            PSStatic.SetDefaultDataProvider(f_provider);
            PSConfig.Current = new PSServerConfig { ActivePOSObjectCode = 1 };
            PSStatic.GetDatabase(false).CreateDatabase(true);
        }

        public void Dispose()
        {
            f_provider.DropDatabase();
        }
    }

    [CollectionDefinition("Drivers")]
    public sealed class DriversCollection : ICollectionFixture<TestDatabase>
    {
    }

    /// <summary>
    /// The driver's chain made from its graph element (the part after the network source, which the test stands in
    /// for), its open end joined to a collector, started.
    /// </summary>
    public sealed class Chain : IDisposable
    {
        sealed class Collector : PSDestinationFilter
        {
            public readonly List<PSData> Data = new List<PSData>();
            public Collector() : base("TestCollector") { }
            protected override void InternalPushData(PSData data) { lock (Data) Data.Add(data); }
            protected override void FilterStart() { }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { }
            protected override void StartChildren() { }
        }

        readonly Collector f_collector = new Collector();

        public readonly IPSSourceFilter Head;

        /// <param name="part">The driver's folder number: graphs/NNN.xml.</param>
        /// <param name="skip_network">The element's root is the network source: the chain starts at its Destination.</param>
        public Chain(string part, bool skip_network = true, Action<IPSSourceFilter> configure = null)
        {
            var element = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "graphs", part + ".xml")).Root;
            if (skip_network)
                element = element.Element("Destination").Element("PSObject");
            Head = (IPSSourceFilter)PSObject.CreateFromConfig(element);
            if (configure != null)
                configure(Head);

            IPSSourceFilter end = Head;
            while (end.Destination is IPSSourceFilter)
                end = (IPSSourceFilter)end.Destination;
            end.Destination = f_collector;
            Head.Start();
        }

        public void Push(object data, PSChannelIdent ident = null, bool? save = null)
        {
            ((IPSDestinationFilter)Head).PushData(new PSData(data, ident, save));
        }

        public List<PSData> Output
        {
            get { lock (f_collector.Data) return f_collector.Data.ToList(); }
        }

        public List<PSDBTransaction> Transactions
        {
            get { return Output.Select(i => i.Data).OfType<PSDBTransaction>().ToList(); }
        }

        public void Dispose()
        {
            Head.Stop();
        }
    }
}
