using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PSClientBase;
using PSSDB;
using PSVideoIntrf;

namespace PSClient2
{
    public delegate void ArchiveCamerasPlayClickHandler(object sender, DateTime date);
    public delegate void CheckChangedHandler(object sender, CheckMode mode);

    /// <summary>
    /// One camera cell: a camera dropped from the camera list or given by code is shown live or from the archive
    /// in its VideoHost. In the video wall (UCParentType Standart) the caption switches live/archive, moves all the
    /// layout's cameras to this archive time and opens full screen; in the search and violation screens the
    /// buttons step to the receipt's start and to the previous or next receipt (CheckChanged).
    /// </summary>
    public partial class CameraControl : UserControl
    {
        private PSDBCamera f_camera;
        private CameraControlMode f_mode = CameraControlMode.Empty;
        private CameraControlParent f_parent_type = CameraControlParent.Standart;

        public event EventHandler CameraChanged;
        public event ArchiveCamerasPlayClickHandler ArchiveCamerasPlayClick;
        public event EventHandler VideoClosed;
        public event CheckChangedHandler CheckChanged;

        public CameraControl()
        {
            InitializeComponent();
            vh.titler.TitlerItemChanged += Titler_TitlerItemChanged;
            UpdateCaption();
        }

        #region Свойства

        public PSDBCamera Camera
        {
            get { return f_camera; }
            set
            {
                if (ReferenceEquals(f_camera, value))
                    return;
                f_camera = value;
                queue_txt.Text = "";
                UpdateCaption();
                if (CameraChanged != null)
                    CameraChanged(this, EventArgs.Empty);
            }
        }

        public CameraControlMode Mode
        {
            get { return f_mode; }
            set
            {
                f_mode = value;
                UpdateCaption();
            }
        }

        /// <summary>
        /// The archive position shown (or, before the first frame, the one asked for); null outside the archive.
        /// </summary>
        public DateTime? Position
        {
            get
            {
                if (f_mode != CameraControlMode.Archive)
                    return null;
                var pos = vh.Position != DateTime.MinValue ? vh.Position : vh.StartArchPosition;
                return pos != DateTime.MinValue ? pos : (DateTime?)null;
            }
        }

        public PSMediaSourceState State
        {
            get { return vh.State; }
        }

        public bool UseLowQuality { get; set; }

        public bool IsTitlerVisible
        {
            get { return vh.IsTitlerVisible; }
            set { vh.IsTitlerVisible = value; }
        }

        public bool IsOverlayTitlerVisible
        {
            get { return vh.IsOverlayTitlerVisible; }
            set { vh.IsOverlayTitlerVisible = value; }
        }

        public CameraControlParent UCParentType
        {
            get { return f_parent_type; }
            set
            {
                f_parent_type = value;
                UpdateCaption();
            }
        }

        /// <summary>
        /// A cell of the video wall: it may switch between live and archive itself.
        /// </summary>
        public bool GridMode
        {
            get { return f_parent_type == CameraControlParent.Standart; }
        }

        #endregion

        #region Методы

        public void OpenLive(bool emulated)
        {
            if (f_camera == null)
                return;
            vh.OpenLive(f_camera, UseLowQuality, emulated);
            Mode = CameraControlMode.Live;
        }

        public void OpenArchive(DateTime position, bool one_frame, bool emulated, bool is_from_live)
        {
            if (f_camera == null)
                return;
            vh.OpenArchive(f_camera, position, one_frame, emulated, is_from_live);
            Mode = CameraControlMode.Archive;
        }

        /// <summary>
        /// Opens the archive at a record's time as the user's setting says: a still frame, playback or nothing.
        /// </summary>
        public void OpenArchiveWithAction(DateTime position, bool emulated, bool is_from_live = false)
        {
            switch (PSClientStatic.DBParamManager.VideoRecordOpenAction)
            {
                case PSDBRecordOpenAction.Snapshot:
                    OpenArchive(position, true, emulated, is_from_live);
                    break;
                case PSDBRecordOpenAction.Play:
                    OpenArchive(position, false, emulated, is_from_live);
                    break;
            }
        }

        public void Disconnect()
        {
            vh.Disconnect();
        }

        public void Clear()
        {
            vh.Close();
            Camera = null;
            Mode = CameraControlMode.Empty;
            up_check.Visibility = Visibility.Collapsed;
            preview_check.Visibility = Visibility.Collapsed;
            next_check.Visibility = Visibility.Collapsed;
        }

