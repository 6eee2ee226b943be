using System;
using System.Linq;
using System.Text;
using PSNetFilters;
using PSSDB;
using Xunit;

namespace PSDrivers.Tests
{
    public class SeltaroTests : IClassFixture<DriverDatabase>
    {
        /// <summary>
        /// A journal line of till 1: the 16-character prefix (till, time stamp, status, kind, row) and the text,
        /// NUL-padded to 115 bytes.
        /// </summary>
        static byte[] Line(char kind, string text, char row = ' ')
        {
            var line = new byte[115];
            Encoding.GetEncoding(28595).GetBytes("00124011510300" + kind + row + text).CopyTo(line, 0);
            return line;
        }

        /// <summary>
        /// Journal lines by UDP: cashier login, document start (its header names the cashier) and total; a datagram
        /// shorter than a line is refused.
        /// </summary>
        [Fact]
        public void JournalLinesBecomeTransactions()
        {
            var sink = new Sink();
            var udp = (UDP)sink.Load("GraphElement.xml");
            udp.Port = Sink.FreePort();
            var start = DateTime.Now;
            udp.Start();
            try
            {
                Sink.SendUdp(udp.Port, Line('P', "T O T A L   1.00").Take(50).ToArray(),
                    Line('P', "ANMELDUNG MIT 45").Concat(Line('P', "1 **12* 45 IVANOV 1021 15.01.2024"))
                        .Concat(Line('P', "T O T A L   123.45")).ToArray());
                Assert.True(sink.WaitFor(3), DriverDatabase.Text);
            }
            finally
            {
                udp.Stop();
            }

            var t = sink.Transactions.ToArray();
            Assert.Equal(new[] { OperType.АвторизацияПользователя, OperType.НачалоДокумента, OperType.Итог }, t.Select(i => i.OperType).ToArray());
            Assert.All(t, i => Assert.Equal(1, i.CashNo));
            Assert.All(t, i => Assert.InRange(i.Date, start.AddSeconds(-1), DateTime.Now));
            Assert.Equal("6666", t[0].Cashier.TypedKey);
            Assert.Equal("1021", t[1].DocumentNumber);
            Assert.Equal(PSDBDocumentType.Sale, t[1].DocumentType);
            Assert.Equal("45", t[1].Cashier.TypedKey);
            Assert.Equal("Кассир IVANOV", t[1].CashierName);
            Assert.Equal(123.45m, t[2].TotalDoc);
            Assert.Equal("45", t[2].Cashier.TypedKey);

            Assert.True(DriverDatabase.Logged("В буфере осталось менее 115 байт."));
        }

        /// <summary>
        /// A scanned sale of 2, a typed-in sale and a rounding line "... *": each sale keeps its own code, the name
        /// stops before the quantity, and the rounding becomes a position discount.
        /// </summary>
        [Fact]
        public void SalesAndRoundingDiscount()
        {
            var t = new Sink().ReceiveUdp(4, Line('S', "4006381333931").Concat(Line('P', "MILK 1L 2 B 1.98"))
                .Concat(Line('D', "MILK 1L", '2')).Concat(Line('P', "BREAD B 0.50")).Concat(Line('D', "BREAD", '2'))
                .Concat(Line('P', "ОКРУГЛЕНИЕ -0.02 *")).Concat(Line('P', "T O T A L   2.46")).ToArray());

            Assert.Equal(new[] { OperType.ДобавлениеТовараВДокумент, OperType.ДобавлениеТовараВДокумент, OperType.НазначениеСкидкиНаТовар, OperType.Итог }, t.Select(i => i.OperType).ToArray());
            Assert.Equal("4006381333931", t[0].Good.TypedKey);
            Assert.Equal("MILK 1L", t[0].Name);
            Assert.Equal(2m, t[0].Quantity);
            Assert.Equal(0.99m, t[0].Price);
            Assert.Equal("BREAD", t[1].Good.TypedKey);
            Assert.Equal(-0.02m, t[2].Discount);
        }
    }
}
