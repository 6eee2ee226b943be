using System;
using System.Data.SqlClient;
using System.Linq;
using PSBase;
using PSServerBase;
using PSSDB;
using TORDENO.DataModel;
using Xunit;

namespace DataProviders.Tests
{
    /// <summary>
    /// Tests of one collection never run in parallel, and they share one database.
    /// </summary>
    [Collection("PostgreSQL")]
    public class ProviderTests
    {
        [Fact]
        public void Opers_InsertUpdateDelete_ThroughEntityTable()
        {
            var db = PSStatic.GetDatabase(false);
            // The risk is inserted first because each oper refers to it by code 100.
            var risk = db.OperRisks.CreateEntityRecord();
            risk.Code = 100;
            risk.Name = "Тестовая";
            risk.Insert();
            foreach (var code in new[] { 1000, 1001 })
            {
                var oper = db.Opers.CreateEntityRecord();
                oper.Code = code;
                oper.Name = "Операция " + code;
                oper.Risk.TypedKey = 100;
                oper.Insert();
            }

            var changed = db.Opers.GetByKey(1001);
            changed.Name = "Изменена";
            Assert.True(changed.Update());
            // Delete returns the number of rows it removed: one, the oper with code 1000.
            Assert.Equal(1, db.Opers.Delete(i => i.Code == 1000));

            // The range limits the check to the two codes inserted here.
            var left = db.Opers.Select(i => i.Code >= 1000 && i.Code <= 1001).ToArray();
            Assert.Equal(new[] { 1001 }, left.Select(i => i.Code));
            Assert.Equal("Изменена", left[0].Name);
            // risk_name comes from oper_risk through the lookup's join.
            Assert.Equal("Тестовая", left[0].RiskName);
        }

        [Fact]
        public void Oper_WithoutItsRequiredRisk_IsRefused()
        {
            var db = PSStatic.GetDatabase(false);
            var oper = db.Opers.CreateEntityRecord();
            oper.Code = 1002;
            oper.Name = "Без степени опасности";
            // No risk is set, so PostgreSQL refuses the row with SQLSTATE 23502 (not-null
            // violation) and nothing is kept.
            Assert.Contains("23502", Assert.ThrowsAny<Exception>(() => oper.Insert()).Message);
            Assert.Null(db.Opers.GetByKey(1002));
        }

        [Fact]
        public void Roles_FilteredByJoinedUsers_SortedByName()
        {
            var db = PSStatic.GetDatabase(false);
            // ivan's users point to roles 10 and 12, petr's only to 11. Logins are name plus code,
            // so they never repeat.
            foreach (var role in new[] { Tuple.Create(10, "Альфа", "ivan"), Tuple.Create(11, "Бета", "petr"), Tuple.Create(12, "Гамма", "ivan") })
            {
                var r = db.Roles.CreateEntityRecord();
                r.Code = role.Item1;
                r.Name = role.Item2;
                r.Insert();
                var u = db.Users.CreateEntityRecord();
                u.Login = role.Item3 + role.Item1;
                u.Name = role.Item3;
                u.Role.TypedKey = role.Item1;
                u.Insert();
            }

            // The filter joins the "user" table (a reserved word) to each role; DISTINCT keeps one row per role.
            var roles = db.Roles.Select(r => r.Users.Selector.Name == "ivan", db.Roles.Desc(r => r.Name)).ToArray();

            // Descending by name: Гамма before Альфа. Бета has no user named ivan.
            Assert.Equal(new[] { "Гамма", "Альфа" }, roles.Select(i => i.Name));
        }

        [Fact]
        public void GroupTable_CountsOpersPerRisk_WithRiskName()
        {
            var db = PSStatic.GetDatabase(false);
            var risk_fd = db.Opers.GetFieldDef(i => i.Risk);
            var table = new GroupTable(db.Opers);
            // Row columns are 0 the risk code, 1 the risk name looked up from oper_risk, 2 the
            // count named cnt.
            table.AddGroupFieldDef(risk_fd);
            table.AddGroupLookup(risk_fd, db.OperRisks.GetFieldDef(i => i.Name));
            table.AddAggregate(db.Opers.GetFieldDef(i => i.Code), DMAggregateFunction.Count, "cnt");

            var rows = table.Select(new SortFieldIdentInfo(risk_fd.CreateIdent(), SortOrder.Ascending)).ToArray();

            var expected = db.OperRisks.SelectWithAutoSort().ToDictionary(i => i.Code, i => i.Name);
            // Rows come ascending by risk code.
            Assert.Equal(rows.Select(i => (int)i[0].Value).OrderBy(i => i), rows.Select(i => (int)i[0].Value));
            foreach (var row in rows)
            {
                var code = (int)row[0].Value;
                Assert.Equal(expected[code], row[1].Value);
                // Each count must equal a direct count of the opers with that risk.
                Assert.Equal(db.Opers.Count(i => i.Code, i => i.Risk.TypedKey == code), row[2].Value);
            }
        }

