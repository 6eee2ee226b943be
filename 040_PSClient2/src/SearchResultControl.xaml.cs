/*
 * Shows search query results and plays archived camera video for a chosen event record. Results
 * appear either as a master grid with a detail grid or as one flat detail grid. InitData picks the
 * mode: a query on the document table fills the master grid, and details load on double-click,
 * filtered by the chosen document. Any other table goes straight into the detail grid with the
 * master column hidden. Double-clicking an event opens the video row and starts the archive
 * shortly before the event time. Grid layouts and sizes are stored per owner configuration and
 * table through the parameter manager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Linq;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;
using TORDENO.DataModel.Visualization;
using PSSDB;
using PS3Intrf;
using PSClient2.SpecialTypes;
using PSClientBase;
using LANVETRO;
using PSVideoIntrf;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for SearchResultControl.xaml
    /// </summary>
    public partial class SearchResultControl : UserControl, IMediaState, IPSDBParamSupport
    {
        /// <summary>
        /// Must be set before the return button is used and before parameters are saved or loaded.
        /// </summary>
        public SearchControl Owner { get; internal set; }
        /// <summary>
        /// Null in flat mode, so master double-clicks are ignored then.
        /// </summary>
        private BaseEntityTable f_master_table;
        private BaseEntityTable f_detail_table;
        private FieldDef f_ref_field;
        /// <summary>
        /// Last master record opened by double-click. It is used to tell the camera which document
        /// event it is showing.
        /// </summary>
        private PSDBRecord f_record;

        public BaseEntityCompiledQuery Query { get; private set; }

        public PSGridSaver MainGridSaver { get; private set; }
        public PSGridSaver VideoGridSaver { get; private set; }

        public PSGridColWidth MasterColWidth { get; private set; }
        public PSGridRowHeight VideoRowHeight { get; private set; }

        public SearchResultControl()
        {
            InitializeComponent();

            MainGridSaver = new PSGridSaver(main_grid, true, false);
            VideoGridSaver = new PSGridSaver(video_grid, false, true);
            MasterColWidth = MainGridSaver.GetCol(master_grid_col);
            MasterColWidth.IsVisible = true;
            VideoRowHeight = VideoGridSaver.GetRow(video_row);
            VideoRowHeight.IsVisible = false;
            VideoRowHeight.Height = new GridLength(77, GridUnitType.Star);
        }

        public void Clear()
        {
            VideoRowHeight.IsVisible = false;
            master_grid.Clear();
            detail_grid.Clear();
            video.Clear();
        }

        private void return_button_Click(object sender, RoutedEventArgs e)
        {         
            Owner.InReport = false;                 
        }

        public void InitData(BaseEntityCompiledQuery query)
        {
            Query = query;

            // Master-detail mode: the detail grid stays empty until a master record is
            // double-clicked.
            if (FindDetailTable(query.Table, out f_detail_table, out f_ref_field))
            {
                f_master_table = Query.Table;
                detail_grid.Clear();
                master_grid.Query = query;
                MasterColWidth.IsVisible = true;
                return;
            }

            // Flat mode: the query's own table serves as the detail table, so detail double-clicks
            // still play video.
            f_detail_table = query.Table;
            f_master_table = null;
            f_ref_field = null;            
            master_grid.Clear();
            detail_grid.Query = query;
            MasterColWidth.IsVisible = false;
        }

        private static bool FindDetailTable(BaseEntityTable table, out BaseEntityTable detail_table, out FieldDef ref_field)
        {
            // Only the "document" table has a detail table: its transactions, linked through their
            // Document field.
            if (table.Name == "document")
            {
                // Assumes the table belongs to a SELRABEXDatabase; the cast throws for any other
                // database.
                var db = (PSSDB.SELRABEXDatabase)table.Database;
                detail_table = db.Transactions;
                ref_field = db.Transactions.GetFieldDef(i => i.Document);
                return true;
            }
            detail_table = null;
            ref_field = null;
            return false;
        }

        private void master_grid_SelectedRecordChanged(object sender, RoutedEventArgs e)
        {
            // A new master selection drops the video and the details, so neither can belong to a
            // record other than the one selected.
            VideoRowHeight.IsVisible = false;
            CloseVideo();
            detail_grid.Clear();
        }

        private void master_grid_DoubleClick(object sender, RoutedEventArgs e)
        {
            if (f_master_table == null) return;
            f_record = (PSDBRecord)master_grid.SelectedRecord;
            CloseVideo();

            if (f_record != null)
            {
                // Master records are cast to events, so a record that isn't one throws here.
                IPSDBEvent ev = (IPSDBEvent)f_record;
                this.StartPlay(ev);

                // The detail query matches transactions whose Document reference equals the
                // selected record's key. For a document it also requires the same CashNo, and then
                // it appends the table's automatic sort order.
                List<object> parameters = new List<object> 
                { 
                    new Equals(f_ref_field.CreateIdent(), ((IPSDBRecord)ev).Key) 
                };

                if (master_grid.SelectedRecord is PSDBDocument)
                {
                    PSDBDocument docrecord = (PSDBDocument)master_grid.SelectedRecord;
                    var doc_no_field = ((PSSDB.SELRABEXDatabase)f_detail_table.Database).Transactions.GetFieldDef(i => i.CashNo);
                    parameters.Add(new Equals(doc_no_field.CreateIdent(), docrecord.CashNo));
                }
                parameters.AddRange(f_detail_table.Defination.GetAutoSorters());
                detail_grid.Query = f_detail_table.TypedSelect(parameters.ToArray());

                detail_grid.FocusData();
            }
            else
            {
                detail_grid.Clear();
            }
        }
        private void StartPlay(PSDBCamera camera, DateTime dt)     
        {            
            try
            {
                video.Clear();
                // The video row is shown only when the VideoRecordOpenAction setting is not None,
                // and the splitter follows the row.
                VideoRowHeight.IsVisible = PSClientStatic.DBParamManager.VideoRecordOpenAction != PSDBRecordOpenAction.None;
                detail_splitter.Visibility = VideoRowHeight.IsVisible ? Visibility.Visible : Visibility.Collapsed;

                video.UCParentType = CameraControlParent.Finder;

                // Only a document record is handed to the camera as its current event.
                if (f_record != null && f_record is PSDBDocument)
                    camera.CurrentEvent = (IPSDBEvent)f_record;

                video.Camera = camera;

                // Playback starts VideoAdvance milliseconds before the event. With VideoAdvance
                // 3000, an event at time t opens the archive at t minus three seconds.
                video.OpenArchiveWithAction(dt - TimeSpan.FromMilliseconds(PSClientStatic.DBParamManager.VideoAdvance), false);
            }
            catch (Exception ex)
            {
                // Errors opening the archive are shown as a message and are not rethrown.
                MyMsgBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
        }
        private void StartPlay(PSDBCash cash, DateTime dt)
        // Показать видео от конеретного кассового чека
        {
            var camera = cash.Camera.TypedRecord;

            // When the cash register has no camera, any open video is closed and the problem is
            // reported instead of playing.
            if (camera == null)
            {
                CloseVideo();
                MyMsgBox.Show(Window.GetWindow(this), "Камера не задана.", null,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            StartPlay(camera, dt);
        }
        private void StartPlay(IPSDBEvent ev)
        {
            // The event's Cash must be a PSDBCash, because the cast throws otherwise.
            StartPlay((PSDBCash)ev.Cash, ev.Date);
        }

        private void detail_grid_DoubleClick(object sender, RoutedEventArgs e)
        {
            if (f_detail_table == null) return;
            PSDBRecord rec = (PSDBRecord)detail_grid.SelectedRecord;
            // Non-event detail rows are ignored. f_record is not changed here, so the camera's
            // current event still comes from the master selection.
            if (rec is IPSDBEvent)
                StartPlay((IPSDBEvent)rec);
        }

        public void CloseVideo()
        // закрыть видео и вывести окно поиска на передний план            
        {
            video.Clear();
            if (VideoRowHeight.IsVisible)
            {
                VideoRowHeight.IsVisible = false;
                detail_splitter.Visibility = Visibility.Collapsed;

                // Focus returns to whichever grid is visible: the detail grid in flat mode, the
                // master grid otherwise.
                if (!MasterColWidth.IsVisible) detail_grid.FocusData();
                else
                    if (MasterColWidth.IsVisible) master_grid.FocusData();
            }
        }

        public void SaveVideoState()
        {
        }

        public void LoadVideoState()
        {
        }

        private void video_VideoClosed(object sender, EventArgs e)
        {
            CloseVideo();
        }

        private string GetParamsPrefix()
        {
            // For example, configuration name Search and table document give the prefix
            // Search_document, so each table keeps its own layouts under each search
            // configuration.
            return Owner.ConfigName + "_" + Query.Table.Name;
        }

        public void SaveParams(PSDBParamManager manager)
        {
            // Nothing is saved before InitData, since the prefix needs the query's table.
            if (Query == null) return;
            string prefix = GetParamsPrefix();
            manager.WriteUser<byte[]>(prefix + "_MASTER_DATA_GRID", master_grid.Save());
            manager.WriteUser<byte[]>(prefix + "_DETAIL_DATA_GRID", detail_grid.Save());
            manager.WriteUser<byte[]>(prefix + "_MAIN_GRID", MainGridSaver.Save());
            manager.WriteUser<byte[]>(prefix + "_VIDEO_GRID", VideoGridSaver.Save());
        }

        public void LoadParams(PSDBParamManager manager)
        {
            // Same guard as saving. Keys that are missing are read with null as the default.
            if (Query == null) return;
            string prefix = GetParamsPrefix();
            master_grid.Load(manager.ReadUser<byte[]>(prefix + "_MASTER_DATA_GRID", null));
            detail_grid.Load(manager.ReadUser<byte[]>(prefix + "_DETAIL_DATA_GRID", null));
            MainGridSaver.Load(manager.ReadUser<byte[]>(prefix + "_MAIN_GRID", null));
            VideoGridSaver.Load(manager.ReadUser<byte[]>(prefix + "_VIDEO_GRID", null));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
