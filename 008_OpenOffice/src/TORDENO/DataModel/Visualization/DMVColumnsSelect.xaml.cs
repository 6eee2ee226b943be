/*
 * Dialog for picking which columns of an entity table a data view shows. The constructor copies
 * the current columns and fills the list with the table's eligible columns, sorted by friendly
 * name. It then preselects the columns that are already shown. On OK, the selection is merged into
 * Columns, display indexes are renumbered from zero, and the dialog closes with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TORDENO.DataModel.Visualization {
    public partial class DMVColumnsSelect: Window {
        public BaseEntityTable Table { get; private set; }
        public List<DMVDataView.ColumnInfo> Columns { get; private set; }

        public DMVColumnsSelect() {
            InitializeComponent();
        }

        public DMVColumnsSelect(BaseEntityTable table,IEnumerable<DMVDataView.ColumnInfo> columns,Window owner) : this() {
            this.Owner = owner;
            if (owner!=null) this.Background = owner.Background;
            if (table==null) throw new ArgumentNullException("table");
            this.Table = table;
            // A null column set is treated as empty, so nothing is preselected.
            if (columns!=null) this.Columns = new List<DMVDataView.ColumnInfo>(columns);
            else this.Columns = new List<DMVDataView.ColumnInfo>();
            // The lowest level among the current columns, capped at Standart, so every column already
            // shown stays listed.
            var level = this.Columns.Count > 0 ? this.Columns.Min(i => i.Column.VisualizationLevel) : DMVisualizationLevel.Standart;
            if (level > DMVisualizationLevel.Standart) level = DMVisualizationLevel.Standart;
            // Only columns at or above the level and not marked unused are offered. ItemsSource
            // must be set before UpdateFieldsBox, which walks the list's items.
            fields_box.ItemsSource = table.Defination.Columns.OrderedList.Where(
                i => i.VisualizationLevel >= level && i.IsUsed != false
            ).OrderBy(i => i.FriendlyName);
            UpdateFieldsBox();
        }
        void UpdateFieldsBox() {
            // Matching is by name, so a current column absent from the list stays unselected and
            // is dropped on OK.
            var selected_fields = new HashSet<string>(this.Columns.Select(i => i.Name));
            fields_box.SelectedItems.Clear();
            foreach (EntityColumn f in fields_box.Items)
                if (selected_fields.Contains(f.Name))
                    fields_box.SelectedItems.Add(f);
        }

        private void ok_button_Click(object sender, RoutedEventArgs e) {
            if (fields_box.SelectedItems.Count==0) {
                MessageBox.Show("Должно быть выбрано хотя бы одно поле.");
                return;
            }
            var sel_names = new HashSet<string>(fields_box.SelectedItems.OfType<EntityColumn>().Select(i => i.Name));
            // Kept columns keep their old relative order and are renumbered 0..n-1; each copy is
            // stored back into the list.
            var sel_columns = this.Columns.Where(i => sel_names.Contains(i.Name)).OrderBy(i=>i.DisplayIndex).ToList();
            var ordered_columns = new Dictionary<string,int>(sel_columns.Count);
            for (int i = 0; i < sel_columns.Count; ++i) {
                ordered_columns[sel_columns[i].Name] = i;
                var tmp = sel_columns[i];
                tmp.DisplayIndex = i;
                sel_columns[i] = tmp;
            }
            // With kept indexes 0..n-1 this equals n, so every new column sorts after the kept
            // ones; e.g. two kept columns give 2, and a new column at list position 5 gets 7.
            var display_offset = sel_columns.Count > 0 ? sel_columns.Max(i => i.DisplayIndex) + 1 : 0;
            foreach (EntityColumn i in fields_box.SelectedItems)
                if (!ordered_columns.ContainsKey(i.Name))
                    sel_columns.Add(new DMVDataView.ColumnInfo(i, display_offset + fields_box.Items.IndexOf(i)));
            // The final renumbering closes the gaps, so the column given 7 above ends up at index
            // 2.
            sel_columns = sel_columns.OrderBy(i => i.DisplayIndex).ToList();
            for (int i = 0; i < sel_columns.Count; ++i) {
                var tmp = sel_columns[i];
                tmp.DisplayIndex = i;
                sel_columns[i] = tmp;
            }
            Columns = sel_columns;
            DialogResult = true;
            this.Close();
        }
        DMVDataView.ColumnInfo IncDisplayOffset(DMVDataView.ColumnInfo ci,int display_offset) {
            ci.DisplayIndex += display_offset;
            return ci;
        }
        private void cancel_button_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            this.Close();
        }

    }
}