        [Fact]
        public void CreateDatabase_OnExisting_RestoresStructure()
        {
            var provider = PSStatic.DataProvider;
            // The schema is damaged three ways: a column dropped, a type shrunk, an index the
            // model lacks added. CreateDatabase(true) must undo all three.
            provider.Select("ALTER TABLE oper DROP COLUMN not_save").Dispose();
            provider.Select("ALTER TABLE camera ALTER COLUMN name TYPE character varying(10)").Dispose();
            provider.Select("CREATE INDEX stale_ix ON good (price)").Dispose();

            PSStatic.GetDatabase(false).CreateDatabase(true);

            var oper = provider.GetFieldsInfo("oper").Single(i => i.Name == "not_save");
            // The column comes back as NOT NULL, and the existing row reads false.
            Assert.False(oper.AllowNulls);
            Assert.Equal(50, provider.GetFieldsInfo("camera").Single(i => i.Name == "name").Length);
            Assert.DoesNotContain("stale_ix", provider.GetIndexes("good"));
            Assert.False(PSStatic.GetDatabase(false).Opers.GetByKey(1).NotSave);
        }

        [Fact]
        public void NullDuration_IsStoredAsNull()
        {
            var db = PSStatic.GetDatabase(false);
            var role = db.Roles.CreateEntityRecord();
            role.Code = 20;
            role.Name = "Журнал";
            role.Insert();
            var user = db.Users.CreateEntityRecord();
            user.Login = "log20";
            user.Name = "log20";
            user.Role.TypedKey = 20;
            user.Insert();
            var log = db.ActivityLog.CreateEntityRecord();
            log.Date = DateTime.Now;
            log.User.TypedKey = user.ID;
            log.Action = PSDBActivityActionType.Неизвестно;
            // A null duration must be stored as SQL NULL, not as zero.
            log.Duration = null;
            log.Insert();

            Assert.Null(db.ActivityLog.GetByKey(log.ID).Duration);
        }

        [Fact]
        public void DBWriter_MastersInACycle_AreWrittenOnce()
        {
            var db = PSStatic.GetDatabase(false);
            var first = db.FilterGroups.CreateEntityRecord();
            first.Insert();
            var second = db.FilterGroups.CreateEntityRecord();
            second.ParentGroup.TypedKey = first.ID;
            second.Insert();
            // The update closes the cycle so each group is the other's parent. The inserts could
            // not do that, since first had to exist before second.
            PSStatic.DataProvider.Select(string.Format("UPDATE filter_group SET parent_group = '{0}' WHERE id = '{1}'", second.ID, first.ID)).Dispose();

            using (var writer = new DBWriter(db, new System.IO.MemoryStream()) { WriteMasterRecords = true })
            {
                // Writing first also writes its masters. The cycle returns to first and stops, so
                // second is already written and the next call returns false.
                Assert.True(writer.Write(db.FilterGroups.GetByKey(first.ID).Wrapper));
                Assert.False(writer.Write(second.Wrapper));
            }
        }

        [Fact]
        public void CheckDatabase_RefusesAnotherVersion()
        {
            // Passes while the stored version equals DB_VERSION.
            PSStatic.CheckDatabase();
            var pm = PSStatic.GetDatabase(false).CreateParamManager();
            pm.Version = PSStatic.DB_VERSION - 1;
            try
            {
                Assert.Throws<FormatException>(() => PSStatic.CheckDatabase());
            }
            finally
            {
                // Restored in finally: the database is shared, and a wrong version would fail the
                // later tests.
                pm.Version = PSStatic.DB_VERSION;
            }
        }

        [Fact]
        public void GetDatabase_LoadsActivePOSObjectOfConfig()
        {
            // PSConfig.Current is static. GetDatabase(true) takes ActivePOSObjectCode from it.
            PSConfig.Current = new PSServerConfig { ActivePOSObjectCode = 1 };

            var db = PSStatic.GetDatabase(true);

            Assert.Equal(1, db.ActivePOSObject.Code);
        }
    }
}
