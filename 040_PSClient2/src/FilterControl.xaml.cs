/*
 * Builds and runs search and statistics queries from panels of filter controls, and saves, loads,
 * imports and exports those setups as stored filter forms. Filters offered in the tree are
 * generated per table from field metadata. Double-clicking one adds a FilterContainer to
 * control_panel, and containers dropped into "OR group" boxes in group_panel are combined with Or.
 * GenerateQuery turns the containers into IDataFilter terms and, by Mode, either selects rows of
 * the main table or builds a GroupTable with grouping fields, aggregate columns and join columns.
 * GenerateFilterForm and LoadFilterForm are inverses: one writes the panels and statistic choices
 * into a PSDBFilterForm, the other rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
using PSBase;
using PSSDB;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;
using Microsoft.Win32;
using PSClient2.SpecialTypes;
using LANVETRO;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using SOLLERO;
using PSClientBase;
using Table = TORDENO.DataModel.Table;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for FilterControl.xaml
    /// </summary>
    public partial class FilterControl : UserControl, IPSDBParamSupport, ITableWindowNotify
    {
        /// <summary>
        /// Assigned by the owning code. ConfigName and generate_button_Click dereference it, so it
        /// must be set before grid params are saved or loaded or a report is requested.
        /// </summary>
        public SearchControl Owner { get; internal set; }

        /// <summary>
        /// Becomes true after the first full Reload from UserControl_Loaded_1. Later Loaded events
        /// skip rebuilding unless a reload flag for the current mode is set.
        /// </summary>
        private bool f_loaded;
        /// <summary>
        /// Starts as Statistic, so the Mode setter only changes the layout when a different value
        /// is assigned; assigning Statistic first does nothing.
        /// </summary>
        private SeachMode f_mode = SeachMode.Statistic;
        /// <summary>
        /// True only while GroupBox_Drop moves a container. ControlEvent then keeps empty OR group
        /// boxes, so the target box is not removed before the container is added to it.
        /// </summary>
        private bool f_drop = false;
        public SeachMode Mode
        {
            get              { return f_mode; }
            set
            {
                if (f_mode != value)
                {
                    f_mode = value;
                    // Statistic shows the statistics grid, its star-sized row and its splitter;
                    // any other mode collapses them and gives the row zero height.
                    stat_grid.Visibility = (f_mode == SeachMode.Statistic ? Visibility.Visible : System.Windows.Visibility.Collapsed);
                    stat_row.Height = (f_mode != SeachMode.Statistic ? new GridLength(0) : new GridLength(1, GridUnitType.Star));

                    stat_splitter.Visibility = stat_grid.Visibility;


                }
            }
        }

        /// <summary>
        /// Display name of Mode, used as the default file name in the export dialogs; an unknown
        /// mode gives an empty string.
        /// </summary>
        public string ModeName
        {
            get { switch (Mode) {
                    case SeachMode.Search: return "Поиск";
                    case SeachMode.Statistic: return "Статистика";
                    default: return "";} }
        }

        /// <summary>
        /// Reads and writes the selected item of stat_table_combo, and is null when nothing is
        /// selected. A change of selection raises stat_table_combo_SelectionChanged when that
        /// handler is attached, which clears the filters and rebuilds the filter tree and statistic
        /// fields.
        /// </summary>
        public TableDef MainTableDef
        {
            get { return (TableDef)stat_table_combo.SelectedItem; }
            set { stat_table_combo.SelectedItem = value; }
        }

        /// <summary>
        /// Registers the generated filters when the type is first used. This lets saved filter IDs
        /// resolve through Filters.GetFilter before any control has loaded. RegisterFilters does
        /// nothing without a provider.
        /// </summary>
        static FilterControl()
        {
            RegisterFilters();
        }


        /// <summary>
        /// Candidate grouping fields for the rows of a statistics result, refilled by
        /// LoadStatFields; IsChecked holds the user's choice.
        /// </summary>
        ObservableCollection<CheckedFieldDef> f_vert_fields = new ObservableCollection<CheckedFieldDef>();
        /// <summary>
        /// Reference fields whose master records can each become a separate result column.
        /// </summary>
        ObservableCollection<CheckedFieldDef> f_horz_fields = new ObservableCollection<CheckedFieldDef>();
        /// <summary>
        /// Numeric and time fields that can get Sum, Avg, Min or Max aggregates; IsAssigned marks
        /// the ones in use.
        /// </summary>
        ObservableCollection<GroupColumn> f_cols = new ObservableCollection<GroupColumn>();
        /// <summary>
        /// Cleared the first time the control becomes visible, so that event loads filter forms
        /// only once.
        /// </summary>
        private bool f_is_first_shown = true;

        /// <summary>
        /// Wraps main_grid and right_grid in PSGridSaver objects, so their splitter sizes can be
        /// stored by SaveParams and restored by LoadParams. The tree column and the statistics row
        /// are taken as tracked, visible entries.
        /// </summary>
        public FilterControl()
        {
            InitializeComponent();

            //Статистика
            MainGridSaver = new PSGridSaver(main_grid, true, false);
            RightGridSaver = new PSGridSaver(right_grid, false, true);
            TreeWidth = MainGridSaver.GetCol(this.tree_col);
            TreeWidth.IsVisible = true;
            StatHeight = RightGridSaver.GetRow(this.stat_row);
            StatHeight.IsVisible = true;
        }

        /// <summary>
        /// Builds a new filter form from the current state, with Mode and the main table name. In
        /// Statistic mode the checked vertical and horizontal field names and the assigned columns
        /// are joined with ';', e.g. checked fields "a" and "b" give "a;b". Each container becomes
        /// a PSDBFilter in the form's group, holding the control's two values and its negation
        /// flag.
        /// </summary>
        public PSSDB.PSDBFilterForm GenerateFilterForm()
        {
            SELRABEXDatabase db = PSClientStatic.Database;
            PSDBFilterForm form = db.FilterForms.CreateEntityRecord();
            PSDBFilterGroup group = db.FilterGroups.CreateEntityRecord();
            form.Group.SetRecord(group);

            form.Mode = (int)this.Mode;
            form.MainTable = MainTableDef.Name;

            if (Mode == SeachMode.Statistic)
            {
                form.VFields = string.Join(";", from i in f_vert_fields where i.IsChecked select i.Defination.Name);
                form.HFields = string.Join(";", from i in f_horz_fields where i.IsChecked select i.Defination.Name);
                form.Columns = string.Join(";", from i in f_cols where i.IsAssigned select i.ToString());
            }

            // Main panel filters are saved in panel order without a SubGroupID. Sorter numbering
            // continues into the OR groups below, so three main filters and one grouped filter
            // give Sorter 4 to the grouped one.
            IEnumerable<FilterContainer> fcs = control_panel.Children.OfType<FilterContainer>();
            int sorter = 0;
            foreach (FilterContainer fc in fcs)
            {
                PSDBFilter db_filter = group._Filters.CreateEntityRecord();
                group.AddFilter(db_filter);

                db_filter.Sorter = ++sorter;
                db_filter.FilterID = fc.Filter.ID;
                object v1, v2;
                ((IFilterControl)fc.Control).ValuesFromControl(out v1, out v2);
                db_filter.V1 = v1;
                db_filter.V2 = v2;
                db_filter.IsNegate = ((IFilterControl)fc.Control).IsNegate;
            }

            // n counts every GroupBox, empty ones included, so SubGroupID follows box position:
            // filters in the first and third boxes get "1" and "3" when the second is empty.
            // LoadFilterForm only needs the values to differ between boxes.
            int n = 0;
            foreach (GroupBox gb in group_panel.Children.OfType<GroupBox>())
            {
                n++;
                // Inside a box, filters are saved ordered by filter ID, not in their on-screen
                // order.
                fcs = (gb.Content as System.Windows.Controls.StackPanel).Children.OfType<FilterContainer>().OrderBy(i => i.Filter.ID).ToArray();
                if (fcs.Count() != 0)
                {
                    foreach (FilterContainer fc in fcs)
                    {
                        PSDBFilter db_filter = group._Filters.CreateEntityRecord();
                        group.AddFilter(db_filter);

                        db_filter.Sorter = ++sorter;
                        db_filter.FilterID = fc.Filter.ID;
                        object v1, v2;
                        ((IFilterControl)fc.Control).ValuesFromControl(out v1, out v2);
                        db_filter.V1 = v1;
                        db_filter.V2 = v2;
                        db_filter.IsNegate = ((IFilterControl)fc.Control).IsNegate;
                        db_filter.SubGroupID = n.ToString();
                    }
                }
            }
            return form;
        }

        /// <summary>
        /// Converts the panels into query terms and runs them for the current Mode. Search returns
        /// the TypedSelect result of the main table, Statistic returns the GroupTable selection,
        /// and any other mode throws NotImplementedException. A container whose CreateFilter
        /// returns null adds no term.
        /// </summary>
        public object GenerateQuery()
        {
            // Sorting by filter ID puts containers of the same filter next to each other, which
            // the loop needs to build OR groups. OrderBy is stable, so their panel order is kept.
            FilterContainer[] fcs = GetFilterContainers().OrderBy(i => i.Filter.ID).ToArray();
            List<IDataFilter> filters = new List<IDataFilter>(fcs.Length);

            for (int i = 0; i < fcs.Length; )
            {
                FilterContainer fc = fcs[i];
                IDataFilter filter = null;
                // Two or more adjacent containers with the same ID become one Or term, e.g. IDs
                // [A, A, B] give Or(A1, A2) and B. AutoContainsFilter containers are never merged;
                // each gives its own term, so repeated ones are ANDed.
                if (!(fc.Filter is AutoContainsFilter) && i < fcs.Length - 1 && fc.Filter.ID == fcs[i + 1].Filter.ID) //Формируем OR-группу.
                {
                    List<IDataFilter> temp = new List<IDataFilter>(fcs.Length - i);
                    // This inner loop moves i past the whole run. If every member returns null,
                    // the run adds no term at all.
                    while (i < fcs.Length && fcs[i].Filter.ID == fc.Filter.ID)
                    {
                        FilterContainer _fc = fcs[i++];

                        IDataFilter _filter = _fc.Filter.CreateFilter(_fc.Control);

                        if (_filter != null)
                            temp.Add(_filter);
                    }

                    if (temp.Count > 0)
                        filter = new Or(temp.ToArray());
                }
                else
                {
                    // A single container, or an AutoContainsFilter, gives one term and advances to
                    // the next container.
                    filter = fc.Filter.CreateFilter(fc.Control);
                    i++;
                }

                if (filter != null)
                    filters.Add(filter);
            }

            //Группы ИЛИ.
            foreach (GroupBox g in group_panel.Children.Cast<GroupBox>())
            {
                // Each OR group box becomes one Or term that is ANDed with the main filters. Only
                // boxes holding at least one container produce a term.
                FilterContainer[] fcs2 = (g.Content as System.Windows.Controls.StackPanel).Children.OfType<FilterContainer>().OrderBy(i => i.Filter.ID).ToArray();
                if (fcs2.Count() > 0)
                {
                    List<IDataFilter> tmp = new List<IDataFilter>();
                    foreach (FilterContainer fc in fcs2)
                    {
                        IDataFilter f = fc.Filter.CreateFilter(fc.Control);
                        if (f != null)
                            tmp.Add(f);
                    }
                    if (tmp.Count > 0)
                        filters.Add(new Or(tmp.ToArray()));
                }
            }

            //Режим.
            List<object> args = new List<object>(filters);
            // args starts with the filter terms. Search appends the sort terms from GetAutoSorters
            // and selects through the entity table found by the main table's name.
            if (Mode == SeachMode.Search)
            {
                args.AddRange(this.MainTableDef.GetAutoSorters().OfType<object>());
                object res = ((BaseEntityTable)PSClientStatic.Database.Tables[this.MainTableDef.Name]).TypedSelect(args.ToArray());
                return res;
            }
            if (Mode == SeachMode.Statistic)
            {
                // Statistic mode groups rows of the main table. Each checked vertical field
                // becomes a grouping field, and a Not(IsNull) term drops rows where it is empty.
                // Grouping on two fields therefore also requires both to be set.
                GroupTable result = new GroupTable(PSClientStatic.Database.Tables[this.MainTableDef.Name]);
                
                //По вертикали.
                FieldDef v_f = null;
                foreach (FieldDef fd in GetVertStatFields())
                {
                    if (v_f == null) v_f = fd;
                    result.AddGroupFieldDef(fd);

                    args.Add(new Not(new IsNull(fd.CreateIdent())));

                    //Расширяем.
                    if (fd.IsReference)
                    {
                        // A reference grouping field also brings in the code and name fields of
                        // its master table as lookups next to the key.
                        foreach (FieldDef nfd in fd.MasterTableDef.FieldDefs.OrderedList.Where(i => i.IsCodeField || i.IsNameField))
                        {
                            result.AddGroupLookup(fd, nfd);
                        }
                    }
                }
                // The first checked vertical field in table order carries the row count aggregate,
                // so at least one field must be checked.
                if (v_f == null) throw new Exception("Нужно выбрать хотя бы одно поле по-вертикали.");

                result.AddAggregate(v_f, DMAggregateFunction.Count, "Общее число");

                // Each chosen aggregate gets a column named after the field plus a suffix,
                // captioned with the friendly name and the function. For example, a field "total"
                // with ShowSum and ShowAvg adds "total_sum" and "total_avg".
                foreach (GroupColumn c in GetStatColumns())
                {
                    if (c.ShowSum)
                        result.AddAggregate(c.Defination, DMAggregateFunction.Sum, c.Defination.Name + "_sum", c.Defination.FriendlyName + "(Сумма)");

                    if (c.ShowAvg)
                        result.AddAggregate(c.Defination, DMAggregateFunction.Avg, c.Defination.Name + "_avg", c.Defination.FriendlyName + "(Среднее)");

                    if (c.ShowMin)
                        result.AddAggregate(c.Defination, DMAggregateFunction.Min, c.Defination.Name + "_min", c.Defination.FriendlyName + "(Минимум)");

                    if (c.ShowMax)
                        result.AddAggregate(c.Defination, DMAggregateFunction.Max, c.Defination.Name + "_max", c.Defination.FriendlyName + "(Максимум)");
                }

                //По горизонтали.
                foreach (FieldDef fd in GetHorzStatFields())
                {
                    // Each checked horizontal reference field becomes one join column per master
                    // record, read from the master table ordered by its "name" field.
                    Table tbl = PSClientStatic.Database.Tables[fd.MasterTableDef.Name];

                    FieldDef tfd = tbl.Defination.FieldDefs["name"];
                    Record[] flds = tbl.Select(new SortFieldIdentInfo(tfd.CreateIdent(), System.Data.SqlClient.SortOrder.Ascending)).ToArray();
                    // The 1024 limit counts all master records, including those with empty names
                    // that are skipped below.
                    if (flds.Length > 1024)
                        throw new Exception("Количество колонок не может быть больше 1024.");

                    foreach (Record rec in flds)
                    {
                        // The column name is the field name, an underscore and the key text, e.g.
                        // field "cashier" and key 5 give "cashier_5", with the record's name as
                        // caption. Records with a null or empty name get no column.
                        object key = rec.PrimaryKey;
                        string name = (string)rec[tfd.Index].Value;

                        if (!string.IsNullOrEmpty(name))
                        {
                            result.AddJoin(fd, key, fd.Name + "_" + key.ToString(), name);
                        }
                    }
                }

                // At this point args holds the filter terms plus one Not(IsNull) term per grouping
                // field.
                return result.Select(args.ToArray());
            }
            throw new NotImplementedException("Данный тип запросов не реализован.");
        }

        /// <summary>
        /// Only main panel containers; those inside OR group boxes are not returned.
        /// </summary>
        public IEnumerable<FilterContainer> GetFilterContainers()
        {
            return control_panel.Children.OfType<FilterContainer>();
        }

        /// <summary>
        /// Refills the saved-forms node with forms of the current Mode, sorted by name, and leaves
        /// it empty without read right. Each item holds its form in Tag and has its own context
        /// menu whose Tag is also the form. GetTag and the export handler find the form that way.
        /// </summary>
        public void LoadFilterForms()
        {
            this.filter_forms_group.Items.Clear();

            if (!ActiveFilterRight.CanRead) return;

            SELRABEXDatabase db = PSClientStatic.Database;
            foreach (PSDBFilterForm form in db.FilterForms
                .Select(db.FilterForms.Filter(i => i.Mode == (int)Mode), db.FilterForms.Asc(i => i.Name)))
            {
                TreeViewItem tvi = new TreeViewItem();
                tvi.Header = form.ToString();
                tvi.Tag = form;
                tvi.ContextMenu = CreateFilterFormMenu();
                tvi.ContextMenu.Tag = form;
                tvi.KeyDown += new KeyEventHandler(filter_form_KeyDown);
                this.filter_forms_group.Items.Add(tvi);
            }
        }

        /// <summary>
        /// Right set from the user's role for the current Mode; any other mode gives null.
        /// </summary>
        public PSACFilterFormRight ActiveFilterRight
        {
            get
            {
                switch (Mode)
                {
                    case SeachMode.Search: return PSClientStatic.User.Role.SearchFilterForm;
                    case SeachMode.Statistic: return PSClientStatic.User.Role.StatFilterForm;
                    default: return null;
                }
            }
        }

        /// <summary>
        /// Builds a fresh menu for each form item. Every entry is enabled from the matching right
        /// of ActiveFilterRight at build time, so a change of rights shows only after
        /// LoadFilterForms runs again.
        /// </summary>
        private ContextMenu CreateFilterFormMenu()
        {
            ContextMenu cm = new ContextMenu();
            cm.FontSize = 14;
            MenuItem item;

            //Обычные.
            item = new MenuItem();
            item.Header = "Загрузить";
            item.FontWeight = System.Windows.FontWeights.Bold;
            item.Click += new RoutedEventHandler(filter_form_load_Click);
            item.IsEnabled = ActiveFilterRight.CanExecute;
            cm.Items.Add(item);

            cm.Items.Add(new Separator());

            item = new MenuItem();
            item.Header = "Переименовать...";
            item.Click += new RoutedEventHandler(filter_form_rename_Click);
            item.IsEnabled = ActiveFilterRight.CanWrite;
            cm.Items.Add(item);

            item = new MenuItem();
            item.Header = "Удалить";
            item.Click += new RoutedEventHandler(filter_form_delete_Click);
            item.IsEnabled = ActiveFilterRight.CanDelete;
            cm.Items.Add(item);

            cm.Items.Add(new Separator());

            item = new MenuItem();
            item.Header = "Импорт...";
            item.Click += new RoutedEventHandler(filter_form_import_Click);
            item.IsEnabled = ActiveFilterRight.CanImport;
            cm.Items.Add(item);

            item = new MenuItem();
            item.Header = "Экспорт...";
            item.Click += new RoutedEventHandler(filter_form_export_Click);
            item.IsEnabled = ActiveFilterRight.CanExport;
            cm.Items.Add(item);

            return cm;
        }

        private void filter_form_export_Click(object sender, RoutedEventArgs e)
        {
            // The form comes from the Tag of the menu that owns the clicked item, as set in
            // LoadFilterForms.
            PSDBFilterForm form = (PSDBFilterForm)(((MenuItem)e.Source).Parent as ContextMenu).Tag;

            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = string.Format("{0} ({1})", form.Name, ModeName);
            dialog.DefaultExt = ".vmdata";
            dialog.Filter = "Данные Cyvinia (.vmdata)|*.vmdata";
            dialog.OverwritePrompt = true;

            if (dialog.ShowDialog() == true)
            {
                // Writes a file header and the form, with its master and nested records included.
                using (DBWriter writer = new TORDENO.DataModel.DBWriter(form.Database, dialog.FileName))
                {
                    writer.WriteMasterRecords = true;
                    writer.WriteNestedRecords = true;
                    writer.WriteHead(form.Database.CreateHeader());
                    writer.Write(form.Wrapper);
                }
            }
        }


        /// <summary>
        /// Exports every form of the current Mode into one file, ordered by the table's auto
        /// sorters.
        /// </summary>
        private void export_all(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = string.Format("{0}", ModeName);
            dialog.DefaultExt = ".vmdata";
            dialog.Filter = "Данные Cyvinia (.vmdata)|*.vmdata";
            dialog.OverwritePrompt = true;

            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                using (DBWriter writer = new TORDENO.DataModel.DBWriter(PSClientStatic.Database, dialog.FileName))
                {
                    writer.WriteMasterRecords = true;
                    writer.WriteNestedRecords = true;
                    writer.WriteHead(PSClientStatic.Database.CreateHeader());
                    foreach (PSDBFilterForm f in PSClientStatic.Database.FilterForms.Select(i => i.Mode == (int)Mode, PSClientStatic.Database.FilterForms.Defination.GetAutoSorters()))
                    {
                        writer.Write(f.Wrapper);
                    }
                }
            }
        }


        /// <summary>
        /// Reads records in file order and inserts the forms found. Non-form records are collected
        /// until a form appears; after the form, following PSDBFilter records join the same list
        /// until another kind of record or the end of file. The form's group must be among them,
        /// since Single throws otherwise. LoadFilterForms runs in finally, so the tree is refreshed
        /// on success, early end and error.
        /// </summary>
        private void filter_form_import_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".vmdata";
            dialog.Filter = "Данные Cyvinia (.vmdata)|*.vmdata";

            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                List<PSDBRecord> records = new List<PSDBRecord>();
                try
                {
                    using (DBReader reader = new DBReader(PSClientStatic.Database, dialog.FileName))
                    {
                        PSDBRecord rec = null;
                        // rec carries a record already read by the inner loop into the next round,
                        // so it is handled without reading again.
                        while (true)
                        {
                            if (rec == null)
                            {
                                // End of file here returns at once; records collected after the
                                // last form are not inserted, and the finally block still reloads
                                // the list.
                                Record r = reader.Read(); if (r == null) return;
                                rec = (PSDBRecord)((BaseEntityRecord)r).UntypedValue;
                            }

                            if (rec is PSDBFilterForm)
                            {
                                PSDBFilterForm form= (PSDBFilterForm)rec;
                                rec = null;
                                //Ищем форму с таким же именем
                                PSDBFilterForm new_form = form.Database.FilterForms.Select(i => (i.Mode == form.Mode) && i.Name==form.Name).SingleOrDefault();
                                // An existing form with the same Mode and Name is replaced only
                                // when the user answers Yes. On No, new_form stays set, so the
                                // imported form and its filters are skipped below.
                                if ((new_form != null) && (MyMsgBox.Show(string.Format("\"{0}\" уже существует. Заменить?", new_form.Name), "Импорт", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes))
                                {
                                    new_form.Delete();
                                    new_form = null;
                                }

                                //Проверим, возможно время менять уникальные ID
                                bool temp_id = form.Database.FilterForms.Select(i => i.ID == form.ID).Any();

                                // ok becomes true only when the file ends right after a form's
                                // filters; the outer loop then stops once this form is stored.
                                bool ok = false;
                                while (true)
                                {
                                    // Reading stops at the first record that is not a PSDBFilter;
                                    // that record stays in rec for the outer loop.
                                    Record r = reader.Read();
                                    if (r == null) {
                                        ok = true;
                                        break;
                                    }

                                    rec=(PSDBRecord)((BaseEntityRecord)r).UntypedValue;
                                    //формируем группу.
                                    if (rec is PSDBFilter)
                                    {
                                        records.Add(rec);
                                        rec = null;
                                    }
                                    else break;
                                }

                                // Inserts only when no form had that name or it was deleted above.
                                // When the form's ID already exists in the table (temp_id), the
                                // group, the form and each filter get new GUIDs, and the filters
                                // point at the new group ID. The group is inserted first, then the
                                // form, then the filters.
                                if (new_form == null)
                                {
                                    PSDBFilterGroup fg = records.OfType<PSDBFilterGroup>().Single(i => i.ID== form.Group.TypedKey);
                                    if (temp_id)
                                    {
                                        //Меняем ForeignKeys и ID формы.
                                        fg.ID = Guid.NewGuid();
                                        form.ID = Guid.NewGuid();
                                    }

                                    form.Group.SetRecord(fg);
                                    form.Group.TypedRecord.Insert();
                                    form.Insert();

                                    foreach (PSDBFilter fc in records.OfType<PSDBFilter>())
                                    {
                                        if (temp_id)
                                        {
                                            fc.Group.TypedKey = fg.ID;
                                            fc.ID = Guid.NewGuid();
                                        }
                                        fc.Insert();
                                    }
                                }
                                // Emptied after every form, so a group and filters read for one
                                // form never carry into the next.
                                records.Clear();
                                if (ok) break;
                            }
                            else
                            {
                                // Records that come before a form, such as its group, are kept for
                                // the form that follows.
                                records.Add(rec);
                                rec = null;
                            }
                        }
                    }
                }
                finally
                {
                    LoadFilterForms();
                }
            }
        }

        /// <summary>
        /// With no modifier keys, Enter loads and Delete deletes the form. The event source is the
        /// tree item or an element inside it, and GetTag finds the form through Tag.
        /// </summary>
        private void filter_form_KeyDown(object sender, KeyEventArgs e)
        {
            if(Keyboard.Modifiers==ModifierKeys.None)
            {
                if (e.Key == Key.Enter)
                {
                    filter_form_load_Click(sender, e);
                    return;
                }
                if (e.Key == Key.Delete)
                {
                    filter_form_delete_Click(sender, e);
                    return;
                }
            }
        }

        private void filter_form_rename_Click(object sender, RoutedEventArgs e)
        {
            // The form comes from the Tag of the clicked item or one of its ancestors. Rename
            // errors are shown in a message box, and the list is reloaded only on success.
            PSDBFilterForm form = GetTag<PSDBFilterForm>(e.Source);
            string name = form.Name;
            if (InputWindow.InputString(ref name, "Введите имя формы", Window.GetWindow(this)))
            {
                try
                {
                    form.Rename(name);
                    LoadFilterForms();
                }
                catch (Exception ex)
                {
                    MyMsgBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void filter_form_delete_Click(object sender, RoutedEventArgs e)
        {
            // Asks first. On Yes it deletes the record and reloads the list, showing any error in
            // a message box instead of throwing.
            PSDBFilterForm form = GetTag<PSDBFilterForm>(e.Source);
            if (MyMsgBox.Show(string.Format("Удалить \"{0}\"?", form), null, MessageBoxButton.YesNo, MessageBoxImage.Exclamation)
                == MessageBoxResult.Yes)
            {
                try
                {
                    form.Delete();
                    LoadFilterForms();
                }
                catch (Exception ex)
                {
                    MyMsgBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }


        private void filter_form_load_Click(object sender, RoutedEventArgs e)
        {
            // Loads the form chosen from the menu or by Enter; errors from loading are not caught
            // here.
            PSDBFilterForm filter_form = GetTag<PSDBFilterForm>(e.Source);
            LoadFilterForm(filter_form);                
        }

        /// <summary>
        /// Removes all filters and OR groups; in Statistic mode it also unchecks all grouping
        /// fields and clears all columns. With add_date_filter, an AutoDateFilter is added for the
        /// main table's date field when there is one; SingleOrDefault throws if there is more than
        /// one.
        /// </summary>
        public void Clear(bool add_date_filter)
        {
            this.control_panel.Children.Clear();
            this.group_panel.Children.Clear();

            if (Mode == SeachMode.Statistic)
            {
                //Статистика
                foreach (CheckedFieldDef cfd in f_vert_fields) cfd.IsChecked = false;
                foreach (CheckedFieldDef cfd in f_horz_fields) cfd.IsChecked = false;
                foreach (GroupColumn gc in f_cols) gc.Clear();
            }

            if (add_date_filter)
            {
                var date_fid = MainTableDef.FieldDefs.OrderedList.SingleOrDefault(i => i.IsDateField);
                if (date_fid != null) AddFilter(new AutoDateFilter(date_fid));
            }
        }

        /// <summary>
        /// Adds a container for the filter to the main panel. A filter marked IsOnly may appear
        /// only once there; HasControl does not count containers in OR groups.
        /// </summary>
        public FilterContainer AddFilter(Filter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");

            if (filter.IsOnly && HasControl(filter))
                throw new InvalidOperationException(string.Format("Невозможно добавить второй фильтр типа {0}.", filter.Name));

            FilterContainer fc = new FilterContainer();
            fc.Init(filter, new ControlEvent(this.ControlEvent));

            //Ищем место для добавления.
            for (int i = control_panel.Children.Count - 1; i>=0; i--)
            {
                // Scanning from the end places the new container right after the last one with the
                // same filter ID, so copies of one filter stay together. With no match it goes at
                // the end. For example, panel [A, B, A, C] plus A gives [A, B, A, A, C].
                var el = control_panel.Children[i];
                if ((el is FilterContainer )&& ((FilterContainer)el).Filter.ID==filter.ID)
                {
                    control_panel.Children.Insert(i+1, fc);
                    return fc;
                }
            }

            control_panel.Children.Add(fc);
            return fc;
        }

        /// <summary>
        /// Restores a saved filter into the main panel. An ID that Filters.GetFilter cannot resolve
        /// returns null and the entry is dropped. Values and negation are pushed into the control
        /// after it is created.
        /// </summary>
        public FilterContainer AddFilter(PSDBFilter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");

            Filter f = Filters.GetFilter(filter.FilterID);
            if (f == null) return null;

            FilterContainer fc = AddFilter(f);

            IFilterControl fc_iface = (IFilterControl)fc.Control;
            fc_iface.ValuesToControl(filter.V1, filter.V2);
            fc_iface.IsNegate = filter.IsNegate;

            return fc;
        }

        /// <summary>
        /// Adds an "OR group" box at the end of group_panel, optionally filled with saved filters.
        /// Restored containers cannot be dragged out again. New containers enter through
        /// GroupBox_Drop, which is attached here.
        /// </summary>
        public GroupBox AddLogicalGroup(PSDBFilter[] db_filters=null)
        {
            GroupBox box = new GroupBox();
            box.Header = "Группа ИЛИ";
            box.MinHeight = 50;
            box.AllowDrop = true;
            box.Content = new System.Windows.Controls.StackPanel { Orientation = Orientation.Vertical };
            System.Windows.Controls.StackPanel st = new System.Windows.Controls.StackPanel { Orientation = Orientation.Vertical };
            if (db_filters != null)
            {
                foreach (PSDBFilter filter in db_filters)
                {
                    if (filter != null)
                    {
                        // Like AddFilter, unregistered filter IDs are skipped. Unlike AddFilter,
                        // this does not check for IsOnly.
                        Filter f = Filters.GetFilter(filter.FilterID);
                        if (f == null) continue;
                        FilterContainer fc = new FilterContainer();
                        fc.Init(f, new ControlEvent(this.ControlEvent));
                        fc.AllowDragAndDrop = false;
                        st.Children.Add(fc);

                        IFilterControl fc_iface = (IFilterControl)fc.Control;
                        fc_iface.ValuesToControl(filter.V1, filter.V2);
                        fc_iface.IsNegate = filter.IsNegate;
                    }
                }
            }
            // The content is the panel st holding the restored containers; GenerateFilterForm,
            // GenerateQuery and GroupBox_Drop all read it as a StackPanel.
            box.Content = st;

            box.Drop += new DragEventHandler(GroupBox_Drop);

            group_panel.Children.Add(box);
            return box;
        }

        /// <summary>
        /// Rebuilds the control from a saved form; a null form only clears it.
        /// </summary>
        public void LoadFilterForm(PSDBFilterForm form)
        {
            Clear(false);//Загружаем
            if (form == null) return;

            SELRABEXDatabase db = PSClientStatic.Database;
            // Setting the main table can run stat_table_combo_SelectionChanged, which calls
            // Clear(true) and may add a date filter, then rebuilds the lists for the new table.
            // The Clear(false) below removes that date filter, so only the saved filters remain.
            MainTableDef = db.Defination.TableDefs[form.MainTable];

            Clear(false);
            if (Mode == SeachMode.Statistic)
            {
                // Saved names are matched case-insensitively; saved names no longer in the list
                // are ignored.
                HashSet<string> v_fields = new HashSet<string>(form.VFields.Split(';'), StringComparer.InvariantCultureIgnoreCase);
                foreach (CheckedFieldDef cfd in f_vert_fields) cfd.IsChecked = v_fields.Contains(cfd.Defination.Name);

                HashSet<string> h_fields = new HashSet<string>(form.HFields.Split(';'), StringComparer.InvariantCultureIgnoreCase);
                foreach (CheckedFieldDef cfd in f_horz_fields) cfd.IsChecked =h_fields.Contains(cfd.Defination.Name);

                // Saved columns are parsed against the main table and keyed by field, and columns
                // not in the form are cleared. Two saved entries for the same field make
                // ToDictionary throw.
                var act_cols = form.Columns.Split(';').Where(i => !string.IsNullOrWhiteSpace(i))
                    .Select(i => GroupColumn.Parse(i, this.MainTableDef)).ToDictionary(i => i.Defination);
                foreach (GroupColumn gc in f_cols) 
                {
                    GroupColumn gc_def;
                    if (act_cols.TryGetValue(gc.Defination, out gc_def)) gc.Assign(gc_def);
                    else gc.Clear();
                }
            }

            //Добавляем фильтры
            var filters = form.Group.TypedRecord.Filters;
            // Filters without a SubGroupID go to the main panel through AddFilter, which checks
            // IsOnly. Each distinct SubGroupID becomes one OR group box, in order of first
            // appearance.
            foreach (var f in filters.Where(i=>string.IsNullOrEmpty(i.SubGroupID))) AddFilter(f);
            var filters_g= filters.Where(i=>!string.IsNullOrEmpty(i.SubGroupID));
            if(filters_g.Count()>0)
                foreach(string id in filters_g.Select(i=>i.SubGroupID).Distinct())AddLogicalGroup(filters_g.Where(i=>i.SubGroupID==id).ToArray());
        }

        /// <summary>
        /// Looks only at the main panel.
        /// </summary>
        private bool HasControl(Filter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");
            return control_panel.Children.OfType<FilterContainer>().Any(i => i.Filter.ID == filter.ID);
        }

        /// <summary>
        /// Handles requests from a container. Close removes it from whichever StackPanel holds it
        /// and, unless a drop is in progress, removes every OR group box left empty. Dublicate adds
        /// another container of the same filter to the main panel, which throws for an IsOnly
        /// filter already there.
        /// </summary>
        private void ControlEvent(FilterContainer fc, ControlEventType ev_type)
        {
            var parent = fc.Parent as System.Windows.Controls.StackPanel;
            switch (ev_type)
            {
                case ControlEventType.Close:
                    parent.Children.Remove(fc);
                    if (!f_drop)
                        foreach (GroupBox gbx in this.group_panel.Children.Cast<GroupBox>().ToArray())
                        {
                            if ((gbx.Content as System.Windows.Controls.StackPanel).Children.Count == 0)
                            {
                                group_panel.Children.Remove(gbx);
                            }
                        }
                    break;
                case ControlEventType.Dublicate:
                    AddFilter(fc.Filter);
                    break;
            }
        }

        /// <summary>
        /// Adds a named category node under main_filters_group and returns it for filling.
        /// </summary>
        private TreeViewItem CreateFilterGroup(string name)
        {
            TreeViewItem item = new TreeViewItem();
            item.Header = name;
            main_filters_group.Items.Add(item);
            return item;
        }


        #region DefaultFilters generators

        /// <summary>
        /// Registers the filters of the four tables with the Filters registry; without a provider
        /// nothing happens. Called from the static constructor and again on every Reload.
        /// </summary>
        private static void RegisterFilters()
        {
            if (PSBase.PSStatic.HasProvider)
            {
                RegisterFiltersForTable(PSClientStatic.Database.Documents.Defination);
                RegisterFiltersForTable(PSClientStatic.Database.Transactions.Defination);
                RegisterFiltersForTable(PSClientStatic.Database.Violations.Defination);
                RegisterFiltersForTable(PSClientStatic.Database.ActivityLog.Defination);
            }
        }

        /// <summary>
        /// Registration covers the table itself and its nested tables.
        /// </summary>
        private static void RegisterFiltersForTable(TableDef td)
        {
            CreateDefaultFilters(null, (EntityTableDef)td, true);
        }


        /// <summary>
        /// Calls Filters.GetFilter for each listed filter type in turn; the results are not kept.
        /// </summary>
        private static void RegisterDocumentFilters()
        {
            Filters.GetFilter(typeof(DateFilter));
            Filters.GetFilter(typeof(LastDaysFilter));

            Filters.GetFilter(typeof(DocumentNumberFilter));
            Filters.GetFilter(typeof(DocumentTypeFilter));
            Filters.GetFilter(typeof(CashNoFilter));
            Filters.GetFilter(typeof(CashierFilter));
            Filters.GetFilter(typeof(DocumentDurationFilter));
            Filters.GetFilter(typeof(DocumentTotalFilter));
            Filters.GetFilter(typeof(DocumentPositionFilter));
            Filters.GetFilter(typeof(DocumentTransactionFilter));

            Filters.GetFilter(typeof(ContainsOperFilter));
            Filters.GetFilter(typeof(ContainsGoodFilter));
            Filters.GetFilter(typeof(ContainsNameFilter));
            Filters.GetFilter(typeof(ContainsPriceFilter));
            Filters.GetFilter(typeof(ContainsQuantityFilter));
            Filters.GetFilter(typeof(ContainsTotalFilter));
            Filters.GetFilter(typeof(ContainsInputKindFilter));
            Filters.GetFilter(typeof(ContainsCardTypeFilter));
            Filters.GetFilter(typeof(ContainsDiscountFilter));
            Filters.GetFilter(typeof(ContainsPayTypeFilter));
            Filters.GetFilter(typeof(ContainsPaymentFilter));
            Filters.GetFilter(typeof(ContainsPaybackFilter));
        }

        /// <summary>
        /// Rebuilds the filter tree for the current main table, which must be an EntityTableDef.
        /// </summary>
        private void LoadFilters()
        {
            this.main_filters_group.Items.Clear();
            CreateDefaultFilters(this.main_filters_group, (EntityTableDef)this.MainTableDef, false);
        }

        /// <summary>
        /// Creates filters for the table under its friendly name, then for each nested table under
        /// a "related items" category, ordered by the nested table's friendly name. Nested filters
        /// are tied to the nested table's reference field, which wraps them in AutoContainsFilter.
        /// </summary>
        private static void CreateDefaultFilters(TreeViewItem main_filters_group, EntityTableDef etd, bool register_mode)
        {
            CreateDefaultFilters(main_filters_group, etd.FriendlyName, etd, null, register_mode);
            foreach (EntityNestedTable etbl in etd.NestedTables.OrderedList.OrderBy(i => ((FieldDef)i.ReferenceFieldDef).TableDef.FriendlyName))
            {
                EntityTableDef _etd = (EntityTableDef)((FieldDef)etbl.ReferenceFieldDef).TableDef;

                CreateDefaultFilters(main_filters_group, string.Format("Фильтры по связанным элементам \"{0}\"", _etd.FriendlyName), _etd, (FieldDef)etbl.ReferenceFieldDef, register_mode);
            }
        }

        /// <summary>
        /// Builds one category of filters from the fields of tdf. With register_mode the filters go
        /// to the Filters registry and no tree items are made; otherwise they are deduplicated,
        /// sorted and added under a new category node. A non-null ref_field means the fields belong
        /// to a nested table: most filters are then wrapped, and date and Guid-reference filters
        /// are skipped.
        /// </summary>
        private static void CreateDefaultFilters(TreeViewItem main_filters_group, string category, EntityTableDef tdf,
            FieldDef ref_field, bool register_mode)
        {
            var filters = new List<Filter>();

            // Fields must pass FilterField with IncludeToFilters; for nested tables
            // IncludeToContainFilters overrides it when set. The main table passes null for the
            // second selector, so only IncludeToFilters decides there.
            foreach (FieldDef fd in tdf.FieldDefs.OrderedList.Where(i=>FilterField(i,
                f => f.IncludeToFilters, f => ref_field == null ? null : f.IncludeToContainFilters)).OrderBy(i => i.FilterName))
            {
                // A field with a special filter gets an instance of the type named in
                // SpecialFilter, built with the field; Type.GetType throws if the name does not
                // resolve. This filter is never wrapped for a nested table.
                if (fd.HasSpecialFilter)
                {
                    var fltr = CreateFilter((AutoFilter)Activator.CreateInstance(Type.GetType(fd.SpecialFilter, true), fd), null);
                    if (register_mode)
                        Filters.RegisterFilter(fltr);
                    else filters.Add(fltr);
                    continue;
                }

                if (fd.Type == SqlTypes.DateTime)
                {
                    if (ref_field == null) //Только отдельным набором.
                    {
                        AutoFilter date_filter = new AutoDateFilter(fd);
                        AutoFilter ld_filter = new AutoLastDaysFilter(fd);

                        if (register_mode)
                        {
                            Filters.RegisterFilter(date_filter);
                            Filters.RegisterFilter(ld_filter);
                        }
                        else
                        {
                            filters.Add(date_filter);
                            filters.Add(ld_filter);
                        }
                    }
                    continue;
                }

                if (fd.IsReference)
                {
                    // References not stored as Guid, and the field named "user", get a lookup
                    // filter on the field itself.
                    if (fd.Type != SqlTypes.Guid || fd.Name == "user")
                    {
                        AutoFilter reference_filter = CreateFilter(new AutoReferenceLookupFilter(fd), ref_field);

                        if (register_mode)
                        {
                            Filters.RegisterFilter(reference_filter);
                        }
                        else
                        {
                            filters.Add(reference_filter);
                        }
                    }
                    else
                    {
                        // Other Guid references get, on the main table only, a lookup on the first
                        // code field of the master table, named after that code field. Without a
                        // code field there is no filter.
                        if (ref_field == null) //Только отдельным набором.
                        {
                            FieldDef code = fd.MasterTableDef.FieldDefs.OrderedList.FirstOrDefault(i => i.IsCodeField);
                            if (code != null)
                            {
                                var reference_filter = CreateFilter(new AutoReferenceLookupFilter(code), ref_field);
                                reference_filter.Name = code.FilterName;
                                if (register_mode)
                                {
                                    Filters.RegisterFilter(reference_filter);
                                }
                                else
                                {
                                    filters.Add(reference_filter);
                                }
                            }
                        }
                    }
                    continue;
                }

                if (fd.Type == SqlTypes.Decimal)
                {
                    AutoFilter decimal_filter = CreateFilter(new AutoDecimalRangeFilter(fd), ref_field);
                    if (register_mode)
                    {
                        Filters.RegisterFilter(decimal_filter);
                    }
                    else
                    {
                        filters.Add(decimal_filter);
                    }
                    continue;
                }

                if (fd.Type == SqlTypes.Integer)
                {
                    AutoFilter integer_filter = CreateFilter(new AutoIntegerRangeFilter(fd), ref_field);
                    if (register_mode)
                    {
                        Filters.RegisterFilter(integer_filter);
                    }
                    else
                    {
                        filters.Add(integer_filter);
                    }
                    continue;
                }

                // String and BigInteger fields get an exact-value filter; strings also get a
                // part-match filter.
                if (fd.Type == SqlTypes.String || fd.Type == SqlTypes.BigInteger)
                {
                    AutoFilter string_filter = CreateFilter(new AutoStringFilter(fd), ref_field);
                    AutoFilter string_part_filter = null;
                    if (fd.Type == SqlTypes.String) string_part_filter = CreateFilter(new AutoStringPartFilter(fd), ref_field);
                    if (register_mode)
                    {
                        Filters.RegisterFilter(string_filter);
                        if (string_part_filter != null)
                            Filters.RegisterFilter(string_part_filter);
                    }
                    else
                    {
                        filters.Add(string_filter);
                        if (string_part_filter !=null)
                            filters.Add(string_part_filter);
                    }
                    continue;
                }

                if (fd.Type == SqlTypes.TimeSpan)
                {
                    AutoFilter ts_filter = CreateFilter(new AutoTimeSpanFilter(fd), ref_field);
                    if (register_mode)
                    {
                        Filters.RegisterFilter(ts_filter);
                    }
                    else
                    {
                        filters.Add(ts_filter);
                    }
                    continue;
                }
            }

            // Filters with the same Name are reduced to one. A single AutoReferenceLookupFilter
            // wins over the others in its group. Two lookups with the same name, or two other
            // filters with no lookup, throw InvalidOperationException.
            var grouped_filters = from f in filters group f by f.Name into g select g;
            filters = new List<Filter>(filters.Count);
            foreach (var gfs in grouped_filters)
            {
                if (gfs.Count() > 1) //Несколько фильтров с одинаковыми именами. Можно оставить только один.
                {
                    AutoReferenceLookupFilter[] ref_filters = gfs.OfType<AutoReferenceLookupFilter>().ToArray();
                    Filter[] other_filters = gfs.Where(i=>!(i is AutoReferenceLookupFilter)).ToArray();
                    if (ref_filters.Length != 0) //Больше ничего необходимо. Взять первый.
                    {
                        if (ref_filters.Length > 1)
                            throw new InvalidOperationException(string.Format("Несколько AutoReferenceLookupFilter фильтров {0}.", gfs.Key));
                        filters.Add(ref_filters[0]);
                    }
                    else
                    {
                        if (other_filters.Length > 1)
                            throw new InvalidOperationException(string.Format("Несколько фильтров {0}.", gfs.Key));
                        filters.Add(other_filters[0]);
                    }
                }
                else
                {
                    filters.Add(gfs.First());
                }
            }

            // Sorted with the default comparison of Filter.
            filters.Sort();

            // In register mode no node is created. filters stays empty in that mode because every
            // add sits in the non-register branch, so the final loop never touches the null
            // group_item.
            var group_item = !register_mode ? new TreeViewItem() : null;
            if (!register_mode)
            {
                group_item.Header = category;
                group_item.IsExpanded = true;
                main_filters_group.Items.Add(group_item);
            }

            // For nested tables that show it, an AutoTableContainsFilter on the reference field
            // heads the category.
            if (ref_field != null && tdf.ShowContainedFilter)
            {
                AutoFilter fltr = new AutoTableContainsFilter(ref_field);
                if (register_mode)
                {
                    Filters.RegisterFilter(fltr);
                }
                else
                {
                    group_item.Items.Add(fltr);
                }
            }

            foreach (Filter f in filters)
            {
                group_item.Items.Add(f);
            }
        }

        /// <summary>
        /// Проверить допустимо ли использовать данный фильтр.
        /// </summary>
        /// <param name="selectors">Чем позже, тем выше приоритет.</param>
        private static bool FilterField(FieldDef fd,
            params Func<FieldDef, bool?>[] selectors)
        {
            // The first non-null answer wins, and with none the field is allowed. Example: on a
            // nested table, IncludeToFilters true and IncludeToContainFilters false give false.
            // IsUsed false hides a field before any selector is asked.
            if (fd.IsUsed == false) return false; //Скрыт всегда.
            for (int i = selectors.Length - 1; i >= 0; i--)
            {
                bool? r = selectors[i](fd);
                if (r.HasValue) return r.Value;
            }
            return true;
        }

        /// <summary>
        /// Returns the filter unchanged for the main table, or wrapped in AutoContainsFilter on
        /// ref_field for a nested table.
        /// </summary>
        private static AutoFilter CreateFilter(AutoFilter filter, FieldDef ref_field)
        {
            if (ref_field == null) return filter;

            return new AutoContainsFilter(ref_field, filter);
        }

        /// <summary>
        /// Adds three fixed category nodes (date, document properties, document contents) and fills
        /// them with filters looked up by type.
        /// </summary>
        private void CreateDocumnetFilters()
        {
            TreeViewItem date = this.CreateFilterGroup("Дата");
            TreeViewItem docp = this.CreateFilterGroup("Свойства документа");
            TreeViewItem docc = this.CreateFilterGroup("Содержимое документа");

            date.Items.Add(Filters.GetFilter(typeof(DateFilter)));
            date.Items.Add(Filters.GetFilter(typeof(LastDaysFilter)));

            docp.Items.Add(Filters.GetFilter(typeof(DocumentNumberFilter)));
            docp.Items.Add(Filters.GetFilter(typeof(DocumentTypeFilter)));
            docp.Items.Add(Filters.GetFilter(typeof(CashNoFilter)));
            docp.Items.Add(Filters.GetFilter(typeof(CashierFilter)));
            docp.Items.Add(Filters.GetFilter(typeof(DocumentDurationFilter)));
            docp.Items.Add(Filters.GetFilter(typeof(DocumentTotalFilter)));
            docp.Items.Add(Filters.GetFilter(typeof(DocumentPositionFilter)));
            docp.Items.Add(Filters.GetFilter(typeof(DocumentTransactionFilter)));

            docc.Items.Add(Filters.GetFilter(typeof(ContainsOperFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsGoodFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsNameFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsPriceFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsQuantityFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsTotalFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsInputKindFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsCardTypeFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsDiscountFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsPayTypeFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsPaymentFilter)));
            docc.Items.Add(Filters.GetFilter(typeof(ContainsPaybackFilter)));
        }
        #endregion

        /// <summary>
        /// Returns source itself when it is T; otherwise walks up the logical Parent chain and
        /// returns the first Tag of type T. Throws if source is not a FrameworkElement or no
        /// ancestor's Tag matches. The walk stops at the first parent that is not a
        /// FrameworkElement.
        /// </summary>
        private static T GetTag<T>(object source)
        {
            if (source is T) return (T)source;
            if (!(source is FrameworkElement)) throw new Exception("source is not FrameworkElement.");

            for (FrameworkElement el = (FrameworkElement)source; el != null; el = (FrameworkElement)el.Parent)
            {
                if (el.Tag is T)
                    return (T)el.Tag;

                if (!(el.Parent is FrameworkElement)) break;
            }
            throw new Exception("Tag was not found.");
        }

        #region UI

        /// <summary>
        /// Skipped in the designer. The full setup runs on the first load, or when the global
        /// reload flag for this control's mode is set; Reload clears that flag.
        /// </summary>
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            if (!f_loaded ||
                (PSClientStatic.NeedReloadStatisticsControl && f_mode == SeachMode.Statistic) ||
                (PSClientStatic.NeedReloadSearchControl && f_mode == SeachMode.Search))
            {
                // Binds the three lists; LoadStatFields later refills the same collections in
                // place.
                stat_fields_vert.ItemsSource = (ObservableCollection<CheckedFieldDef>)f_vert_fields;
                stat_fields_horz.ItemsSource = (ObservableCollection<CheckedFieldDef>)f_horz_fields;
                stat_cols.ItemsSource = (ObservableCollection<GroupColumn>)f_cols;

                InitStaticHeader();

                // The save button and the import and export items follow the rights of the current
                // mode.
                template_save_button.Visibility = ActiveFilterRight.CanCreate ? Visibility.Visible : Visibility.Collapsed;
                export_item.IsEnabled = ActiveFilterRight.CanExport;
                import_item.IsEnabled = ActiveFilterRight.CanImport;
                f_loaded = true;
                Reload();
            }
        }

        /// <summary>
        /// Fills the main table combo with documents, transactions and violations. The activity log
        /// is offered only when the role may search it. Search mode also offers tickets and, when
        /// the matching violation type is switched on, queue status. Documents is selected as the
        /// main table.
        /// </summary>
        private void InitStaticHeader()
        {
            SELRABEXDatabase db = PSClientStatic.Database;
            List<TableDef> tables = new List<TableDef>(3)
            {
                db.Documents.Defination,
                db.Transactions.Defination,
                db.Violations.Defination
            };
            if (PSClientStatic.User.Role.SearchActivityLog.CanExecute)
                tables.Add(db.ActivityLog.Defination);
            if(Mode == SeachMode.Search)
            {
                //Получение данных по статусам очередей и данных по талонам
                if (PSClientStatic.ClientContent.ViolationTypes.Where(i => i.Code == 1031 && i.IsOn).Count() > 0)
                   tables.Add(db.QueueStatus.Defination);
                tables.Add(db.Tickets.Defination);
            }
            this.MainTableDef = db.Documents.Defination;
            this.stat_table_combo.ItemsSource = tables;
        }

        /// <summary>
        /// A Filter item adds a container, and a tree item holding a form loads that form; other
        /// items are ignored.
        /// </summary>
        private void filter_list_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (filter_tree.SelectedItem is Filter)
            {
                FilterDoubleClicked((Filter)filter_tree.SelectedItem);
            }
            else if (filter_tree.SelectedItem is TreeViewItem)
            {
                TreeViewItem tvi = (TreeViewItem)filter_tree.SelectedItem;
                if (tvi.Tag is PSDBFilterForm)
                {
                    FilterFormDoubleClicked((PSDBFilterForm)tvi.Tag);
                }
            }
        }

        /// <summary>
        /// Writes each saved filter's ID, values and negation to the trace output before loading;
        /// errors from loading are shown in a message box.
        /// </summary>
        private void FilterFormDoubleClicked(PSDBFilterForm filter_form)
        {
            try
            {
                foreach (var f in filter_form.Group.TypedRecord.Filters)
                {
                    Trace.WriteLine(string.Format("ID={0},V1={1},V2={2},IsNegate={3}", f.FilterID, f.V1, f.V2, f.IsNegate));
                }
                LoadFilterForm(filter_form);
            }
            catch (Exception ex)
            {
                MyMsgBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Errors such as a second IsOnly filter are shown in a message box instead of thrown.
        /// </summary>
        private void FilterDoubleClicked(Filter f)
        {
            try
            {
                AddFilter(f);
            }
            catch (Exception ex)
            {
                MyMsgBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Clears everything and adds the date filter back.
        /// </summary>
        private void reset_button_Click(object sender, RoutedEventArgs e)
        {
            Clear(true);
        }

        /// <summary>
        /// Sets Owner.InReport to true and does nothing else here.
        /// </summary>
        private void generate_button_Click(object sender, RoutedEventArgs e)
        {
            Owner.InReport = true;
        }

        /// <summary>
        /// Suggests the first free name "Новая форма N" among forms of this mode, compared
        /// case-insensitively; with N = 1 and 2 taken it offers 3. After the user edits it, the
        /// name is checked against the database again. The current state is then saved as a new
        /// form.
        /// </summary>
        private void template_save_button_Click(object sender, RoutedEventArgs e)
        {
            SELRABEXDatabase db = PSClientStatic.Database;
            var forms = db.FilterForms.Select(i => i.Mode == (int)Mode).ToDictionary(i => i.Name, StringComparer.InvariantCultureIgnoreCase);
            string name;
            for (int i = 1; ; i++)
            {
                name = "Новая форма " + i.ToString();
                if (!forms.ContainsKey(name)) break;
            }
            if (InputWindow.InputString(ref name, "Введите имя формы", Window.GetWindow(this)))
            {
                if (db.FilterForms.Count(i => i.ID, i => i.Mode == (int)Mode && i.Name == name) > 0)
                {
                    MyMsgBox.Show("Форма с таким именем уже существует!", null, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                PSSDB.PSDBFilterForm form = GenerateFilterForm();
                form.Name = name;

                try
                {
                    form.Insert();
                    LoadFilterForms();
                }
                catch (Exception ex)
                {
                    MyMsgBox.Show("Ошибка сохранения: " + ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Changing the main table resets the filters, adds a date filter, and rebuilds the filter
        /// tree and statistic fields for the new table.
        /// </summary>
        private void stat_table_combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Clear(true);

            LoadFilters();
            LoadStatFields();
        }

        /// <summary>
        /// Full refresh in dependency order: register filters, refill the table combo, list saved
        /// forms, then build the filter tree and statistic fields for the selected table. Clears
        /// the pending reload flag for this mode.
        /// </summary>
        public void Reload()
        {
            RegisterFilters();
            InitStaticHeader();
            LoadFilterForms();
            LoadFilters();
            LoadStatFields();

            if (f_mode == SeachMode.Statistic) PSClientStatic.NeedReloadStatisticsControl = false;
            if (f_mode == SeachMode.Search) PSClientStatic.NeedReloadSearchControl = false;
        }

        /// <summary>
        /// Refills the three statistic lists from the main table with nothing selected; without a
        /// table all three stay empty.
        /// </summary>
        private void LoadStatFields()
        {
            f_vert_fields.Clear();
            f_horz_fields.Clear();
            f_cols.Clear();

            if (MainTableDef != null)
            {
                // Vertical candidates: IncludeToGrouping decides when set; otherwise reference
                // fields and integer, big integer, string and Guid fields qualify.
                // FieldDefComparer puts reference fields first.
                foreach (var fd in MainTableDef.FieldDefs.OrderedList.Where(i =>
                    {
                        if (i.IsUsed == false) return false;

                        var r = i.IncludeToGrouping;
                        if (r.HasValue) return r.Value;

                        return i.IsReference || i.Type == SqlTypes.BigInteger || i.Type == SqlTypes.Integer 
                            || i.Type == SqlTypes.String || i.Type == SqlTypes.Guid;
                    }).OrderBy(i => i, new FieldDefComparer()))
                {
                    f_vert_fields.Add(new CheckedFieldDef(fd,false));
                }
                // Horizontal candidates are reference fields not excluded from grouping, with
                // IncludeToColumns true or unset, ordered by filter name.
                foreach (var fd in MainTableDef.FieldDefs.OrderedList.Where(i => 
                    i.IsUsed != false && i.IsReference &&
                        (i.IncludeToGrouping != false && (i.IncludeToColumns ?? true))).OrderBy(i => i.FilterName))
                {
                    f_horz_fields.Add(new CheckedFieldDef(fd,false));
                }
                // Aggregate columns: IncludeToAggregate decides when set; otherwise non-reference
                // decimal and time span fields qualify. They are ordered by friendly name.
                foreach (var fd in MainTableDef.FieldDefs.OrderedList.Where(i => 
                    {
                        if(i.IsUsed==false) return false;
                        var r = i.IncludeToAggregate;
                        if (r.HasValue) return r.Value;
                        return !i.IsReference && (i.Type == SqlTypes.Decimal || i.Type == SqlTypes.TimeSpan);
                    }).OrderBy(i => i.FriendlyName))
                {
                    f_cols.Add(new GroupColumn(fd));
                }
            }
        }

        /// <summary>
        /// Checked vertical fields in the table's field order, not the display order of the list;
        /// GenerateQuery uses the first of them for the count.
        /// </summary>
        public FieldDef[] GetVertStatFields()
        {
            HashSet<FieldDef> selected = new HashSet<FieldDef>(from i in f_vert_fields where i.IsChecked select i.Defination);
            return (from i in MainTableDef.FieldDefs.OrderedList where selected.Contains(i) select i).ToArray();
        }

        /// <summary>
        /// Checked horizontal fields, in table field order.
        /// </summary>
        public FieldDef[] GetHorzStatFields()
        {
            HashSet<FieldDef> selected = new HashSet<FieldDef>(from i in f_horz_fields where i.IsChecked select i.Defination);
            return (from i in MainTableDef.FieldDefs.OrderedList where selected.Contains(i) select i).ToArray();
        }

        /// <summary>
        /// Assigned columns in table field order; ToDictionary would throw if two columns shared a
        /// field.
        /// </summary>
        public GroupColumn[] GetStatColumns()
        {
            Dictionary<FieldDef, GroupColumn> columns = (from i in f_cols where i.IsAssigned select i).ToDictionary(i => i.Defination);
            List<GroupColumn> result = new List<GroupColumn>(columns.Count);
            foreach (var fd in MainTableDef.FieldDefs.OrderedList)
            {
                GroupColumn c;
                if (columns.TryGetValue(fd, out c)) result.Add(c);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Stores the grid layouts per user under keys built from ConfigName, e.g.
        /// "FILTER_CONTROL_Search_MAIN_GRID" when Owner.Mode prints as Search.
        /// </summary>
        public void SaveParams(PSDBParamManager manager)
        {
            manager.WriteUser(ConfigName + "_MAIN_GRID", this.MainGridSaver.Save());
            manager.WriteUser(ConfigName + "_RIGHT_GRID", RightGridSaver.Save());
        }

        /// <summary>
        /// Reads back the same keys, with null as the default handed to Load.
        /// </summary>
        public void LoadParams(PSDBParamManager manager)
        {
            this.MainGridSaver.Load(manager.ReadUser<byte[]>(ConfigName + "_MAIN_GRID", null));
            RightGridSaver.Load(manager.ReadUser<byte[]>(ConfigName + "_RIGHT_GRID", null));
        }


        /// <summary>
        /// Assigned in the constructor.
        /// </summary>
        public PSGridSaver MainGridSaver { get; private set; }
        public PSGridSaver RightGridSaver { get; private set; }
        public PSGridColWidth TreeWidth { get; private set; }
        public PSGridRowHeight StatHeight { get; private set; }

        /// <summary>
        /// Depends on Owner.Mode, not on this control's Mode, so Owner must be set.
        /// </summary>
        public string ConfigName
        {
            get { return string.Format("FILTER_CONTROL_{0}", Owner.Mode.ToString()); }
        }

        private void refresh_filter_forms(object sender, RoutedEventArgs e)
        {
            LoadFilterForms();
        }

        #endregion

        /// <summary>
        /// The first time the control becomes visible, saved forms are loaded through the
        /// dispatcher after the current event finishes; later visibility changes do nothing here.
        /// </summary>
        private void userControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            if (this.IsVisible && f_is_first_shown)
            {
                f_is_first_shown = false;
                this.Dispatcher.BeginInvoke(new Action(() => LoadFilterForms()));
            }
        }

        /// <summary>
        /// Places a newly opened table window over right_grid. It restores the normal state, moves
        /// the window to the grid's top-left screen point and gives it the grid's current size.
        /// </summary>
        void ITableWindowNotify.TableWindowOpened(TableWindow window)
        {
            window.WindowState = WindowState.Normal;
            Point pt= this.right_grid.PointToScreen(new Point());
            window.Left = pt.X;
            window.Top = (pt.Y);
            window.Width = this.right_grid.ActualWidth;
            window.Height = this.right_grid.ActualHeight;
        }

        /// <summary>
        /// Accepts a dragged container. It is removed from its current panel with f_drop set, so
        /// empty group boxes, the target included, are kept. It is then made non-draggable and
        /// appended to this box. Other data is ignored, but the event is marked handled either way.
        /// </summary>
        private void GroupBox_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("PSClient2.FilterContainer"))
            {
                f_drop = true;
                FilterContainer filter = (FilterContainer)e.Data.GetData("PSClient2.FilterContainer");
                this.ControlEvent(filter, ControlEventType.Close);
                filter.AllowDragAndDrop = false;
                ((sender as GroupBox).Content as System.Windows.Controls.StackPanel).Children.Add(filter);
                f_drop = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Adds a new OR group only when no empty one exists, so this button never adds a second
        /// empty box.
        /// </summary>
        private void addGroupOr_Click(object sender, RoutedEventArgs e)
        {
            bool needed = false;
            foreach (var gr in this.group_panel.Children)
            {
                if (((gr as GroupBox).Content as System.Windows.Controls.StackPanel).Children.Count == 0)
                {
                    needed = true;
                    break;
                }
            }
            if (!needed)
                this.AddLogicalGroup();
        }

        /// <summary>
        /// Removes every OR group with its filters; main panel filters stay.
        /// </summary>
        private void delGroups_Click(object sender, RoutedEventArgs e)
        {
            this.group_panel.Children.Clear();
        }

        /// <summary>
        /// Orders reference fields before other fields, then by FilterName descending, since both
        /// comparisons put y before x. Example: references "B" and "A" and a plain field "C" sort
        /// as B, A, C.
        /// </summary>
        private class FieldDefComparer : Comparer<FieldDef>
        {
            public override int Compare(FieldDef x, FieldDef y)
            {
                int result = y.IsReference.CompareTo(x.IsReference);
                if (result == 0)
                    result = y.FilterName.CompareTo(x.FilterName);
                return result;
            }
        }
    }
}
