/*
 * Runs the standard scenarios against a real PostgreSQL database. The ScenarioDatabase fixture
 * makes one fresh database for the class and drops it afterwards, and the fixture sets it as the
 * default provider, so PSStatic.GetDatabase in each test returns it. The first test compares the
 * registered violation types with the scenario classes found by reflection. The second switches
 * two types on and feeds transactions through a PSScenarioProcessor into a writer that inserts
 * records. It then reads the written violations back from the database.
 */
using System;
using System.Linq;
using System.Reflection;
using DataProviders.PostgreSQL;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using Xunit;
using Shared.Tests;

namespace PSStandartScenario.Tests
{
    /// <summary>
    /// A database of its own on the local PostgreSQL (role pss), made as DBCreator makes it (with the
    /// violation types of PSStandartScenario.dll from the working folder), dropped at the end.
    /// </summary>
    public sealed class ScenarioDatabase : IDisposable
    {
        public readonly PGSQLProvider Provider;

        public ScenarioDatabase()
        {
            // Set before CreateDatabase, which takes the scenario module from the working folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // A new database name on each run, so runs do not share data.
            Provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_scn_" + Guid.NewGuid().ToString("N") };
            // Set as the default so every later PSStatic.GetDatabase call, including those in the
            // tests, reaches this database.
            PSStatic.SetDefaultDataProvider(Provider);
            var db = PSStatic.GetDatabase(false);
            db.CreateDatabase(true);
            SystemUser.Add(db);
        }

        public void Dispose()
        {
            Provider.DropDatabase();
        }
    }

    /// <summary>
    /// xUnit creates the fixture once before the first test of the class and disposes it after the
    /// last, so both tests share one database and its changes.
    /// </summary>
    public class DatabaseTests : IClassFixture<ScenarioDatabase>
    {
        /// <summary>
        /// Writes what reaches it as the server's DB writer does: records are inserted, transactions
        /// only when marked to be saved; a record that fails is dropped.
        /// </summary>
        sealed class Writer : PSDestinationFilter
        {
            public Writer() : base("TestWriter") { }
            protected override void InternalPushData(PSData data)
            {
                var record = data.Data as PSDBRecord;
                // A failed insert is swallowed, so a bad record drops only itself and the chain
                // keeps running.
                try
                {
                    // Records that are not transactions are inserted whenever they arrive; a
                    // transaction is inserted only when SaveData equals true.
                    if (record != null && (!(record is PSDBTransaction) || data.SaveData == true))
                        record.Insert();
                }
                catch (Exception)
                {
                }
            }
            protected override void StartChildren() { }
            protected override void FilterStart() { }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { }
        }

        sealed class Source : PSSourceFilter
        {
            public Source() : base("TestSource") { }
            /// <summary>
            /// The cash number becomes the channel's source ID.
            /// </summary>
            public void Push(PSDBTransaction t) { SendData(new PSData(t, new PSSourceIDIdent(t.CashNo, this, null), true)); }
            protected override void FilterStart() { }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { }
        }

        [Fact]
        public void DBCreatorRegistersEveryAutoCreateScenario()
        {
            var db = PSStatic.GetDatabase(false);
            // Keeps the concrete scenario classes that have a parameterless constructor and a
            // PSDBAutoCreate attribute; any others are not compared.
            var scenarios = typeof(PSSCNX5Return).Assembly.GetTypes()
                .Where(t => typeof(IPSScenario).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => new { Type = t, Attr = t.GetCustomAttribute<PSDBAutoCreateAttribute>() })
                .Where(i => i.Attr != null).ToArray();
            var types = db.ViolationTypes.Select().ToArray();

            foreach (var s in scenarios)
            {
                // Traced: a class whose DefaultCode is 4 must be registered with code 5.
                var code = ((IPSScenarioPresentation)Activator.CreateInstance(s.Type)).DefaultCode + 1;
                // Single also proves that each class is registered exactly once.
                var vt = types.Single(i => i.Type == s.Type.ToString());
                Assert.Equal(code, vt.Code);
                Assert.Equal("PSStandartScenario.dll", vt.Assembly);
                Assert.Equal(s.Attr.IsOn, vt.IsOn);
            }
            // The manual type (code 1) and one per scenario class; the tester has no attribute.
            Assert.Equal(scenarios.Length + 1, types.Length);
            Assert.DoesNotContain(types, i => i.Type == typeof(PSSCNStreamTester).ToString());
        }

