using System;
using System.Linq;
using PSCOMSource;
using PSSDB;
using PSServerIntrf;
using Xunit;

namespace PSDrivers.Tests
{
    public class CASTests : IClassFixture<DriverDatabase>
    {
        /// <summary>
        /// The scale's printout as the COM source hands it on (the text read from the port, with its channel):
        /// net, tare and gross become a weighing of cash 1; a printout with bare LF line ends is no weighing and
        /// passes on unchanged. Mono cannot open a serial port (nor a pseudo-terminal as one), so the text goes
        /// straight to the transformer the COM source feeds.
        /// </summary>
        [Fact]
        public void PrintoutBecomesWeighing()
        {
            var sink = new Sink();
            var com = (PSCOM)sink.Load("GraphElement.xml");
            var cas = (IPSTransformFilter)com.Destination;
            var start = DateTime.Now;
            cas.Start();
            try
            {
                cas.PushData(new PSData("FR\"FORM4\"\n?\n  1.250\n  0.050\n  1.300\nkg\n1", com.ChannelIdent));
                cas.PushData(new PSData("FR\"FORM4\"\r\n?\r\n  1.250\r\n  0.050\r\n  1.300\r\nkg\r\n1", com.ChannelIdent));
            }
            finally
            {
                cas.Stop();
            }

            Assert.Equal(2, sink.Data.Count);
            Assert.IsType<string>(sink.Data[0].Data);
            var t = (PSDBTransaction)sink.Data[1].Data;
            Assert.Equal(OperType.Взвешивание, t.OperType);
            Assert.Equal(1, t.CashNo);
            Assert.InRange(t.Date, start, DateTime.Now);
            Assert.Equal(1.250m, t.WeightNetto);
            Assert.Equal(0.050m, t.WeightTara);
            Assert.Equal(1.300m, t.WeightTotal);
        }
    }
}
