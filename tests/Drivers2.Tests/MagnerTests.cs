using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MagnerSN;
using PSSDB;
using Xunit;

namespace Drivers2.Tests
{
    [Collection("Drivers")]
    public class MagnerTests
    {
        /// <summary>
        /// A counted batch as the counter writes it: a header with the machine's ID at 106 (its last four digits are
        /// the cash), then one record per note, split by 0E 01 00 / 0E 02 00: nominal at 0, currency at 30, series at 38
        /// (for roubles two letters coded from 1251 less 176), number at 42.
        /// </summary>
        static string Note(string nominal, string currency, string series, string number)
        {
            return nominal.PadRight(30) + currency.PadRight(8) + series + number.PadRight(60);
        }

        /// <summary>
        /// The source reads the day folder of the newest date: a valid file gives the batch and its notes and is
        /// deleted; an unreadable one stays and gives nothing.
        /// </summary>
        [Fact]
        public void SerialNumberFileBecomesBatchAndNoteTransactions()
        {
            var root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "magner_" + Guid.NewGuid().ToString("N"));
            var day = Directory.CreateDirectory(Path.Combine(root, "20240115")).FullName;
            var valid = Path.Combine(day, "A_20240115_103000.SNI");
            var bad = Path.Combine(day, "B_20240115_103100.SNI");
            File.WriteAllText(valid, new string('H', 106) + "ID 000000000001205 " + new string('H', 20)
                + "\x0E\x01\x00" + Note("1000", "RUB", "\x10 \x11 ", "1234567")
                + "\x0E\x02\x00" + Note("100", "USD", "AB  ", "7654321"));
            File.WriteAllText(bad, "short");

            using (var chain = new Chain("029", false, i => ((MagnerSource)i).RootDir = root))
            {
                var watch = Stopwatch.StartNew();
                while (chain.Transactions.Count < 3 && watch.Elapsed < TimeSpan.FromSeconds(20))
                    Thread.Sleep(100);

                var t = chain.Transactions;
                Assert.Equal(new[] { OperType.ВнесениеДенегВКассу, OperType.Сообщение, OperType.Сообщение }, t.Select(i => i.OperType).ToArray());
                Assert.All(t, i => Assert.Equal(1205, i.CashNo));
                Assert.Equal("20240115103000", t[0].DocumentNumber);
                Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
                Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0, 2), t[2].Date);
                Assert.Equal(1000m, t[1].Total);
                Assert.Equal("АБ1234567", t[1].Text);
                Assert.Equal(PSDBCurrencyType.RUR, t[1].Currency);
                Assert.Equal(100m, t[2].Total);
                Assert.Equal("AB7654321", t[2].Text);
                Assert.Equal(840, t[2]._Currency.TypedKey);
                Assert.False(File.Exists(valid));
                Assert.True(File.Exists(bad));
            }
            Directory.Delete(root, true);
        }

        /// <summary>
        /// A machine ID of one digit: the batch and its note are sent once and the file is deleted.
        /// </summary>
        [Fact]
        public void ShortMachineIdIsSentOnce()
        {
            var root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "magner_" + Guid.NewGuid().ToString("N"));
            var file = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "20240115")).FullName, "A_20240115_103000.SNI");
            File.WriteAllText(file, new string('H', 106) + "ID 5".PadRight(19) + new string('H', 20)
                + "\x0E\x01\x00" + Note("100", "USD", "AB  ", "7654321"));

            using (var chain = new Chain("029", false, i => ((MagnerSource)i).RootDir = root))
            {
                var watch = Stopwatch.StartNew();
                while (File.Exists(file) && watch.Elapsed < TimeSpan.FromSeconds(20))
                    Thread.Sleep(100);
                Thread.Sleep(500);

                var t = chain.Transactions;
                Assert.Equal(new[] { OperType.ВнесениеДенегВКассу, OperType.Сообщение }, t.Select(i => i.OperType).ToArray());
                Assert.All(t, i => Assert.Equal(5, i.CashNo));
            }
            Directory.Delete(root, true);
        }
    }
}
