using System;
using System.Linq;
using System.Text;
using PSSDB;
using Xunit;

namespace PSDrivers.Tests
{
    public class CALMEZOTests : IClassFixture<DriverDatabase>
    {
        static byte[] Record(string text) { return Encoding.GetEncoding(866).GetBytes(text); }

        /// <summary>
        /// G2X5 NQ records by UDP: shift opening and a sale; a document cancel (2022) that carries an error code is
        /// refused, the error being handled among the events.
        /// </summary>
        [Fact]
        public void UdpRecordsBecomeTransactions()
        {
            var t = new Sink().ReceiveUdp(2,
                Record("G2;1;1001;Maker;Model;\"Shop\";5;15012024103000000;12;\"Ivanov\";1;0"),
                Record("G2;1;2022;Maker;Model;\"Shop\";5;15012024103030000;12;\"Ivanov\";1;1;D1;101;5;1;643;111.00;0;7"),
                Record("G2;1;2002;Maker;Штрих-М;\"Shop\";5;15012024103100000;12;\"Ivanov\";1;1;D1;101;1;4600000000001;777;\"Milk\";55.50;2;111.00;643;111.00;3;0;;0;0;0;0;0"));
            Assert.Equal(new[] { OperType.АвторизацияПользователя, OperType.ДобавлениеТовараВДокумент }, t.Select(i => i.OperType).ToArray());
            Assert.All(t, i => Assert.Equal(5, i.CashNo));
            Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
            Assert.Equal("12", t[0].Cashier.TypedKey);
            Assert.Equal("Ivanov", t[0].CashierName);

            Assert.Equal(new DateTime(2024, 1, 15, 10, 31, 0), t[1].Date);
            Assert.Equal("D1", t[1].DocumentNumber);
            Assert.Equal("777", t[1].Good.TypedKey);
            Assert.Equal(55.50m, t[1].Price);
            Assert.Equal(2m, t[1].Quantity);
            Assert.Equal(PSDBInputKind.Scanner, t[1].InputKind);
            Assert.Equal((int)PSDBModelType.Shtrih, t[1]._ModelType.TypedKey);
            // The cancel was read and dropped for its error code, not for a fault in the record.
            Assert.False(DriverDatabase.Logged("Ошибка анализа"));
        }

        /// <summary>
        /// A float field holding "null" is a missing value, as in the other field types.
        /// </summary>
        [Fact]
        public void NullFloatIsAMissingValue()
        {
            var t = new Sink().ReceiveUdp(1,
                Record("G2;1;2002;Maker;Model;\"Shop\";6;15012024103100000;12;\"Ivanov\";1;1;D2;102;1;4600000000001;778;\"Milk\";null;2;111.00;643;111.00;3;0;;0;0;0;0;0"));
            Assert.Equal("778", t.Single().Good.TypedKey);
            Assert.Null(t.Single().Price);
            Assert.Equal(2m, t.Single().Quantity);
        }
    }
}
