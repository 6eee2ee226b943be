/*
 * Modal window that restarts the Windows service named by ServiceName through a one-second timer
 * state machine. Initial stops the service unless it is already stopped, Stopping and Starting
 * poll the status until it is Stopped or Running, Stopped issues Start, and Started or Error stops
 * the timer and closes the window. Any exception shows its message and moves to Error, which
 * closes the window on the next tick.
 */
using System;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;

namespace ReportDelivery
{
  public partial class ServiceWindow : Window
  {
    public const string ServiceName = "PSServer3";

    enum ServiceState { Initial, Stopping, Stopped, Starting, Started, Error }
    /// <summary>
    /// The setter updates the status text only on an actual change and leaves it as is for Initial
    /// and Error. The catch in f_timer_Tick assigns f_state directly, so its error text is not
    /// overwritten.
    /// </summary>
    ServiceState State { get { return f_state; } set { if (f_state != value) { f_state = value; switch (f_state) { case ServiceState.Stopping: msg.Text = "Служба останавливается..."; break; case ServiceState.Stopped: msg.Text = "Служба остановлена"; break; case ServiceState.Starting: msg.Text = "Служба запускается..."; break; case ServiceState.Started: msg.Text = "Служба запущена"; break; } } } }
    ServiceState f_state = ServiceState.Initial;
    ServiceController f_sevice;
    System.Windows.Threading.DispatcherTimer f_timer = new System.Windows.Threading.DispatcherTimer();
    int f_last_tick = Environment.TickCount;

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
          // A service already in StopPending is not told to stop again; it is only polled.
          case ServiceState.Initial: f_sevice = new ServiceController(ServiceName); if (f_sevice.Status == ServiceControllerStatus.Stopped) { State = ServiceState.Stopped; } else { if (f_sevice.Status != ServiceControllerStatus.StopPending) { f_sevice.Stop(); } State = ServiceState.Stopping; } break;
          case ServiceState.Stopping: f_sevice.Refresh(); if (f_sevice.Status == ServiceControllerStatus.Stopped) { State = ServiceState.Stopped; } break;
          case ServiceState.Stopped: f_sevice.Start(); State = ServiceState.Starting; break;
          case ServiceState.Starting: f_sevice.Refresh(); if (f_sevice.Status == ServiceControllerStatus.Running) { State = ServiceState.Started; } break;
          case ServiceState.Started: f_timer.Stop(); Close(); break;
          case ServiceState.Error: f_timer.Stop(); Close(); break;
          default: throw new InvalidOperationException("Неверное состояние.");
        }
      }
      catch (Exception x)
      {
        msg.Text = string.Format("Ошибка: {0}", x.Message);
        f_state = ServiceState.Error;
      }
      f_last_tick = Environment.TickCount;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      f_timer.Start();
      // Runs the first tick right away instead of waiting a full interval.
      f_timer_Tick(sender, e);
    }

    /// <summary>
    /// Blocks the caller until the restart finishes or fails, with the main window as owner.
    /// </summary>
    public static void Restart()
    {
      ServiceWindow sw = new ServiceWindow();
      sw.Owner = Application.Current.MainWindow;
      sw.ShowDialog();
    }
  }
}
