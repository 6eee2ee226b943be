/*
 * Restarts the Windows service named by ServiceName while showing progress text in a dialog. A
 * one-second DispatcherTimer drives a state machine. On each tick it performs one step for the
 * current state: it either sends a stop or start command or polls the service status. It then
 * moves on through the State setter, which updates the message. Once the service is running, or on
 * the tick after any exception, the timer stops and the window closes. Restart shows the window
 * modally, so its caller waits until the sequence ends.
 */
using System;
using System.Windows;
using System.ServiceProcess;
using System.Windows.Threading;
using System.Windows.Controls;
using PSServerBase;

namespace ViolationScreenshot
{
    /// <summary>
    /// Логика взаимодействия для ServiceWindow.xaml
    /// </summary>
    public partial class ServiceWindow : Window
    {
        /// <summary>
        /// Имя службы
        /// </summary>
        public const string ServiceName = "PSServer3";

        /// <summary>
        /// Состояние службы
        /// </summary>
        private enum ServiceState
        {
            /// <summary>
            /// Начальное
            /// </summary>
            Initial,
            /// <summary>
            /// Останавливается
            /// </summary>
            Stopping,
            /// <summary>
            /// Остановлена
            /// </summary>
            Stopped,
            /// <summary>
            /// Запускается
            /// </summary>
            Starting,
            /// <summary>
            /// Запущена
            /// </summary>
            Started,
            /// <summary>
            /// Ошибка
            /// </summary>
            Error
        }
        
        /// <summary>
        /// Состояние службы
        /// </summary>
        private ServiceState f_state;

        /// <summary>
        /// Состояние службы
        /// </summary>
        private ServiceState State
        {
            get { return f_state; }
            set
            {
                // Text changes only on an actual transition; Initial and Error have no case, so
                // they leave whatever message is already shown.
                if (f_state != value)
                {
                    f_state = value;
                    switch (f_state)
                    {
                        case ServiceState.Starting:
                            msg.Text = "Служба запускается...";
                            break;
                        case ServiceState.Started:
                            msg.Text = "Служба запущена";
                            break;
                        case ServiceState.Stopping:
                            msg.Text = "Служба останавливается...";
                            break;
                        case ServiceState.Stopped:
                            msg.Text = "Служба остановлена";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Объект службы
        /// </summary>
        private ServiceController f_sevice;

        /// <summary>
        /// Последний тик
        /// </summary>
        private int f_last_tick = Environment.TickCount;

        /// <summary>
        /// Таймер
        /// </summary>
        private DispatcherTimer f_timer = new DispatcherTimer();

        /// <summary>
        /// Конструктор
        /// </summary>
        public ServiceWindow()
        {
            InitializeComponent();

            // Each step runs at most once per second, so Stopping and Starting re-check the status
            // on every tick until the wanted status appears.
            f_timer.Interval = TimeSpan.FromSeconds(1);
            f_timer.Tick += f_timer_Tick;
            f_timer.Start();
        }
        
        /// <summary>
        /// Обработчик Tick
        /// </summary>
        private void f_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                switch (f_state)
                {
                    case ServiceState.Initial:
                        // Reading Status throws when no service with this name exists; the catch
                        // turns that into Error.
                        f_sevice = new ServiceController(ServiceName);
                        if (f_sevice.Status == ServiceControllerStatus.Stopped)
                        {
                            State = ServiceState.Stopped;
                        }
                        else
                        {
                            // A service already stopping gets no second stop command; any other
                            // status that is not Stopped gets Stop, and the machine then waits in
                            // Stopping.
                            if (f_sevice.Status != ServiceControllerStatus.StopPending)
                            {
                                f_sevice.Stop();
                            }
                            State = ServiceState.Stopping;
                        }

                        break;
                    case ServiceState.Stopping:
                        // Refresh is needed because ServiceController caches Status; without it
                        // the poll would keep seeing the old value.
                        f_sevice.Refresh();
                        if (f_sevice.Status == ServiceControllerStatus.Stopped)
                        {
                            State = ServiceState.Stopped;
                        }
                        break;
                    case ServiceState.Stopped:
                        // The start command is sent once; the following ticks only poll in
                        // Starting.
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
                        // Started and Error both end the sequence by stopping the timer and
                        // closing, one tick after the state was reached.
                        f_timer.Stop();
                        Close();
                        break;
                    case ServiceState.Error:
                        f_timer.Stop();
                        Close();
                        break;
                    default:
                        // Only a value outside the enum reaches here; the exception is caught
                        // below and ends in Error.
                        throw new InvalidOperationException("Неверное состояние.");
                }
            }
            catch (Exception ex)
            {
                msg.Text = String.Format("Ошибка: {0}", ex.Message);
                // Assigning the field skips the State setter, so the error text stays; the next
                // tick sees Error and closes the window, leaving the text visible for about one
                // interval.
                f_state = ServiceState.Error;
            }
            f_last_tick = Environment.TickCount;
        }

        /// <summary>
        /// Окно загружено
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            f_timer.Start();
            // Running a step right away on load means the first action does not wait for a full
            // timer interval.
            f_timer_Tick(sender, e);
        }

        /// <summary>
        /// Показать окно и выполнить перезапуск службы
        /// </summary>
        public static void Restart()
        {
            // ShowDialog blocks until the state machine closes the window; the application's main
            // window is set as its owner.
            var w = new ServiceWindow() { Owner = Application.Current.MainWindow };
            w.ShowDialog();
        }
    }
}
