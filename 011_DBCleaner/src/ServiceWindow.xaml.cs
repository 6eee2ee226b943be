/*
 * Restarts the PSServer3 Windows service from a modal window driven by a one-second
 * DispatcherTimer. Each tick advances a small state machine. The first tick requests a stop unless
 * the service is already stopped or stopping, and later ticks poll until it reports Stopped. The
 * service is then started and polled until Running, and the window closes itself once Started or
 * after an error. The State property keeps the status text in step with each transition, and
 * Restart shows the window owned by the application's main window.
 */
namespace DBCleaner
{
    using System;
    using System.ServiceProcess;
    using System.Windows;
    using System.Windows.Threading;

    public partial class ServiceWindow : Window
    {
        public const string ServiceName = "PSServer3";
        ServiceState f_state;
        ServiceState State
        {
            get
            {
                return f_state;
            }
            set
            {
                // Text changes only on an actual transition; Initial and Error set no text, so an
                // error message written by the tick handler stays visible.
                if (f_state != value)
                {
                    f_state = value;
                    switch (f_state)
                    {
                        case ServiceState.Stopping:
                            msg.Text = @"Служба останавливается...";
                            break;
                        case ServiceState.Stopped:
                            msg.Text = @"Служба остановлена";
                            break;
                        case ServiceState.Starting:
                            msg.Text = @"Служба запускается...";
                            break;
                        case ServiceState.Started:
                            msg.Text = @"Служба запущена";
                            break;
                    }
                }
            }
        }
        ServiceController f_sevice;
        int f_last_tick = Environment.TickCount;
        DispatcherTimer f_timer = new DispatcherTimer();

        enum ServiceState { Initial, Stopping, Stopped, Starting, Started, Error }

        public ServiceWindow()
        {
            InitializeComponent();
            f_timer.Interval = TimeSpan.FromSeconds(1);
            f_timer.Tick += f_timer_Tick;
            f_timer.Start();
        }

        void f_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                switch (f_state)
                {
                    case ServiceState.Initial:
                        f_sevice = new ServiceController(ServiceName);
                        if (f_sevice.Status == ServiceControllerStatus.Stopped)
                        {
                            State = ServiceState.Stopped;
                        }
                        else
                        {
                            // A stop already in progress is not requested again, while any other
                            // non-stopped status, such as Running or Paused, gets a Stop call.
                            if (f_sevice.Status != ServiceControllerStatus.StopPending)
                            {
                                f_sevice.Stop();
                            }
                            State = ServiceState.Stopping;
                        }
                        break;
                    case ServiceState.Stopping:
                        f_sevice.Refresh();
                        if (f_sevice.Status == ServiceControllerStatus.Stopped)
                        {
                            State = ServiceState.Stopped;
                        }
                        break;
                    case ServiceState.Stopped:
                        // Start is issued once here, after which the Starting state only polls.
                        f_sevice.Start();
                        State = ServiceState.Starting;
                        break;
                    case ServiceState.Starting:
                        f_sevice.Refresh();
                        if (f_sevice.Status == ServiceControllerStatus.Running)
                        {
                            State = ServiceState.Started;
                        }
                        break;
                    case ServiceState.Started:
                        // The timer is stopped before closing so that no later tick touches the
                        // closed window.
                        f_timer.Stop();
                        Close();
                        break;
                    case ServiceState.Error:
                        f_timer.Stop();
                        Close();
                        break;
                    default:
                        throw new InvalidOperationException(@"Неверное состояние.");
                }
            }
            catch (Exception ex)
            {
                msg.Text = string.Format(@"Ошибка: {0}", ex.Message);
                // The field is set directly, bypassing the setter, so the error text is not
                // overwritten; the next tick sees Error and closes the window.
                f_state = ServiceState.Error;
            }
            f_last_tick = Environment.TickCount;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            f_timer.Start();
            // Runs the first step at once instead of waiting a full timer interval.
            f_timer_Tick(sender, e);
        }

        public static void Restart()
        {
            var win = new ServiceWindow()
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            // ShowDialog blocks the caller until the window closes, after the restart completes or
            // fails.
            win.ShowDialog();
        }
    }
    
}
