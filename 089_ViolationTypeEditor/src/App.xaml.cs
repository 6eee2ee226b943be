/*
 * Reads the server configuration at startup and makes its provider the default data provider,
 * shutting down if that fails. It also shows any unhandled UI-thread exception in a message box
 * and keeps the application running.
 */
using System.Windows;
using System.Windows.Threading;
using System;
using System.Reflection;

namespace ViolationTypeEditor
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
        void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                PSServerBase.PSServerConfig.InitConfig();
                // The default provider comes from the configuration loaded on the previous line,
                // so the order of these two calls matters.
                PSBase.PSStatic.SetDefaultDataProvider(((PSBase.PSConfig)PSServerBase.PSServerConfig.Current).Provider, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.Shutdown();
            }
        }
        
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Errors raised through reflection arrive wrapped in a TargetInvocationException, so
            // the inner message is shown. Marking the event handled stops the application from
            // closing.
            MessageBox.Show((e.Exception is TargetInvocationException ? e.Exception.InnerException:e.Exception).Message);
            e.Handled = true;
        }
	}
}
