using System;
using System.Collections.Generic;
using System.Linq;
using DataProviders.PostgreSQL;
using PSBase;
using PSSDB;
using PSServerBase;
using PSStandartScenario;
using Xunit;
using DM = TORDENO.DataModel;
using Expr = TORDENO.DataModel.DataFilters;
using Shared.Tests;

namespace ViolationTracker.Tests
{
    public class TrackerTests
    {
        /// <summary>
        /// The tracker's two jobs as its window runs them on the worker thread (MainWindow.Process and
        /// DeleteViolations): stored transactions of a date range, in date and sorter order, go through
        /// TrackerSource -> PSScenarioProcessor (the chosen types, not real time) -> TrackerDestination,
        /// which writes the violations found; then the violations of the range are deleted per cash and type.
        /// </summary>
        [Fact]
        public void ReplayFindsViolationsAndDeleteRemovesThem()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_track_" + Guid.NewGuid().ToString("N") };
            PSStatic.SetDefaultDataProvider(provider);
            var f_db = PSStatic.GetDatabase(false);
            f_db.CreateDatabase(true);
            try
            {
                SystemUser.Add(f_db);

                var cash = f_db.Cashes.Select().First();
                var t0 = new DateTime(2024, 3, 1, 12, 0, 0);
                // Stored out of order: the replay sorts them. The last one lies outside the range.
                foreach (var item in new[] { Tuple.Create(10, "False"), Tuple.Create(0, "True"), Tuple.Create(-7200, "False") })
                {
                    var t = f_db.Transactions.CreateEntityRecord();
                    t.OperType = OperType.СостояниеПолки;
                    t.Date = t0.AddSeconds(item.Item1);
                    t.Text = item.Item2;
                    t.Cash.SetRecord(cash);
                    t.CashNo = cash.Code;
                    t.Insert();
                }
                var types = f_db.ViolationTypes.Select().Where(i => i.Type == typeof(PSSCNX5ShelfAlarm).ToString()).ToArray();
                DateTime from = t0.AddHours(-1), till = t0.AddHours(1);

                // Process
                var istruct = new List<object>();
                istruct.Add(DM.QueryInstruction.Top(int.MaxValue));
                istruct.Add(f_db.Transactions.Filter(i => i.Date >= from && i.Date <= till));
                Assert.Equal(2, f_db.Transactions.Count(f_db.Transactions.Defination.PrimaryKey, new Expr.And(istruct.OfType<DM.IDataFilter>().ToArray())));
                istruct.Add(new DM.SortFieldIdentInfo(f_db.Transactions.GetFieldIdent(i => i.Date), System.Data.SqlClient.SortOrder.Ascending));
                istruct.Add(new DM.SortFieldIdentInfo(f_db.Transactions.GetFieldIdent(i => i.Sorter), System.Data.SqlClient.SortOrder.Ascending));
                var processor = new PSScenarioProcessor { BlockingMode = true, ManualTypeList = types, IsRealTime = false };
                var exe = System.Reflection.Assembly.Load("ViolationTracker");
                var source = (PSSourceFilter)Activator.CreateInstance(exe.GetType("ViolationTracker.TrackerSource"), true);
                var push = source.GetType().GetMethod("Push");
                PSFilter.Connect(source, processor, (PSDestinationFilter)Activator.CreateInstance(exe.GetType("ViolationTracker.TrackerDestination"), true));
                source.Start();
                try
                {
                    foreach (var trans in f_db.Transactions.Select(istruct.ToArray()))
                        push.Invoke(source, new object[] { trans });
                    processor.WaitForQueue();
                }
                finally
                {
                    source.Stop();
                }

                var found = f_db.Violations.Select().ToArray();
                Assert.Single(found);
                Assert.Equal(types[0].Code, found[0].ViolationType.TypedKey);
                Assert.Equal(t0.AddSeconds(10), found[0].Transaction.TypedRecord.Date);

                // DeleteViolations
                var transFilter = f_db.Violations.Filter(i => i.Date >= from && i.Date <= till);
                var filter = new Expr.And(transFilter,
                    new Expr.Equals(f_db.Violations.GetFieldIdent(i => i.Cash), cash.ID),
                    new Expr.Equals(f_db.Violations.GetFieldIdent(i => i.ViolationType), types[0].Code));
                Assert.Equal(1, f_db.Violations.Delete(filter));
                Assert.Empty(f_db.Violations.Select());
            }
            finally
            {
                provider.DropDatabase();
            }
        }
    }
}
