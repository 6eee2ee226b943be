/*
 * One RunningServer is shared by every test of the partial ServerTests class through xUnit's class
 * fixture, and it is disposed after the last of them. Some tests feed the server through its TCP
 * port or its PacketSource and then poll the database with WaitFor until the rows appear. Others
 * build single filters on their own (the DB writer, the date corrector, the operation generator),
 * connect them to a Collector and check what passes through. All of them share the static database
 * of PSStatic and PSServerConfig.Current, so a test that changes a setting puts it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using TORDENO.DataModel;
using Xunit;

namespace PSServer3.Tests
{
    public partial class ServerTests : IClassFixture<RunningServer>
    {
        private readonly RunningServer f_server;

        /// <summary>
        /// xUnit passes in the same fixture instance for every test of the class.
        /// </summary>
        public ServerTests(RunningServer server)
        {
            f_server = server;
        }

        [Fact]
        public void TextLinesByTcp_BecomeTransactionsOfTheCash()
        {
            using (var client = new TcpClient("127.0.0.1", f_server.Port))
            {
                // Encoding.Default is the system's ANSI code page; each line ends with a newline.
                var bytes = Encoding.Default.GetBytes("Milk 1.00\nTax 0\n@Total\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
            }

            // Waits until cash 1 has at least five rows, sorted by date.
            var rows = RunningServer.WaitFor(db => db.Transactions.Select().Where(i => i.CashNo == 1).OrderBy(i => i.Date).ToArray(), 5);

            // Three input lines give five rows: the line that starts with @ becomes a blank line,
            // a rule of = signs and its text with a space in place of the @.
            Assert.Equal(new[] { "Milk 1.00", "Tax 0", Environment.NewLine, "======================================", " Total" },
                rows.Select(i => i.Text));
            Assert.All(rows, i => Assert.Equal(OperType.ПечатьСтроки, i.OperType));
            Assert.All(rows, i => Assert.Equal(1, i.Cash.TypedRecord.Code));
        }

        [Fact]
        public void ReceiptsOfTwoCashes_AreKeptApartAndBecomeClosedDocuments()
        {
            var source = f_server.Packets;
            // Cash 2, receipt A: events 1, 2, 9 and 3; cash 3, receipt B: events 1, 2 and 3; cash
            // 4 sends only a queue state.
            source.Push(1, 2, "A");
            source.Push(1, 3, "B");
            source.Push(2, 2, "A", "G1", 2, 99);
            source.Push(9, 2, "A");
            source.Push(5, 4, null);
            source.Push(2, 3, "B", "G2", 1);
            source.Push(3, 3, "B", sum: 30);
            source.Push(3, 2, "A", sum: 20);

            // Waits for two closed documents, sorted by number so that A comes before B.
            var docs = RunningServer.WaitFor(db => db.Documents.Select().Where(i => i.IsClosed).OrderBy(i => i.Number).ToArray(), 2);
            // CashNo 1 is left out because those rows come from the TCP text test.
            var trans = RunningServer.WaitFor(db => db.Transactions.Select().Where(i => i.CashNo != 1).ToArray(), 6);

            Assert.Equal(new[] { "A", "B" }, docs.Select(i => i.Number));
            Assert.Equal(new[] { 2, 3 }, docs.Select(i => i.Cash.TypedRecord.Code));
            // Each total is the sum carried by its closing event: 20 for A and 30 for B.
            Assert.Equal(new decimal?[] { 20, 30 }, docs.Select(i => i.Total));
            Assert.All(docs, i => Assert.Equal(PSDBDocumentType.Sale, i.Type));
            Assert.All(docs, i => Assert.Equal(3, i.TransactionCount));
            // One position, since each receipt sells a single good.
            Assert.All(docs, i => Assert.Equal(1, i.PositionCount));
            foreach (var doc in docs)
                Assert.Equal(3, trans.Count(i => doc.ID.Equals(i.Document.Key) && i.DocumentNumber == doc.Number));
            // The unmapped event 9 is dropped and the queue state (not to save) is not written.
            Assert.Equal(6, trans.Length);
            // The sum maps for the closing event only.
            Assert.Null(trans.Single(i => i.Good.TypedKey == "G1").TotalDoc);
        }

        [Fact]
        public void Start_OverViolationsOfTheSystemUser_KeepsTheSystemUser()
        {
            var db = PSStatic.GetDatabase(false);

            // These violations were stored for the system user before the server started.
            Assert.Contains(db.Violations.Select().ToArray(), i => i.User.TypedKey == PSDBUser.SYSTEM_UUID);
            // The system user is still present after start, with the login the server gives it.
            Assert.Equal("Система", db.Users.Select(i => i.ID == PSDBUser.SYSTEM_UUID).Single().Login);
        }

        private sealed class Update : RecordUpdate
        {
            /// <summary>
            /// Count and both events are static, so every Update instance in the process shares
            /// them.
            /// </summary>
            public static int Count;
            public static readonly ManualResetEvent Entered = new ManualResetEvent(false);
            public static readonly ManualResetEvent Release = new ManualResetEvent(false);
            private readonly bool f_block;

            public Update(bool block) : base(26, PSStatic.GetDatabase(false).Opers.Defination)
            {
                f_block = block;
            }

            protected override bool UpdateRecord(TORDENO.DataModel.Record record)
            {
                // The blocking instance holds the writer's thread until Release is set, so later
                // pushes pile up in the queue.
                if (f_block)
                {
                    Entered.Set();
                    Release.WaitOne();
                }
                else
                    Interlocked.Increment(ref Count);
                return false;
            }
        }

        [Fact]
        public void DBWriter_DropsWhatComesOverItsQueueLimit()
        {
            // The queue limit is 2.
            var writer = new PSDBWriter { MaxQueueCount = 2 };
            writer.Start();
            // After Start the limit can no longer be changed.
            Assert.Throws<PSObjectException>(() => writer.MaxQueueCount = 3);

            writer.PushData(new PSData(new Update(true), null));
            Assert.True(Update.Entered.WaitOne(10000));
            // Three updates are pushed while the writer is blocked: the queue holds two and the
            // third goes over the limit.
            for (int i = 0; i < 3; i++)
                writer.PushData(new PSData(new Update(false), null));
            Update.Release.Set();
            for (int i = 0; i < 100 && Update.Count < 2; i++)
                Thread.Sleep(100);
            // The extra 1.5 s gives a third update time to run had it been kept, so a final count
            // of 2 shows it was dropped.
            Thread.Sleep(1500);
            writer.Stop();

            Assert.Equal(2, Update.Count);
        }

        private sealed class ErrorLog : PS3Intrf.ILogger
        {
            public readonly List<string> Lines = new List<string>();
            public int MaxLogLevel { get { return 1; } }
            /// <summary>
            /// The writer logs from its own thread, so adding to the list is locked.
            /// </summary>
            public void Log(string sender, string message, int level = 0) { lock (Lines) Lines.Add(sender + ": " + message); }
            public void Dispose() { }
        }

        [Fact]
        public void DBWriter_LogsTheRecordThatFailsToInsert()
        {
            var log = new ErrorLog();
            PSStatic.AddLogger(log);
            var writer = new PSDBWriter();
            writer.Start();
            var db = PSStatic.GetDatabase(false);
            var trans = db.Transactions.CreateEntityRecord();
            trans.OperType = OperType.ПечатьСтроки;
            trans.Date = DateTime.Now;
            trans.Text = "Unknown card line";
            trans.Cash.SetRecord(new PSDBCashCache(db.Cashes).GetByCode(1));
            trans.CashNo = 1;
            // No card type has this code: the insert breaks the foreign key.
            trans._CardType.TypedKey = 999;
            writer.PushData(new PSData(trans, null, true));
            // ToArray takes a copy to scan; polls up to 10 s for the write error to be logged.
            for (int i = 0; i < 100 && !log.Lines.ToArray().Any(l => l.Contains("Ошибка записи")); i++)
                Thread.Sleep(100);
            writer.Stop();

            var lines = log.Lines.ToArray().Where(l => l.StartsWith("DBWriter: ")).ToArray();
            // The database error, naming the broken constraint, is logged by the writer.
            Assert.Contains(lines, l => l.Contains("FK_transaction_card_type"));
            // A second line names the record that failed by its text.
            Assert.Contains("DBWriter: Ошибка записи: Unknown card line", lines);
        }

        /// <summary>
        /// A terminal filter that keeps every PSData pushed to it, in order.
        /// </summary>
        private sealed class Collector : PSDestinationFilter
        {
            public readonly List<PSData> Data = new List<PSData>();
            public Collector() : base("Collector") { }
            protected override void InternalPushData(PSData data) { Data.Add(data); }
            protected override void StartChildren() { }
            protected override void FilterStart() { }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { }
        }

        [Fact]
        public void DateCorrector_FollowsTheConfiguredMode()
        {
            var corrector = new PSDateCorrector();
            var collector = new Collector();
            // The corrector forwards its output to the collector.
            PSFilter.Connect(corrector, collector);
            corrector.Start();
            var old = new DateTime(2000, 1, 1);
            var trans = PSStatic.GetDatabase(false).Transactions.CreateEntityRecord();
            try
            {
                trans.Date = old;
                PSServerConfig.Current.TimeCorrectionMode = PSTimeCorrectionMode.NoCorrection;
                // NoCorrection leaves the old date as it was.
                corrector.PushData(new PSData(trans, null, true));
                Assert.Equal(old, trans.Date);

                PSServerConfig.Current.TimeCorrectionMode = PSTimeCorrectionMode.ServerTime;
                var before = DateTime.Now;
                // ServerTime puts the server's current time into the record, between the two
                // readings taken around the push.
                corrector.PushData(new PSData(trans, null, true));
                Assert.InRange(trans.Date, before, DateTime.Now);

                trans.Date = old;
                PSServerConfig.Current.TimeCorrectionMode = PSTimeCorrectionMode.MachineFully;
                corrector.PushData(new PSData(trans, null, true));
                // MachineFully leaves the date unchanged in this setup.
                Assert.Equal(old, trans.Date);
            }
            finally
            {
                // The running server reads the same config object, so the mode goes back to
                // NoCorrection.
                PSServerConfig.Current.TimeCorrectionMode = PSTimeCorrectionMode.NoCorrection;
                corrector.Stop();
            }

            // One forwarded item for each of the three pushes, and each keeps SaveData set.
            Assert.Equal(3, collector.Data.Count);
            Assert.All(collector.Data, i => Assert.True(i.SaveData));
        }

        [Fact]
        public void OperGenerator_PassesEveryTransactionOnAndACancelBeforeAShortFinishingRecord()
        {
            var generator = new PSOperGenerator();
            var collector = new Collector();
            PSFilter.Connect(generator, collector);
            generator.Start();
            var db = PSStatic.GetDatabase(false);
            // Builds a transaction for receipt A and good G1, pushes it and returns it so that
            // identity can be checked later.
            Func<OperType, decimal, PSDBTransaction> line = (oper, quantity) =>
            {
                var t = db.Transactions.CreateEntityRecord();
                t.OperType = oper;
                t.DocumentNumber = "A";
                t.Good.TypedKey = "G1";
                t.Quantity = quantity;
                generator.PushData(new PSData(t, null, true));
                return t;
            };
            try
            {
                var sale = line(OperType.ДобавлениеТовараВДокумент, 5);
                // The finishing record counts 3 of the 5 sold: a cancel of the line goes first, then the record itself.
                var finishing = line(OperType.cSaleDocumentFinishing, 3);
                // A finishing record that counts all five sold gets no cancel before it.
                var full = line(OperType.cSaleDocumentFinishing, 5);

                var data = collector.Data.Select(i => (PSDBTransaction)i.Data).ToArray();
                // Three pushed records plus one generated cancel make four.
                Assert.Equal(4, data.Length);
                Assert.Same(sale, data[0]);
                Assert.Equal(OperType.ОтменаСтрокиТовара, data[1].OperType);
                // The cancel carries quantity 3, the finishing record's count.
                Assert.Equal(3, data[1].Quantity);
                Assert.Same(finishing, data[2]);
                Assert.Same(full, data[3]);
                Assert.All(collector.Data, i => Assert.True(i.SaveData));
            }
            finally
            {
                generator.Stop();
            }
        }
    }
}
