/*
 * Shows one camera's live or archive video in a WPF control. A camera is resolved to a device
 * driver and media source, and a task for live, archive or single-frame playback is sent to that
 * source. Frames arriving on another thread are checked against the current source and pushed to a
 * RenderThread. Each rendered frame is then handled on the UI dispatcher, where it updates the
 * slider, the titlers and PositionChanged. Source state changes drive a status message and a retry
 * timer whose delay grows with the number of hosts retrying at once. Slider, titler and mouse
 * events restart the source with a new or changed task to seek, pause, resume or change speed,
 * while loading and unloading the control creates and shuts down the render thread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;
using PSSDB;
using PSBase;
using PSClientBase;
using PSVideoIntrf;
using PSDeviceIntrf;
using LANVETRO;
using System.Windows.Media;
using System.IO;
using System.Reflection;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for VideoHost.xaml
    /// </summary>
    public partial class VideoHost : UserControl, IMediaState
    {
        #region Статические методы
        /// <summary>
        /// Hosts registered by LoadVideoState and removed by SaveVideoState; ClearAll walks this
        /// list to save every registered host.
        /// </summary>
        private static List<VideoHost> f_hosts = new List<VideoHost>();
        /// <summary>
        /// Number of reconnect timers pending across all hosts; it sets each new timer's delay, so
        /// retries spread out when several cameras fail together.
        /// </summary>
        private static int f_reconnection_count = 0;

        public static void ClearAll()
        {
            // Iterates a copy because SaveVideoState removes each host from f_hosts, which would
            // break enumeration of the list itself.
            foreach (var v in f_hosts.ToArray())
            {
                v.SaveVideoState();
            }
        }
        #endregion

        #region Поля
        /// <summary>
        /// Camera the current driver and source were opened for; refreshed from ClientContent on
        /// Loaded and cleared by UnloadDriver.
        /// </summary>
        private volatile PSDBCamera f_camera;
        /// <summary>
        /// Device from the camera's driver, cast to a channel; each RecreateSource creates a new
        /// source from it.
        /// </summary>
        private volatile IPSMediaChannel f_channel;
        /// <summary>
        /// Current source; any frame, or rendered frame, whose source is not this object is dropped
        /// as stale.
        /// </summary>
        private volatile IPSMediaSource f_source;
        /// <summary>
        /// Same object as f_source, viewed as a frame source so Received can be subscribed.
        /// </summary>
        private volatile IPSMediaFrameSource f_frame_source;
        private volatile VideoMode f_mode;
        /// <summary>
        /// Task last sent, kept so reconnects, reloads and slider actions can resend or modify it.
        /// </summary>
        private volatile PSMediaTask f_task;
        /// <summary>
        /// Last frame shown; Position, the slider resume and the export all use its timestamp.
        /// </summary>
        private volatile IPSMediaFrame f_frame;
        /// <summary>
        /// Decoder and drawing worker; null between SaveVideoState and LoadVideoState, and while
        /// null incoming frames are released without rendering.
        /// </summary>
        private volatile RenderThread f_render_thread;
        /// <summary>
        /// Created on the first slider preview request and reused for later ones until Close or
        /// UnloadDriver clears it.
        /// </summary>
        private PreviewWrapper f_preview_thread;
        /// <summary>
        /// Pending retry after a source error; one per host at most, counted in
        /// f_reconnection_count.
        /// </summary>
        private DispatcherTimer f_reconnect_timer;
        #endregion

        #region Конструктор

        public VideoHost()
        {
            InitializeComponent();
            // Default buttons until LoadDriver replaces them with the driver's own SliderButtons.
            vh_slider.Buttons = DorbeNia.GalneNorButtons.PlayPause | DorbeNia.GalneNorButtons.AVI;
            ConnectSliderEvents();
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Получить текущую камеру устройства.
        /// </summary>
        public PSDBCamera Camera
        {
            get { return f_camera; }
        }

        /// <summary>
        /// Возвращает режим обработки видеопотока
        /// </summary>
        public VideoMode Mode
        {
            get { return f_mode; }
        }

        public PSMediaSourceState State
        {
            get
            {
                // With no source the host reports Disconnected instead of throwing.
                if (f_source != null)
                    return f_source.State;
                else
                    return PSMediaSourceState.Disconnected;
            }
        }

        /// <summary>
        /// Guards the swap of f_source in RecreateSource against the frame callback, so a frame is
        /// either matched against the old source and dropped or handed on for the new one.
        /// </summary>
        private object f_source_lock = new object();

        /// <summary>
        /// Возвращает текущую позицию
        /// </summary>
        public DateTime Position
        {
            get
            {
                // MinValue stands for no timestamped frame yet; the export handler refuses to run
                // in that case.
                if (f_frame != null)
                {
                    if (f_frame.Position.HasValue)
                        return f_frame.Position.Value;
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Archive time the host was opened at or last moved to; set by OpenArchive, AssignFrom,
        /// seeks and titler picks, and by each timestamped frame while PositionChanged has
        /// subscribers.
        /// </summary>
        private DateTime f_start_position = DateTime.MinValue;
        public DateTime StartArchPosition
        {
            get { return f_start_position; }
            private set { f_start_position = value; }
        }

        public Boolean IsTitlerVisible
        {
            // The titler counts as shown whenever its grid column has a nonzero width; ClearTitler
            // sets that width to zero.
            get { return titler_col.Width != new GridLength(0); }
            set
            {
                if (value)
                    InitTitler();
                else
                    ClearTitler();
            }
        }

        public Boolean IsOverlayTitlerVisible
        {
            get { return overlay_titler.Visibility == Visibility.Visible; }
            set
            {
                if (value)
                    InitOverlayTitler();
                else
                    ClearOverlayTitler();
            }
        }

        public Boolean HasTask
        {
            get { return f_task != null; }
        }

        public Boolean HasFrame
        {
            get { return f_frame != null; }
        }
        #endregion

        #region События
        /// <summary>
        /// Событие срабатывает при изменении текущей позиции
        /// </summary>
        public event PSMediaPositionChangedHandler PositionChanged;
        public event EventHandler DoubleClick;
        #endregion

        /// <summary>
        /// Renderer offset when a Ctrl drag began; image_MouseMove adds the mouse movement to it.
        /// </summary>
        private Point origin;
        /// <summary>
        /// Mouse point in sv_vh where the drag began.
        /// </summary>
        private Point start;

        /// <summary>
        /// Zoom step counter, not a scale factor: plus 1.1 per wheel step in, minus 1.1 per step
        /// out, 0 meaning no zoom; it also gates panning.
        /// </summary>
        private double scaleX = 0;

        #region Методы
        /// <summary>
        /// Сохранить состояние видео в базу данных
        /// </summary>
        public void SaveVideoState()
        {
            // Marks the task for resending, so LoadVideoState restarts playback when the control
            // is loaded again.
            f_need_sendtask = true;
            f_hosts.Remove(this);

            if (f_source != null)
            {
                PSMediaSourceState f_state = f_source.State;
                f_source.Disconnect();

                // An archive that was paused (not Connected) comes back on reload as a single
                // Snapshot frame instead of starting to play.
                if (Mode == VideoMode.Archive && f_state != PSMediaSourceState.Connected)
                    f_task.Type = PSMediaTaskType.Snapshot;
            }

            // Detaches the render thread's visual before its dispatcher is shut down.
            renderer.Child = null;

            if (f_render_thread != null)
            {
                // Unsubscribed first so a frame finishing during shutdown is not posted to this
                // host.
                f_render_thread.FrameRendered -= f_render_thread_FrameRendered;

                f_render_thread.ClearDecoder();
                // Shutdown is asynchronous; nulling the field makes f_frame_source_Received
                // release frames from now on.
                f_render_thread.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
                f_render_thread = null;
            }
        }

        /// <summary>
        /// Загрузить состояние видео из базы данных
        /// </summary>
        public void LoadVideoState()
        {
            // A render thread is only built when none exists, and the stored task is resent at
            // that point only if Close or SaveVideoState ran since the last send.
            if (f_render_thread == null)
            {
                f_render_thread = new RenderThread();
                f_render_thread.FrameRendered += f_render_thread_FrameRendered;
                renderer.Child = f_render_thread.StartWorker();

                if (f_source != null && f_task != null && f_need_sendtask)
                    f_source.SendTask(f_task);
            }

            f_hosts.Add(this);
        }

        /// <summary>
        /// Назначить все параметры из другого видеохоста
        /// </summary>
        public void AssignFrom(VideoHost vh, Boolean? use_low_quality)
        {
            if (vh == null)
                throw new ArgumentNullException("vh");

            // Read before vh.Disconnect below changes the other host's state.
            PSMediaSourceState f_state = vh.State;

            titler_col.Width = vh.titler_col.Width;
            IsTitlerVisible = vh.IsTitlerVisible;
            IsOverlayTitlerVisible = vh.IsOverlayTitlerVisible;
            overlay_titler.Mode = vh.Mode;
            overlay_titler.Camera = vh.Camera;
            overlay_titler.TitlerRecord = vh.overlay_titler.TitlerRecord;
            msg.Visibility = vh.msg.Visibility;
            renderer.Visibility = vh.renderer.Visibility;
            PSMediaTask task = null;

            // The task is copied before vh is disconnected; SendVideoTask later binds the copy's
            // Source to this host's own source.
            if (vh.f_task != null)
            {
                task = vh.f_task.CreateCopy(null);
                if (use_low_quality.HasValue)
                    task.UseLowQuality = use_low_quality.Value;
            }

            vh.Disconnect();
            if (task != null)
            {
                vh.StartArchPosition = task.Position;
                StartArchPosition = task.Position;
                // Live tasks and archives that were playing keep their type; a paused archive is
                // taken over as one Snapshot frame.
                if (f_state == PSMediaSourceState.Connected || vh.Mode == VideoMode.Live)
                    SendVideoTask(vh.f_camera, task, false);
                else
                {
                    task.Type = PSMediaTaskType.Snapshot;
                    SendVideoTask(vh.f_camera, task, false);
                }
            }
        }

        /// <summary>
        /// Закрыть подключение
        /// </summary>
        public void Disconnect()
        {
            // Cancels a pending retry so it cannot resend the task after this explicit disconnect.
            CloseReconnectTimer();

            if (f_source != null)
                f_source.Disconnect();

            if (f_render_thread != null)
                f_render_thread.ClearDecoder();
        }

        /// <summary>
        /// Подключиться к камере и начать транслировать видео
        /// </summary>
        public void SendVideoTask(PSDBCamera camera, PSMediaTask task, bool emulated)
        {
            // Resets the zoom counter; Close below resets the transform itself.
            scaleX = 0;
            // Cleared because this call sends the task itself, so LoadVideoState does not send it
            // a second time.
            f_need_sendtask = false;

            if (camera == null)
                throw new ArgumentNullException("camera");
            if (task == null)
                throw new ArgumentNullException("task");

            // Закрываем драйвер
            Close();
            // Пытаемся открыть нужный драйвер
            LoadDriver(camera);

            try
            {
                // Сохраняем задачу
                f_task = task;
                // Any task type other than Live, Snapshot included, puts the host in Archive mode.
                f_mode = task.Type == PSMediaTaskType.Live ? VideoMode.Live : VideoMode.Archive;

                // Если архив - отображаем ползунок
                if (Mode != VideoMode.Archive)
                    vh_slider.Visibility = Visibility.Collapsed;
                else
                {
                    vh_slider.Visibility = Visibility.Visible;
                    vh_slider.SetSpeedBtn((int)f_task.Speed);
                    vh_slider.SetPosition(f_task.Position);
                }

                titler.Mode = f_mode;
                overlay_titler.Mode = f_mode;

                // Если отображается титр - восстанавливаем камеру и титр
                if (IsTitlerVisible)
                {
                    titler.Camera = camera;
                    if (camera != null)
                    {
                        // The corner titler's width is a share of 100 stars and the video column
                        // takes the rest, e.g. a width of 30 gives a 30:70 split.
                        titler.TitlerRecord = PSClientStatic.ClientContent.GetTitler(camera.CornerTitler.TypedKey);
                        titler_col.Width = new GridLength(titler.TitlerRecord.Width, GridUnitType.Star);
                        video_col.Width = new GridLength(100 - titler.TitlerRecord.Width, GridUnitType.Star);
                        grid_splitter.Visibility = f_mode != VideoMode.Live ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                        titler.TitlerRecord = null;
                }

                // Если отображается титр - восстанавливаем камеру и титр
                if (IsOverlayTitlerVisible)
                {
                    overlay_titler.Camera = camera;
                    if (camera != null)
                        overlay_titler.TitlerRecord = PSClientStatic.ClientContent.GetTitler(camera.OverlayTitler.TypedKey);
                    else
                        overlay_titler.TitlerRecord = null;
                }

                // Привязываем источник видео
                f_task.Source = f_source;
                f_task.FragmentEndDelta = TimeSpan.FromSeconds(PSClientStatic.DBParamManager.FragmentEndDeltaS);
                f_task.LiveToArchiveDelta = TimeSpan.FromSeconds(PSClientStatic.DBParamManager.LiveToArchiveDeltaS);
                // The renderer measures 0 before layout, so a 640 by 640 frame size is requested
                // then.
                f_task.Width = (int)renderer.ActualWidth > 0 ? (int)renderer.ActualWidth : 640;
                f_task.Height = (int)renderer.ActualHeight > 0 ? (int)renderer.ActualHeight : 640;
                f_task.ServerTimeZone = MainWindow.Current.SrvTimeZone;

                // Запускаем видео
                if (!emulated)
                {
                    f_source.SendTask(task);
                }
            }
            catch
            {
                // Any failure leaves the host closed, with no driver or task, before the exception
                // propagates.
                Close();
                throw;
            }
        }

        /// <summary>
        /// Открыть live-трансляцию
        /// </summary>
        public void OpenLive(PSDBCamera camera, Boolean use_low_quality, Boolean emulated)
        {
            // The live task is created without a source; SendVideoTask binds it to the new one.
            SendVideoTask(camera, PSMediaTask.CreateLive(null, use_low_quality, false), emulated);
        }

        /// <summary>
        /// Открыть архив
        /// </summary>
        public void OpenArchive(PSDBCamera camera, DateTime dt, Boolean one_frame, Boolean emulated, Boolean is_from_live, Single speed = 1.0f)
        {
            // A one-frame request that does not come from live becomes a Snapshot; every other
            // case creates an archive task that plays.
            f_start_position = dt;
            if (one_frame && !is_from_live)
                SendVideoTask(camera, PSMediaTask.CreateSnapshot(null, dt, speed, false, is_from_live, default(TimeSpan)), false);
            else
                SendVideoTask(camera, PSMediaTask.CreateArchive(null, dt, speed, false, false, is_from_live, default(TimeSpan)), false);
        }

        /// <summary>
        /// Загрузить драйвер
        /// </summary>
        private void LoadDriver(PSDBCamera camera)
        {
            try
            {
                // Пытаемся загрузить драйвер
                f_camera = camera;
                // Driver lookup by the camera's driver name; any failure from here down closes the
                // host and rethrows.
                IPSDeviceDriver f_driver = DeviceDriverManager.Get(f_camera.Driver);
                f_driver.SetAllocators(PSAllocator.Managed, PSAllocator.Unmanaged);
                // Получаем устройство
                IPSDevice f_device = f_driver.CreateDeviceFromIdent(f_camera.Ident);
                // Проверяем, что устройство поддерживает видео
                if (!f_device.PossiblySupportsType(PSVideoType.ID))
                    throw new NotSupportedException("Устройство не является источником видео.");

                f_channel = (IPSMediaChannel)f_device;
                vh_slider.Buttons = f_driver.SliderButtons;

                RecreateSource();
            }
            catch
            {
                Close();
                throw;
            }
        }

        /// <summary>
        /// Пересоздать источник видео
        /// </summary>
        private void RecreateSource()
        {
            // Cleared because every caller here goes on to build or send a task for the new
            // source.
            f_need_sendtask = false;

            // The swap happens under f_source_lock, so frames from the old source still arriving
            // afterwards fail the reference check in f_frame_source_Received and are released.
            lock (f_source_lock)
            {
                // Закрываем видеопоток
                if (f_source != null)
                    f_source.Disconnect();

                // Создаём новый источник
                if (f_channel != null)
                {
                    f_source = f_channel.CreateSource();
                    ConnectSourceEvents();
                    InitFrameSource();
                }
            }
        }

        private void CloseReconnectTimer()
        {
            // The shared counter is decremented only when a timer actually existed, keeping it
            // equal to the number of pending timers.
            if (f_reconnect_timer != null)
            {
                Interlocked.Decrement(ref f_reconnection_count);
                f_reconnect_timer.Stop();
                f_reconnect_timer = null;
            }
        }

        /// <summary>
        /// Установка событий для источника видеопакетов
        /// </summary>
        private void ConnectSourceEvents()
        {
            f_source.StateChanged += f_source_StateChanged;
        }

        private void DisconnectSourceEvents()
        {
            // Unsubscribes under the source's Lock; UnloadDriver calls this before nulling
            // f_source, which this method dereferences.
            lock (f_source.Lock)
            {
                f_source.StateChanged -= f_source_StateChanged;
            }
        }

        /// <summary>
        /// Слушатель событий состояния источника видеопакетов
        /// </summary>
        private void f_source_StateChanged(object sender, PSMediaSourceStateChangedArgs args)
        {
            // The work is posted to the UI dispatcher, where it runs only while the control is
            // loaded.
            PostEvent(SourceStateChanged, sender, args);
        }

        /// <summary>
        /// Обработчик события состояния видеопакета
        /// </summary>
        private void SourceStateChanged(object sender, PSMediaSourceStateChangedArgs args)
        {
            // Every state except Error cancels a pending retry; Error shows the source's message
            // and schedules a new retry.
            switch (args.NewState)
            {
                case PSMediaSourceState.Connected:
                    CloseReconnectTimer();
                    ShowVideo();
                    break;
                case PSMediaSourceState.Connecting:
                    CloseReconnectTimer();
                    // Coming out of Error, the error text stays visible during the retry instead
                    // of being replaced by the connecting message.
                    if (args.OldState != PSMediaSourceState.Error)
                        SetMessage("Соединение...");
                    break;
                case PSMediaSourceState.Disconnected:
                    CloseReconnectTimer();
                    break;
                case PSMediaSourceState.Error:
                    ShowError();
                    StartReconnectTimer(f_task);
                    break;
            }
        }

        private void StartReconnectTimer(PSMediaTask task)
        {
            CloseReconnectTimer();

            // The counter includes this timer, so a lone retry waits 2 s, and with three hosts
            // waiting the third waits 4 s.
            Interlocked.Increment(ref f_reconnection_count);

            f_reconnect_timer = new DispatcherTimer(DispatcherPriority.Background);
            // Guards against an inconsistent shared counter before it becomes a delay.
            if (f_reconnection_count <= 0)
                throw new InvalidOperationException("Invalid f_reconnection_count.");
            f_reconnect_timer.Interval = TimeSpan.FromSeconds(f_reconnection_count + 1);
            f_reconnect_timer.Tick += f_reconnect_timer_Tick;
            f_reconnect_timer.Start();
        }

        private void f_reconnect_timer_Tick(object sender, EventArgs e)
        {
            // A tick arriving after the timer was closed does nothing.
            if (f_reconnect_timer == null)
                return;

            // One-shot: the timer is stopped and released and the counter decremented, the same
            // bookkeeping as CloseReconnectTimer.
            Interlocked.Decrement(ref f_reconnection_count);
            f_reconnect_timer.Stop();
            f_reconnect_timer = null;

            // Retries on the same source with the unchanged task, clearing the decoder first; a
            // further Error schedules the next retry.
            if (f_source != null && f_task != null)
            {
                if (f_render_thread != null)
                    f_render_thread.ClearDecoder();
                f_source.SendTask(f_task);
            }
        }

        /// <summary>
        /// Показать ошибку
        /// </summary>
        private void ShowError()
        {
            if (f_source != null)
            {
                // Загружаем ошибку
                string msg = f_source.Error.Message;
                SetMessage(msg);
            }
        }

        private void SetMessage(string message)
        {
            msg.Text = message;
            msg.Visibility = Visibility.Visible;
        }

        private void ShowVideo()
        {
            // Hidden rather than Collapsed, so the message keeps its place in the layout.
            msg.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Выгрузить драйвер
        /// </summary>
        private void UnloadDriver()
        {
            // Снимаем источник событий
            if (f_source != null)
                DisconnectSourceEvents();
            if (f_frame_source != null)
                DisconnectFrameSourceEvents();

            // After this, HasTask and HasFrame are false and Position returns MinValue.
            f_camera = null;
            f_channel = null;
            f_frame_source = null;
            f_source = null;
            f_task = null;
            f_frame = null;
            f_preview_thread = null;
        }

        private void InitFrameSource()
        {
            // A source that cannot deliver frames is rejected with EVideoHost; through LoadDriver
            // this closes the host.
            if (!(f_source is IPSMediaFrameSource))
                throw new EVideoHost(this, "Драйвер не поддерживает IPSVideoFrameSource.");

            f_frame_source = f_source as IPSMediaFrameSource;
            ConnectFrameSourceEvents();
        }

        private void ConnectFrameSourceEvents()
        {
            f_frame_source.Received += f_frame_source_Received;
        }

        private void DisconnectFrameSourceEvents()
        {
            lock (f_source.Lock)
            {
                f_frame_source.Received -= f_frame_source_Received;
            }
        }

        private void f_frame_source_Received(object sender, PSMediaFrameReceivedArgs args)
        {
            // Checked under f_source_lock against the current source; a frame from a replaced
            // source is marked processed and its data released instead of rendered.
            lock (f_source_lock)
            {
                if (!ReferenceEquals(args.Frame.Source, f_source))
                {
                    Trace.WriteLine("VideoHost: Frame dropped due to invalid source.");
                    args.Frame.SetProcessed();
                    args.Frame.ReleaseData();
                    return;
                }

                // A local copy, because SaveVideoState may null the field from the UI thread.
                RenderThread tmp = f_render_thread;
                if (tmp != null)
                {
                    tmp.Push(args.Frame);
                    return;
                }

                // With no render thread, between SaveVideoState and LoadVideoState, the frame is
                // still marked processed and freed.
                args.Frame.SetProcessed();
                args.Frame.Data.Release();
            }
        }

        private void f_render_thread_FrameRendered(object sender, PSMediaFrameReceivedArgs args)
        {
            // Frames from a render thread that SaveVideoState has replaced or shut down are
            // ignored.
            if (!ReferenceEquals(f_render_thread, sender))
                return;

            PostEvent(FrameReceived, sender, args);
        }

        private static System.Windows.Media.PixelFormat ConvertPixelFormat(System.Drawing.Imaging.PixelFormat sourceFormat)
        {
            // GDI+ RGB formats store pixels in memory as B, G, R (and A), which is why they map to
            // the Bgr and Bgra WPF formats; any other format throws NotSupportedException.
            switch (sourceFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    return PixelFormats.Bgr24;
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    return PixelFormats.Bgra32;
                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                    return PixelFormats.Bgr32;
            }
            throw new NotSupportedException(string.Format("Can not map {0}.", sourceFormat));
        }

        /// <summary>
        /// Слушатель событий нового видеопакета
        /// </summary>
        private void FrameReceived(object sender, PSMediaFrameReceivedArgs args)
        {
            // A Snapshot task is stopped after its first rendered frame: the current source
            // through Disconnect, which also cancels retries and clears the decoder, and a stale
            // source directly. This runs before the checks below, so even a dropped stale frame
            // ends its snapshot.
            if (args.Task.Type == PSMediaTaskType.Snapshot)
            {
                if (args.Source == f_source)
                {
                    Disconnect();
                }
                else 
                {
                    args.Source.Disconnect();
                }
            }

            if (!ReferenceEquals(f_render_thread, sender))
                return;

            // Checked again on the UI thread because RecreateSource may have replaced the source
            // after this frame was queued.
            if (!ReferenceEquals(args.Source, f_source))
            {
                Trace.WriteLine("VideoHost: Frame dropped due to invalid source.");
                args.Frame.SetProcessed();
                args.Frame.ReleaseData();
                return;
            }

            // Устанавливаем картинку
            f_frame = args.Frame;
            titler.SetFrameSize(f_frame.Width, f_frame.Height);
            overlay_titler.SetFrameSize(f_frame.Width, f_frame.Height);

            // Slider and titlers follow the frame time only in Archive mode; live frames with a
            // position still raise PositionChanged.
            if (f_frame.Position.HasValue)
            {
                // Если архив - устанавливаем отметку на линии
                if (Mode == VideoMode.Archive)
                {
                    // Если есть позиция - устанавливаем
                    if (f_frame.Position.HasValue)
                        vh_slider.SetPosition(f_frame.Position.Value);

                    // Если нужен титр - выводим
                    if (IsTitlerVisible)
                    {
                        titler.SetFrameSize(f_frame.Width, f_frame.Height);
                        titler.SetPosition(f_frame.Position.Value);
                    }

                    // Если нужен титр - выводим
                    if (IsOverlayTitlerVisible)
                    {
                        overlay_titler.SetFrameSize(f_frame.Width, f_frame.Height);
                        overlay_titler.SetPosition(f_frame.Position.Value);
                    }
                }
                
                // With no subscribers the event is skipped and f_start_position keeps its earlier
                // value.
                if (PositionChanged != null)
                {
                    PositionChanged(this, new PSMediaPositionChangedArgs(f_source, args.Task, f_frame.Position.Value));
                    f_start_position = f_frame.Position.Value;
                }
            }
        }

        /// <summary>
        /// Закрыть VIDEOHOST и отцепиться от всех событий
        /// </summary>
        public void Close()
        {
            f_need_sendtask = true;
            // Order matters: image and zoom are reset, Disconnect stops the timer, source and
            // decoder while the fields still exist, UnloadDriver then nulls them, and the UI parts
            // are hidden last.
            if (f_render_thread != null)
                f_render_thread.ClearImage();
            CancelRendererTransform();
            Disconnect();
            UnloadDriver();
            msg.Visibility = Visibility.Hidden;
            vh_slider.Visibility = Visibility.Collapsed;
            titler.Clear();
            overlay_titler.Clear();
            f_preview_thread = null;
            previewHide();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Отключаемся от видеопакета
            SaveVideoState();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped in the designer; otherwise a camera already set is refreshed from
            // ClientContent by ID, kept as is if not found, and the titlers are rebuilt before
            // LoadVideoState restarts rendering.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                try
                {
                    if (f_camera != null)
                    {
                        // Получаем актуальную информацию о камере из ClientContent
                        PSDBCamera camera = PSClientStatic.ClientContent.GetCamera(f_camera.ID);
                        if (camera != null)
                            f_camera = camera;

                        if (IsTitlerVisible)
                            InitTitler();

                        if (IsOverlayTitlerVisible)
                            InitOverlayTitler();
                    }
                    // Подключаемся к камере
                    LoadVideoState();
                }
                catch (MissingMethodException)
                {
                    // Видимо, находимся в дизайнере Visual Studio...
                }
            }
        }

        #endregion

        #region Слушатели событий слайдера

        private void ConnectSliderEvents()
        {
            // Mouse movement over the slider or leaving it hides the hover preview; the other
            // events control playback and export.
            vh_slider.ActionChanged += f_slider_ActionChanged;
            vh_slider.PositionChanged += f_slider_PositionChanged;
            vh_slider.ExportAVI += f_slider_ExportAVI;
            vh_slider.MouseLeave += f_slider_MouseLeave;
            vh_slider.MouseMove += f_slider_MouseMove;
        }

        private void f_slider_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            previewHide();
        }
        

        private void f_slider_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            previewHide();
        }

        private void previewHide()
        {
            // Clearing Source drops the last preview bitmap.
            preview.Source = null;
            preview.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Распоряжение об экспорте
        /// </summary>
        private void f_slider_ExportAVI(object Sender, DorbeNia.GalneNorExportAVIArgs args)
        {
            // Export needs an open camera, channel and source plus a timestamped frame; otherwise
            // a message box says the channel is not ready.
            if (f_camera == null || f_channel == null || f_source == null || Position == DateTime.MinValue)
            {
                MyMsgBox.Show("Канал не готов к экспорту.", null, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

			// The exporter receives seven lines on standard input in this order: client version,
			// server host, user name, Base64 password hash, camera ID, current frame time, and
			// server time zone.
			Process proc = Process.Start(new ProcessStartInfo("VMExporter.exe")
			{
 			    UseShellExecute = false,
			    RedirectStandardInput = true,
			});
            proc.StandardInput.WriteLine(Assembly.GetEntryAssembly().GetName().Version.ToString());
			proc.StandardInput.WriteLine(PSClientConfig.Current.ServerHost);
			proc.StandardInput.WriteLine(PSClientStatic.User.Name);
			proc.StandardInput.WriteLine(Convert.ToBase64String(PSClientStatic.PasswordHash));
			proc.StandardInput.WriteLine(f_camera.ID.ToString());
			// ToBinary keeps the DateTime Kind along with the ticks, so the exact value can be
			// rebuilt with DateTime.FromBinary.
			proc.StandardInput.WriteLine(Position.ToBinary().ToString());
			proc.StandardInput.WriteLine((object)MainWindow.Current.SrvTimeZone);
        }


        /// <summary>
        /// Распоряжение о перемотке позиции
        /// </summary>
        private void f_slider_PositionChanged(object Sender, DorbeNia.GalneNorPositionChangedArgs args)
        {
            previewHide();
            // Если архив - перематываем
            if (Mode == VideoMode.Archive && f_source != null && f_task != null)
            {
                // Becomes the new start point before the task is rebuilt.
                f_start_position = args.Position;
                // Закрываем текущее подключение
                PSMediaSourceState f_state = f_source.State;
                RecreateSource();
                f_task = PSMediaTask.CreateArchive(f_source, args.Position, f_task.Speed, false, false, false, default(TimeSpan));
                f_task.ServerTimeZone = MainWindow.Current.SrvTimeZone;
                // A seek while playing keeps playing from the new time; a seek while paused or
                // stopped shows only the frame at that time.
                if (f_state == PSMediaSourceState.Connected)
                    f_task.Type = PSMediaTaskType.Archive;
                else
                    f_task.Type = PSMediaTaskType.Snapshot;
                f_render_thread.ClearDecoder();
                f_source.SendTask(f_task);
            }
        }

        /// <summary>
        /// Распоряжения об изменении режима работы (скорости и превью)
        /// </summary>
        private void f_slider_ActionChanged(object Sender, DorbeNia.GalneNorActionArgs args)
        {
            // PreTimePos is a hover request from the slider: it drives only the preview and leaves
            // the main stream alone.
            if (args.Action == DorbeNia.GalneNorControlAction.PreTimePos)
            {
                if (f_channel != null && vh_slider.SliderPreviewVisible)
                {
                    DateTime? dt = args.Date;
                    // MinValue and dates not earlier than local Now are ignored.
                    if (dt.HasValue && dt.Value != DateTime.MinValue && dt.Value < DateTime.Now)
                    {
                        // Created once and subscribed once, so repeated hovers reuse the same
                        // wrapper.
                        if (f_preview_thread == null)
                        {
                            f_preview_thread = new PreviewWrapper(f_channel, MainWindow.Current.SrvTimeZone);
                            f_preview_thread.ImageRendered += preview_ImageRendered;
                        }
                        f_preview_thread.Start(dt.Value);
                    }
                }
                return;
            }
            // Если архив - распоряжениябудут обработаны
            if (Mode == VideoMode.Archive && f_source != null && f_task != null)
            {
                // Проверяем в каком состоянии видеопоток находится
                // Если колокает - то ничего делать не нужно
                PSMediaSourceState f_state = f_source.State;
                // While playing, PlayPause pauses by disconnecting; a Speed action with a new
                // speed falls through to the restart below, the same speed returns, and other
                // actions are ignored.
                if (f_state == PSMediaSourceState.Connected)
                {
                    if (args.Action == DorbeNia.GalneNorControlAction.Speed)
                    {
                        if (f_task.Speed == args.Speed)
                            return;
                        // Закрываем текущее подключение
                    }
                    else
                    {
                        if (args.Action == DorbeNia.GalneNorControlAction.PlayPause)
                            f_source.Disconnect();
                        return;
                    }
                }
                else if (f_state != PSMediaSourceState.Disconnected)
                {
                    // While connecting or in error, a new speed is only stored for the next send.
                    if (args.Action == DorbeNia.GalneNorControlAction.Speed)
                        f_task.Speed = (Single)args.Speed;
                    return;
                }
                // Reached when disconnected (paused) or on a speed change during playback: archive
                // playback restarts on a fresh source from the last frame time at the requested
                // speed.
                f_source.Disconnect();
                f_task.Type = PSMediaTaskType.Archive;
                // This is MinValue if no timestamped frame has arrived yet.
                f_task.Position = this.Position;
                f_task.Speed = (Single)args.Speed;
                if (f_render_thread != null)
                    f_render_thread.ClearDecoder();
                RecreateSource();
                f_source.SendTask(f_task);
            }
        }

        /// <summary>
        /// Отображение изображения при наведении
        /// </summary>
        private void preview_ImageRendered(object sender, PSMediaImageRenderedArgs args)
        {
            // Marshalled to the dispatcher before any WPF object is touched.
            Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                try
                {
                    // A result arriving after the slider preview was turned off is discarded.
                    if (!vh_slider.SliderPreviewVisible)
                        return;
                    MemoryStream memoryStream = new MemoryStream();
                    // The System.Drawing image is re-encoded as BMP in memory and read back into a
                    // WPF BitmapImage; the stream is rewound because Save leaves it at the end.
                    args.Image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);

                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    image.StreamSource = memoryStream;
                    image.EndInit();

                    preview.Source = image;
                    preview.Visibility = Visibility.Visible;
                }
                catch
                {
                    // Any failure while converting just hides the preview.
                    previewHide();
                }
            }));
        }

        #endregion

        private void img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    // A single click toggles archive playback only when nobody subscribes to
                    // DoubleClick: if not Connected it resumes with the stored task on a fresh
                    // source, otherwise it pauses by disconnecting.
                    if (e.ClickCount == 1 && DoubleClick == null)
                    {
                        if (f_source != null && f_task != null && Mode == VideoMode.Archive)
                        {
                            if (f_source.State != PSMediaSourceState.Connected)
                            {
                                f_source.Disconnect();
                                f_task.Type = PSMediaTaskType.Archive;
                                if (f_render_thread != null)
                                    f_render_thread.ClearDecoder();
                                RecreateSource();
                                f_source.SendTask(f_task);
                            }
                            else
                                f_source.Disconnect();
                        }
                    }
                    else if (e.ClickCount == 2 && DoubleClick != null)
                    {
                        DoubleClick(this, new EventArgs());
                    }
                    else if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        start = e.GetPosition(sv_vh);
                        origin.X = renderer.RenderTransform.Value.OffsetX;
                        origin.Y = renderer.RenderTransform.Value.OffsetY;
                        renderer.CaptureMouse();
                        renderer.Cursor = Cursors.Hand;
                    }
                    break;
                case MouseButton.Middle:
                    // Ctrl with the middle button resets zoom and pan.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        CancelRendererTransform();
                    }
                    break;
            }
        }

        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            // Panning works only while zoomed in, with the mouse captured and Ctrl held; the
            // offset is the start offset plus the mouse movement, e.g. origin 10 plus a 25 px drag
            // gives 35.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && renderer.IsMouseCaptured && scaleX != 0)
            {
                Point p = e.MouseDevice.GetPosition(sv_vh);
                Matrix m = renderer.RenderTransform.Value;

                m.OffsetX = origin.X + (p.X - start.X);
                m.OffsetY = origin.Y + (p.Y - start.Y);

                renderer.RenderTransform = new MatrixTransform(m);
            }
        }


        private void img_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing any button ends the capture and with it a pan.
            renderer.ReleaseMouseCapture();
        }

        /// <summary>
        /// Ceiling for scaleX: at 1.1 per step, zooming in stops after 13 steps (13 × 1.1 = 14.3,
        /// one more would reach 15.4), about 1.1^13 ≈ 3.45 times magnification.
        /// </summary>
        int max_zoom = 15;
        private void img_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (f_render_thread != null && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                Point p = e.MouseDevice.GetPosition(sv_vh);
                Matrix m = renderer.RenderTransform.Value;

                if (e.Delta > 0)
                {
                    if(scaleX + 1.1 > max_zoom)
                        return;
                    // Scales by 1.1 around the mouse position p, prepended to the existing
                    // transform.
                    m.ScaleAtPrepend(1.1, 1.1, p.X, p.Y);
                    scaleX += 1.1;

                }
                else
                {
                    m.ScaleAtPrepend(1 / 1.1, 1 / 1.1, p.X, p.Y);
                    scaleX -= 1.1;
                }

                // Zooming out to scaleX at or below 0 resets to identity instead of shrinking
                // below the original size, which also discards any pan.
                if (scaleX <= 0)
                {
                    CancelRendererTransform();
                    return;
                }

                renderer.RenderTransform = new MatrixTransform(m);
            }
        }

        private void CancelRendererTransform()
        {
            // Identity transform plus a zero counter: the state image_MouseMove treats as not
            // zoomed.
            renderer.RenderTransform = new MatrixTransform();
            scaleX = 0;
        }

        private void PostEvent<TArgs>(EventHandler<TArgs> handler, object sender, TArgs args)
        {
            // Queues the handler at Send priority on the control's dispatcher; it is skipped once
            // the control is unloaded, and exceptions are traced instead of reaching the
            // dispatcher.
            Dispatcher.BeginInvoke(new Action<TArgs>((_args) =>
                {
                    if (IsLoaded)
                    {
                        try
                        {
                            handler(sender, _args);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(string.Format("Ошибка выполнения события: {0}: {1}", ex.GetType(), ex.Message));
                        }
                    }
                }), DispatcherPriority.Send, args);
        }

        private void renderer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The render thread follows the new renderer size, and the hover preview stays at half
            // of it in each direction.
            if (f_render_thread != null)
                f_render_thread.Resize(e.NewSize);

            preview.Width = e.NewSize.Width / 2;
            preview.Height = e.NewSize.Height / 2;
        }

        private void renderer_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the size once layout has given the renderer a width, for a render thread
            // created before layout ran.
            if (f_render_thread != null && renderer.ActualWidth > 0 && renderer.ActualWidth > 0)
            {
                f_render_thread.Resize(new Size(renderer.ActualWidth, renderer.ActualHeight));
                preview.Width = renderer.ActualWidth / 2;
                preview.Height = renderer.ActualHeight / 2;
            }
        }

        private void titler_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking a titler entry jumps the archive to that entry's date and shows one Snapshot
            // frame there, whether or not it was playing.
            if (e.AddedItems.Count > 0 && Camera != null)
            {
                TitlerItem item = (TitlerItem)e.AddedItems[0];

                if (Mode == VideoMode.Archive && f_source != null && f_task != null)
                {
                    PSMediaSourceState f_state = f_source.State;
                    RecreateSource();
                    f_task = PSMediaTask.CreateArchive(f_source, item.Date, f_task.Speed, false, false, false, default(TimeSpan));
                    f_task.ServerTimeZone = MainWindow.Current.SrvTimeZone;
                    f_task.Type = PSMediaTaskType.Snapshot;
                    f_render_thread.ClearDecoder();
                    f_start_position = item.Date;
                    f_source.SendTask(f_task);
                }
            }
        }

        /// <summary>
        /// True after Close or SaveVideoState until SendVideoTask or RecreateSource runs;
        /// LoadVideoState resends the stored task only while it is true.
        /// </summary>
        private bool f_need_sendtask = true;
        private void ClearOverlayTitler()
        {
            // Collapsed is what IsOverlayTitlerVisible reads as hidden.
            overlay_titler.Visibility = Visibility.Collapsed;
            overlay_titler.Camera = null;
            overlay_titler.TitlerRecord = null;
        }

        private void InitOverlayTitler()
        {
            // Without a camera the overlay becomes visible but keeps its previous record.
            overlay_titler.Visibility = Visibility.Visible;
            overlay_titler.Camera = Camera;
            if (Camera != null)
                overlay_titler.TitlerRecord = PSClientStatic.ClientContent.GetTitler(Camera.OverlayTitler.TypedKey);
        }

        private void ClearTitler()
        {
            titler.Camera = null;
            titler.TitlerRecord = null;
            // Zero width is what IsTitlerVisible reads as hidden.
            titler_col.Width = new GridLength(0);
        }

        private void InitTitler()
        {
            // 33 stars is used when no camera is set; with a camera the titler record's width
            // replaces it, and the splitter is shown outside live mode.
            titler_col.Width = new GridLength(33, GridUnitType.Star);
            titler.Camera = Camera;
            if (Camera != null)
            {
                titler.TitlerRecord = PSClientStatic.ClientContent.GetTitler(Camera.CornerTitler.TypedKey);
                titler_col.Width = new GridLength(titler.TitlerRecord.Width, GridUnitType.Star);
                video_col.Width = new GridLength(100 - titler.TitlerRecord.Width, GridUnitType.Star);
                grid_splitter.Visibility = f_mode != VideoMode.Live ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
