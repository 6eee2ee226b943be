using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TORDENO.DataModel.Visualization {
    /// <summary>
    /// Data grid over a query of the data model. An entity query (BaseEntityCompiledQuery) shows
    /// its records through the table's columns, chosen by visualization level or by the user; any
    /// other query (CompiledQuery, a group table for instance) shows every field of its records.
    /// </summary>
    public partial class DMVDataView : UserControl {
        /// <summary>
        /// A shown column of an entity table and its place among the shown columns.
        /// </summary>
        public struct ColumnInfo {
            public EntityColumn Column { get; set; }
            public int DisplayIndex { get; set; }
            public string Name { get { return Column.Name; } }

            public ColumnInfo(EntityColumn column, int display_index) : this() {
                if (column == null) throw new ArgumentNullException("column");
                Column = column;
                DisplayIndex = display_index;
            }
        }

        #region Fields
        object f_query;
        readonly List<object> f_rows = new List<object>();
        readonly List<DMVColumn> f_columns = new List<DMVColumn>();
        DMVColumnLayout f_layout = new DMVColumnLayout();
        EntityTableDef f_table_def;
        object f_selected;
        object f_saved_key;
        int f_saved_index = -1;
        bool f_loading;
        #endregion

        #region Events
        public static readonly RoutedEvent SelectedRecordChangedEvent = EventManager.RegisterRoutedEvent("SelectedRecordChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(DMVDataView));

        /// <summary>
        /// Raised when another record (or none) becomes selected.
        /// </summary>
        public event RoutedEventHandler SelectedRecordChanged {
            add { AddHandler(SelectedRecordChangedEvent, value); }
            remove { RemoveHandler(SelectedRecordChangedEvent, value); }
        }

        public static readonly RoutedEvent DoubleClickEvent = EventManager.RegisterRoutedEvent("DoubleClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(DMVDataView));

        /// <summary>
        /// Raised by a double click on a row or Enter on the selected row.
        /// </summary>
        public event RoutedEventHandler DoubleClick {
            add { AddHandler(DoubleClickEvent, value); }
            remove { RemoveHandler(DoubleClickEvent, value); }
        }

        public static readonly RoutedEvent StateChangedEvent = EventManager.RegisterRoutedEvent("StateChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(DMVDataView));

        /// <summary>
        /// Raised when the shown data is loaded anew or cleared.
        /// </summary>
        public event RoutedEventHandler StateChanged {
            add { AddHandler(StateChangedEvent, value); }
            remove { RemoveHandler(StateChangedEvent, value); }
        }
        #endregion

        public DMVDataView() {
            DefGrouppingIndex = -1;
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// The query shown: a BaseEntityCompiledQuery, a CompiledQuery or null. Setting it runs the
        /// query and selects the record of KeyToLoad.
        /// </summary>
        public object Query {
            get { return f_query; }
            set {
                if (value != null && !(value is BaseEntityCompiledQuery) && !(value is CompiledQuery))
                    throw new ArgumentOutOfRangeException("value", string.Format("Тип запроса {0} не поддерживается.", value.GetType()));
                var table_def = value is BaseEntityCompiledQuery ? ((BaseEntityCompiledQuery)value).Table.Defination : null;
                // The user's column changes stay when the same table is queried again.
                if (table_def != null && table_def == f_table_def) f_layout = GetLayout();
                f_query = value;
                BuildColumns();
                LoadRows();
                if (KeyToLoad != null) {
                    SelectIndex(DMVRecords.IndexOfKey(grid.Items, KeyToLoad));
                    KeyToLoad = null;
                }
                RaiseEvent(new RoutedEventArgs(StateChangedEvent, this));
            }
        }

        /// <summary>
        /// Key of the record to select when the next query is set; it is used once.
        /// </summary>
        public object KeyToLoad { get; set; }

        /// <summary>
        /// Index of the query's sort field whose column groups the rows; -1 (default) shows no
        /// groups.
        /// </summary>
        public int DefGrouppingIndex { get; set; }

        /// <summary>
        /// The selected record: an entity record object, or the Record of an untyped query. A record
        /// given is looked up by its key among the rows shown.
        /// </summary>
        public object SelectedRecord {
            get { return RowToRecord(grid.SelectedItem); }
            set { SelectIndex(value != null ? DMVRecords.IndexOfKey(grid.Items, DMVRecords.GetKey(value)) : -1); }
        }

        /// <summary>
        /// The record to go on with once the selected one is done with: the next row, or the previous
        /// one when the selected row is the last.
        /// </summary>
        public object NextRecord {
            get {
                int index = DMVRecords.NextIndex(grid.Items.Count, grid.SelectedIndex);
                return index >= 0 ? RowToRecord(grid.Items[index]) : null;
            }
        }

        /// <summary>
        /// The shown columns of an entity query, in display order.
        /// </summary>
        public IEnumerable<ColumnInfo> Columns {
            get {
                return f_columns.Select((c, i) => new { c, i }).Where(i => i.c.Column != null)
                    .Select(i => new ColumnInfo(i.c.Column, grid.Columns[i.i].DisplayIndex)).OrderBy(i => i.DisplayIndex).ToList();
            }
        }
        #endregion

        #region Public methods
        public void Clear() {
            Query = null;
        }

        /// <summary>
        /// Runs the query again; with save_selection the selected record (or the row at its place)
        /// stays selected.
        /// </summary>
        public void Refresh(bool save_selection) {
            if (f_query == null) return;
            if (save_selection) SaveSelectedState();
            LoadRows();
            if (save_selection) LoadSelectedState(false);
            RaiseEvent(new RoutedEventArgs(StateChangedEvent, this));
        }

        /// <summary>
        /// Remembers the selected record and its row for LoadSelectedState.
        /// </summary>
        public void SaveSelectedState() {
            f_saved_index = grid.SelectedIndex;
            f_saved_key = f_saved_index >= 0 ? DMVRecords.GetKey(grid.SelectedItem) : null;
        }

        /// <summary>
        /// Selects the remembered record again, or the row at its place when it is gone. With
        /// keep_selected a record selected meanwhile stays and is only brought into view.
        /// </summary>
        public void LoadSelectedState(bool keep_selected) {
            if (keep_selected && grid.SelectedItem != null) {
                grid.ScrollIntoView(grid.SelectedItem);
                return;
            }
            int index = DMVRecords.IndexOfKey(grid.Items, f_saved_key);
            if (index < 0 && f_saved_index >= 0 && grid.Items.Count > 0) index = Math.Min(f_saved_index, grid.Items.Count - 1);
            SelectIndex(index);
        }

        /// <summary>
        /// Moves the keyboard focus into the grid, onto the selected row.
        /// </summary>
        public void FocusData() {
            grid.Focus();
            if (grid.SelectedItem != null && grid.Columns.Count > 0) {
                grid.ScrollIntoView(grid.SelectedItem);
                grid.CurrentCell = new DataGridCellInfo(grid.SelectedItem, grid.Columns.OrderBy(i => i.DisplayIndex).First());
            }
        }

        /// <summary>
        /// The column choice, order and widths for the user's settings.
        /// </summary>
        public byte[] Save() {
            return GetLayout().Save();
        }

        /// <summary>
        /// Takes the column settings that Save gave; null gives the default columns.
        /// </summary>
        public void Load(byte[] data) {
            f_layout = DMVColumnLayout.Load(data);
            if (f_table_def != null) {
                BuildColumns();
                ApplyGrouping();
            }
        }
        #endregion

        #region Implementation
        DMVColumnLayout GetLayout() {
            if (f_table_def == null) return f_layout;
            var layout = new DMVColumnLayout();
            for (int i = 0; i < f_columns.Count; i++) {
                var gc = grid.Columns[i];
                layout.Items.Add(new DMVColumnLayout.Item {
                    Name = f_columns[i].Column.Name,
                    DisplayIndex = gc.DisplayIndex,
                    Width = gc.ActualWidth > 0 ? gc.ActualWidth : f_columns[i].Width
                });
            }
            return layout;
        }

        void BuildColumns() {
            grid.Columns.Clear();
            f_columns.Clear();
            f_table_def = null;
            if (f_query is BaseEntityCompiledQuery) {
                f_table_def = ((BaseEntityCompiledQuery)f_query).Table.Defination;
                f_columns.AddRange(f_layout.Resolve(f_table_def).Select(i => new DMVColumn(i.Key, i.Value)));
            } else if (f_query is CompiledQuery) {
                f_columns.AddRange(((CompiledQuery)f_query).Query.Table.Defination.FieldDefs.OrderedList.Select(i => new DMVColumn(i)));
            }
            foreach (var column in f_columns) grid.Columns.Add(CreateGridColumn(column));
        }

        static DataGridColumn CreateGridColumn(DMVColumn column) {
            var binding = new Binding(column.BindingPath) { Mode = BindingMode.OneWay };
            DataGridBoundColumn result;
            if (column.IsBool) {
                result = new DataGridCheckBoxColumn();
            } else {
                if (column.StringFormat != null) binding.StringFormat = column.StringFormat;
                result = new DataGridTextColumn();
            }
            result.Binding = binding;
            result.Header = column.Header;
            result.SortMemberPath = column.BindingPath;
            if (!double.IsNaN(column.Width) && column.Width > 0) result.Width = new DataGridLength(column.Width);
            return result;
        }

        /// <summary>
        /// Runs the query; rows of an untyped query are wrapped so the grid binds their values.
        /// </summary>
        void LoadRows() {
            f_loading = true;
            try {
                f_rows.Clear();
                if (f_query is BaseEntityCompiledQuery)
                    f_rows.AddRange(((IEnumerable)f_query).Cast<object>());
                else if (f_query is CompiledQuery)
                    f_rows.AddRange(((CompiledQuery)f_query).Select(i => new DMVRecordRow(i)));
                grid.ItemsSource = null;
                grid.ItemsSource = f_query != null ? f_rows : null;
                ApplyGrouping();
            } finally {
                f_loading = false;
            }
            UpdateSelected();
        }

        /// <summary>
        /// Groups the rows by the column of the query's sort field DefGrouppingIndex, when that field
        /// belongs to the queried table.
        /// </summary>
        void ApplyGrouping() {
            if (grid.ItemsSource == null) return;
            var view = CollectionViewSource.GetDefaultView(grid.ItemsSource);
            view.GroupDescriptions.Clear();
            var query = f_query is BaseEntityCompiledQuery ? ((BaseEntityCompiledQuery)f_query).Source.Query as SelectQuery : null;
            if (query == null || f_table_def == null || DefGrouppingIndex < 0 || DefGrouppingIndex >= query.SortFields.Count) return;
            var ident = query.SortFields[DefGrouppingIndex].FieldDefIdent;
            if (!ident.TableDefIdent.IsRoot) return;
            var column = f_table_def.Columns.OrderedList.FirstOrDefault(i => i.FieldDef == ident.FieldDef);
            if (column != null) view.GroupDescriptions.Add(new PropertyGroupDescription(new DMVColumn(column, double.NaN).BindingPath));
        }

        static object RowToRecord(object row) {
            return row is DMVRecordRow ? ((DMVRecordRow)row).Record : row;
        }

        void SelectIndex(int index) {
            grid.SelectedIndex = index;
            if (grid.SelectedItem != null) grid.ScrollIntoView(grid.SelectedItem);
            UpdateSelected();
        }

        void UpdateSelected() {
            var selected = SelectedRecord;
            if (!Equals(selected, f_selected)) {
                f_selected = selected;
                RaiseEvent(new RoutedEventArgs(SelectedRecordChangedEvent, this));
            }
        }
        #endregion

        #region Event handlers
        void grid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The grid's own event would bubble on to selectors above (tab controls).
            e.Handled = true;
            if (!f_loading) UpdateSelected();
        }

        void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            var row = ItemsControl.ContainerFromElement(grid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (row != null) RaiseEvent(new RoutedEventArgs(DoubleClickEvent, this));
        }

        void grid_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Enter && grid.SelectedItem != null) {
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(DoubleClickEvent, this));
            }
        }

        /// <summary>
        /// Records with their own colours paint their rows.
        /// </summary>
        void grid_LoadingRow(object sender, DataGridRowEventArgs e) {
            var color = e.Row.Item as IDMColorRecord;
            if (color != null && !color.UseDefaultBackColor) e.Row.Background = color.BackColorBrush;
            else e.Row.ClearValue(BackgroundProperty);
            if (color != null && !color.UseDefaultForeColor) e.Row.Foreground = color.ForeColorBrush;
            else e.Row.ClearValue(ForegroundProperty);
        }

        void context_menu_Opened(object sender, RoutedEventArgs e) {
            columns_item.IsEnabled = f_table_def != null;
            export_item.IsEnabled = f_query != null;
        }

        void columns_item_Click(object sender, RoutedEventArgs e) {
            var query = f_query as BaseEntityCompiledQuery;
            if (query == null) return;
            var dialog = new DMVColumnsSelect(query.Table, Columns, Window.GetWindow(this));
            if (dialog.ShowDialog() != true) return;
            // Columns kept keep their widths.
            var widths = GetLayout().Items.ToDictionary(i => i.Name, i => i.Width);
            var layout = new DMVColumnLayout();
            foreach (var column in dialog.Columns) {
                double width;
                if (!widths.TryGetValue(column.Name, out width)) width = double.NaN;
                layout.Items.Add(new DMVColumnLayout.Item { Name = column.Name, DisplayIndex = column.DisplayIndex, Width = width });
            }
            f_layout = layout;
            BuildColumns();
            ApplyGrouping();
        }

        void export_item_Click(object sender, RoutedEventArgs e) {
            var columns = f_columns.Select((c, i) => new { c, index = grid.Columns[i].DisplayIndex }).OrderBy(i => i.index).Select(i => i.c).ToList();
            try {
                DMVCalcExport.Export(columns, grid.Items.Cast<object>());
            } catch (Exception ex) {
                MessageBox.Show(Window.GetWindow(this), "Ошибка экспорта в OpenOffice Calc: " + ex.Message, "Экспорт", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