        public void SaveVideoState()
        {
            vh.SaveVideoState();
        }

        public void LoadVideoState()
        {
            vh.LoadVideoState();
        }

        /// <summary>
        /// The camera watches the cash as its main camera or as one of its extra cameras.
        /// </summary>
        public bool ContainsCash(Guid cash_id)
        {
            if (f_camera == null)
                return false;
            var cash = PSClientStatic.ClientContent.GetCash(cash_id);
            return cash != null && (cash.Camera.TypedKey == f_camera.ID || cash.GetExtraCameras().Contains(f_camera.Code));
        }

        /// <summary>
        /// A record of a watched cash: live, the queue length a cash reports (its queue transaction's quantity) is
        /// shown for cameras that show the queue.
        /// </summary>
        public void ProcessRecord(PSDBRecord record)
        {
            var trans = record as PSDBTransaction;
            if (trans == null || f_camera == null || !f_camera.ShowQueue || f_mode != CameraControlMode.Live)
                return;
            if (trans.OperType == OperType.СостояниеОчереди)
                queue_txt.Text = string.Format("Очередь: {0}", trans.Quantity);
        }

        private void UpdateCaption()
        {
            caption_txt.Text = f_camera != null ? f_camera.ToString() : "";
            bool has_camera = f_camera != null;
            live_button.Visibility = GridMode && has_camera ? Visibility.Visible : Visibility.Collapsed;
            archive_button.Visibility = live_button.Visibility;
            play_all_button.Visibility = GridMode && f_mode == CameraControlMode.Archive ? Visibility.Visible : Visibility.Collapsed;
            full_screen_button.Visibility = has_camera ? Visibility.Visible : Visibility.Collapsed;
            close_button.Visibility = has_camera ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Обработчики

        /// <summary>
        /// The receipt-start button shows in the archive for a transaction or violation with a document.
        /// </summary>
        private void Titler_TitlerItemChanged(object sender, TitlerItem item)
        {
            bool has_document = false;
            if (vh.Mode == VideoMode.Archive && item != null)
            {
                if (item.Record is PSDBTransaction)
                    has_document = ((PSDBTransaction)item.Record).Document.HasReference;
                else if (item.Record is PSDBViolation)
                    has_document = ((PSDBViolation)item.Record).Document.HasReference;
            }
            up_check.Visibility = has_document ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UserControl_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = GridMode && e.Data.GetDataPresent(typeof(PSDBCamera)) ? DragDropEffects.Link : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// A camera dragged from the camera list into a wall cell is shown live.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            var camera = e.Data.GetData(typeof(PSDBCamera)) as PSDBCamera;
            if (camera == null || !GridMode)
                return;
            vh.Close();
            Camera = camera;
            OpenLive(false);
        }

        private void live_button_Click(object sender, RoutedEventArgs e)
        {
            OpenLive(false);
        }

        private void archive_button_Click(object sender, RoutedEventArgs e)
        {
            // As in the full screen: the archive starts 20 seconds before now.
            OpenArchive(DateTime.Now - TimeSpan.FromSeconds(20), false, false, true);
        }

        private void play_all_button_Click(object sender, RoutedEventArgs e)
        {
            if (ArchiveCamerasPlayClick != null && Position.HasValue)
                ArchiveCamerasPlayClick(this, Position.Value);
        }

        private void full_screen_button_Click(object sender, RoutedEventArgs e)
        {
            FullScreen.ShowModal(this, UseLowQuality);
        }

        private void vh_DoubleClick(object sender, EventArgs e)
        {
            if (f_camera != null)
                FullScreen.ShowModal(this, UseLowQuality);
        }

        private void vh_PositionChanged(object sender, PSMediaPositionChangedArgs args)
        {
            if (f_camera != null)
                caption_txt.Text = string.Format("{0} [{1}]", f_camera, args.Position);
        }

        private void close_button_Click(object sender, RoutedEventArgs e)
        {
            Clear();
            if (VideoClosed != null)
                VideoClosed(this, EventArgs.Empty);
        }

        private void up_check_Click(object sender, RoutedEventArgs e)
        {
            vh.titler.GoToStartDocument();
        }

        private void preview_check_Click(object sender, RoutedEventArgs e)
        {
            if (CheckChanged != null)
                CheckChanged(this, CheckMode.Preview);
        }

        private void next_check_Click(object sender, RoutedEventArgs e)
        {
            if (CheckChanged != null)
                CheckChanged(this, CheckMode.Next);
        }

        #endregion
    }
}
