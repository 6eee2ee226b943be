using System;
using System.Linq;
using System.Text;
using PSSDB;
using Xunit;

namespace PSDrivers.Tests
{
    public class ObnoRaTests : IClassFixture<DriverDatabase>
    {
        static byte[] Record(string text) { return Encoding.GetEncoding(866).GetBytes(text); }

        /// <summary>
        /// G2 v5 records by UDP through 024's NQ transformer: shift opening and a sale; a record whose string field
        /// is not quoted is refused.
        /// </summary>
        [Fact]
        public void UdpRecordsBecomeTransactions()
        {
            var t = new Sink().ReceiveUdp(2,
                Record("G2;1;1001;Maker;Model;Shop;5;15012024102900000;12;\"Ivanov\";1;0*"),
                Record("G2;1;1001;Maker;Model;\"Shop\";5;15012024103000000;12;\"Ivanov|\";1;0*"),
                Record("G2;1;2002;Maker;Model;\"Shop\";5;15012024103100000;12;\"Ivanov\";1;1;D1;101;1;4600000000001;777;\"Milk\";55.50;2;111.00;643;111.00;;;;;;0*"));
            Assert.Equal(new[] { OperType.АвторизацияПользователя, OperType.ДобавлениеТовараВДокумент }, t.Select(i => i.OperType).ToArray());
            Assert.All(t, i => Assert.Equal(5, i.CashNo));
            Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
            Assert.Equal("12", t[0].Cashier.TypedKey);
            // The cashier's name comes cleaned of "|".
            Assert.Equal("Ivanov", t[0].CashierName);

            Assert.Equal(new DateTime(2024, 1, 15, 10, 31, 0), t[1].Date);
            Assert.Equal("D1", t[1].DocumentNumber);
            Assert.Equal("777", t[1].Good.TypedKey);
            Assert.Equal(55.50m, t[1].Price);
            Assert.Equal(2m, t[1].Quantity);
            Assert.Equal(111m, t[1].Total);

            Assert.True(DriverDatabase.Logged("Ошибка анализа поля RetailerName"));
        }

        /// <summary>
        /// A float field holding "null" is a missing value; an integer field holding bad text refuses the record.
        /// </summary>
        [Fact]
        public void NullFloatIsMissingAndBadIntegerRefusesTheRecord()
        {
            var t = new Sink().ReceiveUdp(2,
                Record("G2;1;2002;Maker;Model;\"Shop\";6;15012024103100000;12;\"Ivanov\";1;1;D2;102;1;4600000000001;P0;\"Milk\";null;2;111.00;643;111.00;;;;;;0*"),
                Record("G2;1;2002;Maker;Model;\"Shop\";6;15012024103200000;12;\"Ivanov\";1;1;D2;102;1x;4600000000001;P1;\"Milk\";55.50;2;111.00;643;111.00;;;;;;0*"),
                Record("G2;1;2002;Maker;Model;\"Shop\";6;15012024103300000;12;\"Ivanov\";1;1;D2;102;3;4600000000001;P2;\"Milk\";55.50;2;111.00;643;111.00;;;;;;0*"));
            Assert.Equal(new[] { "P0", "P2" }, t.Select(i => i.Good.TypedKey).ToArray());
            Assert.Null(t[0].Price);
            Assert.Equal(2m, t[0].Quantity);
            Assert.True(DriverDatabase.Logged("Ошибка анализа поля GoodsPosID (\"1x\")"));
        }
    }
}
