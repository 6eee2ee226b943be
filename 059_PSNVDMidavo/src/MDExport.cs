/*
 * A WPF window that exports a camera's recorded video for a chosen time range into a folder. The
 * constructor fills in a one-minute range, and the date and time handlers rebuild f_start_date and
 * f_end_date, enabling the start button unless the start is after the end. Clicking start creates
 * a CameraControl, subscribes to its RTSP events and logs in. Connect_Success converts the range
 * to DVR time and requests the remote backup, and RemoteBackupTime moves the progress bar. The
 * completion, keep-alive, drop and failure handlers reset the state and call Disconnect.
 */
using AxSelvaRo;
using PSSDB;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MessageBox = System.Windows.Forms.MessageBox;

namespace PSNVDMidavo
{
	/// <summary>
	/// Логика взаимодействия для MDExport.xaml
	/// </summary>
	public partial class MDExport : Window
	{
		/// <summary>
		/// These stay null until both the date and the time picker of a bound hold values;
		/// Connect_Success reads start and end with .Value.
		/// </summary>
		private DateTime? f_start_date;
		private DateTime? f_end_date;
		private PSDBCamera f_camera;
		private MDCamera f_mdcamera;
		/// <summary>
		/// Set only after the backup request in Connect_Success; while true, the start button stops
		/// the export instead of starting one.
		/// </summary>
		private bool InProgress;
		private bool HasTitles;

		public MDExport()
		{
			InitializeComponent();
		}

		private CameraControl cam_ctrl;

		/// <summary>
		/// The range defaults to position through position plus one minute, e.g. 10:00:00 to
		/// 10:01:00.
		/// </summary>
		public MDExport(DateTime position, MDCamera camera, PSDBCamera cam)
		{
			this.InitializeComponent();
			this.date_from.SelectedDate = position;
			this.time_from.Value = position;
			this.date_till.SelectedDate = position.AddMinutes(1);
			this.time_till.Value = position.AddMinutes(1);
			this.f_mdcamera = camera;
			this.f_camera = cam;

			this.Title = string.Format("Экспорт видео: {0}", cam.Name);
			this.font_ctrl.SelectedSize = 15;
			this.file_tb.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
		}

		private void start_btn_Click(object sender, RoutedEventArgs e)
		{
			if (InProgress)
			{
				// A call with zero times and a null path is the stop request used throughout this
				// class.
				cam_ctrl.axUMS_Ctrl.rtsp_remotebackup(f_mdcamera.ChannelNumber, 0, 0, null, 0, 0, 0, 0);
				InProgress = false;
				return;
			}

			if (HasTitles)
			{
				this.progress.Maximum = 200;
			}
			else
			{
				this.progress.Maximum = 100;
			}
			this.DownloadFile();
		}

		/// <summary>
		/// Each export gets a new control. All handlers are attached before rtsp_connect_login, so
		/// connect results raised by the login reach this window.
		/// </summary>
		private void DownloadFile()
		{
			// 实例化Mediaplayer的子控件
			cam_ctrl = new CameraControl();
			// 连接成功的事件响应
			 this.cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_Connect_Success += new _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler(this.Connect_Success);
			// 连接失败的事件响应
			 this.cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_Connect_Failed += new _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler(this.Connect_Failed);
			// 连接断开的事件响应
			 this.cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_Connect_Drop += new _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler(this.Connect_Drop);
			// 心跳事件的事件响应
			 this.cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_KeepAlive += new _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler(this.KeepAlive);
			// 远程回放下载的事件响应
			 this.cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_RemoteBackup += new _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler(this.RemoteBackup);
			// 远程播放的时间戳
			 this.cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_RemoteBackupTime += new _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler(this.RemoteBackupTime);

			this.cam_ctrl.axUMS_Ctrl.rtsp_set_accessonly_oem(f_mdcamera.ChannelNumber, 12);
			// 建立连接
			this.cam_ctrl.axUMS_Ctrl.rtsp_connect_login(this.f_mdcamera.UserName, this.f_mdcamera.Password, this.f_mdcamera.Host, this.f_mdcamera.Port, 1, 1, 2, f_mdcamera.ChannelNumber);
		}

