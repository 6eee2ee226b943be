using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PSDrivers.Tests;
using PSSDB;
using PSServerIntrf;
using Xunit;

namespace Drivers2.Tests
{
    /// <summary>
    /// The drivers share the harness's database of this run (POS object 1, the opers; the test folder is the working
    /// folder, as the graph names the drivers by file).
    /// </summary>
    [CollectionDefinition("Drivers")]
    public sealed class DriversCollection : ICollectionFixture<DriverDatabase>
    {
    }

    /// <summary>
    /// The driver's chain made from its graph element (the part after the network source, which the test stands in
    /// for), its open end joined to the harness's sink, started.
    /// </summary>
    public sealed class Chain : IDisposable
    {
        readonly Sink f_sink = new Sink();

        public readonly IPSSourceFilter Head;

        /// <param name="part">The driver's folder number: graphs/NNN.xml.</param>
        /// <param name="skip_network">The element's root is the network source: the chain starts at its Destination.</param>
        public Chain(string part, bool skip_network = true, Action<IPSSourceFilter> configure = null)
        {
            var element = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "graphs", part + ".xml")).Root;
            if (skip_network)
                element = element.Element("Destination").Element("PSObject");
            Head = f_sink.Load(element);
            if (configure != null)
                configure(Head);
            Head.Start();
        }

        public void Push(object data, PSChannelIdent ident = null, bool? save = null)
        {
            ((IPSDestinationFilter)Head).PushData(new PSData(data, ident, save));
        }

        public List<PSData> Output
        {
            get { lock (f_sink.Data) return f_sink.Data.ToList(); }
        }

        public List<PSDBTransaction> Transactions
        {
            get { return f_sink.Transactions.ToList(); }
        }

        public void Dispose()
        {
            Head.Stop();
        }
    }
}
