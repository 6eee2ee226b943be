/*
 * Lets the user export a recorded time range from one camera into a .dav file. The constructor
 * sets up a one-minute range starting at the given position, and a default file name built from
 * that range and the camera name. The date and time pickers feed UpdateDate, which keeps startDate
 * and endDate in step. The start button checks the name and the range, initialises the network
 * client, logs in and starts a download by time. A DispatcherTimer then polls the fields that the
 * position callback writes, and cancelling or closing the window runs Exit, which stops the
 * download and releases the connection.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LormeFen.SDK;
using PSSDB;
using System.IO;
using System.Globalization;
using System.Windows.Threading;

#pragma warning disable 1591

namespace LormeFen
{
    /// <summary>
    /// Interaction logic for FalconEyeExport.xaml
    /// </summary>
    public partial class FalconEyeExport : Window
    {
        /// <summary>
        /// Date-plus-time values rebuilt by UpdateDate; each stays null until its date picker and
        /// its time picker both hold a value.
        /// </summary>
        DateTime? startDate;
        DateTime? endDate;

        PSDBCamera pSDBCamera;
        FalconEyeCamera falconEyeCamera;

        /// <summary>
        /// Pattern for each half of the range prefix that DefaultFileName expects; it is 15
        /// characters long, so two stamps and the underscore between them take 31.
        /// </summary>
        readonly string DATE_FORMAT = "yyyyMMddTHHmmss";

        /// <summary>
        /// Connection wrapper used for login and download; Exit stops the download, logs out and
        /// disposes it.
        /// </summary>
        FalconEye falconEye = new FalconEye();

        // Download callbacks 
        fDisConnectCallBack disconnectCallBack;
        /// <summary>
        /// These delegates are kept in fields so they stay referenced while the native client can
        /// still call them; a delegate passed only as a temporary could be collected.
        /// </summary>
        fTimeDownLoadPosCallBack timeDownloadPositionCallBack;

        /// <summary>
        /// Set true by the start button, and false by the position callback at the end of data, by
        /// cancel, or by a failed login or download start; the timer tick reads it to choose
        /// between the progress text and the finished message.
        /// </summary>
        bool isRunningExport;

        DispatcherTimer timer;
        /// <summary>
        /// Last downloaded amount reported by the position callback; the timer shows it divided by
        /// 1024, and -1 marks the end.
        /// </summary>
        int downloadSize;

        /// <summary>
        /// Full path of the target file. A name typed without a folder resolves into the user's
        /// Videos folder, and the setter strips that folder off again, so a path in Videos shows as
        /// a bare name while other paths show in full. Empty or blank text gives an empty string.
        /// </summary>
        public string FileName
        {
            get
            {
                string s = file_tb.Text.Trim();
                if (string.IsNullOrEmpty(s))
                {
                    return "";
                }
                if (string.IsNullOrEmpty(Path.GetDirectoryName(s)))
                {
                    s = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), s);
                }
                return s;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    file_tb.Text = "";
                    return;
                }
                string s = value.Trim();
                var sDir = Path.GetDirectoryName(s);
                // The comparison ignores case, so a Videos path that differs only in letter case
                // still collapses to the bare name.
                if (sDir != null && sDir.Equals(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), StringComparison.InvariantCultureIgnoreCase))
                {
                    s = Path.GetFileName(s);
                }
                file_tb.Text = s;
            }
        }

        /// <summary>
        /// Builds the 31-character stamp yyyyMMddTHHmmss_yyyyMMddTHHmmss from the four pickers for
        /// the default file name; reading .Value on each picker throws if any of them is empty.
        /// </summary>
        private string DateRange
        {
            get
            {
                return date_from.SelectedDate.Value.ToString("yyyyMMdd") + string.Format("T{0}_", time_from.Value.Value.ToString("HHmmss")) + date_till.SelectedDate.Value.ToString("yyyyMMdd") + string.Format("T{0}", time_till.Value.Value.ToString("HHmmss"));
            }
        }

        /// <summary>
        /// Checks whether the file name, without its extension, begins with two DATE_FORMAT stamps
        /// joined by an underscore, as DateRange produces. It takes the first 31 characters, splits
        /// them on '_' and requires exactly two parts that both parse. An empty FileName or a name
        /// shorter than 31 characters gives false, and any text after the prefix, such as the
        /// camera name, is ignored.
        /// </summary>
        private bool DefaultFileName()
        {
            if (string.IsNullOrEmpty(FileName))
                return false;
            string name = Path.GetFileNameWithoutExtension(FileName);
            int datelen = DATE_FORMAT.Length * 2 + 1;
            if (name.Length < datelen)
                return false;
            string[] parts = name.Substring(0, datelen).Split(new char[] { '_' });
            if (parts.Length != 2)
                return false;
            DateTime p1;
            DateTime p2;
            if (!DateTime.TryParseExact(parts[0], DATE_FORMAT, CultureInfo.CurrentCulture, DateTimeStyles.None, out p1) || !DateTime.TryParseExact(parts[1], DATE_FORMAT, CultureInfo.CurrentCulture, DateTimeStyles.None, out p2))
                return false;
            return true;
        }

        public FalconEyeExport(DateTime position, PSDBCamera pSDBCamera, FalconEyeCamera falconEyeCamera)
        {
            InitializeComponent();
            this.falconEyeCamera = falconEyeCamera;
            this.pSDBCamera = pSDBCamera;
            // Start and end are set one minute apart, so the initial range passes the
            // start-before-end check.
            date_from.SelectedDate = position;
            time_from.Value = position;
            date_till.SelectedDate = position.AddMinutes(1);
            time_till.Value = position.AddMinutes(1);
            // The default name is the range stamp plus the camera name, with the .dav extension
            // that validation requires.
            file_tb.Text = string.Format("{0}_{1}.dav", DateRange, pSDBCamera.Name);
            Title = string.Format("Экспорт видео: {0}", pSDBCamera.Name);
            font_ctrl.SelectedSize = 15;
        }

        void SetError(string message)
        {
            msg_tb.Visibility = Visibility.Visible;
            msg_tb.Text = message;
        }

        /// <summary>
        /// Adds the time of day from each time picker to the date from its date picker. Each end is
        /// updated only when both of its pickers hold a value; otherwise the previous value is
        /// kept.
        /// </summary>
        void UpdateDate()
        {
            if (date_from.SelectedDate != null && time_from.Value != null)
                startDate = date_from.SelectedDate + ((DateTime)time_from.Value).TimeOfDay;
            if (date_till.SelectedDate != null && time_till.Value != null)
                endDate = date_till.SelectedDate + ((DateTime)time_till.Value).TimeOfDay;
        }


        /// <summary>
        /// Stops the download, logs out and disposes the connection in that order, then detaches
        /// the timer handler. Any exception is traced and shown in the message label instead of
        /// propagating, since this method also runs while the window closes.
        /// </summary>
        public void Exit()
        {
            try
            {
                falconEye.StopDownload();
                falconEye.Logout();
                falconEye.Dispose();
                timer.Tick -= DownloadTimerTick;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Exception: {0}", e.Message));
                Trace.WriteLine(string.Format("Class: {0}", e.TargetSite.DeclaringType));
                Trace.WriteLine(string.Format("Method: {0}", e.TargetSite));
                Trace.WriteLine(string.Format("StackTrace: {0}", e.StackTrace));
                SetError(e.Message);
            }
        }

        private void DateChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateDate();
        }

        private void TimeChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UpdateDate();
        }

        /// <summary>
        /// Opens a save dialog in the folder of the current file name, or in Videos when there is
        /// none, pre-filled with the current name; the chosen path goes through the FileName
        /// setter.
        /// </summary>
        private void file_browse_btn_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog();
            string dir = null;
            if (!string.IsNullOrEmpty(FileName))
                dir = Path.GetDirectoryName(FileName);
            if (string.IsNullOrEmpty(dir))
                dir = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            dlg.InitialDirectory = dir;
            if (!string.IsNullOrEmpty(FileName))
                dlg.FileName = Path.GetFileName(FileName);
            string ext = "dav";
            dlg.DefaultExt = ext;
            dlg.Filter = string.Format("Видеозаписи ({0})|*{0}", ext);
            if (dlg.ShowDialog() == true)
            {
                FileName = dlg.FileName;
            }
        }

        /// <summary>
        /// Only shows an error: it neither clears an earlier message nor blocks input. EndsWith is
        /// case-sensitive here, so a name ending in .DAV is rejected.
        /// </summary>
        private void file_tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(file_tb.Text) || !file_tb.Text.TrimEnd().EndsWith(".dav"))
            {
                SetError("Ошибка. Неверно задано имя файла.");
                return;
            }
        }

        /// <summary>
        /// Validates the input, then starts the export. A failure during client initialisation,
        /// login or download start is traced and shown, resets isRunningExport and returns before
        /// the progress timer is created.
        /// </summary>
        private void start_btn_Click(object sender, RoutedEventArgs e)
        {
            msg_tb.Visibility = Visibility.Visible;
            isRunningExport = true;

            if (string.IsNullOrEmpty(file_tb.Text) || !file_tb.Text.TrimEnd().EndsWith(".dav"))
            {
                SetError("Ошибка. Неверно задано имя файла.");
                return;
            }
            // A comparison of nullable dates is false when either side is null, so this rejects
            // only ranges where both ends are set and the start is not earlier than the end.
            if (startDate >= endDate)
            {
                SetError("Ошибка. Дата начала не может быть равна или больше даты окончания.");
                return;
            }

            // Init SDK
            disconnectCallBack = DisconnectCallBack;
            timeDownloadPositionCallBack = TimeDownloadPosCallBack;
            try
            {
                NETClient.Init(disconnectCallBack, IntPtr.Zero);

                System.Threading.Thread.Sleep(100);

                falconEye.Login(falconEyeCamera.Host, Convert.ToUInt16(falconEyeCamera.Port), falconEyeCamera.UserName, falconEyeCamera.Password);

                // Downloads the chosen channel between startDate and endDate into FileName;
                // progress arrives through the position callback.
                falconEye.DownloadByTime(falconEyeCamera.ChannelNumber, (DateTime)startDate, (DateTime)endDate, FileName, timeDownloadPositionCallBack, DataCallBack);
            }
            catch (NETClientExcetion netexception)
            {
                Trace.WriteLine(string.Format("Exception: {0}", netexception.Message));
                Trace.WriteLine(string.Format("Class: {0}", netexception.TargetSite.DeclaringType));
                Trace.WriteLine(string.Format("Method: {0}", netexception.TargetSite));
                Trace.WriteLine(string.Format("StackTrace: {0}", netexception.StackTrace));

                // One specific SDK error code gets a connection-failure message; every other
                // client error shows the exception text.
                if (netexception.ErrorCode == -2147483541)
                {
                    SetError("Ошибка соединения с утройством. Проверьте соединение и попробуйте подключиться снова.");
                }
                else
                {
                    SetError(netexception.Message);
                }
                isRunningExport = false;
                return;
            }
            catch (Exception exception)
            {
                Trace.WriteLine(string.Format("Exception: {0}", exception.Message));
                Trace.WriteLine(string.Format("Class: {0}", exception.TargetSite.DeclaringType));
                Trace.WriteLine(string.Format("Method: {0}", exception.TargetSite));
                Trace.WriteLine(string.Format("StackTrace: {0}", exception.StackTrace));
                SetError(exception.Message);
                isRunningExport = false;
                return;
            }
            // The progress timer starts only when login and download succeeded; the label then shows
            // progress until the download callback marks the end.
            timer = new DispatcherTimer(DispatcherPriority.Background);
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += DownloadTimerTick;
            timer.Start();
        }

        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            isRunningExport = false;
            Exit();
        }

        private void use_titles_chb_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Closing always runs Exit, so an export still in progress is stopped along with the
        /// window.
        /// </summary>
        private void DataWindow_Closing(object sender, CancelEventArgs e)
        {
            Exit();
        }

        #region DownloadCallBack
        private void DisconnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
        }

        private int DataCallBack(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser)
        {
            
            return 1;
        }

        /// <summary>
        /// Called by the client with download progress. It only writes fields, and the timer reads
        /// them on its own schedule. A reported amount of uint.MaxValue becomes -1 through the
        /// unchecked cast and marks the end of the download.
        /// </summary>
        public void TimeDownloadPosCallBack(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, int index, NET_RECORDFILE_INFO recordfileinfo, IntPtr dwUser)
        {
            downloadSize = (int)dwDownLoadSize;
            // process end
            if (downloadSize == -1)
            {
                isRunningExport = false;
                return;
            }
        }
        #endregion

        /// <summary>
        /// Runs every 100 ms on the dispatcher. While the export runs, it shows the downloaded
        /// amount divided by 1024 and keeps the start button disabled. Once the flag drops, it
        /// detaches itself, re-enables start and shows the finished message.
        /// </summary>
        private void DownloadTimerTick(object sender, EventArgs e)
        {
            if (isRunningExport)
            {
                msg_tb.Text = string.Format("Экспорт архивного видео: {0} МБ", downloadSize / 1024);
                start_btn.IsEnabled = false;
            }
            else
            {
                timer.Tick -= DownloadTimerTick;
                start_btn.IsEnabled = true;
                msg_tb.Text = "Архив скачан.";
            }
        }
    }
}
