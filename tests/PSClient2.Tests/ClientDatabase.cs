using System;
using System.Linq;
using DataProviders.PostgreSQL;
using PSBase;
using PSClientBase;
using PSSDB;
using Xunit;

namespace PSClient2.Tests
{
    /// <summary>
    /// A database of its own on the local PostgreSQL (role pss), dropped at the end: two receipts of cash 1, one
    /// with a deleted line (100.00) and one without (50.00).
    /// </summary>
    public sealed class ClientDatabase : IDisposable
    {
        public static readonly DateTime Day = new DateTime(2024, 3, 5);

        /// <summary>
        /// Mono's WCF leaves an ambient System.Transactions transaction on the calling thread: the connections
        /// do not enlist in it.
        /// </summary>
        public readonly string ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Enlist=false;Database=pss_client_" + Guid.NewGuid().ToString("N");
        public readonly PGSQLProvider Provider;
        public readonly PSDBDocument WithDeletion;
        public readonly PSDBDocument Plain;

        public ClientDatabase()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (PSClientConfig.Current == null)
                PSClientConfig.InitConfig();
            Provider = new PGSQLProvider { ConnectionString = ConnectionString };
            PSStatic.SetDefaultDataProvider(Provider);
            var db = PSStatic.GetDatabase(false);
            db.CreateDatabase(true);

            var cash = db.Cashes.Select(i => i.Code == 1).Single();
            WithDeletion = AddDocument(db, cash, 10, 100, OperType.ДобавлениеТовараВДокумент, OperType.УдалениеТовараИзДокумента);
            Plain = AddDocument(db, cash, 11, 50, OperType.ДобавлениеТовараВДокумент);
        }

        static PSDBDocument AddDocument(SELRABEXDatabase db, PSDBCash cash, int hour, decimal total, params OperType[] opers)
        {
            var doc = db.Documents.CreateEntityRecord();
            doc.Date = Day.AddHours(hour);
            doc.Cash.SetRecord(cash);
            doc.Type = PSDBDocumentType.Sale;
            doc.Total = total;
            doc.Insert();
            for (int i = 0; i < opers.Length; i++)
            {
                var t = db.Transactions.CreateEntityRecord();
                t.OperType = opers[i];
                t.Date = doc.Date.AddSeconds(i);
                t.Cash.SetRecord(cash);
                t.CashNo = cash.Code;
                t.Document.TypedKey = doc.ID;
                t.Insert();
            }
            return doc;
        }

        public void Dispose()
        {
            Provider.DropDatabase();
        }
    }

    /// <summary>
    /// The tests on the database run one after another: the data provider and the signed-in user are
    /// process-wide.
    /// </summary>
    [CollectionDefinition("PostgreSQL")]
    public sealed class PostgreSQLCollection : ICollectionFixture<ClientDatabase>
    {
    }
}
