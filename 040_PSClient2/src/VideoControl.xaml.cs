/*
 * Hosts a video view that combines a camera list, a video grid named grid, a layout-group selector
 * with one radio button per layout, and a titler fed by a filtered global online source. On load
 * or reload the control wraps GlobalOnlineSource.Current in a FilterOnlineSource, whose predicate
 * checks the risk combo and the grid, and on unload it disposes that wrapper. Changing the
 * LayoutGroup dependency property saves the three titler visibility flags of the old group and
 * restores those of the new one from per-user or shared layout group data records. Splitter
 * widths, the chosen group and camera-panel visibility are persisted through IPSDBParamSupport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using PSSDB;
using PSClient2.SpecialTypes;
using PSVideoIntrf;
using TORDENO.DataModel;
using System.IO;
using PSClientBase;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для VideoControl.xaml
    /// </summary>
    public partial class VideoControl : UserControl, IMediaState, IPSDBParamSupport
    {
        /// <summary>
        /// Filtered view over the global online source that feeds the titler. It is created in
        /// UserControl_Loaded or ReloadControl and disposed and nulled in UserControl_Unloaded. It
        /// is invalidated when the camera set or the risk threshold changes, so that OnlineFilter
        /// runs again.
        /// </summary>
        private FilterOnlineSource f_global_online_source;
        /// <summary>
        /// When true, _LayoutGroupChanged returns before saving or loading any titler flags.
        /// </summary>
        private bool f_layout_group_lock = false;

        /// <summary>
        /// Savers for the column layouts of main_grid and right_grid; SaveSplitterParams and
        /// LoadSplitterParams round-trip their byte blobs under separate user keys.
        /// </summary>
        public PSGridSaver MainGridSaver { get; private set; }
        public PSGridSaver RightGridSaver { get; private set; }
        /// <summary>
        /// Column handles whose IsVisible shows or hides the camera list column and the group
        /// titler column; GroupTitlerPanelWidth.IsVisible is also stored as the GlobalTitler flag
        /// of each layout group.
        /// </summary>
        public PSGridColWidth CamPanelWidth { get; private set; }
        public PSGridColWidth GroupTitlerPanelWidth { get; private set; }

        #region IsCornerTitlerVisible
        /// <summary>
        /// Stored per layout group as CornerTitler; the registered default is false, but the
        /// constructor sets it to true before any group is assigned.
        /// </summary>
        public bool IsCornerTitlerVisible
        {
            get { return (bool)GetValue(IsCornerTitlerVisibleProperty); }
            set { SetValue(IsCornerTitlerVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsCornerTitlerVisibleProperty =
            DependencyProperty.Register("IsCornerTitlerVisible", typeof(bool), typeof(VideoControl), new PropertyMetadata(false));
        #endregion

        #region IsOverlayTitlerVisible
        /// <summary>
        /// Stored and restored per layout group as OverlayTitler; the default is false.
        /// </summary>
        public bool IsOverlayTitlerVisible
        {
            get { return (bool)GetValue(IsOverlayTitlerVisibleProperty); }
            set { SetValue(IsOverlayTitlerVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsOverlayTitlerVisibleProperty =
            DependencyProperty.Register("IsOverlayTitlerVisible", typeof(bool), typeof(VideoControl), new PropertyMetadata(false));
        #endregion

        #region LayoutGroup

        /// <summary>
        /// Static change callback that forwards old and new values to the instance handler below.
        /// </summary>
        private static void _LayoutGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VideoControl)._LayoutGroupChanged((PSDBLayoutGroup)e.OldValue, (PSDBLayoutGroup)e.NewValue);
        }

        /// <summary>
        /// Saves the outgoing group's titler flags before applying the incoming group's. For
        /// example, switching from A to B writes A's current visibility and then shows B's stored
        /// values, or the defaults of a new record.
        /// </summary>
        private void _LayoutGroupChanged(PSDBLayoutGroup old_value, PSDBLayoutGroup new_value)
        {
            // A change counts as none only when both values are non-null and Equals; a change from
            // null to a group, or from a group to null, still proceeds.
            if (old_value != null && new_value != null && old_value.Equals(new_value))
                return;

            if (f_layout_group_lock)
                return;

            //Save old titler params
            if (old_value != null)
                LayoutSaveTitlers(old_value);

            //Load new titler params
            if (new_value != null)
            {
                // GetLayoutGroupData never returns null: when no record matches, it builds an
                // unsaved one, so a group without stored data gets that record's default flags.
                var data = GetLayoutGroupData(new_value);
                this.GroupTitlerPanelWidth.IsVisible = data.GlobalTitler;
                this.IsCornerTitlerVisible = data.CornerTitler;
                this.IsOverlayTitlerVisible = data.OverlayTitler;
            }
        }

        /// <summary>
        /// Writes the current titler visibility into the data record for lg. A shared group
        /// (IndividualCameras false) keeps one record under Guid.Empty, and only a layout admin may
        /// write it; an individual group keeps one record per user ID, which any user may write.
        /// </summary>
        private void LayoutSaveTitlers(PSDBLayoutGroup lg)
        {
            if (!PSClientStatic.User.Role.Layout.IsAdmin && !lg.IndividualCameras)
                return;

            Guid user = lg.IndividualCameras ? PSClientStatic.User.ID : Guid.Empty;
            // SingleOrDefault throws if more than one cached record matches the same owner and
            // group, so the cache must hold at most one record per pair.
            var data = PSClientStatic.ClientContent.LayoutGroupsData
                .Where(i => i.User == user && i.LayoutGroup.TypedKey == lg.ID).SingleOrDefault();

            if (data == null)
            {
                // No stored record yet, so a new one is created and bound to this group and owner
                // key.
                data = lg.LayoutGroupData.CreateEntityRecord();
                data.LayoutGroup.TypedKey = lg.ID;
                data.User = user;
            }

            data.GlobalTitler = this.GroupTitlerPanelWidth.IsVisible;
            data.CornerTitler = this.IsCornerTitlerVisible;
            data.OverlayTitler = this.IsOverlayTitlerVisible;

            // Writes the record to the database, then updates the client-side cache so the next
            // lookup finds it.
            data.InsertOrUpdate();
            PSClientStatic.ClientContent.InsertOrUpdate(data);
        }

        /// <summary>
        /// Looks up the data record for lg with the same owner key rule as LayoutSaveTitlers. If
        /// none exists, it returns a new, unsaved record whose User is Guid.Empty when lg.AllUsers
        /// is set and the current user ID otherwise.
        /// </summary>
        private PSDBLayoutGroupData GetLayoutGroupData(PSDBLayoutGroup lg)
        {
            Guid user = lg.IndividualCameras ? PSClientStatic.User.ID : Guid.Empty;
            var data = PSClientStatic.ClientContent.LayoutGroupsData
                .Where(i => i.LayoutGroup.TypedKey == lg.ID && i.User == user).SingleOrDefault();

            if (data == null)
            {
                data = lg.LayoutGroupData.CreateEntityRecord();
                data.LayoutGroup.TypedKey = lg.ID;
                data.User = lg.AllUsers ? Guid.Empty : PSClientStatic.User.ID;
            }

            return data;
        }

        /// <summary>
        /// Selected layout group, null by default; setting it runs _LayoutGroupChanged, which swaps
        /// the titler flags.
        /// </summary>
        public PSDBLayoutGroup LayoutGroup
        {
            get { return (PSDBLayoutGroup)GetValue(LayoutGroupProperty); }
            set { SetValue(LayoutGroupProperty, value); }
        }

        public static readonly DependencyProperty LayoutGroupProperty =
            DependencyProperty.Register("LayoutGroup", typeof(PSDBLayoutGroup), typeof(VideoControl), new PropertyMetadata(new PropertyChangedCallback(_LayoutGroupChanged)));

        #endregion

        /// <summary>
        /// Wraps both grids in savers, shows the camera column, hides the group titler column and
        /// turns on the corner titler. It then makes the control its own DataContext, so XAML
        /// bindings resolve against these properties.
        /// </summary>
        public VideoControl()
        {
            InitializeComponent();

            this.MainGridSaver = new PSGridSaver(main_grid, true, false);
            this.RightGridSaver = new PSGridSaver(right_grid, true, false);

            this.CamPanelWidth = MainGridSaver.GetCol(cam_column);
            this.CamPanelWidth.IsVisible = true;

            this.GroupTitlerPanelWidth = RightGridSaver.GetCol(group_titler_col);
            this.GroupTitlerPanelWidth.IsVisible = false;

            this.IsCornerTitlerVisible = true;

            this.DataContext = this;
        }

        /// <summary>
        /// Both video-state calls delegate entirely to the grid.
        /// </summary>
        public void SaveVideoState()
        {
            grid.SaveVideoState();
        }

        public void LoadVideoState()
        {
            grid.LoadVideoState();
        }

        /// <summary>
        /// Skips all data access in the designer. If the static NeedReloadTitler flag is set, it
        /// clears the global online source once and resets the flag. It then builds a fresh
        /// filtered source for the titler, fills the group combo and, if no group is set yet,
        /// selects the first one, which loads that group's titler flags.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                if (PSClientStatic.NeedReloadTitler)
                {
                    GlobalOnlineSource.Current.Clear();
                    PSClientStatic.NeedReloadTitler = false;
                }

                f_global_online_source = new FilterOnlineSource(GlobalOnlineSource.Current, OnlineFilter);

                this.titler.Source = f_global_online_source;

                this.layout_group_combo.ItemsSource = PSClientStatic.ClientContent.LayoutGroups;
                if (this.LayoutGroup == null)
                    this.LayoutGroup = PSClientStatic.ClientContent.LayoutGroups.FirstOrDefault();
            }
        }

        /// <summary>
        /// Detaches the titler before disposing the filter, so the titler no longer reads from a
        /// disposed source; the null check allows Unloaded to run without a preceding Loaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.titler.Source = null;

            if (f_global_online_source != null)
            {
                f_global_online_source.Dispose();
                f_global_online_source = null;
            }
        }

        /// <summary>
        /// The null check covers Checked being raised before cam_list is assigned. Replacing the
        /// sort descriptions re-sorts the list's view without touching its source.
        /// </summary>
        private void cam_sort_name_button_Checked(object sender, RoutedEventArgs e)
        {
            if (cam_list != null)
            {
                cam_list.Items.SortDescriptions.Clear();
                cam_list.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            }
        }

        private void cam_sort_code_button_Checked(object sender, RoutedEventArgs e)
        {
            if (cam_list != null)
            {
                cam_list.Items.SortDescriptions.Clear();
                cam_list.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Code", System.ComponentModel.ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Starts a link drag of the pressed camera item while the left button is held and the list
        /// has keyboard focus. The hit test finds the visual under the pointer, FindParent climbs
        /// from it to its ListBoxItem, and that item's Content becomes the drag payload.
        /// </summary>
        private void cam_list_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed || !cam_list.IsKeyboardFocusWithin)
                return;

            var currentpos = e.GetPosition(cam_list);
            var hit = VisualTreeHelper.HitTest(cam_list, currentpos);

            if (hit != null)
            {
                var item = Tools.FindParent<ListBoxItem>(hit.VisualHit);

                if (item != null)
                {
                    DragDrop.DoDragDrop(cam_list, item.Content, DragDropEffects.Link);
                    e.Handled = true;
                }
            }
        }

        #region IMediaState Members

        /// <summary>
        /// Only PSDBRecord objects are forwarded to the grid; any other object is ignored.
        /// </summary>
        public void ProcessObject(object obj)
        {
            if (obj is PSDBRecord)
                grid.ProcessRecord(obj as PSDBRecord);
        }

        #endregion

        #region ReloadControl

        /// <summary>
        /// Repeats the Loaded setup outside the Loaded event: it clears the global source when
        /// flagged, rebinds the cameras ordered by Code, creates a new filtered source for the
        /// titler and refreshes the group list.
        /// </summary>
        public void ReloadControl()
        {
            if (PSClientStatic.NeedReloadTitler)
            {
                GlobalOnlineSource.Current.Clear();
                PSClientStatic.NeedReloadTitler = false;
            }
            var Rep = PSClientStatic.Database;
            // OrderBy is deferred, so the list enumerates the camera collection when it binds, not
            // at this line.
            this.cam_list.ItemsSource = PSClientStatic.ClientContent.Cameras.OrderBy(i => i.Code);

            f_global_online_source = new FilterOnlineSource(GlobalOnlineSource.Current, OnlineFilter);
            this.titler.Source = f_global_online_source;

            this.layout_group_combo.ItemsSource = PSClientStatic.ClientContent.LayoutGroups;
            if (this.LayoutGroup == null)
                this.LayoutGroup = PSClientStatic.ClientContent.LayoutGroups.FirstOrDefault();
        }

        #endregion

        /// <summary>
        /// Sets the initial camera ordering by Code; the sort buttons later override it with a
        /// SortDescription on the view.
        /// </summary>
        private void cam_list_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                var Rep = PSClientStatic.Database;
                this.cam_list.ItemsSource = PSClientStatic.ClientContent.Cameras.OrderBy(i => i.Code);
            }
        }

        /// <summary>
        /// A camera change in the grid changes what OnlineFilter accepts, so the titler's filtered
        /// view is recomputed.
        /// </summary>
        private void grid_CameraChanged(object sender, EventArgs e)
        {
            if (f_global_online_source != null)
                f_global_online_source.Invalidate();
        }

        /// <summary>
        /// Predicate for the titler. An item passes only if its record is a risk record, its
        /// RiskLevel is at least the Priority of the selected risk (0 when nothing is selected),
        /// and the grid accepts it. For example, with a selected Priority of 3, an item of level 2
        /// is dropped, and one of level 3 goes on to grid.OnlineFilter.
        /// </summary>
        private bool OnlineFilter(TitlerItem item)
        {
            if (!(item.Record is PS3Intrf.IPSDBRiskRecord))
                return false;

            int risk_level = (item.Record as PS3Intrf.IPSDBRiskRecord).RiskLevel;
            var selected_risk = titler_risk_combo.SelectedItem as PSDBOperRisk;
            if (risk_level < (selected_risk != null ? selected_risk.Priority : 0))
                return false;

            return grid.OnlineFilter(item);
        }

        #region titler_risk_combo

        /// <summary>
        /// Fills the combo once, guarded by the item count, from OperRisks sorted by Priority
        /// ascending. It selects the first entry, which is the lowest threshold, so by default the
        /// fewest items are dropped by risk.
        /// </summary>
        private void titler_risk_combo_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (titler_risk_combo.Items.Count == 0)
            {
                foreach (PSDBOperRisk item in PSClientStatic.Database.OperRisks.Select(new object[] {
                                        new SortFieldIdentInfo(PSClientStatic.Database.OperRisks.GetFieldIdent(i => i.Priority),
                                            System.Data.SqlClient.SortOrder.Ascending, null) }))
                    titler_risk_combo.Items.Add(item);

                titler_risk_combo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A new threshold changes OnlineFilter's result, so the filtered source is re-evaluated.
        /// </summary>
        private void titler_risk_combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            f_global_online_source.Invalidate();
        }

        #endregion

        #region IPSDBParamSupport Members

        /// <summary>
        /// Splitter layouts are written before the grid parameters, both through the same manager.
        /// </summary>
        void IPSDBParamSupport.SaveParams(PSDBParamManager manager)
        {
            SaveSplitterParams(manager);
            SaveGridParams(manager);
        }

        /// <summary>
        /// Besides the grid's own parameters, it stores the group ID (Guid.Empty for none), writes
        /// the current group's titler flags to the database and records whether the camera panel is
        /// shown.
        /// </summary>
        private void SaveGridParams(PSDBParamManager manager)
        {
            grid.SaveParams(manager);
            manager.LayoutGroupID = this.LayoutGroup != null ? LayoutGroup.ID : Guid.Empty;
            if (this.LayoutGroup != null)
                LayoutSaveTitlers(LayoutGroup);
            manager.CamsShown = this.CamPanelWidth.IsVisible;
        }

        /// <summary>
        /// Loads splitters first, then grid parameters, mirroring the save order.
        /// </summary>
        void IPSDBParamSupport.LoadParams(PSDBParamManager manager)
        {
            LoadSplitterParams(manager);
            LoadGridParams(manager);
        }

        /// <summary>
        /// A stored Guid.Empty leaves LayoutGroup unchanged. If LayoutGroup is still null
        /// afterwards, the first group is assigned directly to the grid.
        /// </summary>
        private void LoadGridParams(PSDBParamManager manager)
        {
            this.CamPanelWidth.IsVisible = manager.CamsShown;
            var id = manager.LayoutGroupID;
            if (id != Guid.Empty)
                LayoutGroup = PSClientStatic.ClientContent.GetLayoutGroup(id);
            if (this.LayoutGroup == null)
                grid.LayoutGroup = PSClientStatic.ClientContent.LayoutGroups.FirstOrDefault();
        }

        /// <summary>
        /// Serializes each ToggleButton in the main grid's toolbars as a name string followed by a
        /// bool, with an indeterminate state written as false. The 4086 is only the initial
        /// capacity of the stream, which grows as needed.
        /// </summary>
        private void SaveToolBarsParams(PSDBParamManager manager)
        {
            MemoryStream ms = new MemoryStream(4086);
            BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8);
            foreach (ToolBar tb in this.main_grid.Children.OfType<ToolBar>())
                foreach (ToggleButton button in tb.Items.OfType<ToggleButton>())
                {
                    bw.Write(button.Name);
                    bw.Write(button.IsChecked.HasValue ? button.IsChecked.Value : false);
                }
            bw.Flush();
            manager.WriteUser("VIDEO_CONTROL_TB", ms.ToArray());
        }

        /// <summary>
        /// Reads name and bool pairs until PeekChar reports end of stream and applies each state to
        /// the element found by that name. Names that no longer resolve to a ToggleButton are
        /// skipped, and a missing blob leaves the buttons as they are.
        /// </summary>
        private void LoadToolBarsParams(PSDBParamManager manager)
        {
            byte[] data = manager.ReadUser<byte[]>("VIDEO_CONTROL_TB", null);
            if (data == null)
                return;
            BinaryReader br = new BinaryReader(new MemoryStream(data, false), Encoding.UTF8);
            while (br.PeekChar() != -1)
            {
                string name = br.ReadString();
                bool ischecked = br.ReadBoolean();
                object obj = this.FindName(name);
                if (obj is ToggleButton)
                    (obj as ToggleButton).IsChecked = ischecked;
            }
        }

        /// <summary>
        /// Each grid saver's blob goes under its own user key; LoadSplitterParams reads the same
        /// keys with a null default.
        /// </summary>
        private void SaveSplitterParams(PSDBParamManager manager)
        {
            manager.WriteUser("VIDEO_CONTROL_MAIN_GRID", this.MainGridSaver.Save());
            manager.WriteUser("VIDEO_CONTROL_RIGHT_GRID", this.RightGridSaver.Save());
        }

        private void LoadSplitterParams(PSDBParamManager manager)
        {
            this.MainGridSaver.Load(manager.ReadUser<byte[]>("VIDEO_CONTROL_MAIN_GRID", null));
            this.RightGridSaver.Load(manager.ReadUser<byte[]>("VIDEO_CONTROL_RIGHT_GRID", null));
        }

        #endregion        

        /// <summary>
        /// Logs an activity entry each time the control becomes visible, not when it is hidden.
        /// </summary>
        private void userControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            if ((bool)e.NewValue)
            {
                PSActivityLogger.Log(PSDBActivityActionType.Работа_с_оперативной_информацией, MainWindow.ALogName);
            }
        }

        /// <summary>
        /// Copies the font, size, colour and special-colours setting from the titler definition
        /// selected by the global titler code; if no definition matches, the XAML defaults stay.
        /// </summary>
        private void titler_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                var titler = PSClientStatic.ClientContent.GetTitler(PSClientStatic.DBParamManager.GlobalTitlerCode);
                if(titler != null)
                {
                    this.titler.FontFamily = titler.Font.FontFamily;
                    this.titler.FontSize = titler.FontSize;
                    this.titler.FontWeight = titler.Font.Weight;
                    this.titler.FontStyle = titler.Font.Style;
                    this.titler.FontStretch = titler.Font.Stretch;
                    this.titler.Foreground = new SolidColorBrush(titler.Color);
                    this.titler.UseColors = titler.UseSpecialColors;
                }
            }
        }

        #region LayoutGroup

        /// <summary>
        /// Rebuilds the layout buttons for the grid's current group. It removes only radio buttons
        /// tagged with a layout, so other toolbar items stay, and ToArray snapshots them so that
        /// removal does not disturb the enumeration. It then adds one button per layout of the
        /// group, ordered by Sorter, with the group ID as GroupName so the buttons exclude each
        /// other.
        /// </summary>
        private void grid_LayoutGroupChanged(object sender, EventArgs e)
        {
            foreach (var item in tool.Items.OfType<RadioButton>().Where(i => i.Tag is PSDBLayout).ToArray())
                tool.Items.Remove(item);
            
            if (grid.LayoutGroup != null)
            {
                foreach (var layout in PSClientStatic.ClientContent.Layouts.Where(x => x.LayoutGroup.TypedKey == grid.LayoutGroup.ID).OrderBy(i => i.Sorter))
                {
                    RadioButton b = new RadioButton()
                    {
                        Content = layout.Name,
                        Tag = layout,
                        GroupName = grid.LayoutGroup.ID.ToString(),
                        MinWidth = 30,
                        Height = 30,
                        Padding = new Thickness(5, 0, 5, 0)
                    };
                    // Checking a button assigns its layout to the grid; the unchecked button needs
                    // no handler.
                    b.Checked += B_Checked;
                    tool.Items.Add(b);

                }
            }
        }

        private void B_Checked(object sender, RoutedEventArgs e)
        {
            var rb = (RadioButton)sender;
            grid.Layout = (PSDBLayout)rb.Tag;
        }

        /// <summary>
        /// Mirrors a layout set elsewhere onto the toolbar. Single needs exactly one button tagged
        /// with an equal layout, otherwise it throws. Checking that button raises B_Checked, which
        /// assigns the same layout to the grid again.
        /// </summary>
        private void grid_LayoutChanged(object sender, EventArgs e)
        {
            if(grid.Layout!=null)
                tool.Items.OfType<RadioButton>().Single(i=>grid.Layout.Equals(i.Tag)).IsChecked = true;
        }
        #endregion

        /// <summary>
        /// Opens the layout editor modally, then rebinds the group list. The current layout is
        /// cleared and then looked up by ID on a later dispatcher pass, so the grid gets the
        /// reloaded object. If that lookup returns null, the grid falls back to the first layout
        /// group.
        /// </summary>
        private void layout_group_btn_Click(object sender, RoutedEventArgs e)
        {
            LayoutEditor le = new LayoutEditor();
            le.Owner = MainWindow.Current;
            le.ShowDialog();

            this.layout_group_combo.ItemsSource = PSClientStatic.ClientContent.LayoutGroups;
            if (grid.Layout != null)
            {
                Guid id = grid.Layout.ID;
                grid.Layout = null;
                this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            grid.Layout = PSClientStatic.ClientContent.GetLayout(id);
                            if (grid.Layout == null)
                                grid.LayoutGroup = PSClientStatic.ClientContent.LayoutGroups.FirstOrDefault();
                        }));
            }
        }      

        /// <summary>
        /// Acts only when Shift is the sole modifier: Down pauses archive cameras, Up plays them
        /// and Left switches them to live. Other keys are ignored, and the event is never marked
        /// handled.
        /// </summary>
        internal void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (e.Key == Key.Down)
                {
                    grid.ArchiveCamerasPause();
                }
                else if (e.Key == Key.Up)
                {
                    grid.ArchiveCamerasPlay();
                }
                else if (e.Key == Key.Left)
                {
                    grid.ArchiveCamerasToLive();
                }
            }
        }
    }
}
