/*
 * Sends three BARS text lines, encoded in code page 1251, to the driver over UDP, then checks the
 * transactions it produces and the message it logs for the malformed line.
 */
using System;
using System.Linq;
using System.Text;
using PSSDB;
using Xunit;

namespace PSDrivers.Tests
{
    public class BarsTests : IClassFixture<DriverDatabase>
    {
        static byte[] Line(string text) { return Encoding.GetEncoding(1251).GetBytes(text); }

        /// <summary>
        /// BARS lines by UDP: a login, and a payment split by kind into cash and card; a line with a field too many is
        /// refused.
        /// </summary>
        [Fact]
        public void UdpLinesBecomeTransactions()
        {
            // The two 1001 lines differ only by a trailing field: one gives the login, the other
            // gives the logged field-count message. In the 1005 line, 7 is read as the shift, 101
            // as the document number, 100.00 and 50.00 as the cash and card parts, and 150.00 as
            // the document total.
            var t = new Sink().ReceiveUdp(3,
                Line("#BARS;1001;2024-01-15 10:30:00.000;5;12;Иванов;3;99"),
                Line("#BARS;1001;2024-01-15 10:30:00.000;5;12;Иванов;3"),
                Line("#BARS;1005;2024-01-15 10:31:00.000;5;12;Иванов;3;7;101;555;100.00;50.00;0;0;150.00;;;"));
            Assert.Equal(3, t.Length);
            Assert.Equal(OperType.АвторизацияПользователя, t[0].OperType);
            Assert.Equal(5, t[0].CashNo);
            Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
            Assert.Equal("12", t[0].Cashier.TypedKey);
            Assert.Equal("Иванов", t[0].CashierName);

            Assert.All(t.Skip(1), i => Assert.Equal(OperType.ОплатаВыплата, i.OperType));
            Assert.Equal(new[] { PSDBPayType.Cash, PSDBPayType.Card }, t.Skip(1).Select(i => i.PayType).ToArray());
            Assert.Equal(new decimal?[] { 100m, 50m }, t.Skip(1).Select(i => i.Payment).ToArray());
            Assert.Equal(150m, t[2].TotalDoc);
            Assert.Equal("101", t[2].DocumentNumber);
            Assert.Equal(7, t[2].ShiftNumber);

            Assert.True(DriverDatabase.Logged("Несоответствие количества полей в пакете для события 1001."));
        }
    }
}