		/// <summary>
		/// time_start and time_end are in the control's DVR time units, are set in Connect_Success,
		/// and give the range that RemoteBackupTime measures progress against.
		/// </summary>
		private DateTime cur_time;
		private int time_start;
		private int time_end;
		private void RemoteBackupTime(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEvent e)
		{
			// The first timestamp switches the window into its running look, and the button now
			// reads as an abort action.
			if (progress.Visibility != Visibility.Visible)
			{
				progress.Visibility = Visibility.Visible;
				progress.Value = 0;
				start_btn.Content = "Прервать";
			}
			cur_time = new DateTime(this.cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Year(e.ltime), this.cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Month(e.ltime), this.cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Day(e.ltime),
						this.cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Hour(e.ltime), this.cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Min(e.ltime), this.cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Sec(e.ltime));
			// A timestamp at or past the end, or a non-positive one, means the range is finished,
			// so the backup is stopped and the bar is filled.
			if (e.ltime >= time_end || e.ltime <= 0)
			{
				cam_ctrl.axUMS_Ctrl.rtsp_remotebackup(f_mdcamera.ChannelNumber, 0, 0, null, 0, 0, 0, 0);
				progress.Value = 100;
				return;
			}
			// The cast comes before the multiplication, so no integer truncation occurs: start
			// 1000, end 1060 and ltime 1030 give 30 * 100 / 60 = 50.
			var progress_value = (double)(e.ltime - this.time_start) * 100 / (this.time_end - this.time_start);
			progress.Value = progress_value;
		}

		private void RemoteBackup(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEvent e)
		{
			// Non-positive codes end the export and tear down the connection; positive codes are
			// ignored here.
			if (e.error_code <= 0)
			{
				InProgress = false;
				progress.Visibility = Visibility.Hidden;
				progress.Value = 0;
				start_btn.Content = "Экспорт";
				Disconnect();
			}
		}

		private void KeepAlive(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEvent e)
		{
			// A keep-alive with code 1 is handled as an empty archive for the range: the backup is
			// stopped and an error is shown.
			if (e.error_code == 1)
			{
				this.InProgress = false;
				this.cam_ctrl.axUMS_Ctrl.rtsp_remotebackup(this.f_mdcamera.ChannelNumber, 0, 0, null, 0, 0, 0, 0);
				progress.Visibility = Visibility.Hidden;
				progress.Value = 0;
				start_btn.Content = "Экспорт";
				SetError("Архив за указанный период не найден");
				Disconnect();
			}
		}

		private void Connect_Drop(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEvent e)
		{
			InProgress = false;
			SetError("Соединение потеряно...");
			progress.Visibility = Visibility.Hidden;
			progress.Value = 0;
			start_btn.Content = "Экспорт";
			this.Disconnect();
		}

		/// <summary>
		/// Unlike the drop handler, this one leaves the progress bar and button text as they were.
		/// </summary>
		private void Connect_Failed(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEvent e)
		{
			InProgress = false;
			SetError("Connect_Failed");
			this.Disconnect();
		}

		/// <summary>
		/// time_start and time_end must be set here before the backup starts, because
		/// RemoteBackupTime divides by their difference.
		/// </summary>
		private void Connect_Success(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent e)
		{
			// 将窗体大小设置到播放控件中去
			this.cam_ctrl.axUMS_Ctrl.InitScreenPosition();
			// 音频默认是开启的，需要主动关闭
			this.cam_ctrl.axUMS_Ctrl.AudioPause(1);

			var start = f_start_date.Value;
			time_start = this.cam_ctrl.axUMS_Ctrl.PcTimeToDvrTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, start.Second);
			var end = f_end_date.Value;
			time_end = this.cam_ctrl.axUMS_Ctrl.PcTimeToDvrTime(end.Year, end.Month, end.Day, end.Hour, end.Minute, end.Second);
			cam_ctrl.axUMS_Ctrl.rtsp_remotebackup(f_mdcamera.ChannelNumber, time_start, time_end, file_tb.Text, 0, 0, 0, 1);
			InProgress = true;
		}

