/*
 * Shows one camera's video in a modal full-screen window that borrows the stream from a
 * CameraControl and hands it back on close. ShowModal records the source control and its video
 * host. Window_Loaded then copies the stream into the local host and disconnects the source, and
 * Window_Closing copies it back with the requested quality. A private Mode value tracks whether
 * the window is in live or archive view, so the toggle buttons' Checked handlers reopen the stream
 * only on a real change. In archive view the user can jump to the start of the current document
 * and create a violation record for the camera's cash desk.
 */
namespace PSClient2
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    
using PSClientBase;
using PS3Intrf;
using TORDENO.DataModel;

using PSVideoIntrf;
using PSSDB;

    using System.Windows.Automation.Peers;

    /// <summary>
    /// Логика взаимодействия для FullScreen.xaml
    /// </summary>
    public partial class FullScreen : Window, IObjectProcessor
    {
        private VideoHost f_parent_vh;
        private bool f_use_low_quality;
        private CameraControl f_cam_ctrl;

        private PSDBRecord f_cur_record;

        public FullScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the jump-to-document button only in archive view, for a transaction or violation
        /// whose Document reference is set. With live view, no item, or another kind of record, the
        /// button is collapsed. The selected record is kept in f_cur_record.
        /// </summary>
        private void Titler_TitlerItemChanged(object sender, TitlerItem item)
        {
            
            if (vh.Mode == VideoMode.Live || item == null)
            {
                up_check.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            f_cur_record = (PSDBRecord)item.Record;

            bool isNotZKNRecord = false;
            if (f_cur_record is PSDBTransaction)
            {
                isNotZKNRecord = ((PSDBTransaction)f_cur_record).Document.HasReference;
            }
            else if (f_cur_record is PSDBViolation)
            {
                isNotZKNRecord = ((PSDBViolation)f_cur_record).Document.HasReference;
            }
            if (isNotZKNRecord)
            {
                up_check.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                up_check.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The control's video host is required because the window both takes its stream and
        /// returns it on close. The owner is the window hosting that host, and ShowDialog blocks
        /// until the full-screen window closes.
        /// </summary>
        public static void ShowModal(CameraControl cc, bool use_low_quality)
        {
            if (cc.vh == null)
                throw new ArgumentNullException("vh");

            var w = new FullScreen();
            w.f_parent_vh = cc.vh;
            w.f_use_low_quality = use_low_quality;
            w.Owner = Window.GetWindow(cc.vh);
            w.f_cam_ctrl = cc;
            w.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Copies the stream without low quality, then disconnects the source host so only this
            // window plays it. Mode starts from the copied host's mode.
            if (f_parent_vh != null)
            {
                vh.AssignFrom(f_parent_vh, false);
                f_parent_vh.Disconnect();
                Mode = vh.Mode;
            }

            vh.titler.TitlerItemChanged += new Titler.ChangedTitlerItemHandler(Titler_TitlerItemChanged);

            UpdateElements();

            // Registered here and unregistered in Window_Closing.
            ObjectProcessor.Register(this);
        }

        private void UpdateElements()
        {
            // The live and archive toggle buttons are offered only when the camera control is in
            // grid mode, and both share one visibility.
            this.live_mode_button.Visibility = f_cam_ctrl.GridMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.archive_mode_button.Visibility = this.live_mode_button.Visibility;
            queue_txt.Text = f_cam_ctrl.queue_txt.Text;
        }

        /// <summary>
        /// Space toggles playback, and Up jumps to the start of the current document only when that
        /// button is shown. Down is marked handled and does nothing else. Marking these keys
        /// handled keeps them from reaching other controls.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            else if (e.Key == Key.Space)
            {
                vh.vh_slider.CallPlayPauseEvent();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (this.up_check.Visibility == System.Windows.Visibility.Visible)
                {
                    vh.titler.GoToStartDocument();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ObjectProcessor.Unregister(this);

            // Hands the stream back to the source host, this time with the quality chosen in
            // ShowModal.
            if (f_parent_vh != null)
                f_parent_vh.AssignFrom(vh, f_use_low_quality);
        }

        #region IObjectProcessor Members

        public void ProcessObject(object obj)
        {
            
        }
        #endregion

        private void vh_DoubleClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Strips the toolbar template's overflow area and drag thumb and clears the main panel
        /// margin, finding each part by its template name; missing parts are skipped. Checking the
        /// toggle that matches Mode fires its Checked handler, which does not reopen the stream
        /// because Mode already matches.
        /// </summary>
        private void bottom_toolbar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Hidden;
            }
            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness();
            }
           
            var toolBarThumb = toolBar.Template.FindName("ToolBarThumb", toolBar) as FrameworkElement;
            if (toolBarThumb != null)
            {
                toolBarThumb.Visibility = Visibility.Hidden;
            }

            if (Mode == VideoMode.Live)
                live_mode_button.IsChecked = true;
            if (Mode == VideoMode.Archive)
            {
                add_violation_button.Visibility = System.Windows.Visibility.Visible;
                archive_mode_button.IsChecked = true;
            }
        }

        /// <summary>
        /// The view this window believes is active. It can differ from vh.Mode, which
        /// Titler_TitlerItemChanged and add_violation_button_Click read instead.
        /// </summary>
        private VideoMode Mode
        {
            get;
            set;
        }

        private void live_mode_button_Checked(object sender, RoutedEventArgs e)
        {
            date_txt.Text = "[Онлайн]";
            add_violation_button.Visibility = System.Windows.Visibility.Collapsed;
            // Reopens live video only when switching from archive, so checking the button when
            // already live only updates the captions.
            if (Mode == VideoMode.Archive)
            {
                vh.OpenLive(vh.Camera, false, false);
                Mode = VideoMode.Live;
                up_check.Visibility = System.Windows.Visibility.Collapsed;
            }
            caption_txt.Text = vh.Camera != null ? vh.Camera.ToString() : "";
        }

        private void archive_mode_button_Checked(object sender, RoutedEventArgs e)
        {
            date_txt.Text = "";
            queue_txt.Text = "";
            add_violation_button.Visibility = System.Windows.Visibility.Visible;
            if (Mode == VideoMode.Live)
            {
                // Switching to archive starts playback 20 seconds before the current time, e.g. a
                // press at 10:15:30 opens the archive at 10:15:10.
                vh.OpenArchive(vh.Camera, DateTime.Now - TimeSpan.FromSeconds(20), false, false, true, 1f);
                vh.UpdateLayout();
                Mode = VideoMode.Archive;
            }
            caption_txt.Text = vh.Camera != null ? vh.Camera.ToString() : "";
        }

        private void navigate_button_Click(object sender, RoutedEventArgs e)
        {
            vh.OpenArchive(vh.Camera, navigate_dtc.Value, false, false, false, 1f);
            // Mode is set to Archive before the toggle is checked, so archive_mode_button_Checked
            // does not reopen the stream 20 seconds before now and override the chosen time.
            Mode = VideoMode.Archive;
            archive_mode_button.IsChecked = true;
            navigate_popup.IsOpen = false;
            add_violation_button.Visibility = System.Windows.Visibility.Visible;
            queue_txt.Text = "";
        }

        private void full_screen_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void add_violation_button_Click(object sender, RoutedEventArgs e)
        {
            // A violation needs an open stream on a known camera. Live video must be connected,
            // and archive video must have a task and a frame.
            if (this.vh.Mode == VideoMode.None || this.vh.Camera == null)
                return;

            string cashier_code = null;

            // Пробуем вычислить последнуюю кассу
            if (vh.Mode == VideoMode.Live && vh.State != PSMediaSourceState.Connected ||
                vh.Mode == VideoMode.Archive && (!vh.HasTask || !vh.HasFrame))
                return;

            // Exactly one cash desk must match the camera. Any other count shows the error and
            // stops.
            var cash = PSClientStatic.Database.Cashes.Select(i => i.Camera.TypedKey == vh.Camera.ID).ToArray();
            if (cash.Length != 1)
            {
                MessageBox.Show("Данной камере соответствует более одной кассы.", null, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            PSDBCash c = cash[0];

            // The cashier comes from the newest transaction at or before the playback position
            // that has a non-empty cashier key. Only this archive branch sets cashier_code, so in
            // live view the method returns at the empty check below.
            if (vh.Mode == VideoMode.Archive)
            {
                var pos = vh.Position;
                if (pos > DateTime.MinValue)
                {
                    var trn = c.Transactions.Select(QueryInstruction.Top(1), c.Transactions.Filter(i => i.Date <= pos && i.Cashier.TypedKey != ""), new SortFieldIdentInfo(c.Transactions.GetFieldIdent<DateTime>(i => i.Date), System.Data.SqlClient.SortOrder.Descending)).FirstOrDefault();
                    if (trn != null && trn.Cashier.HasReference)
                        cashier_code = trn.Cashier.TypedKey;
                }
            }

            if (string.IsNullOrEmpty(cashier_code)) return;

            // Вычисляем док-т
            PSDBDocument doc = null;
            if (vh.Mode == VideoMode.Archive)
            {
                var pos = vh.Position;
                if (pos > DateTime.MinValue)
                {
                    // Looks back one hour for the newest document and uses it only if its span,
                    // from Date to Date plus Duration, covers the position. E.g. a document at
                    // 10:00 lasting 5 minutes matches a position of 10:03 but not 10:07.
                    var from_pos = pos - TimeSpan.FromHours(1);
                    var d = c.Documents.Select(c.Documents.Filter(i => i.Date <= pos && i.Date >= from_pos), new SortFieldIdentInfo(c.Documents.GetFieldIdent<DateTime>(i => i.Date), System.Data.SqlClient.SortOrder.Descending)).FirstOrDefault();
                    if (d != null)
                    {
                        if (pos >= d.Date && pos <= d.Date + d.Duration)
                            doc = d;
                    }
                }
            }

            PSDBTransaction trans = null;


            // The new violation gets the violation type with key 1 and a date of either the live
            // time or the playback position. It also gets the found document (possibly null), the
            // cash desk and its code, and the cashier key.
            PSDBViolation viol = PSClientStatic.Database.Violations.CreateEntityRecord();
            viol.ViolationType.SetRecord(PSClientStatic.Database.ViolationTypes.GetByKey(1));
            viol.Date = vh.Mode == VideoMode.Live ? DateTime.Now : vh.Position;
            viol.Document.SetRecord(doc);
            viol.Transaction.SetRecord(trans);
            viol.Cash.SetRecord(c);
            viol.CashNo = c.Code;
            viol.Cashier.TypedKey = cashier_code;

            var ve = new ViolationEditor();
            ve.CreateMode = true;
            ve.Owner = Window.GetWindow(this);
            ve.DataContext = viol;
            var r = ve.ShowDialog();
            // Only a confirmed dialog refreshes the main window's violation grid, and only when
            // that grid is visible.
            if (r.HasValue && r.Value)
            {
                if (MainWindow.Current.violation_control.IsVisible)
                    MainWindow.Current.violation_control.violation_grid.Refresh(true);
            }
        }

        private void vh_PositionChanged(object sender, PSMediaPositionChangedArgs args)
        {
            this.date_txt.Text = "[" + args.Position.ToString() + "]";
            // The queue text is copied from the camera control only in live view, and only for
            // cameras set to show the queue.
            if (Mode == VideoMode.Live && f_cam_ctrl.Camera.ShowQueue)
                queue_txt.Text = f_cam_ctrl.queue_txt.Text;
        }

        private void up_check_Click(object sender, RoutedEventArgs e)
        {
            this.vh.titler.GoToStartDocument();
        }
    }
}
