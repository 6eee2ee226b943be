using System;
using System.Collections.Generic;
using System.Linq;
using DataProviders.PostgreSQL;
using PSBase;
using PSSDB;
using PSServerBase;
using Xunit;
using Shared.Tests;

namespace DBCleaner.Tests
{
    public class CleanerTests
    {
        sealed class Lines : PS3Intrf.ILogger
        {
            public readonly List<string> Items = new List<string>();
            public int MaxLogLevel { get { return 10; } }
            public void Log(string sender, string message, int level = 0) { lock (Items) Items.Add(message); }
            public void Dispose() { }
        }

        /// <summary>
        /// The DBCleaner window's job on PostgreSQL: data older than Days goes; approved violations are kept
        /// but detached from their transaction; the indexes are back at the end.
        /// </summary>
        [Fact]
        public void CleanerRemovesOldDataAndKeepsApprovedViolations()
        {
            var provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_clean_" + Guid.NewGuid().ToString("N") };
            var log = new Lines();
            PSStatic.AddLogger(log);
            PSStatic.SetDefaultDataProvider(provider);
            var db = PSStatic.GetDatabase(false);
            db.CreateDatabase(true);
            try
            {
                SystemUser.Add(db);
                var cash = db.Cashes.Select().First();
                Func<DateTime, PSDBTransaction> transaction = date =>
                {
                    var t = db.Transactions.CreateEntityRecord();
                    t.OperType = OperType.ДобавлениеТовараВДокумент;
                    t.Date = date;
                    t.Cash.SetRecord(cash);
                    t.Insert();
                    return t;
                };
                Func<PSDBTransaction, PSDBViolationState, PSDBViolation> violation = (t, state) =>
                {
                    var v = db.Violations.CreateEntityRecord();
                    v.Date = t.Date;
                    v.Name = state.ToString();
                    v.State = state;
                    v.ViolationType.TypedKey = 1;
                    v.Cash.SetRecord(cash);
                    v.Transaction.SetRecord(t);
                    v.Insert();
                    return v;
                };
                var old = transaction(DateTime.Now.AddDays(-40));
                var recent = transaction(DateTime.Now.AddHours(-1));
                var approved = violation(old, PSDBViolationState.Approved);
                violation(old, PSDBViolationState.NonExamined);
                violation(recent, PSDBViolationState.NonExamined);

                new PSDBCleaner { Days = 30, SaveApprovedViolations = true }.Run();

                Assert.DoesNotContain(log.Items, i => i.Contains("Ошибка"));
                Assert.Equal(new[] { recent.ID }, db.Transactions.Select().Select(i => i.ID).ToArray());
                var left = db.Violations.Select().ToArray();
                Assert.Equal(2, left.Length);
                var kept = left.Single(i => i.ID == approved.ID);
                Assert.False(kept.Transaction.HasReference);
                Assert.Equal(recent.ID, left.Single(i => i.ID != approved.ID).Transaction.TypedKey);
                Assert.All(db.Transactions.Defination.IndexDefs.Values, i => Assert.True(provider.IndexExists(i)));
            }
            finally
            {
                provider.DropDatabase();
            }
        }
    }
}
