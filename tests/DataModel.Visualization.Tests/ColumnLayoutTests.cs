using System.Linq;
using PSSDB;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;
using Xunit;

namespace DataModel.Visualization.Tests
{
    public class ColumnLayoutTests
    {
        /// <summary>
        /// Built once from the SELRABEXDatabase type and shared by every test of the class.
        /// </summary>
        static readonly EntityDatabaseDef f_def = new EntityDatabaseDef(typeof(SELRABEXDatabase));
        static readonly EntityTableDef f_cash = (EntityTableDef)f_def.TableDefs["cash"];

        [Fact]
        public void DefaultColumnsAreTheStandartLevelAndAbove()
        {
            var names = DMVColumnLayout.GetDefaultColumns(f_cash).Select(i => i.Name).ToList();
            // Standart, Compact and VisitCard columns show; the Administration ones (camera, _key) don't.
            Assert.Contains("pos_object", names);
            Assert.Contains("camera_code", names);
            Assert.Contains("name", names);
            Assert.DoesNotContain("camera", names);
            Assert.DoesNotContain("_key", names);

            // A reference shows the name of the referenced record; a flag is a check box.
            Assert.Equal("POSObject.FriendlyName", new DMVColumn(f_cash.Columns["pos_object"], double.NaN).BindingPath);
            Assert.Equal("Name", new DMVColumn(f_cash.Columns["name"], double.NaN).BindingPath);
            Assert.True(new DMVColumn(f_cash.Columns["not_active"], double.NaN).IsBool);
        }

        [Fact]
        public void SavedLayoutKeepsOrderAndWidthsAndFallsBackToDefaults()
        {
            var layout = new DMVColumnLayout();
            layout.Items.Add(new DMVColumnLayout.Item { Name = "name", DisplayIndex = 1, Width = 120 });
            // NaN width means no width was saved, and it resolves as NaN rather than as a number.
            layout.Items.Add(new DMVColumnLayout.Item { Name = "camera", DisplayIndex = 0, Width = double.NaN });
            layout.Items.Add(new DMVColumnLayout.Item { Name = "gone", DisplayIndex = 2, Width = 50 });

            // A column the user chose shows whatever its level; one the table lost is dropped.
            var resolved = DMVColumnLayout.Load(layout.Save()).Resolve(f_cash);
            // Order follows DisplayIndex, not the order of Items: camera (0) comes before name
            // (1).
            Assert.Equal(new[] { "camera", "name" }, resolved.Select(i => i.Key.Name));
            Assert.True(double.IsNaN(resolved[0].Value));
            Assert.Equal(120, resolved[1].Value);

            var defaults = DMVColumnLayout.GetDefaultColumns(f_cash).Select(i => i.Name).ToList();
            Assert.Equal(defaults, DMVColumnLayout.Load(null).Resolve(f_cash).Select(i => i.Key.Name));
            // These five bytes resolve to the defaults, exactly as null does.
            Assert.Equal(defaults, DMVColumnLayout.Load(new byte[] { 1, 0, 0, 0, 5 }).Resolve(f_cash).Select(i => i.Key.Name));
        }

        [Fact]
        public void NextRowIsTheFollowingOneOrThePreviousAtTheEnd()
        {
            // First argument is the row count, second the current row. With 3 rows, row 0 gives 1
            // and the last row 2 gives the previous, 1. A single row leaves no other row and gives
            // -1, and so does no current row (-1).
            Assert.Equal(1, DMVRecords.NextIndex(3, 0));
            Assert.Equal(1, DMVRecords.NextIndex(3, 2));
            Assert.Equal(-1, DMVRecords.NextIndex(1, 0));
            Assert.Equal(-1, DMVRecords.NextIndex(3, -1));
        }
    }
}
