using System.Linq;
using PSBase;
using PSClientBase;
using PSClient2.AnaliticsControls;
using Xunit;

namespace PSClient2.Tests
{
    /// <summary>
    /// The staff plan as StaffGraphControl edits it: a cell's period goes through StaffMonthGraph.Update.
    /// </summary>
    [Collection("PostgreSQL")]
    public class StaffGraphTests
    {
        public StaffGraphTests(ClientDatabase db)
        {
            PSStatic.SetDefaultDataProvider(db.Provider);
            PSClientStatic.NeedReloadDatabase = true;
        }

        [Fact]
        public void ChangingADaysPeriodStoresTheNewPeriodWithItsMinutes()
        {
            var db = PSClientStatic.Database;
            var staff = db.Staff.CreateEntityRecord();
            staff.ID = "staff-graph";
            staff.Name = "Сотрудник графика";
            staff.Insert();
            new StaffMonthGraph(staff, null).Update("Day5", "08:00-17:00", 60, ClientDatabase.Day);

            new StaffMonthGraph(staff, db.StaffGraph.Select(i => i.Person.TypedKey == staff.ID).ToArray())
                .Update("Day5", "10:00-18:00", 60, ClientDatabase.Day);

            var stored = db.StaffGraph.Select(i => i.Person.TypedKey == staff.ID).Single();
            Assert.Equal(600, stored.StartMin);
            Assert.Equal("10:00-18:00", stored.FormatPeriod);
        }
    }
}
