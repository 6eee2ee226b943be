/*
 * Checks that filter chains carry data from source to collector and stop in order. Chains built
 * from an XML config (a source, the Upper transform and the Collector) carry file, TCP and UDP
 * input to the collector. Hand-connected chains start and stop in a fixed order. Chain nests each
 * filter's element in the previous one's Destination, so a test walks Destination from the source
 * to reach the Collector it asserts on. Network tests pick a free port, start the source, block in
 * Collector.WaitFor until data arrives, stop the source and only then assert.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using PSBase;
using PSFileSource;
using PSNetFilters;
using PSServerIntrf;
using Xunit;

namespace PSServerBase.Tests
{
    public class FilterTests
    {
        // The chain as the server's config holds it: each filter's Destination nested in it.
        private static XElement Chain(System.Type source, string fields)
        {
            return XElement.Parse(string.Format(
                "<PSObject assembly='{0}' type='{1}'>{2}<Destination><PSObject type='{3}'>" +
                "<Destination><PSObject type='{4}' /></Destination></PSObject></Destination></PSObject>",
                source.Assembly.Location, source.FullName, fields,
                typeof(Upper).AssemblyQualifiedName, typeof(Collector).AssemblyQualifiedName));
        }

        [Fact]
        public void FileSourceChainFromConfig_CarriesLinesThroughTheTransform()
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "a1", "b2" });
            var source = (FileSource)PSObject.CreateFromConfig(
                Chain(typeof(FileSource), "<FileName>" + file + "</FileName><Delay>0</Delay>"));
            var collector = (Collector)((Upper)source.Destination).Destination;

            source.Start();
            // WaitFor returns false once a 10-second wait passes with fewer than two items, so the
            // test fails here rather than asserting on partial data.
            Assert.True(collector.WaitFor(2));
            source.Stop();
            File.Delete(file);

            Assert.Equal(new[] { "A1", "B2" }, collector.Data.Select(i => (string)i.Data));
            Assert.IsType<FileSourceIdent>(collector.Data[0].ChannelIdent);
            // Only the source was stopped, yet the collector is Stopped: the stop travels down the
            // chain.
            Assert.Equal(PSFilterState.Stopped, collector.State);
        }

        [Fact]
        public void TcpChainFromConfig_DeclinedBytesPassUnchanged()
        {
            // Binding to port 0 lets the system choose a free port, and the probe is released so
            // the TCP source can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var tcp = (TCP)PSObject.CreateFromConfig(Chain(typeof(TCP), "<Port>" + port + "</Port>"));
            var collector = (Collector)((Upper)tcp.Destination).Destination;

            tcp.Start();
            using (var client = new TcpClient("127.0.0.1", port))
            {
                // Bytes are not a string, so Upper declines them; the assertions expect the same
                // bytes to reach the collector untransformed.
                client.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
                Assert.True(collector.WaitFor(1));
            }
            tcp.Stop();

            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])collector.Data[0].Data);
            Assert.Equal(IPAddress.Loopback, ((IPAddressIdent)collector.Data[0].ChannelIdent).Address);
        }

        [Fact]
        public void UdpChainFromConfig_KeepsReceivingAfterAnEmptyDatagram()
        {
            var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            probe.Close();
            var udp = (UDP)PSObject.CreateFromConfig(Chain(typeof(UDP), "<Port>" + port + "</Port>"));
            var collector = (Collector)((Upper)udp.Destination).Destination;

            udp.Start();
            using (var client = new UdpClient())
            {
                // The empty datagram is sent first, yet the first item collected must be the three
                // bytes, so receiving has to go on past it.
                client.Send(new byte[0], 0, "127.0.0.1", port);
                client.Send(new byte[] { 1, 2, 3 }, 3, "127.0.0.1", port);
                Assert.True(collector.WaitFor(1));
            }
            udp.Stop();

            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])collector.Data[0].Data);
        }

        [Fact]
        public void SharedChain_StartsOnce_StopsFromTheSourceDown()
        {
            var s1 = new Source("S1");
            var s2 = new Source("S2");
            var upper = new Upper();
            var collector = new Collector();
            // All four filters write to the collector's list, so one log shows the order across
            // them.
            var log = s1.Events = s2.Events = upper.Events = collector.Events;
            PSFilter.Connect(s1, upper, collector);
            s2.Destination = upper;

            s1.Start();
            s2.Start();
            // Starting runs destination first, then transform, then source; S2's start logs only
            // itself because the part it shares is already running.
            Assert.Equal(new[] { "start D", "start T", "start S1", "start S2" }, log);

            var data = new PSData(5, null);
            s1.Push(data);
            Assert.Same(data, collector.Data.Single());

            log.Clear();
            s1.Stop();
            // Stop goes in two passes from S1 downward, asking every filter first and then
            // stopping each, although S2 still points at Upper.
            Assert.Equal(new[] { "ask S1", "ask T", "ask D", "stop S1", "stop T", "stop D" }, log);

            // The chain is stopped under S2: its data is dropped.
            s2.Push(new PSData(6, null));
            Assert.Single(collector.Data);
        }

        [Fact]
        public void ContextDistributor_KeepsOneContextPerChannel_DropsItWhenDead()
        {
            var counter = new Counter();
            var collector = new Collector();
            PSFilter.Connect(counter, collector);
            counter.Start();

            // Channels 1, 2, 1 give "1:1", "2:1", "1:2": each channel has its own context and
            // count.
            foreach (var cash in new[] { 1, 2, 1 })
                counter.PushData(new PSData("x", new PSSourceIDIdent(cash, null)));
            // This kills channel 1's context and forwards the notice to the collector. The next
            // data on channel 1 gets a fresh context whose count restarts, hence "1:1" again.
            counter.NotifyContextDead(new PSSourceIDIdent(1, null));
            counter.PushData(new PSData("x", new PSSourceIDIdent(1, null)));
            counter.Stop();

            Assert.Equal(new[] { "1:1", "2:1", "1:2", "1:1" }, collector.Data.Select(i => (string)i.Data));
            Assert.Equal(new[] { "start CC1", "start CC2", "stop CC1", "start CC1" }, counter.Events.Take(4));
            // Stop ends the two live contexts in no fixed order, so these events are sorted before
            // comparing.
            Assert.Equal(new[] { "stop CC1", "stop CC2" }, counter.Events.Skip(4).OrderBy(i => i));
            Assert.Equal(1, ((PSSourceIDIdent)collector.Dead.Single()).SourceID);
        }
    }
}
