/*
 * Main client window: it keeps a duplex service session with the server, turns server callbacks
 * into UI updates, and hosts the tabs for each work area. Callbacks arrive on worker threads
 * because the InstanceContext has no synchronization context, so each one either posts its work to
 * the Dispatcher or runs under f_server_lock. Reconnect, Connect and Disconnect share
 * f_server_lock, the Server channel and two timers. A 10 s timer pings the server and reconnects
 * on failure, and a 1 s timer watches PSClientStatic.NeedServerReconnect. Incoming packets go to
 * ObjectProcessor and the tab controls, and violations are raised as notifications shown in the
 * status bar, the tray icon and the F2 shortcut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;
using System.ServiceModel;
using System.Collections;
using PSClient2.ServerHost;
using PSClientBase;
using System.Timers;
using System.Threading;
using LANVETRO;
using System.Runtime.Serialization;
using System.IO;
using LORSAVIO;
using SOLLERO;
using System.Xml.Linq;
using System.Windows.Threading;
using H.NotifyIcon;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using PSVideoIntrf;
using System.Diagnostics;
using System.ComponentModel;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [CallbackBehavior(AutomaticSessionShutdown = false, UseSynchronizationContext = false)]
    public partial class MainWindow : Window, IPSServer3HostCallback
    {
        public static readonly string ALogName = "Основное окно";

        /// <summary>
        /// Set by the constructor to the most recently created window, so other code (and the
        /// Ctrl+R handler here) can reach Server through it.
        /// </summary>
        public static MainWindow Current { get; private set; }

        /// <summary>
        /// Deserializes the byte packets received in SendPacket; a single instance is shared by
        /// every callback.
        /// </summary>
        IFormatter f_formatter = PSBinary.CreateBinaryFormatter();
        /// <summary>
        /// Starts as 0.0 and is replaced by the version reported when the channel opens;
        /// ServerConnected stores it, and IPSServer3HostCallbackSetKeyState reuses it to restore
        /// the status text.
        /// </summary>
        System.Version f_server_version = new System.Version();
        /// <summary>
        /// Guards Server, f_server_timer and f_status_upd_timer; Reconnect, Connect, Disconnect and
        /// the ping handler all take it, and because Monitor locks are reentrant, Reconnect can
        /// call Disconnect and Connect while already holding it.
        /// </summary>
        object f_server_lock = new object();
        /// <summary>
        /// Filled from Server.ServerTimeZone() at the end of a successful Connect and exposed as
        /// SrvTimeZone.
        /// </summary>
        TimeSpan f_srv_timeoffset;

        /// <summary>
        /// Notification posted for every incoming PSSDB.PSDBViolation; running it (button or F2)
        /// calls ViolationNotificationDelegate.
        /// </summary>
        NotificationDelegate f_violation_notify;

        /// <summary>
        /// Used as a stack: the last element is the current Notification, and NotificationSet moves
        /// a notification to the end so there is never a duplicate.
        /// </summary>
        private List<Notification> f_notification_list = new List<Notification>();
        /// <summary>
        /// Serializes IsTrayAlarmed and the blink timer callback, which run on different threads.
        /// </summary>
        private object f_tray_lock = new object();
        /// <summary>
        /// When false, Window_Closing skips the exit question; it is cleared before closes that the
        /// code starts itself (license disconnect, user change).
        /// </summary>
        bool f_close_confirm_on = true;
        

        /// <summary>
        /// Интервал времени для изучения запроса на перезапуск сервера
        /// </summary>
        private DateTime lastSrvRestart = DateTime.Now.AddMinutes(-1);

        public System.Version ServerVersion
        {
            get { return f_server_version; }
        }

        public TimeSpan SrvTimeZone
        {
            get { return f_srv_timeoffset; }
        }

        /// <summary>
        /// Order matters: Current and the violation notification must exist before any callback can
        /// arrive, and InitializeComponent must run before the InstanceContext handlers touch
        /// status_server_tb.
        /// </summary>
        public MainWindow()
        {
            Current = this;
            f_violation_notify = new NotificationDelegate(ViolationNotificationDelegate, "Есть новые тревожные события", "Перейти");

            InitializeComponent();

            // Passing this as the callback object routes every IPSServer3HostCallback call to this
            // window.
            InstanceContext = new InstanceContext(this);
            // With no synchronization context, callbacks run on service threads instead of
            // blocking on the UI thread; every callback handler below therefore marshals to the
            // Dispatcher itself.
            InstanceContext.SynchronizationContext = null;
            InstanceContext.Faulted += InstanceContext_Faulted;
            InstanceContext.Closed += InstanceContext_Closed;
            InstanceContext.Opened += InstanceContext_Opened;
            InstanceContext.Opening += InstanceContext_Opening;
            InstanceContext.Closing += InstanceContext_Closing;

            ObjectProcessor.Register(GlobalOnlineSource.Current);
            // A failed connection does not throw out of the constructor; Reconnect schedules a
            // retry every 3 s until Connect succeeds.
            Reconnect();
            // Runs before Window_Loaded calls ReloadTabs, so the visibility check in LoadParams
            // sees the tab visibility as declared in XAML.
            LoadParams();
        }

        /// <summary>
        /// Action of the violation notification. If the violation tab is not selected it only
        /// switches to it. If the tab is already selected, the grid is refreshed, but only when
        /// ShowNewViolations returns false.
        /// </summary>
        private void ViolationNotificationDelegate(object state)
        {
            bool refresh = false;
            if (tab_control.SelectedItem != violation_tab)
            {
                tab_control.SelectedItem = violation_tab;
            }
            else
            {
                refresh = true;
            }

            // The compound &= does not short-circuit, so ShowNewViolations is called in both
            // cases; only its result is ignored when the tab was just switched to.
            refresh &= !violation_control.ShowNewViolations();
            if(refresh)
                violation_control.violation_grid.Refresh(false);
        }

        /// <summary>
        /// Drops every pending notification and resets the status bar and tray icon to their idle
        /// state.
        /// </summary>
        public void NotificationClear()
        {
            f_notification_list.Clear();

            NotificationUpdateControls();
        }

        /// <summary>
        /// Removes every entry equal to the given notification by Equals, not only the current one,
        /// then updates the controls.
        /// </summary>
        public void NotificationClear(Notification notification)
        {
            if (notification == null)
                throw new ArgumentNullException("notification");
            f_notification_list.RemoveAll(i => i.Equals(notification));

            NotificationUpdateControls();
        }

        /// <summary>
        /// Re-posting an existing notification moves it to the end of the list, making it the
        /// current one without creating a duplicate.
        /// </summary>
        public void NotificationSet(Notification notification)
        {
            if (notification == null)
                throw new ArgumentNullException("notification");

            if (f_notification_list.Contains(notification))
            {
                f_notification_list.Remove(notification);
            }

            f_notification_list.Add(notification);

            NotificationUpdateControls();
        }

        /// <summary>
        /// Mirrors the notification list onto the status bar and the tray: any pending entry turns
        /// the text red and starts tray blinking, and an empty list restores black idle text and
        /// stops blinking.
        /// </summary>
        private void NotificationUpdateControls()
        {
            if (this.InNotification)
            {
                IsTrayAlarmed = true;
                status_item_text.Foreground = Brushes.Red;
                status_item_text.Text = this.Notification.Message;
                // Only runnable notifications advertise the F2 key, because the F2 handler in
                // Window_PreviewKeyDown runs only those.
                if (this.Notification.IsRunnable)
                {
                    status_item_text.Text += ". Нажмите F2 для перехода";
                }
            }
            else
            {
                IsTrayAlarmed = false;
                status_item_text.Foreground = Brushes.Black;
                status_item_text.Text = "Нет новых уведомлений с момента входа в систему";
            }
        }

        /// <summary>
        /// True while at least one notification is pending.
        /// </summary>
        public bool InNotification
        {
            get { return f_notification_list.Count > 0; }
        }

        /// <summary>
        /// The most recently set notification, or null when the list is empty.
        /// </summary>
        public Notification Notification
        {
            get { return f_notification_list.Count > 0 ? f_notification_list[f_notification_list.Count - 1] : null; }
        }

        bool f_tray_active = false;
        /// <summary>
        /// Swaps the tray icon between the tray_active and tray_inactive resources; setting the
        /// same value again does nothing, so no resource lookup repeats.
        /// </summary>
        public bool IsTrayActive
        {
            get { return f_tray_active; }
            set {
                if (f_tray_active != value)
                {
                    f_tray_active = value;
                    if (f_tray_active)
                        tray_icon.IconSource = (ImageSource)this.FindResource("tray_active");
                    else
                        tray_icon.IconSource = (ImageSource)this.FindResource("tray_inactive");
                }
            }
        }

        System.Timers.Timer f_tray_timer;
        bool f_tray_alarmed = false;
        /// <summary>
        /// Turning the alarm on shows the active icon and starts a 500 ms auto-reset timer that
        /// toggles the icon (blinking). Turning it off stops and releases that timer and leaves the
        /// icon inactive. Equal values are ignored, so a timer is only created on a false-to-true
        /// change and only disposed on true-to-false.
        /// </summary>
        public bool IsTrayAlarmed
        {
            get { return f_tray_alarmed; }
            set
            {
                lock (this.f_tray_lock)
                    if (f_tray_alarmed != value)
                    {
                        f_tray_alarmed = value;
                        this.IsTrayActive = this.f_tray_alarmed;

                        if (f_tray_alarmed)
                        {
                            f_tray_timer = new System.Timers.Timer(500);
                            f_tray_timer.AutoReset = true;
                            f_tray_timer.Elapsed += this.f_tray_timer_Elapsed;
                            f_tray_timer.Start();
                        }
                        else
                        {
                            // A timer always exists here, because f_tray_alarmed can only have
                            // been true after the branch above created one.
                            f_tray_timer.Stop();
                            f_tray_timer.Close();
                            this.f_tray_timer = null;
                        }
                    }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The lock ensures the field is not cleared while the toggle
        /// is being queued.
        /// </summary>
        private void f_tray_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (this.f_tray_lock)
            {
                if (f_tray_timer == null)
                    return;

                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // Checked again on the UI thread because the alarm may have been switched off
                    // between queuing and running; without this a late tick could leave the icon
                    // active after the alarm ended.
                    if (this.f_tray_timer == null)
                        return;

                    this.IsTrayActive = !this.IsTrayActive;
                }));
            }
        }

        /// <summary>
        /// Lazily yields all direct children of root first, then the whole subtree of each child in
        /// turn. Non-DependencyObject children such as plain strings are yielded but not descended
        /// into.
        /// </summary>
        static IEnumerable<object> GetAllLogicalChildren(DependencyObject root)
        {
            foreach (var item in LogicalTreeHelper.GetChildren(root))
            {
                yield return item;
            }
            foreach (var item in LogicalTreeHelper.GetChildren(root))
            {
                if (item is DependencyObject)
                {
                    foreach (var child in GetAllLogicalChildren(item as DependencyObject))
                    {
                        yield return child;
                    }
                }
            }
        }

        public IEnumerable<object> AllLogicalChildren
        {
            get { return GetAllLogicalChildren(this); }
        }

        /// <summary>
        /// Runs once the visual tree exists: applies ElementConfig to every FrameworkElement in the
        /// logical tree, sets tab visibility for the current user, refreshes the status bar, then
        /// starts activity logging and records the login with the client IP used to reach the
        /// server.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (object obj in this.AllLogicalChildren)
            {
                if (obj is FrameworkElement)
                {
                    ElementConfig.SProcessControl(obj as FrameworkElement);
                }
            }

            this.ReloadTabs();

            NotificationUpdateControls();

            PSActivityLogger.Start();
            var ip = PSClientStatic.ClientIP(PSClientConfig.Current.ServerHost);
            PSActivityLogger.Log(PSSDB.PSDBActivityActionType.Вход_в_Систему, ALogName, ip);
        }

        /// <summary>
        /// Sets the window title and the visibility of each tab. A tab with an empty or whitespace
        /// header is always collapsed. Otherwise the current user's role decides, and reports,
        /// analytics and monitoring default to visible when the role has no setting for them. The
        /// conversion tab depends on Conversion.xml. Any exception, for example from
        /// SingleOrDefault finding several active servers, is swallowed and leaves the remaining
        /// tabs unchanged.
        /// </summary>
        private void ReloadTabs()
        {
            try
            {
                var server = PSClientStatic.ServerManager.Servers.SingleOrDefault(i => i.IsActive);
                Title = string.Format("Система событийного видеоконтроля \"ВидеоМаркет\", v.{0}, {1}  [{2}]", Assembly.GetExecutingAssembly().GetName().Version, PSClientStatic.User, server.Name);
                video_tab.Visibility = string.IsNullOrWhiteSpace(video_tab.Header.ToString()) ? Visibility.Collapsed : PSClientStatic.User.Role.ShowVideoTab.Visibility;
                search_tab.Visibility = string.IsNullOrWhiteSpace(search_tab.Header.ToString()) ? Visibility.Collapsed : PSClientStatic.User.Role.ShowSearchTab.Visibility;
                stat_tab.Visibility = string.IsNullOrWhiteSpace(stat_tab.Header.ToString()) ? Visibility.Collapsed : PSClientStatic.User.Role.ShowStatTab.Visibility;
                violation_tab.Visibility = string.IsNullOrWhiteSpace(violation_tab.Header.ToString()) ? Visibility.Collapsed : PSClientStatic.User.Role.ShowViolationTab.Visibility;
                conversion_tab.Visibility = string.IsNullOrWhiteSpace(conversion_tab.Header.ToString()) ? Visibility.Collapsed : this.GetIsConversionVisible() ? Visibility.Visible : Visibility.Collapsed;
                administration_tab.Visibility = string.IsNullOrWhiteSpace(administration_tab.Header.ToString()) ? Visibility.Collapsed : PSClientStatic.User.Role.ShowAdministrationTab.Visibility;
                reports_tab.Visibility = string.IsNullOrWhiteSpace(reports_tab.Header.ToString()) ? Visibility.Collapsed : PSClientStatic.User.Role.ShowReportsTab == null ? Visibility.Visible : PSClientStatic.User.Role.ShowReportsTab.Visibility;
                analitics_tab.Visibility = string.IsNullOrWhiteSpace(analitics_tab.Header.ToString()) ? Visibility.Collapsed : PSClientStatic.User.Role.ShowAnaliticsTab == null ? Visibility.Visible : PSClientStatic.User.Role.ShowAnaliticsTab.Visibility;
                monitoring_tab.Visibility = string.IsNullOrWhiteSpace(monitoring_tab.Header.ToString()) ? Visibility.Collapsed : PSClientStatic.User.Role.ShowMonitoringTab == null ? Visibility.Visible : PSClientStatic.User.Role.ShowMonitoringTab.Visibility;
            }
            catch { }
        }

        /// <summary>
        /// Stores the selected tab index for the current user, then lets every tab whose content
        /// supports IPSDBParamSupport save its own settings to the same manager.
        /// </summary>
        private void SaveParams()
        {
            PSClientStatic.DBParamManager.WriteUser("MAINWINDOW_TAB_SHOWN", tab_control.SelectedIndex);

            foreach (TabItem tab in tab_control.Items)
            {
                if (tab.Content is PSSDB.IPSDBParamSupport)
                {
                    (tab.Content as PSSDB.IPSDBParamSupport).SaveParams(PSClientStatic.DBParamManager);
                }
            }
        }

        /// <summary>
        /// Restores the last selected tab only if that tab is visible; an index outside the tab
        /// list throws and is ignored, leaving the default selection. Each tab's settings are then
        /// loaded separately, so one failing tab does not stop the others.
        /// </summary>
        private void LoadParams()
        {
            int n = PSClientStatic.DBParamManager.ReadUser("MAINWINDOW_TAB_SHOWN", 0);
            try
            {
                var tab = tab_control.Items[n] as TabItem;
                if (tab.Visibility == Visibility.Visible)
                    this.tab_control.SelectedItem = tab;
            }
            catch { }


            foreach (TabItem tab in tab_control.Items)
            {
                if (tab.Content is PSSDB.IPSDBParamSupport)
                {
                    try
                    {
                        (tab.Content as PSSDB.IPSDBParamSupport).LoadParams(PSClientStatic.DBParamManager);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Reads Conversion.xml from the current directory and returns the parsed value of the
        /// root's IsOn element; for example &lt;Root&gt;&lt;IsOn&gt;True&lt;/IsOn&gt;&lt;/Root&gt;
        /// gives true. A missing file, root or element, or text that bool.TryParse rejects, gives
        /// false. A malformed file throws from XDocument.Load, which ReloadTabs catches.
        /// </summary>
        public bool GetIsConversionVisible()
        {
            if (!File.Exists("Conversion.xml"))
                return false;
            var doc = XDocument.Load("Conversion.xml");
            if (doc.Root == null)
                return false;
            var elem = doc.Root.Element("IsOn");
            if (elem == null)
                return false;
            bool result;
            if (!bool.TryParse(elem.Value, out result))
                return false;
            return result;
        }

        /// <summary>
        /// Final shutdown: save settings while the tabs still exist, leave the server, stop object
        /// processing, log the exit before stopping the logger, then release video resources.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.SaveParams();
            Disconnect();

            ObjectProcessor.Unregister(GlobalOnlineSource.Current);

            PSActivityLogger.Log(PSSDB.PSDBActivityActionType.Выход_из_Системы, ALogName);
            PSActivityLogger.Stop();

            VideoHost.ClearAll();
            RenderThread.ClearAll();
        }

        #region Proxy Connection handlers

        /// <summary>
        /// These handlers are attached to both the InstanceContext and each Server channel in
        /// Connect, so they may fire for either object.
        /// </summary>
        void InstanceContext_Closing(object sender, EventArgs e)
        {
            Trace.WriteLine("InstanceContext: closing");
        }

        /// <summary>
        /// Runs on a service thread, so the status text change is posted to the Dispatcher.
        /// </summary>
        void InstanceContext_Opening(object sender, EventArgs e)
        {
            Trace.WriteLine("InstanceContext: opening");

            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ServerConnecting();
            }));
        }

        /// <summary>
        /// Queries the version through a separate short-lived channel inside using; any failure
        /// reports version 0.0 instead of throwing, and the result is passed to ServerConnected on
        /// the UI thread.
        /// </summary>
        void InstanceContext_Opened(object sender, EventArgs e)
        {
            Trace.WriteLine("InstanceContext: opened");

            Version server_version;
            try
            {
                using (var channel = PSClient2.PSServer.GetMainService(this.InstanceContext))
                {
                    server_version = channel.GetServerVersion();
                }
            }
            catch
            {
                server_version = new System.Version();
            }

            this.Dispatcher.BeginInvoke(new System.Action<System.Version>((Version v) =>
            {
                ServerConnected(v);
            }), server_version);
        }

        void InstanceContext_Closed(object sender, EventArgs e)
        {
            Trace.WriteLine("InstanceContext: closed");
        }

        /// <summary>
        /// Only updates the status text; the actual reconnect comes from the ping timer or from
        /// Connect throwing in Reconnect.
        /// </summary>
        void InstanceContext_Faulted(object sender, EventArgs e)
        {
            Trace.WriteLine("InstanceContext: faulted");

            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ServerConnectionFailed();
            }));
        }

        private void ServerConnecting()
        {
            this.status_server_tb.Foreground = Brushes.Black;
            this.status_server_tb.Text = String.Format("Соединение с сервером {0} ...", PSClientConfig.Current.ServerHost);
        }

        /// <summary>
        /// Also records the version in f_server_version so that SetKeyState can restore this same
        /// text later.
        /// </summary>
        private void ServerConnected(System.Version version)
        {
            this.status_server_tb.Foreground = Brushes.Black;
            this.status_server_tb.Text = string.Format("Соединено с сервером {0} (v.{1})", PSClientConfig.Current.ServerHost, version.ToString());
            this.status_server_tb.Text += PSClientConfig.Current.UseServerMediaProxy ? ", видео прокси" : "";
            this.f_server_version = version;
        }

        private void ServerConnectionFailed()
        {
            this.status_server_tb.Foreground = Brushes.Red;
            this.status_server_tb.Text = String.Format("Нет соединения с сервером {0}", PSClientConfig.Current.ServerHost);
        }

        #endregion

        #region Service host

        public InstanceContext InstanceContext { get; private set; }
        public PSServer3HostClient Server { get; private set; }

        /// <summary>
        /// Always tears down the current session before building a new one, so Connect sees Server
        /// as null and creates a fresh channel. If connecting throws, a single delayed retry is
        /// scheduled, and that retry calls Reconnect again, so attempts repeat every 3 s until one
        /// succeeds.
        /// </summary>
        void Reconnect()
        {
            lock (f_server_lock)
            {
                Disconnect();
                try
                {
                    Connect();
                }
                catch
                {
                    ReconnectDelayed();
                }
            }
        }

        /// <summary>
        /// One-shot 3 s timer; its handler runs Reconnect on a thread-pool thread, which takes
        /// f_server_lock itself.
        /// </summary>
        void ReconnectDelayed()
        {
            System.Timers.Timer t = new System.Timers.Timer(3000);
            t.AutoReset = false;
            t.Elapsed += (object sender, ElapsedEventArgs e) => { Reconnect(); };
            Trace.WriteLine("Reconnecting after 3000MS...");
            t.Start();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a new channel is built when Server is null or
        /// is neither Opened nor Opening. After registering the client it starts the 10 s ping
        /// timer and the 1 s reconnect-flag timer, then reads the server time zone. If
        /// RegisterClient throws, neither timer is started and the exception reaches Reconnect,
        /// which schedules a retry.
        /// </summary>
        public void Connect()
        {
            lock (f_server_lock)
            {
                if (Server == null || Server.State != CommunicationState.Opened && Server.State != CommunicationState.Opening)
                {
                    Server = PSClient2.PSServer.GetMainService(InstanceContext);
                    ((ICommunicationObject)Server).Closing += InstanceContext_Closing;
                    ((ICommunicationObject)Server).Opening += InstanceContext_Opening;
                    ((ICommunicationObject)Server).Opened += InstanceContext_Opened;
                    ((ICommunicationObject)Server).Closed += InstanceContext_Closed;
                    ((ICommunicationObject)Server).Faulted += InstanceContext_Faulted;
                    // Registers this client with the server, which can then use the callbacks
                    // below; the timers start only after this succeeds.
                    Server.RegisterClient();
                    f_server_timer = new System.Timers.Timer(10000);
                    f_server_timer.AutoReset = true;
                    f_server_timer.Elapsed += f_server_timer_Elapsed;
                    f_server_timer.Start();

                    f_status_upd_timer = new System.Timers.Timer(1000);
                    f_status_upd_timer.AutoReset = true;
                    f_status_upd_timer.Elapsed += F_status_upd_timer_Elapsed;
                    f_status_upd_timer.Start();

                    f_srv_timeoffset = Server.ServerTimeZone();
                }
            }
        }

        /// <summary>
        /// Polled once a second: when another part of the client sets
        /// PSClientStatic.NeedServerReconnect, the flag is cleared first so the request is handled
        /// only once, tabs are reloaded on the UI thread, and the session is rebuilt on this timer
        /// thread. Disconnect stops this same timer and Connect creates a new one.
        /// </summary>
        private void F_status_upd_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (PSClientStatic.NeedServerReconnect)
            {
                PSClientStatic.NeedServerReconnect = false;

                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.ReloadTabs();
                }));

                this.Reconnect();
            }
        }

        System.Timers.Timer f_server_timer = null;
        System.Timers.Timer f_status_upd_timer = null;

        /// <summary>
        /// The sender check ignores ticks from a timer that Disconnect has already replaced or
        /// cleared, since a tick can be queued before Stop runs. A failed Ping triggers a full
        /// Reconnect while the lock is still held.
        /// </summary>
        void f_server_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (f_server_lock)
            {
                if (f_server_timer == sender)
                {
                    if (Server != null)
                    {
                        try
                        {
                            Server.Ping();
                        }
                        catch
                        {
                            this.Reconnect();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops and releases both timers, then unregisters and closes the channel with a 100 ms
        /// timeout only when it is Opened; errors while closing are ignored. Server becomes null in
        /// every case, so a second call does nothing.
        /// </summary>
        public void Disconnect()
        {
            lock (f_server_lock)
            {
                if (Server != null)
                {
                    if (f_server_timer != null)
                    {
                        f_server_timer.Stop();
                        f_server_timer.Close();
                        f_server_timer = null;
                    }

                    if (f_status_upd_timer != null)
                    {
                        f_status_upd_timer.Stop();
                        f_status_upd_timer.Close();
                        f_status_upd_timer = null;
                    }

                    if (Server.State == CommunicationState.Opened)
                    {
                        try
                        {
                            Server.UnregisterClient();
                            ((ICommunicationObject)Server).Close(TimeSpan.FromMilliseconds(100));
                        }
                        catch { }
                    }
                    Server = null;
                }
            }
        }

        /// <summary>
        /// Packet callback on a service thread: the bytes are deserialized with the shared binary
        /// formatter, string payloads are ignored, and IDMRestore objects are restored against the
        /// global database here, before the object is handed to InternalProcess on the UI thread.
        /// Deserialization or restore errors are only traced.
        /// </summary>
        void IPSServer3HostCallback.SendPacket(byte[] data)
        {
            try
            {
                var memory_stream = new MemoryStream(data);
                var obj = f_formatter.Deserialize(memory_stream);

                if (!(obj is string))
                {
                    if (obj is TORDENO.DataModel.IDMRestore)
                    {
                        var context = new TORDENO.DataModel.DMRestoreContext() { Database = PSBase.PSStatic.GlobalDatabase };
                        (obj as TORDENO.DataModel.IDMRestore).Restore(context);
                    }
                    this.Dispatcher.BeginInvoke(new System.Action<object>((object _obj) =>
                    {
                        InternalProcess(_obj);
                    }), obj);
                }
            }
            catch (System.Exception e)
            {
                Trace.WriteLine(string.Format("Ошибка обработки принятого пакета: {0}", e));
            }
        }

        /// <summary>
        /// Set when the server refuses this client for license reasons; while true, license-info
        /// messages are not shown, and SendAccepted clears it.
        /// </summary>
        bool f_lic_rclient_notified = false;
        /// <summary>
        /// Only marshals the arguments to the UI thread; the message boxes are shown in
        /// IPSServer3HostCallbackSendLicenseInfo.
        /// </summary>
        void IPSServer3HostCallback.SendLicenseInfo(bool is_demo_mode, bool is_valid, bool is_expired, int cash_num, int rclient_num, DateTime? end_date)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new System.Action<bool, bool, bool, int, int, DateTime?>(
                    (bool _is_demo_mode, bool _is_valid, bool _is_expired, int _cash_num, int _rclient_num, DateTime? _end_date) =>
                    {
                        IPSServer3HostCallbackSendLicenseInfo(_is_demo_mode, _is_valid, _is_expired, _cash_num, _rclient_num, _end_date);
                    }), is_demo_mode, is_valid, is_expired, cash_num, rclient_num, end_date);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("IPSServer3HostCallback.SendLicenseInfo: {0}", e));
            }
        }

        /// <summary>
        /// Chooses one of four messages: expired demo, active demo (showing the end date), expired
        /// license, or unconfirmed license. A valid, unexpired, non-demo license shows nothing and
        /// leaves the status text as it is. Nothing is shown while f_lic_rclient_notified is set.
        /// </summary>
        void IPSServer3HostCallbackSendLicenseInfo(bool is_demo_mode, bool is_valid, bool is_expired, int cash_num, int rclient_num, DateTime? end_date)
        {
            if (f_lic_rclient_notified)
                return;

            try
            {
                if (is_demo_mode)
                {
                    if (is_expired)
                    {
                        this.status_server_tb.Foreground = Brushes.Red;
                        this.status_server_tb.Text = "Пробный период истек";
                        MyMsgBox.Show(this, string.Format("Пробный период использования истек {0}.\r\nДанные от ККМ не сохраняются в БД.\r\nДля приобретения лицензии обратитесь к своему поставщику.", end_date), null, MessageBoxButton.OK, MessageBoxImage.Hand, false, false);
                    }
                    else
                    {
                        this.status_server_tb.Foreground = Brushes.Red;
                        this.status_server_tb.Text = "Демо режим";
                        MyMsgBox.Show(this, string.Format("Система работает в демонстрационном режиме.\r\nМаксимальное количество обслуживаемых ККМ: 1.\r\nПодключения удаленных клиентов запрещены.\r\nДата окончания пробного периода: {0}.", end_date), null, MessageBoxButton.OK, MessageBoxImage.Exclamation, false, false);
                    }
                }
                else
                {
                    if (is_expired)
                    {
                        this.status_server_tb.Foreground = Brushes.Red;
                        this.status_server_tb.Text = "Лицензия истекла";
                        MyMsgBox.Show(this, string.Format("Срок действия установленной лицензии истек {0}.\r\nДанные от ККМ не сохраняются в БД.\r\nДля приобретения новой лицензии обратитесь к своему поставщику.", end_date), null, MessageBoxButton.OK, MessageBoxImage.Hand, false, false);
                    }
                    else if (!is_valid)
                    {
                        this.status_server_tb.Foreground = Brushes.Red;
                        this.status_server_tb.Text = "Ошибка лицензии";
                        MyMsgBox.Show(this, "Установленная лицензия не подтверждена.\r\nДанные от ККМ не сохраняются в БД.\r\nПроверьте файл лицензии и ключ электронной защиты.", null, MessageBoxButton.OK, MessageBoxImage.Hand, false, false);
                    }
                }
            }
            catch(Exception e)
            {
                Trace.WriteLine(string.Format("IPSServer3HostCallbackSendLicenseInfo: {0}", e));
            }
        }

        /// <summary>
        /// The server accepted this client, so license messages may be shown again; the flag is
        /// reset on the UI thread like all other uses.
        /// </summary>
        void IPSServer3HostCallback.SendAccepted()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.f_lic_rclient_notified = false;
                }));
            }
            catch(Exception e)
            {
                Trace.WriteLine(string.Format("IPSServer3HostCallback.SendAccepted: {0}", e));
            }
        }

        void IPSServer3HostCallback.Disconnect()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    IPSServer3HostCallbackDisconnect();
                }));
            }
            catch(Exception e)
            {
                Trace.WriteLine(string.Format("IPSServer3HostCallback.Disconnect: {0}", e));
            }
        }

        /// <summary>
        /// Server-initiated disconnect for license limits: the session is closed, the status shows
        /// the restriction, the explanation is shown at most once until SendAccepted, and the
        /// window closes without asking for confirmation. Window_Closed then calls Disconnect
        /// again, which does nothing because Server is already null.
        /// </summary>
        void IPSServer3HostCallbackDisconnect()
        {
            try
            {
                Disconnect();

                this.status_server_tb.Foreground = Brushes.Red;
                this.status_server_tb.Text = "Ограничено лицензией";

                if (!this.f_lic_rclient_notified)
                {
                    this.f_lic_rclient_notified = true;
                    MyMsgBox.Show(this, "Сервер отказал в соединении из-за ограничений лицензии.", null, MessageBoxButton.OK, MessageBoxImage.Hand, false, false);
                }
                this.f_close_confirm_on = false;
                this.Close();
            }
            catch(Exception e)
            {
                Trace.WriteLine(string.Format("IPSServer3HostCallbackDisconnect: {0}", e));
            }
        }

        void IPSServer3HostCallback.SetKeyState(bool is_connected)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new System.Action<bool>((bool _is_connected) =>
                {
                    IPSServer3HostCallbackSetKeyState(_is_connected);
                }), is_connected);
            }
            catch { }
        }

        /// <summary>
        /// When the protection key returns, the normal connected status is rebuilt from the stored
        /// server version; when it is lost, the status shows a license error.
        /// </summary>
        void IPSServer3HostCallbackSetKeyState(bool is_connected)
        {
            try
            {
                if (is_connected)
                {
                    ServerConnected(this.f_server_version);
                    MyMsgBox.Show(this, "Ключ электронной защиты установлен.", null, MessageBoxButton.OK, MessageBoxImage.Asterisk, false, false);
                }
                else
                {
                    this.status_server_tb.Foreground = Brushes.Red;
                    this.status_server_tb.Text = "Ошибка лицензии";
                    MyMsgBox.Show(this, "Ошибка доступа к ключу электронной защиты.", null, MessageBoxButton.OK, MessageBoxImage.Asterisk, false, false);
                }
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// ObjectProcessor receives every object, even before the window has loaded; the per-tab
        /// forwarding waits for IsLoaded because the tab controls may not be ready earlier.
        /// </summary>
        void InternalProcess(object obj)
        {
            ObjectProcessor.Process(obj);
            if (this.IsLoaded)
                ProcessObject(obj);
        }

        /// <summary>
        /// Each violation raises or refreshes the violation notification. The video control
        /// receives objects only once it has been created, the violation control only while its tab
        /// is selected, and the analytics control whenever its tab is visible.
        /// </summary>
        void ProcessObject(object obj)
        {
            if (obj is PSSDB.PSDBViolation)
            {
                this.NotificationSet(f_violation_notify);
            }

            if (this.f_video_control != null)
                this.f_video_control.ProcessObject(obj);
            if (this.violation_tab.IsSelected)
                violation_control.ProcessObject(obj);
            if (this.analitics_tab.Visibility == System.Windows.Visibility.Visible)
                this.analitics_control.ProcessObject(obj);
        }

        /// <summary>
        /// SelectionChanged is a routed event, so selections inside child controls also arrive
        /// here; OfType&lt;TabItem&gt; keeps only tab changes. The video tab gets its VideoControl
        /// the first time it is selected. The tab being left saves its media state before the new
        /// tab restores its own.
        /// </summary>
        private void tab_control_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Contains(this.video_tab) && this.video_tab.Content == null)
            {
                f_video_control = new VideoControl();
                this.video_tab.Content = f_video_control;
                f_video_control.Loaded += this.F_video_control_Loaded;
            }

            foreach (TabItem removed in e.RemovedItems.OfType<TabItem>())
            {
                if (removed.Content is IMediaState)
                {
                    (removed.Content as IMediaState).SaveVideoState();
                }
            }

            foreach (TabItem added in e.AddedItems.OfType<TabItem>())
            {
                if (added.Content is IMediaState)
                {
                    (added.Content as IMediaState).LoadVideoState();
                }
            }
        }

        /// <summary>
        /// Loads the video control's saved settings on its first Loaded event only; the handler
        /// detaches itself because Loaded fires again each time the element re-enters the tree.
        /// </summary>
        private void F_video_control_Loaded(object sender, RoutedEventArgs e)
        {
            ((PSSDB.IPSDBParamSupport)f_video_control).LoadParams(PSClientStatic.DBParamManager);
            f_video_control.Loaded -= this.F_video_control_Loaded;
        }

        private void tray_icon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            ShowSELRABEX();
        }

        /// <summary>
        /// Restores the window from the tray maximized, shows it and brings it to the front.
        /// </summary>
        private void ShowSELRABEX()
        {
            this.WindowState = WindowState.Maximized;
            this.Show();
            Activate();
        }

        /// <summary>
        /// Asks for confirmation only when f_close_confirm_on and the user's ConfirmExit setting
        /// are both on. After that each IPSTabControl tab may veto the close by setting e.Cancel,
        /// and the loop stops at the first veto so later tabs are not asked.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = f_close_confirm_on && PSClientStatic.DBParamManager.ConfirmExit
                && MyMsgBox.Show("Вы уверены, что хотите выйти?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No;
            if (!e.Cancel)
            {
                foreach (TabItem item in tab_control.Items)
                {
                    if (item.Content is IPSTabControl)
                    {
                        (item.Content as IPSTabControl).Closing(sender, e, tab_control.SelectedItem == item);
                        if (e.Cancel)
                            break;
                    }
                }
            }
        }

        VideoControl f_video_control;

        /// <summary>
        /// The active search or violation tab gets the key first; the window-level shortcuts run
        /// only if that tab left it unhandled.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this.tab_control.SelectedItem != null)
            {
                var tab = (this.tab_control.SelectedItem as TabItem).Content;
                if (tab is SearchControl)
                {
                    (tab as SearchControl).OnPreviewKeyDown(sender, e);
                }
                else if (tab is ViolationControl)
                {
                    (tab as ViolationControl).OnPreviewKeyDown(sender, e);
                }

                if (!e.Handled)
                {
                    // Ctrl+R on the administration tab restarts the server after confirmation.
                    // Presses within 15 s of the last confirmed restart are ignored;
                    // lastSrvRestart starts a minute in the past so the first press is accepted.
                    if (this.administration_tab.IsSelected && e.Key == Key.R && Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        if ((DateTime.Now - this.lastSrvRestart).TotalSeconds < 15)
                            return;
                        if (MyMsgBox.Show("Вы уверены, что хотите перезапустить сервер ВидеоМаркет?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return;
                        this.lastSrvRestart = DateTime.Now;
                        Current.Server.RestartServerAsync();
                    }
                    // F2 runs the current notification. Clearing it in finally removes it even
                    // when Run throws, so a failing notification does not stay on top.
                    if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                    {
                        e.Handled = true;
                        if (this.Notification != null && this.Notification.IsRunnable)
                        {
                            try
                            {
                                this.Notification.Run();
                            }
                            finally
                            {
                                NotificationClear(this.Notification);
                            }
                        }
                    }
                    else if (e.SystemKey == Key.F10 && Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        if (System.IO.File.Exists("VMDiagnostics.exe"))
                        {
                            var info = new ProcessStartInfo("VMDiagnostics.exe", "/console");
                            info.UseShellExecute = true;
                            info.WorkingDirectory = Environment.CurrentDirectory;
                            info.Verb = "runas";
                            try
                            {
                                Process.Start(info);
                            }
                            catch { }
                        }
                    }
                    else if (e.Key == Key.F1 && Keyboard.Modifiers == ModifierKeys.None)
                    {
                        // Opens the help file from the current directory through the Windows Forms
                        // Help class, and only if the file exists.
                        string chmPath = "VMHelper.chm";
                        if (System.IO.File.Exists(chmPath))
                        {
                            Help.ShowHelp(null, chmPath);
                        }
                    }
                    else if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Shift && tab is VideoControl)
                        {
                            (tab as VideoControl).OnPreviewKeyDown(sender, e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restyles the color picker popup content recursively: every button becomes an unpressed
        /// mode toggle with a bool Tag, borders get NormalBrush, and text blocks get the default
        /// style with a transparent background. Named elements are traced.
        /// </summary>
        void ProcessLogicalTree(DependencyObject de)
        {
            if (de is FrameworkElement)
            {
                var obj = de as FrameworkElement;

                if (!string.IsNullOrEmpty(obj.Name))
                {
                    Trace.WriteLine(obj.Name);
                }

                if (obj is System.Windows.Controls.Button)
                {
                    var button = obj as System.Windows.Controls.Button;
                    button.Content = "Расширенный";
                    button.Tag = false;
                    button.Click += ColorPickerButton_Click;
                    button.Style = (Style)this.FindResource(typeof(System.Windows.Controls.Button));
                }
                else if (obj is Border)
                {
                    (obj as Border).Background = (Brush)this.FindResource("NormalBrush");
                }
                else if (obj is TextBlock)
                {
                    var tb = (obj as TextBlock);
                    tb.Style = (Style)this.FindResource(typeof(TextBlock));
                    tb.Background = Brushes.Transparent;
                }
            }

            foreach (var child in LogicalTreeHelper.GetChildren(de).OfType<DependencyObject>())
            {
                ProcessLogicalTree(child);
            }
        }

        private void ColorPickerPopup_Loaded(object sender, RoutedEventArgs e)
        {
            ProcessLogicalTree(sender as DependencyObject);
        }

        /// <summary>
        /// Flips the bool stored in Tag by ProcessLogicalTree and shows the label for the new mode;
        /// the cast requires Tag to have been set there first.
        /// </summary>
        private void ColorPickerButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Button;
            bool result = (bool)button.Tag;
            result = !result;

            if (result)
            {
                button.Content = "Стандартный";
            }
            else
            {
                button.Content = "Расширенный";
            }

            button.Tag = result;
        }

        UIElement f_tab_el;
        /// <summary>
        /// Moves keyboard focus into the selected tab's content only when that content changed
        /// since the last call, so GotFocus events bubbling up from inside the same content do not
        /// pull focus back to its root.
        /// </summary>
        private void tab_control_GotFocus(object sender, RoutedEventArgs e)
        {
            var el = tab_control.SelectedContent as UIElement;
            if (f_tab_el == el)
                return;

            f_tab_el = el;
            if (el == null)
                return;

            Trace.WriteLine(string.Format("TabControl got selected. Content: {0}.", el));
            el.Focus();
        }

        /// <summary>
        /// Collapses the server list column when the pointer leaves the tree anywhere except the
        /// right 10 pixels of grid_server.
        /// </summary>
        private void TreeView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Mouse.GetPosition(grid_server).X < grid_server.ActualWidth - 10)
            {
                grid_server.ColumnDefinitions[0].Width = new GridLength(0d);
            }
        }

        /// <summary>
        /// Shows the hidden server list when the pointer is within 5 pixels of main_grid's right
        /// edge while Ctrl is held, the administration tab is not selected and at least two servers
        /// are configured; the list is rebuilt each time it opens.
        /// </summary>
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Mouse.GetPosition(main_grid).X >= main_grid.ActualWidth - 5 && grid_server.ColumnDefinitions[0].ActualWidth == 0)
            {
                if (administration_tab.IsSelected || Keyboard.Modifiers != ModifierKeys.Control || PSClientStatic.ServerManager.Servers.Count() < 2)
                    return;
                grid_server.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Auto);
                ReloadTreeServer();
            }
        }

        /// <summary>
        /// Selected items are the StackPanels built by ReloadTreeServer, whose DataContext is a
        /// RemoteServer. Double-clicking the server whose IP matches the configured host does
        /// nothing. A failed connection shows its error; a successful one rebuilds the list and
        /// reloads the selected tab's data.
        /// </summary>
        private void tree_servers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (sender as System.Windows.Controls.TreeView).SelectedItem;

            if (item is StackPanel)
            {
                var s = item as StackPanel;
                if (s.DataContext != null && s.DataContext is PSClientBase.RemoteServer)
                {
                    var server = (PSClientBase.RemoteServer)s.DataContext;
                    if(server.IP == PSClientConfig.Current.ServerHost)
                        return;

                    string error;
                    if(!PSServerConnector.Connect(server, out error))
                    {
                        MyMsgBox.Show(error, "Ошибка подключения к серверу", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    ReloadTreeServer();
                    ReloadCurrentTabContent();
                }
            }
        }

        /// <summary>
        /// Builds one entry per configured server: an icon and the server's text in a horizontal
        /// panel that carries the server as DataContext. The server matching
        /// PSClientConfig.Current.ServerHost gets the Active1 icon.
        /// </summary>
        private void ReloadTreeServer()
        {
            tv_server.Items.Clear();

            foreach (var r in PSClientStatic.ServerManager.Servers)
            {
                var img = new System.Windows.Controls.Image();
                if (r.IP == PSClientConfig.Current.ServerHost)
                {
                    img.Source = new BitmapImage(new Uri("Icons/Active1.ico", UriKind.Relative));
                }
                else
                {
                    img.Source = new BitmapImage(new Uri("Icons/Active.ico", UriKind.Relative));
                }
                img.Margin = new Thickness(5);
                var tb = new TextBlock();
                tb.Text = r.ToString();
                tb.Margin = new Thickness(5);
                var sp = new StackPanel();
                sp.DataContext = r;
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
                sp.Children.Add(img);
                sp.Children.Add(tb);
                tv_server.Items.Add(sp);
            }
        }

        /// <summary>
        /// Only the selected tab among violations, analytics, search and statistics is reloaded;
        /// the video control, once created, is reloaded regardless of the selected tab.
        /// </summary>
        private void ReloadCurrentTabContent()
        {
            if (violation_tab.IsSelected)
            {
                if (this.violation_control != null)
                    this.violation_control.Refresh(null);
            }
            else if (analitics_tab.IsSelected)
            {
                if (this.analitics_control != null)
                    this.analitics_control.ReloadControl();
            }
            else if (search_tab.IsSelected)
            {
                if (this.search_control != null)
                    this.search_control.ReloadControl();
            }
            else if (stat_tab.IsSelected)
            {
                if (this.stat_control != null)
                    this.stat_control.ReloadControl();
            }
            if (this.f_video_control != null)
                f_video_control.ReloadControl();
        }

        /// <summary>
        /// After confirmation, the exit question is disabled and a new login window is shown before
        /// this window closes, so the application still has an open window when this one goes.
        /// </summary>
        private void btn_user_change_Click(object sender, RoutedEventArgs e)
        {
            if (MyMsgBox.Show("Вы уверены, что хотите сменить пользователя?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            this.f_close_confirm_on = false;

            var lw = new LoginWindow(true);
            lw.Show();

            this.Close();
        }
    }
}
