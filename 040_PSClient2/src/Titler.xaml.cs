/*
 * Shows the records of one camera's cashes, either as a live feed in an online titler or as an
 * archive grid around a playback position. Whether Background is Brushes.Transparent decides
 * between the overlay and the side variant of each view. Setting Camera gathers the matching
 * cashes and builds the current Mode; changing Mode clears and rebuilds the view but keeps the
 * camera and its cashes. In archive mode SetPosition either selects the nearest loaded item or
 * starts a background task that reads a time window from every cash, filters and sorts it, and
 * hands it back through the dispatcher to FinishLoadArchiveData. InitParams sizes the font from
 * TitlerRecord, scaled to the control's size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PSClient2.Converters;
using PSClientBase;
using PSSDB;
using System.Threading.Tasks;
using TORDENO.DataModel;
using System.Data.SqlClient;
namespace PSClient2
{
    public partial class Titler : UserControl
    {
        /// <summary>
        /// Registered without metadata, so it reads false until InitParams copies the value from
        /// TitlerRecord.
        /// </summary>
        public static readonly DependencyProperty UseSpecialColorsProperty = DependencyProperty.Register("UseSpecialColors", typeof(Boolean), typeof(Titler));
        /// <summary>
        /// The archive DataGrid that InitGrid made visible; it is null after Clear and in live
        /// mode, and SelectNearestItem and GoToStartDocument use it without a null check.
        /// </summary>
        private DataGrid grid;
        private OnlineTitler titler;
        /// <summary>
        /// Created per live session by InitLive and closed by Clear, so every rebuild gets a fresh
        /// filter over the global source.
        /// </summary>
        private FilterOnlineSource f_online_source;

        private VideoMode f_mode;
        public VideoMode Mode
        {
            get 
            {
                return f_mode;
            }
            set
            {
                // Assigning the current mode again does nothing, so the grid and live source are
                // not rebuilt needlessly.
                if (f_mode != value)
                {
                    // Clear drops the grid, the online source and any pending archive load before
                    // the control switches to the other display; the camera and its cashes are kept
                    // for it.
                    var camera = f_camera;
                    var cashes = f_cashes;
                    // Coming from None nothing has been built yet, so Clear is skipped.
                    if (f_mode != VideoMode.None)
                        Clear();
                    f_camera = camera;
                    f_cashes = cashes;

                    f_mode = value;
                    // Without a camera nothing is built here; the Camera setter builds the view
                    // later for whatever mode is stored.
                    switch (f_mode)
                    {
                        case VideoMode.Live:
                            if (f_camera != null)
                                InitLive();
                            break;
                        case VideoMode.Archive:
                            if (f_camera != null)
                                InitArchive();
                            break;
                        case VideoMode.None:
                            break;
                        default:
                            // The new mode is already stored in f_mode when this throws.
                            throw new InvalidOperationException("InvalidMode");
                    }
                }
            }
        }

        private PSDBCamera f_camera;
        public PSDBCamera Camera
        {
            get 
            { 
                return f_camera; 
            }
            set
            {
                // Compares references, so assigning the same object again is a no-op, while a
                // different object with the same ID still rebuilds everything.
                if (!ReferenceEquals(f_camera, value))
                {
                    // Clear also nulls f_cashes and the archive task, so nothing from the previous
                    // camera survives into the new one.
                    Clear();
                    f_camera = value;
                    if (f_camera != null)
                    {
                        // Cashes whose own camera key equals this camera's ID.
                        f_cashes = PSClientStatic.ClientContent.Cashes.Where(i => i.Camera.TypedKey == f_camera.ID).ToArray();
                        var extraCashes = PSClientStatic.ClientContent.Cashes.Where(cash => cash.GetExtraCameras().Contains(f_camera.Code)).ToArray();
                        if (extraCashes != null && extraCashes.Count() > 0)
                        {
                            // Union drops duplicates, so a cash that matches both by key and
                            // through its extra cameras is listed only once.
                            f_cashes = f_cashes.Union(extraCashes).ToArray();
                        }

                        switch (f_mode)
                        {
                            case VideoMode.Live:
                                InitLive();
                                break;
                            case VideoMode.Archive:
                                this.InitArchive();
                                break;
                            default:
                                break;
                        }
                    }
                    // Runs even when the camera is set to null, so the font and colors are still
                    // reset.
                    InitParams();
                }
            }
        }

        private PSDBTitler f_titler_record;
        public PSDBTitler TitlerRecord
        {
            get
            {
                return f_titler_record;
            }
            set
            {
                if (!ReferenceEquals(f_titler_record, value))
                {
                    f_titler_record = value;
                    InitParams();
                }
            }
        }

        public Boolean UseSpecialColors
        {
            get { return (Boolean)GetValue(UseSpecialColorsProperty); }
            set { SetValue(UseSpecialColorsProperty, value); }
        }

        /// <summary>
        /// Created before InitializeComponent, so the instance already exists when the XAML is
        /// loaded.
        /// </summary>
        public RecordForeColorConverter ColorConverter { get; private set; }

        public Titler()
        {
            this.ColorConverter = new RecordForeColorConverter();
            InitializeComponent();            
        }

        #region Controling
        /// <summary>
        /// Also resets f_camera and f_cashes; the Mode setter saves and restores both around this
        /// call. Dropping f_archive_task does not stop a running load, but it lets LoadArchiveData
        /// start a new one at once.
        /// </summary>
        public void Clear()
        {
            if (grid != null)
                grid.ItemsSource = null;

            if (titler != null)
                titler.Source = null;

            if (f_online_source != null)
            {
                f_online_source.Close();
                f_online_source = null;
            }

            f_archive_data = null;            
            grid = null;
            titler = null;

            f_camera = null;
            f_cashes = null;
            f_archive_task = null;
        }

        private void InitArchive()
        {
            InitGrid();
            InitToolTip();
        }

        private void InitLive()
        {
            InitOnlineTitler();

            // The predicate reads f_cashes for each arriving item, so an item passes only when its
            // record's CashID matches one of the cashes current at that moment.
            f_online_source = new FilterOnlineSource(GlobalOnlineSource.Current, item => f_cashes.Any(cash => item.Record.CashID == cash.ID));
            titler.Source = f_online_source;
        }

        private void InitToolTip()
        {
            // The tooltip style is applied only to the side grid, not to the overlay grid.
            if (PSClientStatic.DBParamManager.ShowToolTipArchive)
                side_archive_grid.CellStyle = this.Resources["tooltip_active"] as Style;
            else
                side_archive_grid.CellStyle = this.Resources["tooltip_noactive"] as Style;
        }
        
        private void InitGrid()
        {
            side_online_titler.Visibility = System.Windows.Visibility.Collapsed;
            overlay_online_titler.Visibility = System.Windows.Visibility.Collapsed;

            // The == operator compares brush references, so only the shared Brushes.Transparent
            // instance selects the overlay grid; any other brush, even a transparent one, selects
            // the side grid.
            if (Background == Brushes.Transparent)
            {
                grid = overlay_archive_grid;
                overlay_archive_grid.Visibility = System.Windows.Visibility.Visible;
                side_archive_grid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                grid = side_archive_grid;
                overlay_archive_grid.Visibility = System.Windows.Visibility.Collapsed;
                side_archive_grid.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void InitOnlineTitler()
        {
            overlay_archive_grid.Visibility = System.Windows.Visibility.Collapsed;
            side_archive_grid.Visibility = System.Windows.Visibility.Collapsed;

            if (Background == Brushes.Transparent)
            {
                titler = overlay_online_titler;
                overlay_online_titler.Visibility = System.Windows.Visibility.Visible;
                side_online_titler.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                titler = side_online_titler;
                overlay_online_titler.Visibility = System.Windows.Visibility.Collapsed;
                side_online_titler.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #endregion
        
        public void SetFrameSize(int width, int height)
        {}

        #region Interface

        private void userControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            InitParams();
        }

        /// <summary>
        /// Called on load, on size changes and when the camera or the titler record changes.
        /// Nothing is applied until the control has a positive size.
        /// </summary>
        private void InitParams()
        {
            // Reference frame size that the font size is scaled against.
            Int32 width = 640;
            Int32 height = 480;
            if (this.ActualWidth > 0 && this.ActualWidth != Double.NaN && this.ActualHeight > 0 && this.ActualHeight != Double.NaN)
            {
                Double defFontSize;
                if (TitlerRecord == null)
                {
                    defFontSize = 14f;
                    this.Foreground = Brushes.Black;
                    this.FontFamily = new FontFamily("Arial");
                    this.FontStyle = FontStyles.Normal;
                    this.FontWeight = FontWeights.Normal;
                    this.FontStretch = FontStretches.Normal;
                    UseSpecialColors = false;
                }
                else
                {
                    defFontSize = TitlerRecord.FontSize;
                    this.Foreground = new SolidColorBrush(TitlerRecord.Color);
                    this.FontFamily = TitlerRecord.Font.FontFamily;
                    this.FontStyle = TitlerRecord.Font.Style;
                    this.FontWeight = TitlerRecord.Font.Weight;
                    this.FontStretch = TitlerRecord.Font.Stretch;
                    UseSpecialColors = TitlerRecord.UseSpecialColors;
                }

                // The larger ratio wins and is capped at 1.5. At 960x600, wk=1.5 and hk=1.25, so
                // k=1.5. At 1280x720, k=2 is capped to 1.5. At 320x240, k=0.5, so a 14 point font
                // becomes 7.
                Double wk = (Double)this.ActualWidth / width;
                Double hk = (Double)this.ActualHeight / height;
                Double k = Math.Max(wk, hk);
                if (k > 1.5)
                    k = 1.5;
                this.FontSize = defFontSize * k;
            }
        }        

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer there is no client content to query.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            // Replaces the record with the current copy looked up by code and keeps the old one if
            // the lookup returns null. The field is set directly, so the setter does not call
            // InitParams twice.
            if (f_titler_record != null)
            {
                PSDBTitler rec = PSClientStatic.ClientContent.GetTitler(f_titler_record.Code);
                if (rec != null)
                    f_titler_record = rec;

            }
            InitParams();
        }

        #endregion

        /// <summary>
        /// The argument is ignored; the result is always the control's foreground brush.
        /// </summary>
        public System.Windows.Media.Brush TransformColor(Object p)
        {
            return this.Foreground;
        }
        #region Archive
        private void side_archive_grid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (!PSClientBase.PSClientStatic.DBParamManager.UseLineArchive)
                return;

            DataGridRow row = e.Row;
            // The border is reset first, so a row that does not match gets no line, even when its
            // container is reused for another item.
            row.BorderThickness = new Thickness();
            TitlerItem tvli = row.DataContext as TitlerItem;

            if (tvli.Record is PSSDB.PSDBTransaction)
            {
                PSSDB.PSDBTransaction tr = (PSSDB.PSDBTransaction)tvli.Record;

                // Online and offline-online transactions get a top border of the configured
                // thickness and color, which draws a line above the row.
                if ((tr.OperType == OperType.OperTypeOnline) || (tr.OperType == OperType.OperTypeOfflineOnline))
                {
                    double thickness = PSClientBase.PSClientStatic.DBParamManager.LineArchThickness;
                    row.BorderThickness = new Thickness(0, thickness, 0, 0);
                    Color color = PSClientBase.PSClientStatic.DBParamManager.LineArchColor;
                    row.BorderBrush = new SolidColorBrush(color);
                }
            }
        }

        /// <summary>
        /// Written on the UI thread in LoadArchiveData and read by the worker task, so it is
        /// volatile.
        /// </summary>
        private volatile Boolean f_use_violations = true;

        /// <summary>
        /// Must be in ascending Date order, because GetNearestItem searches it by halving.
        /// f_archive_from and f_archive_till hold the window it was loaded for.
        /// </summary>
        private List<TitlerItem> f_archive_data;
        private DateTime f_archive_from;
        private DateTime f_archive_till;

        private PSDBCash[] f_cashes;

        /// <summary>
        /// Each non-null result increments f_scroll_tasks and posts a callback at Background
        /// priority. Only the last queued callback performs the selection and scroll, so quick
        /// position changes do not make the grid jump through every item. The same item twice in a
        /// row is ignored; a null item clears the selection at once.
        /// </summary>
        private void SelectNearestItem(DateTime pos)
        {
            TitlerItem item = GetNearestItem(pos);
            if (item != f_last_scroll)
            {
                if (item != null)
                {
                    f_scroll_tasks++;
                    f_last_scroll = item;
                    this.Dispatcher.BeginInvoke(new Action<TitlerItem>(ti =>
                    {
                        // For example, three positions arriving quickly raise the counter to 3;
                        // the first two callbacks drop it to 2 and 1 and return, and the third
                        // reaches 0 and selects its item.
                        if (--f_scroll_tasks > 0)
                            return;

                        // Programmatic selection sets the lock, so the grid's SelectionChanged
                        // handler does not forward the event to SelectionChanged subscribers.
                        f_selected_changed_lock = true;
                        try
                        {
                            grid.SelectedItem = ti;
                        }
                        finally
                        {
                            f_selected_changed_lock = false;
                        }

                        ScrollGrid(grid, ti);
                    }), System.Windows.Threading.DispatcherPriority.Background, item);
                }
                else
                {
                    grid.SelectedItem = null;
                    f_last_scroll = null;
                }
            }
        }

        /// <summary>
        /// Returns the item whose Date is closest to pos by binary search. With dates 10:00, 10:05
        /// and 10:20 and pos 10:12: ind=1, 10:05 is earlier, so min=1; now dif=1, the distances are
        /// 7 and 8 minutes, so 10:05 is returned. On a tie the later item wins.
        /// </summary>
        private TitlerItem GetNearestItem(DateTime pos)
        {
            if (f_archive_data == null || f_archive_data.Count == 0)
                return null;
            // Positions before the first item or after the last one clamp to that end.
            if (pos <= f_archive_data[0].Date)
                return f_archive_data[0];
            if (pos >= f_archive_data[f_archive_data.Count - 1].Date)
                return f_archive_data[f_archive_data.Count - 1];

            //Quick search array
            Int32 max = f_archive_data.Count - 1;
            Int32 min = 0;
            TitlerItem ti = null;
            do
            {
                Int32 dif = max - min;
                if (dif == 1)
                {
                    TimeSpan p1 = pos - f_archive_data[min].Date;
                    if (p1 < TimeSpan.Zero)
                        p1 = p1.Negate();
                    TimeSpan p2 = pos - f_archive_data[max].Date;
                    if (p2 < TimeSpan.Zero)
                        p2 = p2.Negate();
                    return (p2 <= p1) ? f_archive_data[max] : f_archive_data[min];
                }

                // min and max stay as bracketing indexes; the loop narrows them until they are
                // adjacent.
                Int32 ind = min + (dif >> 1);
                ti = f_archive_data[ind];
                if (pos < ti.Date)
                {
                    max = ind;
                }
                else if (pos > ti.Date)
                {
                    min = ind;
                }
                else
                {
                    // An exact Date match returns that item directly.
                    break;
                }
            } while (min < max);

            return ti;
        }

        /// <summary>
        /// Depth-first walk of the visual tree; it returns the first ScrollViewer found, or null.
        /// </summary>
        private static ScrollViewer GetScrollbar(DependencyObject dep)
        {
            for (Int32 i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(dep, i);

                if (child != null && child is System.Windows.Controls.ScrollViewer)
                    return child as System.Windows.Controls.ScrollViewer;
			
                ScrollViewer sub = GetScrollbar(child);
                if (sub != null)
                    return sub;
            }
			
            return null;
        }
		
        /// <summary>
        /// Brings the item into view and then, while the row's top sits below two thirds of the
        /// grid height, scrolls later items into view to pull the row upward. In a 300-pixel grid,
        /// that mark is at 200.
        /// </summary>
        private static void ScrollGrid(DataGrid grid, Object item)
        {
            if (grid.Items.Count > 0 && item != null)
            {
                grid.ScrollIntoView(item);
                // UpdateLayout forces the row container to be generated and positioned before its
                // container and offset are read.
                grid.UpdateLayout();
                DataGridRow row = (DataGridRow)(grid.ItemContainerGenerator.ContainerFromItem(item));
                if (row == null)
                    return;
                int index = grid.ItemContainerGenerator.IndexFromContainer(row);
                
                Double y = row.TranslatePoint(new Point(), grid).Y;
                Double min = grid.ActualHeight * 2 / 3;
                if (y > min)
                    for (Int32 i = index + 1; i < grid.Items.Count && y > min; i++)
                    {
                        grid.ScrollIntoView(grid.Items[i]);
                        y = row.TranslatePoint(new Point(), grid).Y;
                    }
                
                if (y + row.ActualHeight < min)
                    for (Int32 i = index - 1; i > index && y + row.ActualHeight < min; i--)
                    {
                        grid.ScrollIntoView(grid.Items[i]);
                        y = row.TranslatePoint(new Point(), grid).Y;
                    }

                grid.UpdateLayout();
            }
        }

        private Task f_archive_task;

        /// <summary>
        /// Only one load runs at a time, and calls made meanwhile are ignored. SetPosition still
        /// stores f_position, so FinishLoadArchiveData selects the latest position rather than the
        /// one that triggered the load.
        /// </summary>
        private void LoadArchiveData(DateTime pos)
        {
            if (f_archive_task != null)
                return;

            // The setting is read on the UI thread before the task starts, and the task only reads
            // the field.
            f_use_violations = PSClientStatic.DBParamManager.ShowViolationsArchive;

            // TaskParams carries the cash array reference taken now, so the task keeps using it
            // even if Clear or a new camera replaces f_cashes.
            f_archive_task = new Task(InternalLoadArchiveData, new TaskParams(pos, f_cashes));
            f_archive_task.Start();
        }

        private class TaskParams
        {
            public DateTime Position { get; private set; }
            public PSDBCash[] Cashes { get; private set; }

            public TaskParams(DateTime position, PSDBCash[] cashes)
            {
                this.Position = position;
                this.Cashes = cashes;
            }
        }

        /// <summary>
        /// Runs on a worker thread; the result reaches the UI only through the dispatcher.
        /// </summary>
        private void InternalLoadArchiveData(Object state)
        {
            try
            {
                TaskParams tp = (TaskParams)state;
                // The window is ±5 minutes with the media proxy and ±15 minutes without it, and
                // the end is clamped to now. For pos 12:00 without the proxy it is 11:45 to 12:15;
                // at 12:10 local time the end becomes 12:10.
                TimeSpan timeSpan = PSClientConfig.Current.UseServerMediaProxy ? TimeSpan.FromMinutes(5) : TimeSpan.FromMinutes(15);
                DateTime from = tp.Position - timeSpan;
                DateTime till = tp.Position + timeSpan;
                DateTime actualDate = DateTime.Now;
                if (till > actualDate)
                    till = actualDate;
                List<TitlerItem> result = new List<TitlerItem>();
                foreach (PSDBCash cash in tp.Cashes)
                {
                    // Reads this cash's transactions in the window, sorted by Date and then
                    // Sorter, and drops records whose text is empty.
                    result.AddRange(cash.Transactions.Select(
                        cash.Transactions.Filter(i => i.Date >= from && i.Date <= till),
                        new SortFieldIdentInfo(cash.Transactions.GetFieldIdent<DateTime>(i => i.Date), SortOrder.Ascending),
                        new SortFieldIdentInfo(cash.Transactions.GetFieldIdent<Int64>(i => i.Sorter), SortOrder.Ascending))
                        .Where(i => !String.IsNullOrEmpty(i.ToString())).Select(i => new TitlerItem(i))
                    );
                    // The cashier and hidden-operation filters run on the list accumulated so far,
                    // before this cash's violations are appended; earlier cashes' violations pass.
                    UpdateDataFilters(ref result);

                    if (f_use_violations)
                    {
                        // With a current event, violations are limited to that event's cashier. If
                        // the event is neither a violation nor a document, cashier stays null and
                        // the comparison is against null.
                        if (this.Camera.CurrentEvent != null)
                        {
                            String cashier = null;
                            if (this.Camera.CurrentEvent is PSSDB.PSDBViolation)
                                cashier = (this.Camera.CurrentEvent as PSSDB.PSDBViolation).CashierName;
                            else if (this.Camera.CurrentEvent is PSSDB.PSDBDocument)
                                cashier = (this.Camera.CurrentEvent as PSSDB.PSDBDocument).CashierName;

                            result.AddRange(cash.Violations.Select(
                            cash.Violations.Filter(i => i.Date >= from && i.Date <= till && i.CashierName == cashier),
                            new TORDENO.DataModel.SortFieldIdentInfo(cash.Violations.GetFieldIdent<DateTime>(i => i.Date), System.Data.SqlClient.SortOrder.Ascending))
                            .Where(i => !String.IsNullOrEmpty(i.ToString())).Select(i => new TitlerItem(i))
                            );
                        }
                        else
                        {
                            result.AddRange(cash.Violations.Select(
                            cash.Violations.Filter(i => i.Date >= from && i.Date <= till),
                            new TORDENO.DataModel.SortFieldIdentInfo(cash.Violations.GetFieldIdent<DateTime>(i => i.Date), System.Data.SqlClient.SortOrder.Ascending))
                            .Where(i => !String.IsNullOrEmpty(i.ToString())).Select(i => new TitlerItem(i))
                            );
                        }
                        
                    }
                }
                // Merges the items of several cashes into one order, which GetNearestItem relies
                // on.
                result.Sort();
                // The window is passed back with the data, so the range stored in
                // FinishLoadArchiveData always matches the list.
                this.Dispatcher.BeginInvoke(new Action<List<TitlerItem>, DateTime, DateTime>((_data, _from, _till) => FinishLoadArchiveData(_data, _from, _till)),
                    System.Windows.Threading.DispatcherPriority.Send, result, from, till);
            }
            catch
            {
                // On any failure, null data and a MinValue window are posted, so the task field is
                // freed and the next SetPosition finds no data and loads again.
                this.Dispatcher.BeginInvoke(new Action<List<TitlerItem>, DateTime, DateTime>((_data, _from, _till) => FinishLoadArchiveData(_data, _from, _till)),
                    System.Windows.Threading.DispatcherPriority.Send, null, DateTime.MinValue, DateTime.MinValue);
            }
        }

        private void UpdateDataFilters(ref List<TitlerItem> lst)
        {
            // Keeps only the transactions of the current event's cashier; records of other types
            // pass unchanged.
            if (this.Camera.CurrentEvent != null)
            {
                String cashier = null;
                if (this.Camera.CurrentEvent is PSSDB.PSDBViolation)
                    cashier = (this.Camera.CurrentEvent as PSSDB.PSDBViolation).CashierName;
                else if (this.Camera.CurrentEvent is PSSDB.PSDBDocument)
                    cashier = (this.Camera.CurrentEvent as PSSDB.PSDBDocument).CashierName;

                // Only transactions are filtered; violations of the cashes read before were
                // already limited to this cashier when they were added.
                lst = lst.Where(x => !(x.Record is PSSDB.PSDBTransaction) || (x.Record as PSSDB.PSDBTransaction).CashierName == cashier).ToList();
            }

            // Codes of operations flagged as hidden for the titler. The query is deferred and is
            // evaluated again by Count and by each Contains.
            var hiddenOpers = PSClientStatic.ClientContent.Opers.Where(i => i.IsHiddenTitler).Select(i => i.Code);

            if (hiddenOpers.Count() > 0)
            {
                lst = lst.Where(x => !(x.Record is PSSDB.PSDBTransaction) || !hiddenOpers.Contains((x.Record as PSSDB.PSDBTransaction).Oper.TypedKey)).ToList();
            }
        }

        /// <summary>
        /// Clearing f_archive_task first lets the next SetPosition start a load even when this
        /// result is dropped because the control is unloaded or has no grid.
        /// </summary>
        private void FinishLoadArchiveData(List<TitlerItem> data, DateTime from, DateTime till)
        {

            f_archive_task = null;
            if (this.IsLoaded && grid != null)
            {
                grid.ItemsSource = data;
                f_archive_data = data;
                f_archive_from = from;
                f_archive_till = till;

                SelectNearestItem(f_position);
            }
        }

        private DateTime f_position;
        /// <summary>
        /// Does nothing outside archive mode. A position inside the loaded window only moves the
        /// selection; any position outside it, or no data yet, starts a load. For a window of 11:45
        /// to 12:10, pos 12:11 triggers a load.
        /// </summary>
        public void SetPosition(DateTime pos)
        {
            if (Mode != VideoMode.Archive)
                return;

            f_position = pos;
            if (f_archive_data == null || pos < f_archive_from || pos > f_archive_till)
            {
                LoadArchiveData(pos);
            }
            else
            {
                SelectNearestItem(pos);
            }
        }

        /// <summary>
        /// Finds the document referenced by the selected transaction or violation and selects the
        /// first transaction in the archive list that belongs to it. This selection is not locked,
        /// so SelectionChanged subscribers are notified.
        /// </summary>
        public void GoToStartDocument()
        {
            if (grid.SelectedItem != null)
            {
                PSDBRecord record = ((TitlerItem)grid.SelectedItem).Record as PSDBRecord;
                PSDBDocument doc = null;
                if(record is PSDBTransaction)
                {
                    if (((PSDBTransaction)record).Document.HasReference)
                        doc = ((PSDBTransaction)record).Document.TypedRecord;
                }
                else if (record is PSDBViolation)
                {
                    if (((PSDBViolation)record).Document.HasReference)
                        doc = ((PSDBViolation)record).Document.TypedRecord;
                }
                
                if (doc != null)
                {
                    // f_archive_data is sorted, so arr[0] is the document's first transaction in
                    // that order.
                    var arr = f_archive_data.Where(x => x.Record is PSDBTransaction && ((PSDBTransaction)x.Record).Document.TypedKey ==
                        doc.ID).ToList();
                    if (arr.Count() > 0)
                        grid.SelectedItem = arr[0];
                }

            }

        }

        /// <summary>
        /// Touched only on the UI thread, by SelectNearestItem and its posted callbacks.
        /// </summary>
        private Int32 f_scroll_tasks = 0;
        private Boolean f_selected_changed_lock;
        /// <summary>
        /// The last item queued for scrolling; repeated lookups of the same item are skipped.
        /// </summary>
        private TitlerItem f_last_scroll;
        #endregion
        public event ChangedTitlerItemHandler TitlerItemChanged;

        public delegate void ChangedTitlerItemHandler(Object sender, TitlerItem item);

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// TitlerItemChanged fires on every selection change, including programmatic ones;
        /// SelectionChanged fires only when the change did not come from SelectNearestItem.
        /// </summary>
        private void side_archive_grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.TitlerItemChanged != null)
                this.TitlerItemChanged(this, (sender as DataGrid).SelectedItem as TitlerItem);
            
            if (this.f_selected_changed_lock)
                return;
            
            if (this.SelectionChanged != null)
                this.SelectionChanged(this, e);
        }
    }
}