		private void cancel_btn_Click(object sender, RoutedEventArgs e)
		{
		}

		private int i = 0;

		/// <summary>
		/// i counts how many times the box was checked, so the red default colour is applied only
		/// on the first check.
		/// </summary>
		private void use_titles_chb_Checked(object sender, RoutedEventArgs e)
		{
			if (i == 0)
			{
				this.font_ctrl.SelectedColor = ConvertStringToColor("#FFFF0000");
			}
			++i;
		}

		/// <summary>
		/// Accepts "#AARRGGBB" or "#RRGGBB", with alpha 255 when absent; "#FFFF0000" gives a=255,
		/// r=255, g=0, b=0. Fewer than six digits throws from Substring, and non-hex digits throw
		/// from byte.Parse.
		/// </summary>
		public Color ConvertStringToColor(string hex)
		{
			//remove the # at the front
			hex = hex.Replace("#", "");

			byte a = 255;
			byte r = 255;
			byte g = 255;
			byte b = 255;

			int start = 0;

			//handle ARGB strings (8 characters long)
			if (hex.Length == 8)
			{
				a = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				start = 2;
			}

			//convert RGB characters to bytes
			r = byte.Parse(hex.Substring(start, 2), System.Globalization.NumberStyles.HexNumber);
			g = byte.Parse(hex.Substring(start + 2, 2), System.Globalization.NumberStyles.HexNumber);
			b = byte.Parse(hex.Substring(start + 4, 2), System.Globalization.NumberStyles.HexNumber);

			return Color.FromArgb(a, r, g, b);
		}

		private void date_from_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateDate();
		}

		private void time_from_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			UpdateDate();
		}

		private void UpdateDate()
		{
			if (date_from.SelectedDate != null && time_from.Value != null)
			{
				// Adding a TimeSpan to a nullable DateTime keeps the picked date and takes the
				// time of day from the time picker.
				f_start_date = date_from.SelectedDate + time_from.Value.Value.TimeOfDay;
			}
			if (date_till.SelectedDate != null && time_till.Value != null)
			{
				f_end_date = date_till.SelectedDate + time_till.Value.Value.TimeOfDay;
			}
			this.UpdateControls();
		}

		private void file_browse_btn_Click(object sender, RoutedEventArgs e)
		{
			var dlg = new System.Windows.Forms.FolderBrowserDialog();
			dlg.SelectedPath = this.file_tb.Text;
			dlg.ShowDialog();
			// The text box is overwritten whatever the dialog returns.
			this.file_tb.Text = dlg.SelectedPath;
		}

		/// <summary>
		/// If either bound is still null, the button is enabled and any message is cleared.
		/// </summary>
		private void UpdateControls()
		{
			var start_date = f_start_date;
			var end_date = f_end_date;
			if (start_date != null && end_date != null && start_date.Value > end_date.Value)
			{
				start_btn.IsEnabled = false;
				SetError("Неверно указан диапазон дат");
				return;
			}
			this.msg_tb.Text = "";
			this.msg_tb.Visibility = Visibility.Collapsed;
			start_btn.IsEnabled = true;
		}

		private void SetError(string message)
		{
			this.msg_tb.Visibility = Visibility.Visible;
			this.msg_tb.Text = message;
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			this.Disconnect();
		}

		private void Disconnect()
		{
			// It acts only while the channel reports a connection. The backup is stopped before
			// the disconnect, and clearing cam_ctrl makes repeated calls no-ops.
			if (cam_ctrl != null && cam_ctrl.axUMS_Ctrl.rtsp_isconnect(f_mdcamera.ChannelNumber) > 0)
			{
				cam_ctrl.axUMS_Ctrl.rtsp_remotebackup(f_mdcamera.ChannelNumber, 0, 0, null, 0, 0, 0, 0);
				cam_ctrl.axUMS_Ctrl.rtsp_disconnect(f_mdcamera.ChannelNumber);
				cam_ctrl.axUMS_Ctrl.Dispose();
				cam_ctrl = null;
			}
		}
	}
}
