/*
 * Pipes text through the legacy driver filter and checks the packets it turns that text into. A
 * test-only source filter pushes UTF-8 text tagged with a channel number. PSOldDriver sits between
 * that source and a collector that stores each PSData it receives, and PSFilter.Connect links the
 * three before the source starts. The test reads the collected data as PSPacket values and checks
 * event, source, date and field values in arrival order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OldPSServerSupport;
using PSBase;
using PSServerBase;
using PSServerIntrf;
using Xunit;

namespace OldPSServerSupport.Tests
{
    public class PSOldDriverTests
    {
        sealed class Source : PSSourceFilter
        {
            public Source() : base("S") { }
            /// <summary>
            /// The PSSourceIDIdent carries the channel number, which is how the driver tells
            /// channel 1's text from channel 2's.
            /// </summary>
            public void Push(int channel, string text) { SendData(new PSData(Encoding.UTF8.GetBytes(text), new PSSourceIDIdent(channel, this, null), null)); }
            protected override void FilterStart() { }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { }
        }

        sealed class Collector : PSDestinationFilter
        {
            public readonly List<PSData> Data = new List<PSData>();
            public Collector() : base("D") { }
            protected override void InternalPushData(PSData data) { lock (Data) Data.Add(data); }
            protected override void StartChildren() { }
            protected override void FilterStart() { }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { }
        }

        [Fact]
        public void DriverPacketsBecomePSPacketsPerChannel()
        {
            var source = new Source();
            // Driver gives the line driver's type by assembly-qualified name. EventField,
            // SourceField and DateField name the keys ("ev", "cash", "dt") whose values become
            // each packet's event, source and date.
            var driver = new PSOldDriver { Driver = "OldPSDriver.TextLineDriver, OldPSDriver", EventField = "ev", SourceField = "cash", DateField = "dt" };
            var collector = new Collector();
            PSFilter.Connect(source, driver, collector);
            source.Start();
            try
            {
                // Channel 1's line comes in two pieces with channel 2's line between them: each
                // channel has a driver of its own.
                source.Push(1, "ev=5;cash=3;dt=2024-01-02 10:00:00;sum=12.5\nev=6;ca");
                source.Push(2, "ev=7;cash=4;dt=2024-01-02 10:00:01\n");
                source.Push(1, "sh=3;dt=2024-01-02 10:00:02\n");
            }
            finally
            {
                // Stop sits in finally so the source is halted even when a push throws.
                source.Stop();
            }

            var packets = collector.Data.Select(i => (PSPacket)i.Data).ToArray();
            // The order is 5, 7, 6 because channel 1's second line ("ev=6;ca" + "sh=3;…") is only
            // complete after the third push, so channel 2's line comes out first.
            Assert.Equal(new[] { 5, 7, 6 }, packets.Select(i => i.Event));
            Assert.Equal(new[] { 3, 4, 3 }, packets.Select(i => i.SouceID));
            Assert.Equal(new DateTime(2024, 1, 2, 10, 0, 2), packets[2].DateTime);
            // The line's extra key "sum" is read back under "SUM".
            Assert.Equal("12.5", packets[0]["SUM"].Value);
            Assert.Equal(new[] { 3, 4, 3 }, collector.Data.Select(i => ((PSSourceIDIdent)i.ChannelIdent).SourceID));
        }
    }
}
