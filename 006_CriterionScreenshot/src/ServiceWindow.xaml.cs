/*
 * Restarts the Windows service PSServer3 behind a modal window that shows progress. A one-second
 * DispatcherTimer drives a state machine. The first tick stops the service unless it is already
 * stopped, and later ticks poll until it stops. Then the service is started and polled until it
 * runs, after which the timer stops and the window closes. An exception shows its message and
 * moves to Error, whose next tick closes the window. Restart is the entry point and blocks until
 * then.
 */
using PSBase;
using System;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CriterionScreenshot
{
    public partial class ServiceWindow : Window
    {
        public const string ServiceName = "PSServer3";

        enum ServiceState { Initial, Stopping, Stopped, Starting, Started, Error }

        /// <summary>
        /// Repeated values are ignored; only four states set status text, so Initial and Error
        /// leave msg as it is.
        /// </summary>
        ServiceState State { get { return f_state; } set { if (f_state == value) return; f_state = value; switch (f_state) { case ServiceState.Started: msg.Text = "Служба запущена"; break; case ServiceState.Starting: msg.Text = "Служба запускается..."; break; case ServiceState.Stopped: msg.Text = "Служба остановлена"; break; case ServiceState.Stopping: msg.Text = "Служба останавливается..."; break; } } }
        ServiceState f_state;
        ServiceController f_sevice;

        DispatcherTimer f_timer = new DispatcherTimer();

        /// <summary>
        /// Stamped with the tick count at the end of each tick.
        /// </summary>
        int f_last_tick = Environment.TickCount;

        public ServiceWindow()
        {
            InitializeComponent();

            f_timer.Interval = TimeSpan.FromSeconds(1);
            f_timer.Tick += f_timer_Tick;
            f_timer.Start();
        }

        private void f_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                switch (f_state)
                {
                    case ServiceWindow.ServiceState.Initial:
                        // The controller is created once, on the first tick, and reused by every
                        // later state.
                        f_sevice = new ServiceController(ServiceName);
                        if (f_sevice.Status == ServiceControllerStatus.Stopped)
                        {
                            State = ServiceState.Stopped;
                        }
                        else
                        {
                            // A service already stop-pending is only awaited, not sent Stop again.
                            if (f_sevice.Status != ServiceControllerStatus.StopPending)
                            {
                                f_sevice.Stop();
                            }
                            State = ServiceState.Stopping;
                        }
                        break;
                    case ServiceWindow.ServiceState.Stopping:
                        // ServiceController caches Status until Refresh, so each poll must refresh
                        // first.
                        f_sevice.Refresh();
                        if (f_sevice.Status == ServiceControllerStatus.Stopped)
                        {
                            State = ServiceState.Stopped;
                        }
                        break;
                    case ServiceWindow.ServiceState.Stopped:
                        // Start is issued once; the following ticks poll in Starting.
                        f_sevice.Start();
                        State = ServiceState.Starting;
                        break;
                    case ServiceWindow.ServiceState.Starting:
                        f_sevice.Refresh();
                        if (f_sevice.Status == ServiceControllerStatus.Running)
                        {
                            State = ServiceState.Started;
                        }
                        break;
                    case ServiceState.Started:
                        // Success and failure both end the same way: no more ticks, and ShowDialog
                        // in Restart returns.
                        f_timer.Stop();
                        Close();
                        break;
                    case ServiceState.Error:
                        f_timer.Stop();
                        Close();
                        break;
                    default: throw new InvalidOperationException("Неверное состояние.");
                }
            }
            catch (Exception ex)
            {
                msg.Text = string.Format("Ошибка: {0}", ex.Message);
                // Also reached by the default branch. The next tick, about a second later, closes
                // the window, so the error text shows only that long.
                f_state = ServiceState.Error;
            }
            f_last_tick = Environment.TickCount;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            f_timer.Start();
            // Runs the first step at once instead of waiting a full interval; Start restarts the
            // interval.
            f_timer_Tick(sender, e);
        }

        public static void Restart()
        {
            var w = new ServiceWindow();
            // Owned by the main window so it stays above it, and ShowDialog blocks the caller
            // until the restart finishes or fails.
            w.Owner = Application.Current.MainWindow;
            w.ShowDialog();
        }
    }
}
