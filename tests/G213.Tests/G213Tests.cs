/*
 * Tests that G2 v13 records, encoded in code page 866 and received by UDP through the harness's
 * Sink, become transactions. Each record is a semicolon-separated event ending in "*OK". The first
 * field after G2 is the event number (1001, 2002), and a record whose field count does not fit its
 * event is refused and logged.
 */
using System;
using System.Linq;
using System.Text;
using PSSDB;
using Xunit;

namespace PSDrivers.Tests
{
    /// <summary>
    /// The class fixture gives both tests the harness's shared driver database.
    /// </summary>
    public class G213Tests : IClassFixture<DriverDatabase>
    {
        static byte[] Record(string text) { return Encoding.GetEncoding(866).GetBytes(text); }

        /// <summary>
        /// G2 v13 records by UDP: shift opening and a sale; a record with a field too many is refused.
        /// </summary>
        [Fact]
        public void UdpRecordsBecomeTransactions()
        {
            // The first record has one field more than the second, otherwise identical 1001
            // record, and is the one refused; so two transactions come from three records.
            var t = new Sink().ReceiveUdp(2,
                Record("G2;1001;Maker;Model;\"Shop\";5;15012024103000000;12;\"Ivanov\";1;0*OK;0"),
                Record("G2;1001;Maker;Model;\"Shop\";5;15012024103000000;12;\"Ivanov\";1;0*OK"),
                Record("G2;2002;Maker;Model;\"Shop\";5;15012024103100000;12;\"Ivanov\";1;1;101;1;4600000000001;777;\"Milk &31L\";55.50;2;111.00;111.00;1;0;;0;0;0*OK"));
            Assert.Equal(2, t.Length);
            Assert.Equal(OperType.АвторизацияПользователя, t[0].OperType);
            Assert.Equal(5, t[0].CashNo);
            // The time field 15012024103000000 reads as day 15, month 01, year 2024, 10:30:00,
            // with three trailing zero digits.
            Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
            Assert.Equal("12", t[0].Cashier.TypedKey);
            Assert.Equal("Ivanov", t[0].CashierName);
            Assert.Equal(PSDBCashierType.Cashier, t[0].CashierType);

            Assert.Equal(OperType.ДобавлениеТовараВДокумент, t[1].OperType);
            Assert.Equal(new DateTime(2024, 1, 15, 10, 31, 0), t[1].Date);
            Assert.Equal(PSDBDocumentType.Sale, t[1].DocumentType);
            Assert.Equal("101", t[1].DocumentNumber);
            Assert.Equal("777", t[1].Good.TypedKey);
            // The expected name drops the "&3" sequence that the record's quoted name holds.
            Assert.Equal("Milk 1L", t[1].Name);
            Assert.Equal(55.50m, t[1].Price);
            Assert.Equal(2m, t[1].Quantity);
            Assert.Equal(111m, t[1].Total);
            Assert.Equal(PSDBInputKind.Scanner, t[1].InputKind);

            // The refused 1001 record leaves this entry in the database log.
            Assert.True(DriverDatabase.Logged("Несоответствие количества полей в пакете для события 1001."));
        }

        /// <summary>
        /// A float field holding "null" is a missing value, as in the other field types.
        /// </summary>
        [Fact]
        public void NullFloatIsAMissingValue()
        {
            var t = new Sink().ReceiveUdp(1,
                Record("G2;2002;Maker;Model;\"Shop\";6;15012024103100000;12;\"Ivanov\";1;1;102;1;4600000000001;778;\"Milk\";null;2;111.00;111.00;1;0;;0;0;0*OK"));
            Assert.Equal("778", t.Single().Good.TypedKey);
            // The price field holds null, so Price stays null while the quantity 2 is still read.
            Assert.Null(t.Single().Price);
            Assert.Equal(2m, t.Single().Quantity);
        }
    }
}