        [Fact]
        public void TheProcessorRunsTheTypesThatAreOnAndTheirViolationsAreWritten()
        {
            var db = PSStatic.GetDatabase(false);
            // Turn on the shelf alarm and the good list detector; list 1005 holds good G1.
            foreach (var type in db.ViolationTypes.Select().Where(i => i.Type == typeof(PSSCNX5ShelfAlarm).ToString() || i.Type == typeof(PSSCNX5IntentionalSkipGood).ToString()))
            {
                type.IsOn = true;
                type.Update();
            }
            foreach (var code in new[] { "G1", "G2" })
            {
                var good = db.Goods.CreateEntityRecord();
                good.Code = code;
                good.Name = "Товар " + code;
                good.Insert();
            }
            var gref = db.GoodRefs.CreateEntityRecord();
            gref.GoodList.TypedKey = 1005;
            gref.Good.TypedKey = "G1";
            gref.Insert();

            // Cash 1 must already exist from the database creation.
            var cash = db.Cashes.Select(i => i.Code == 1).Single();
            var source = new Source();
            // Without a manual type list, the processor runs the database's types that are
            // switched on.
            var processor = new PSScenarioProcessor();
            PSFilter.Connect(source, processor, new Writer());
            source.Start();
            try
            {
                // Builds a transaction in memory; nothing is inserted here.
                Func<OperType, int, PSDBTransaction> send = (oper, s) =>
                {
                    var t = db.Transactions.CreateEntityRecord();
                    t.OperType = oper;
                    t.Date = Chain.T0.AddSeconds(s);
                    t.Cash.SetRecord(cash);
                    t.CashNo = 1;
                    return t;
                };
                // Shelf full at 0 s and empty at 10 s: the alarm is expected at the 10-second
                // transaction.
                var full = send(OperType.СостояниеПолки, 0);
                full.Text = "True";
                var empty = send(OperType.СостояниеПолки, 10);
                empty.Text = "False";
                // G1 is in list 1005 and G2 is not, so only this add is expected to raise a
                // violation.
                var listed = send(OperType.ДобавлениеТовараВДокумент, 20);
                listed.Good.TypedKey = "G1";
                var other = send(OperType.ДобавлениеТовараВДокумент, 30);
                other.Good.TypedKey = "G2";
                foreach (var t in new[] { full, empty, listed, other })
                    source.Push(t);
                // Waits until the processor has handled all four transactions before the source is
                // stopped.
                processor.WaitForQueue();
            }
            finally
            {
                // In finally, so a failed wait still stops the chain.
                source.Stop();
            }

            var written = db.Violations.Select().ToArray();
            // Exactly two violations are expected; on any other count the message shows the logged
            // errors.
            Assert.True(2 == written.Length, string.Join("\n", Chain.Errors.Lines));
            // Marked updated, so 087's GlobalSender sends them.
            Assert.All(written, i => Assert.True(i.IsUpdated));
            var shelf = written.Single(i => i.ViolationType.TypedRecord.Type == typeof(PSSCNX5ShelfAlarm).ToString());
            Assert.Equal(Chain.T0.AddSeconds(10), shelf.Transaction.TypedRecord.Date);
            var skip = written.Single(i => i.ViolationType.TypedRecord.Type == typeof(PSSCNX5IntentionalSkipGood).ToString());
            Assert.Equal("G1", skip.Transaction.TypedRecord.Good.TypedKey);
            Assert.Equal(1, skip.CashNo);
        }
    }
}
