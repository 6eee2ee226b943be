using System;
using System.Linq;
using DataProviders.PostgreSQL;
using PSBase;
using PSSDB;
using Xunit;
using Shared.Tests;

namespace Reports.Tests
{
    /// <summary>
    /// A database of its own on the local PostgreSQL (role pss) with one day of a cash register's work,
    /// dropped at the end.
    /// </summary>
    public sealed class ReportDatabase : IDisposable
    {
        /// <summary>
        /// All fixture data lies on this day, except one operation on the next day.
        /// </summary>
        public static readonly DateTime Day = new DateTime(2024, 3, 5);

        public readonly PGSQLProvider Provider;
        public readonly SELRABEXDatabase DB;

        public ReportDatabase()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_rep_" + Guid.NewGuid().ToString("N") };
            PSStatic.SetDefaultDataProvider(Provider);
            DB = PSStatic.GetDatabase(false);
            DB.CreateDatabase(true);
            Fill();
        }

        void Fill()
        {
            // CreateDatabase(true) makes the register with code 1.
            var cash = DB.Cashes.Select(i => i.Code == 1).Single();
            var cashier = DB.Cashiers.CreateEntityRecord();
            cashier.Code = "C1";
            cashier.Name = "Иванова";
            cashier.Insert();
            var good = DB.Goods.CreateEntityRecord();
            good.Code = "G1";
            good.Name = "Хлеб";
            good.Insert();

            var doc = DB.Documents.CreateEntityRecord();
            doc.Date = Day.AddHours(10);
            doc.Cash.SetRecord(cash);
            // Linked by the code of the cashier inserted above.
            doc.Cashier.TypedKey = "C1";
            doc.Type = PSDBDocumentType.Sale;
            doc.Total = 100;
            // Shown as 0:05:00 in the cashier and register reports.
            doc.Duration = TimeSpan.FromMinutes(5);
            doc.Insert();

            // Minutes from midnight of Day: 9 * 60 is 09:00 and 10 * 60 + 3 is 10:03. Login at
            // 09:00 and logout at 13:00 give the reports' 4:00:00 shift.
            Add(cash, OperType.АвторизацияПользователя, 9 * 60, null);
            Add(cash, OperType.ДобавлениеТовараВДокумент, 10 * 60, t => { t.Good.TypedKey = "G1"; t.Quantity = 2; t.Total = 100; t.InputKind = PSDBInputKind.Manual; t.Document.TypedKey = doc.ID; });
            Add(cash, OperType.УдалениеТовараИзДокумента, 10 * 60 + 1, t => { t.Good.TypedKey = "G1"; t.Quantity = 1; t.Total = 50; });
            Add(cash, OperType.УменьшениеКоличестваТовара, 10 * 60 + 2, t => { t.Good.TypedKey = "G1"; t.Quantity = 1; });
            Add(cash, OperType.НазначениеСкидкиНаДокумент, 10 * 60 + 3, t => { t.CardNumber = "777"; t.CardHolderName = "Петров"; t.Discount = 5; t.CardType = PSDBCardType.Discount; t.Document.TypedKey = doc.ID; });
            Add(cash, OperType.АннулированиеДокумента, 10 * 60 + 4, t => { t.TotalDoc = 30; });
            Add(cash, OperType.РазрегистрацияПользователя, 13 * 60, null);
            // The next day: outside the reports' period.
            Add(cash, OperType.ДобавлениеТовараВДокумент, 24 * 60 + 10 * 60, t => { t.Good.TypedKey = "G1"; t.Quantity = 7; t.Total = 700; });

            SystemUser.Add(DB);
            var violation = DB.Violations.CreateEntityRecord();
            violation.Date = Day.AddHours(10).AddMinutes(5);
            violation.Name = "Удаление товара";
            violation.Cash.SetRecord(cash);
            violation.Cashier.TypedKey = "C1";
            violation.ViolationType.TypedKey = 1;
            // The state the violations report lists as confirmed.
            violation.DB_State = 2;
            violation.Insert();
        }

        void Add(PSDBCash cash, OperType oper, int minutes, Action<PSDBTransaction> fill)
        {
            var t = DB.Transactions.CreateEntityRecord();
            t.OperType = oper;
            t.Date = Day.AddMinutes(minutes);
            t.Cash.SetRecord(cash);
            t.CashNo = cash.Code;
            t.Cashier.TypedKey = "C1";
            t.CashierName = "Иванова";
            // Runs before Insert so the extra fields are stored.
            if (fill != null)
                fill(t);
            t.Insert();
        }

        public void Dispose()
        {
            // Runs once after the collection's last test.
            Provider.DropDatabase();
        }
    }

    /// <summary>
    /// The tests on the database share it and run one after another: the data provider is process-wide.
    /// </summary>
    [CollectionDefinition("PostgreSQL")]
    public sealed class PostgreSQLCollection : ICollectionFixture<ReportDatabase>
    {
    }
}
