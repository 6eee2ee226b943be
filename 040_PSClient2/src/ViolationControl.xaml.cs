/*
 * Shows a filterable journal of violation records and lets the user review each one against its
 * transactions and archive video. Refresh turns the date pickers, approval combo and cash, cashier
 * and type selections into filters for violation_grid. Double-clicking a violation sets the shared
 * `violation` field and fills trans_grid with its transactions. It also looks up neighbouring
 * documents with LoadChecks and plays video from the cash's camera. Approve, deflect and edit
 * write the record back and refresh, moving to the next row. The f_refresh_lock flag stops Refresh
 * from running while several filter controls are set in code, so one Refresh follows the whole
 * batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;
using TORDENO.DataModel.Visualization;
using PSClient2.SpecialTypes;
using PSBase;
using PSClientBase;
using SOLLERO;
using PSSDB;
using PSVideoIntrf;
using LANVETRO;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;

namespace PSClient2
{
    public partial class ViolationControl : UserControl, IMediaState, IPSDBParamSupport
    {
        #region properties
        /// <summary>
        /// Passed as the log name in the approve and deflect activity log entries.
        /// </summary>
        public static readonly string ALogName = "Журнал нарушений";
        public ApproveTypes ApproveTypes { get; private set; }
        public PSGridSaver MainGridSaver { get; private set; }
        public PSGridSaver VideoGridSaver { get; private set; }
        public PSGridColWidth ViolationColWidth { get; private set; }
        public PSGridRowHeight VideoRowHeight { get; private set; }

        /// <summary>
        /// Acts only when the value changes. A change to true reloads cash_combo from the
        /// database's Cashes table, so the list is current each time it opens; a repeated set of
        /// the same value does nothing.
        /// </summary>
        public bool IsCashDropDownOpen
        {
            get => f_is_cash_drop_down_open;
            set {
                if (f_is_cash_drop_down_open != value)
                {
                    f_is_cash_drop_down_open = value;
                    if(value)
                        UpdateSelectSource(cash_combo, PSClientStatic.Database.Cashes);
                }
            }
        }

        public bool IsCashierDropDownOpen
        {
            get => f_is_cashier_drop_down_open;
            set
            {
                if (f_is_cashier_drop_down_open != value)
                {
                    f_is_cashier_drop_down_open = value;
                    if (value)
                    {
                        // Precondition: both pickers hold text that DateTime.Parse accepts in the
                        // current culture, or Parse throws here.
                        DateTime minDate = DateTime.Parse(date_picker_from.Text);
                        DateTime maxDate = DateTime.Parse(date_picker_till.Text);

                        // The window is widened by two days on each side: a range from the 10th to
                        // the 12th queries violations from the 8th to the 14th. UNION removes
                        // duplicate names, and the result column takes its name from the first
                        // select, so it is read as "name".
                        var query = string.Format(
                                                  "select name from cashier union select distinct cashier_name FROM violation where date between '{0}' and '{1}'",
                                                  minDate.AddDays(-2), maxDate.AddDays(2)
                                                 );

                        // Provider.Select can return null. In that case no names are added and the
                        // code below falls back to the Cashiers table.
                        var reader = (PSClientConfig.Current as PSConfig).Provider.Select(query);

                        var data = new ObservableCollection<object>();

                        if(reader != null)
                        {
                            while(reader.Read())
                                if(reader["name"].ToString() != "")
                                    data.Add(reader["name"]);

                            reader.Close();
                        }

                        // Empty names were skipped above, so this fallback also applies when every
                        // name found was empty.
                        if(data.Count > 0)
                            cashier_combo.ItemsSource = data;
                        else
                            UpdateSelectSource(cashier_combo, PSClientStatic.Database.Cashiers);
                    }
                }
            }
        }

        /// <summary>
        /// When the drop-down opens, type_combo is rebuilt from the client's violation types.
        /// Example with types {1 off, 2 on, 3 off}: if HideManualViolation is set, the list is {2},
        /// because type 1 is excluded even if enabled. Otherwise it is {1, 2}, because type 1 is
        /// kept even when disabled.
        /// </summary>
        public bool IsTypeDropDownOpen
        {
            get => f_is_type_drop_down_open;
            set
            {
                if (f_is_type_drop_down_open != value)
                {
                    f_is_type_drop_down_open = value;

                    if(value)
                    {
                        var types = PSClientStatic.ClientContent.ViolationTypes;

                        ObservableCollection<object> data;

                        if(PSClientStatic.DBParamManager.HideManualViolation)
                            data = new ObservableCollection<object>(types.Where(i => i.IsOn && (int)i.PrimaryKey != 1));
                        else
                            data = new ObservableCollection<object>(types.Where(i => i.IsOn || (int)i.PrimaryKey == 1));

                        type_combo.ItemsSource = data;
                    }
                }
            }
        }
        #endregion

        #region var
        /// <summary>
        /// Filter values captured by the last Refresh; f_max_date is the day after the "till" date.
        /// </summary>
        DateTime f_min_date, f_max_date;
        ApproveTypeItem f_approve_type;
        PSDBCash[] f_selected_cashes;
        string[] f_selected_cashiers;
        PSDBViolationType[] f_selected_types;
        /// <summary>
        /// f_first_load stays true until the first Refresh in Loaded. f_was_video_shown must be
        /// true for the approve and deflect buttons to enable.
        /// </summary>
        bool f_first_load = true, f_was_video_shown;
        bool f_is_cash_drop_down_open, f_is_cashier_drop_down_open, f_is_type_drop_down_open;
        /// <summary>
        /// f_refresh_lock makes Refresh return early. f_dt_was_open and f_dt_lock_changed decide
        /// which date-picker changes trigger a Refresh.
        /// </summary>
        bool f_refresh_lock, f_dt_was_open, f_dt_lock_changed = true;
        /// <summary>
        /// The violation last double-clicked. LoadChecks, ReloadTransGrid and StartPlay(camera, dt)
        /// read it, so it must be set before they run.
        /// </summary>
        PSDBViolation violation;
        /// <summary>
        /// Neighbouring documents found by LoadChecks. A non-null next or preview document makes
        /// the matching video button visible.
        /// </summary>
        PSDBDocument f_doc_next, f_doc_preview, f_doc_current;
        #endregion

        public ViolationControl()
        {
            // Assigned before InitializeComponent, so the object already exists while the XAML
            // content is built.
            ApproveTypes = new ApproveTypes();
            InitializeComponent();

            MainGridSaver  = new PSGridSaver(main_grid, true, false);
            VideoGridSaver = new PSGridSaver(video_grid, false, true);

            ViolationColWidth = MainGridSaver.GetCol(violation_col);
            ViolationColWidth.IsVisible = true;

            // The video row starts hidden. The star height of 82 applies once StartPlay makes the
            // row visible.
            VideoRowHeight = VideoGridSaver.GetRow(video_row);
            VideoRowHeight.IsVisible = false;
            VideoRowHeight.Height = new GridLength(82, GridUnitType.Star);
        }

        /// <summary>
        /// Rebuilds violation_grid's query from the current filter controls. It does nothing while
        /// f_refresh_lock is set or in the designer. If select_item is given, that record is
        /// selected after the new query is set.
        /// </summary>
        public void Refresh(object select_item = null)
        {
            if(f_refresh_lock)
                return;

            if(DesignerProperties.GetIsInDesignMode(this))
                return;

            video.Clear();

            var db = PSClientStatic.Database;
            f_min_date           = date_picker_from.SelectedDate.Value.Date;
            // Adding one day covers the whole last day. From the 5th to the 7th, the range is the
            // 5th 00:00 to the 8th 00:00 inclusive.
            f_max_date           = date_picker_till.SelectedDate.Value.Date + TimeSpan.FromDays(1);           
            f_approve_type       = approve_combo.SelectedItem as ApproveTypeItem;
            // An empty selection gives null, which means no filter for that field.
            f_selected_cashes    = cash_combo.SelectedItems.Count    > 0 ? cash_combo.SelectedItems.OfType<PSDBCash>().ToArray() : null;
            f_selected_cashiers  = cashier_combo.SelectedItems.Count > 0 ? cashier_combo.SelectedItems.OfType<string>().ToArray() : null;
            f_selected_types     = type_combo.SelectedItems.Count    > 0 ? type_combo.SelectedItems.OfType<PSDBViolationType>().ToArray() : null;

            var filters = new List<object>();
            filters.Add(db.Violations.Asc(i => i.Date));
            filters.Add(db.Violations.Filter(i => i.Date >= f_min_date && i.Date <= f_max_date));

            // An approval type maps to several states. A violation matches if its DB_State equals
            // any of them.
            if(f_approve_type != null)
                filters.Add(new Or( f_approve_type.States.Select(i => new Equals(db.Violations.GetFieldIdent(v => v.DB_State), (int)i)).OfType<IDataFilter>().ToArray() ));
 
            // Each multi-selection becomes one Or filter, so a violation matches if its cash is
            // any of the chosen ones. The same holds for cashiers and types below.
            if(f_selected_cashes != null)
                filters.Add(new Or( f_selected_cashes.Select(cash => db.Violations.Filter(i => i.Cash.TypedKey == cash.ID)).ToArray() ));
 
            if(f_selected_cashiers != null)
                filters.Add(new Or( f_selected_cashiers.Select(cashier => db.Violations.Filter(i => i.CashierName == cashier)).ToArray() ));

            // An explicit type selection takes priority. The HideManualViolation filter is added
            // only when no type is chosen.
            if(f_selected_types != null)
                filters.Add(new Or( f_selected_types.Select(type => db.Violations.Filter(i => i.ViolationType.TypedKey == type.Code)).ToArray() ));
            else if (PSClientStatic.DBParamManager.HideManualViolation)
                filters.Add(db.ViolationTypes.Filter(i => i.Code != 1)); //нельзя показывать ручные нарушения

            // The grid's selection state is saved before the query is replaced. It is restored,
            // with select_item as the selected record, only when select_item is given.
            violation_grid.SaveSelectedState();
            violation_grid.Query = db.Violations.Select(filters.ToArray());
            violation_grid.Focus();

            if(select_item != null)
            {
                violation_grid.SelectedRecord = select_item;
                violation_grid.LoadSelectedState(true);
            }
        }

        /// <summary>
        /// Every assignment below would fire change handlers that call Refresh. The lock suppresses
        /// those calls, and one Refresh runs after the finally block.
        /// </summary>
        void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if(!DesignerProperties.GetIsInDesignMode(this))
            {
                f_refresh_lock = true;

                try
                {
                    UpdateSelectSources();

                    if(f_first_load)
                    {
                        bool dn   = PSClientStatic.DBParamManager.DateNowUse;
                        int  step = PSClientStatic.DBParamManager.DateInterval;

                        // Worked defaults with today as the 10th and step 3. With DateNowUse, the
                        // range is the 8th to the 10th. Without it, the range is the 7th to the
                        // 9th, which is step days ending yesterday. A step of 1 or less gives a
                        // single day: today or yesterday.
                        if(step > 1)
                        {
                            if(dn) // С определенной даты назад
                            {
                                date_picker_from.SelectedDate = DateTime.Now.Date.AddDays(-(step-1));
                                date_picker_till.SelectedDate = DateTime.Now.Date;
                            }
                            else  // По вчерашний день
                            {
                                date_picker_from.SelectedDate = DateTime.Now.Date.AddDays(-step);
                                date_picker_till.SelectedDate = date_picker_from.SelectedDate.Value.Date.AddDays(step-1);
                            }
                        }
                        else
                        {
                            if(dn) // Сегодня
                                 date_picker_from.SelectedDate = DateTime.Now.Date;
                            else // Вчера
                                 date_picker_from.SelectedDate = DateTime.Now.Date.AddDays(-1);
                            date_picker_till.SelectedDate = date_picker_from.SelectedDate;
                        }
                                                
                        UpdateControls();
                    }
                }
                finally
                {
                    f_refresh_lock = false;
                }

                // A reload is done on the first load, or when another part of the program has set
                // NeedReloadViolationControl. That flag is cleared here.
                if(f_first_load || PSClientStatic.NeedReloadViolationControl)
                {
                    Refresh();
                    f_first_load = false;
                    PSClientStatic.NeedReloadViolationControl = false;
                }
            }
        }

        /// <summary>
        /// Sets initial item lists for two filter combos on each load. The drop-down properties
        /// replace them with fresh lists whenever a combo opens.
        /// </summary>
        void UpdateSelectSources()
        {
            cashier_combo.ItemsSource = PSClientStatic.ClientContent.Cashes;
            type_combo.ItemsSource    = PSClientStatic.ClientContent.ViolationTypes;
        }

        /// <summary>
        /// Fills the selector with the table's auto-sorted records. Items that are not PSDBRecord
        /// are dropped by OfType.
        /// </summary>
        void UpdateSelectSource(Selector selector, BaseEntityTable table)
        {
            var data = new ObservableCollection<object>(table.TypedSelectWithAutoSort().OfType<PSDBRecord>());
            selector.ItemsSource = data;
        }

        void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// If the calendar was open, or on the first load, every change refreshes. Otherwise the
        /// changes alternate: while f_dt_lock_changed is true, a change only clears the flag; the
        /// next change refreshes and sets it again. The flag starts true, and CalendarClosed resets
        /// it to true.
        /// </summary>
        void date_picker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if(f_dt_was_open || f_first_load)
            {
                Refresh();
                f_dt_was_open = false;
                return;
            }

            if (f_dt_lock_changed)
            {
                f_dt_lock_changed = false;
                return;
            }

            Refresh();
            f_dt_lock_changed = true;
        }

        void date_picker_CalendarOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            f_dt_was_open = true;
        }

        void date_picker_CalendarClosed(object sender, System.Windows.RoutedEventArgs e)
        {
            f_dt_was_open = false;
            f_dt_lock_changed = true;
        }

        void approved_chb_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Video is closed first so nothing from the previous selection keeps playing. Transactions
        /// are found from the violation's related IDs if there are any. If not, they come from its
        /// document, matched on cash number and cashier name. If there is no document, the
        /// violation's single transaction is used. If none of these exist, trans_grid is cleared.
        /// </summary>
        void violation_grid_DoubleClick(object sender, System.Windows.RoutedEventArgs e)
        {
            CloseVideo();
            violation = (PSDBViolation)violation_grid.SelectedRecord;
            f_was_video_shown = false;

            if(violation != null)
            {
                var db     = violation.Database;
                var filter = null as IDataFilter;
                var transes = violation.GetRelatedTransactionID();

                if(transes != null && transes.Count() > 0)
                {
                    var filters = new List<object>();
                    filters.Add(db.Transactions.Asc(i => i.Date));
                    filters.Add(db.Transactions.Asc(i => i.Sorter));
                    filters.Add(new Or( transes.Select(trans => db.Transactions.Filter(i => i.ID == trans)).ToArray() ));
                    trans_grid.Query = db.Transactions.Select(filters.ToArray());
                }
                else
                {
                    if(violation.Document.HasReference)
                        filter = db.Transactions.Filter(i => i.Document.TypedKey == violation.Document.TypedKey 
                                                            && i.CashNo        == violation.CashNo 
                                                            && i.CashierName   == violation.CashierName);
                    else if (violation.Transaction.HasReference)
                        filter = db.Transactions.Filter(i => i.ID == violation.Transaction.TypedKey);
                    
                    if(filter != null)
                        trans_grid.Query = db.Transactions.Select(filter, db.Transactions.Asc(i => i.Date), db.Transactions.Asc(i => i.Sorter));
                    else
                        trans_grid.Query = null;
                }

                // LoadChecks must run after `violation` is set, because it reads the violation's
                // database and date.
                LoadChecks();
                StartPlay(violation);
                // Marking the video as shown is what lets UpdateControls enable approve and
                // deflect.
                f_was_video_shown = true;
                trans_grid.FocusData();
            }
            else
                trans_grid.Query = null;

            UpdateControls();
        }

        /// <summary>
        /// Finds the documents just before and after a reference time on the same cash. The
        /// reference is the violation, or doc when given. The search covers ±SearchCheckIntervalM
        /// minutes and only transactions with Oper key 3, excluding the current document. Example:
        /// with an interval of 5 and a violation at 12:00, the window is 11:55–12:05. A transaction
        /// with a document at 12:03 becomes the next document, and the last one before 12:00
        /// becomes the preview.
        /// </summary>
        void LoadChecks(PSDBDocument doc = null)
        {
            f_doc_next    = null;
            f_doc_preview = null;
            f_doc_current = null;

            var db = violation.Database;
            var interval = PSClientStatic.DBParamManager.SearchCheckIntervalM;
            var filters = new List<object>();
            filters.Add(db.Transactions.Asc(i => i.Date));

            if(doc == null)
            {
                filters.Add(db.Transactions.Filter(i => i.Date >= violation.Date.AddMinutes(-interval) && i.Date <= violation.Date.AddMinutes(interval)));
                filters.Add(db.Transactions.Filter(i => i.Oper.TypedKey == 3 && i.CashNo == violation.CashNo)); // ВыдачаДенег
                if(violation.Document.HasReference)
                {
                    filters.Add(db.Transactions.Filter(i => i.Document.TypedKey != violation.Document.TypedKey));
                    // f_doc_current is set only when the violation has a document; otherwise it
                    // stays null.
                    f_doc_current = violation.Document.TypedRecord;
                }
            }
            else
            {
                filters.Add(db.Transactions.Filter(i => i.Date >= doc.Date.AddMinutes(-interval) && i.Date <= doc.Date.AddMinutes(interval)));
                filters.Add(db.Transactions.Filter(i => i.Oper.TypedKey == 3 && i.CashNo == doc.CashNo)); // ВыдачаДенег     
                filters.Add(db.Transactions.Filter(i => i.Document.TypedKey != doc.ID));
                f_doc_current = doc;
            }

            // ToArray materializes the date-sorted result, so FirstOrDefault and LastOrDefault
            // scan the same list.
            var trans = db.Transactions.Select(filters.ToArray()).ToArray();

            if(trans.Count() > 0)
            {
                if(doc == null)
                {
                    var next = trans.FirstOrDefault(i => i.Date > violation.Date && i.Document.HasReference);

                    if(next != null)
                        f_doc_next = next.Document.TypedRecord;

                    next = trans.LastOrDefault(i => i.Date < violation.Date && i.Document.HasReference);

                    if(next != null)
                        f_doc_preview = next.Document.TypedRecord;
                }
                else
                {
                    var next = trans.FirstOrDefault(i => i.Date > doc.Date && i.Document.HasReference);

                    if(next != null)
                        f_doc_next = next.Document.TypedRecord;

                    next = trans.LastOrDefault(i => i.Date < doc.Date && i.Document.HasReference);

                    if(next != null)
                        f_doc_preview = next.Document.TypedRecord;

                    f_doc_current = doc;
                }
            }
        }


        /// <summary>
        /// Any change of selection hides the video, clears transactions and resets
        /// f_was_video_shown. Approve and deflect stay disabled until the new row is
        /// double-clicked.
        /// </summary>
        void violation_grid_SelectedRecordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            f_was_video_shown = false;
            CloseVideo();
            trans_grid.Query = null;
            UpdateControls();
        }

        void trans_grid_DoubleClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if(trans_grid.SelectedRecord != null)
                StartPlay(trans_grid.SelectedRecord as PSDBTransaction);
        }

        /// <summary>
        /// Sets the approved state and the current user, flags the record as updated, saves it, and
        /// logs the action with the violation's ID and type key. Refresh then selects the grid's
        /// next record, so review moves down the list.
        /// </summary>
        void violation_approve_button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var violation = violation_grid.SelectedRecord as PSDBViolation;

            if(violation == null)
                return;

            violation.State = PSDBViolationState.Approved;
            violation.User.TypedKey = PSClientStatic.User.ID;
            violation.IsUpdated = true;
            violation.Update();
            //ActivityLog
            PSActivityLogger.Log(PSDBActivityActionType.Анализ_тревожного_события_с_подтверждением, ALogName, violation.ID, violation.ViolationType.TypedKey, null);

            Refresh(violation_grid.NextRecord);
        }

        /// <summary>
        /// Mirrors approve, but sets the Deflected state and logs the deflect action type.
        /// </summary>
        void violation_deflect_button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var violation = violation_grid.SelectedRecord as PSDBViolation;

            if(violation == null)
                return;

            violation.State = PSDBViolationState.Deflected;
            violation.User.TypedKey = PSClientStatic.User.ID;
            violation.IsUpdated = true;
            violation.Update();
            //ActivityLog
            PSActivityLogger.Log(PSDBActivityActionType.Анализ_тревожного_события_с_отклонением, ALogName, violation.ID, violation.ViolationType.TypedKey, null);

            Refresh(violation_grid.NextRecord);
        }

        /// <summary>
        /// Opens a modal editor owned by this control's window. The grid is refreshed only if the
        /// dialog returns true.
        /// </summary>
        void violation_edit_button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var violation = violation_grid.SelectedRecord as PSDBViolation;

            if(violation == null)
                return;

            var editor = new ViolationEditor();
            editor.Owner = Window.GetWindow(this);
            editor.DataContext = violation;

            if(editor.ShowDialog() == true)
                Refresh(violation_grid.NextRecord);
        }

        /// <summary>
        /// The IsLoaded check skips Refresh for selection changes raised while the control is still
        /// loading; Loaded does the first refresh.
        /// </summary>
        void approve_combo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if(IsLoaded)
                Refresh();
        }

        /// <summary>
        /// Approve and deflect need a selected row that is not already in that state, the role's
        /// CanApprove, and video shown for the row. Edit needs CanRead, plus video shown only when
        /// ApproveEditedViolation is set. The next and previous buttons show only when LoadChecks
        /// found a neighbour.
        /// </summary>
        void UpdateControls()
        {
            violation_approve_button.IsEnabled = violation_grid.SelectedRecord != null 
                                                 && (violation_grid.SelectedRecord as PSDBViolation).State != PSDBViolationState.Approved
                                                 && PSClientStatic.User.Role.Violation.CanApprove
                                                 && f_was_video_shown;
            violation_deflect_button.IsEnabled = violation_grid.SelectedRecord != null 
                                                 && (violation_grid.SelectedRecord as PSDBViolation).State != PSDBViolationState.Deflected
                                                 && PSClientStatic.User.Role.Violation.CanApprove
                                                 && f_was_video_shown;
            violation_edit_button.IsEnabled = violation_grid.SelectedRecord != null
                                              && PSClientStatic.User.Role.Violation.CanRead
                                              && (f_was_video_shown || !PSClientStatic.DBParamManager.ApproveEditedViolation);
            video.next_check.ToolTip    = $"Следующий документ\r\nДиапазон поиска {PSClientStatic.DBParamManager.SearchCheckIntervalM} мин.\r\nБыстрый вызов - Клавиша вправо";
            video.preview_check.ToolTip = $"Предыдущий документ\r\nДиапазон поиска {PSClientStatic.DBParamManager.SearchCheckIntervalM} мин.\r\nБыстрый вызов - Клавиша влево";

            if(f_doc_preview != null)
                video.preview_check.Visibility = Visibility.Visible;
            else
                video.preview_check.Visibility = Visibility.Collapsed;

            if(f_doc_next != null)
                video.next_check.Visibility = Visibility.Visible;
            else
                video.next_check.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The row is made visible before the camera is set, and its final visibility then depends
        /// on VideoRecordOpenAction. CurrentEvent is always the double-clicked violation, even when
        /// a transaction is played. Playback starts VideoAdvance milliseconds early: 5000 at
        /// 12:00:00 starts at 11:59:55. Any exception is shown in a message box and not rethrown.
        /// </summary>
        void StartPlay(PSDBCamera camera, DateTime dt)
        {
            try
            {
                video.Clear();
                VideoRowHeight.IsVisible  = true;
                video.UCParentType        = CameraControlParent.Violation;
                camera.CurrentEvent       = violation;
                video.Camera              = camera;
                VideoRowHeight.IsVisible  = PSClientStatic.DBParamManager.VideoRecordOpenAction != PSDBRecordOpenAction.None;
                trans_splitter.Visibility = VideoRowHeight.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                video.OpenArchiveWithAction(dt - TimeSpan.FromMilliseconds(PSClientStatic.DBParamManager.VideoAdvance), false, false);
            }
            catch(Exception e)
            {
                MyMsgBox.Show(e.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A cash with no camera closes any open video and reports the problem instead of playing.
        /// </summary>
        void StartPlay(PSDBCash cash, DateTime dt)
        {
            var camera = cash.Camera.TypedRecord;

            if(camera == null)
            {
                CloseVideo();
                MyMsgBox.Show(Window.GetWindow(this), "Камера не задана.", null, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            StartPlay(camera, dt);
        }

        /// <summary>
        /// The document, transaction and violation overloads all play from their cash's camera at
        /// their own date.
        /// </summary>
        void StartPlay(PSDBDocument doc)
        {
            StartPlay(doc.Cash.TypedRecord, doc.Date);
        }

        void StartPlay(PSDBTransaction trans)
        {
            StartPlay(trans.Cash.TypedRecord, trans.Date);
        }

        void StartPlay(PSDBViolation violation)
        {
            StartPlay(violation.Cash.TypedRecord, violation.Date);
        }

        public void ProcessObject(object obj)
        {
        }

        /// <summary>
        /// The row is hidden only if it currently has height. Focus moves to trans_grid if it is
        /// visible, else to violation_grid.
        /// </summary>
        public void CloseVideo()
        {
            video.Clear();

            if(video_row.Height.Value > 0)
            {
                VideoRowHeight.IsVisible  = false;
                trans_splitter.Visibility = Visibility.Collapsed;
            }

            if(trans_grid.IsVisible)
                trans_grid.FocusData();
            else if(violation_grid.IsVisible)
                violation_grid.FocusData();
        }

        public void SaveVideoState()
        {
        }

        public void LoadVideoState()
        {
        }

        void violation_grid_StateChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateControls();
        }

        void video_VideoClosed(object sender, System.EventArgs e)
        {
            CloseVideo();
        }

        /// <summary>
        /// Resets every filter to today and approve index 1 under the lock, so the many change
        /// handlers do not refresh. A single Refresh follows, and the method always returns true.
        /// </summary>
        public bool ShowNewViolations()
        {
            f_refresh_lock = true;

            try
            {
                date_picker_from.SelectedDate = DateTime.Now.Date;
                date_picker_till.SelectedDate = date_picker_from.SelectedDate;

                cash_combo.     SelectedItems.Clear();
                cashier_combo.  SelectedItems.Clear();
                type_combo.     SelectedItems.Clear();

                if(approve_combo.SelectedIndex != 1)
                    approve_combo.SelectedIndex = 1;
            }
            finally
            {
                f_refresh_lock = false;
            }

            Refresh();
            return true;
        }

        #region IPSDBParamSupport
        /// <summary>
        /// Keys must match those in LoadParams. LoadParams passes null to each Load when a key was
        /// never written.
        /// </summary>
        public void SaveParams(PSDBParamManager manager)
        {
            manager.WriteUser("VIOLATION_CONTROL_VIOLATION_DATA_GRID", violation_grid.Save());
            manager.WriteUser("VIOLATION_CONTROL_TRANS_DATA_GRID",     trans_grid.Save());
            manager.WriteUser("VIOLATION_CONTROL_MAIN_GRID_V2",        MainGridSaver.Save());
            manager.WriteUser("VIOLATION_CONTROL_RIGHT_GRID",          VideoGridSaver.Save());
        }

        public void LoadParams(PSDBParamManager manager)
        {
            violation_grid.Load(manager.ReadUser<byte[]>("VIOLATION_CONTROL_VIOLATION_DATA_GRID", null));
            trans_grid.    Load(manager.ReadUser<byte[]>("VIOLATION_CONTROL_TRANS_DATA_GRID",     null));
            MainGridSaver. Load(manager.ReadUser<byte[]>("VIOLATION_CONTROL_MAIN_GRID_V2",        null));
            VideoGridSaver.Load(manager.ReadUser<byte[]>("VIOLATION_CONTROL_RIGHT_GRID",          null));
        }
        #endregion

        /// <summary>
        /// Shift+F1 approves, Shift+Esc deflects and Ctrl+Enter edits, each only while its button
        /// is enabled. Ctrl+Enter also matches when other modifiers are held. With a camera set,
        /// Space toggles play and pause, and Left and Right step through neighbouring documents. Up
        /// and Down are always marked handled. Any exception is swallowed.
        /// </summary>
        internal void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if(e.Key == Key.F1 && Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    if(violation_approve_button.IsEnabled)
                    {
                        e.Handled = true;
                        violation_approve_button_Click(sender, e);
                    }
                }
                else if(e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    if(violation_deflect_button.IsEnabled)
                    {
                        e.Handled = true;
                        violation_deflect_button_Click(sender, e);
                    }
                }
                else if(e.Key == Key.Return && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
                {
                    if(violation_edit_button.IsEnabled)
                    {
                        e.Handled = true;
                        violation_edit_button_Click(sender, e);
                    }
                }
                else if(video.Camera != null)
                {
                    if(e.Key == Key.Space)
                    {
                        video.vh.vh_slider.CallPlayPauseEvent();
                        e.Handled = true;
                    }
                    else if(e.Key == Key.Up)
                    {
                        if(video.up_check.Visibility  == Visibility.Visible)
                            video.vh.titler.GoToStartDocument();
                        e.Handled = true;
                    }
                    else if(e.Key == Key.Left)
                    {
                        if(video.preview_check.Visibility  == Visibility.Visible)
                        {
                            video_CheckChanged(null, CheckMode.Preview);
                            e.Handled = true;
                        }
                    }
                    else if(e.Key == Key.Right)
                    {
                        if(video.next_check.Visibility  == Visibility.Visible)
                        {
                            video_CheckChanged(null, CheckMode.Next);
                            e.Handled = true;
                        }
                    }
                    else if(e.Key == Key.Down)
                    {
                        e.Handled = true;
                    }
                }
            }
            catch(Exception)
            {
            }
        }
        void set_focus_button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Logs an activity entry each time the control becomes visible, under MainWindow's log
        /// name.
        /// </summary>
        void userControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(e.NewValue.Equals(true))
                PSActivityLogger.Log(PSDBActivityActionType.Работа_с_журналом_тревожных_событий, MainWindow.ALogName);
        }

        /// <summary>
        /// The chosen neighbour becomes f_doc_current inside LoadChecks, and its own neighbours are
        /// searched. ReloadTransGrid then shows that document's transactions and plays its video.
        /// The Left and Right keys call this with a null sender.
        /// </summary>
        void video_CheckChanged(object sender, CheckMode e)
        {
            if (e == CheckMode.Next)
            {
                LoadChecks(f_doc_next);
                ReloadTransGrid(f_doc_current);
            }
            else if (e == CheckMode.Preview)
            {
                LoadChecks(f_doc_preview);
                ReloadTransGrid(f_doc_current);
            }

            UpdateControls();
        }

        /// <summary>
        /// Shows the document's transactions on its cash, ordered by date and then Sorter. Playing
        /// its video counts as video shown for the approve and deflect buttons.
        /// </summary>
        void ReloadTransGrid(PSDBDocument doc)
        {
            var db     = violation.Database;
            var filter = db.Transactions.Filter(i => i.Document.TypedKey == doc.ID 
                                                && i.CashNo        == doc.CashNo);
            trans_grid.Query = db.Transactions.Select(filter, db.Transactions.Asc(i => i.Date), db.Transactions.Asc(i => i.Sorter));

            StartPlay(doc);
            f_was_video_shown = true;
            trans_grid.FocusData();
        }
        
        /// <summary>
        /// Every change to a cash, cashier or type selection refreshes the grid at once.
        /// </summary>
        void combo_SelectedChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            Refresh();
        }
    }
}
