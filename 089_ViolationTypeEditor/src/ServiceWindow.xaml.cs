/*
 * Restarts the Windows service named by ServiceName and shows progress text in msg. A dispatcher
 * timer ticks once a second, and each tick advances a state machine. The machine goes from Initial
 * to Stopping, waits until the service is stopped, then moves to Starting, waits until it runs,
 * and ends at Started, which closes the window. Any exception writes an error text and moves to
 * Error, and the next tick closes the window. Restart shows the window modally, so it returns only
 * after the restart has completed or failed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ServiceProcess;
using System.Windows.Threading;

namespace ViolationTypeEditor
{
    /// <summary>
    /// Interaction logic for ServiceWindow.xaml
    /// </summary>
    public partial class ServiceWindow : Window
    {
        private enum ServiceState
        {
            Initial,
            Stopping,
            Stopped,
            Starting,
            Started,
            Error
        }

        /// <summary>
        /// This is the Windows service name passed to ServiceController.
        /// </summary>
        public const string ServiceName = "PSServer3";

        ServiceState f_state = ServiceState.Initial;
        private ServiceState State  
        { 
            get { return f_state; }
            set
            {
                // The message is set only on a real change of state. Initial and Error have no
                // case here, so they leave the current text alone.
                if (f_state == value) return;
                f_state = value;
                switch (f_state)
                {
                    case ServiceState.Started: msg.Text = "Служба запущена"; break;
                    case ServiceState.Starting: msg.Text = "Служба запускается..."; break;
                    case ServiceState.Stopped: msg.Text = "Служба остановлена"; break;
                    case ServiceState.Stopping: msg.Text = "Служба останавливается..."; break;
                }
            }
        }

        int f_last_tick = Environment.TickCount;

        ServiceController f_sevice=null;

        DispatcherTimer f_timer = new DispatcherTimer();

        public ServiceWindow()
        {
            InitializeComponent();

            f_timer.Interval = TimeSpan.FromSeconds(1);
            f_timer.Tick += new EventHandler(f_timer_Tick);
            f_timer.Start();
        }

        private void f_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                switch (f_state)
                {
                    case ServiceState.Initial:
                        // The controller is created on the first tick and reused by every later
                        // state. If the service is already stopping, a second Stop call is skipped
                        // and the machine only waits.
                        f_sevice = new ServiceController(ServiceName);
                        if (f_sevice.Status == ServiceControllerStatus.Stopped) State = ServiceState.Stopped;
                        else
                        {
                            if (f_sevice.Status != ServiceControllerStatus.StopPending)
                                f_sevice.Stop();
                            State = ServiceState.Stopping;
                        }
                        break;
                    case ServiceState.Stopping:
                        f_sevice.Refresh();
                        if (f_sevice.Status == ServiceControllerStatus.Stopped) State = ServiceState.Stopped;
                        break;
                    case ServiceState.Stopped:
                        // Start is only requested here. Later ticks poll with Refresh until the
                        // status becomes Running.
                        f_sevice.Start();
                        State = ServiceState.Starting;
                        break;
                    case ServiceState.Starting:
                        f_sevice.Refresh();
                        if (f_sevice.Status == ServiceControllerStatus.Running) State = ServiceState.Started;
                        break;
                    case ServiceState.Started:
                        // The timer is stopped before closing so that no later tick touches the
                        // closed window. The Error case below does the same.
                        f_timer.Stop();
                        Close();
                        break;
                    case ServiceState.Error:
                        f_timer.Stop();
                        Close();
                        break;
                    default:
                        throw new InvalidOperationException("Неверное состояние.");
                }
            }
            catch (Exception ex)
            {
                msg.Text = string.Format("Ошибка: {0}", ex.Message);
                // The field is written directly, not through State, so the error text stays in
                // msg. The next tick reaches the Error case and closes the window.
                f_state = ServiceState.Error;
            }
            f_last_tick = Environment.TickCount;
        }

        public static void Restart()
        {
            // Making the main window the owner keeps this dialog over it while ShowDialog blocks
            // the caller.
            var win = new ServiceWindow() { Owner = Application.Current.MainWindow };
            win.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            f_timer.Start();
            // A tick is run at once on load, so the service is contacted without waiting a full
            // timer interval.
            f_timer_Tick(sender, e);
        }
    }
}
