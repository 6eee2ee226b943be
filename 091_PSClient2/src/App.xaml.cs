/*
 * Starts the client from values piped to standard input and stores any startup failure instead of
 * letting it escape. The startup handler reads seven lines in a fixed order: version, server host,
 * login, base64 password, camera id, position and time offset. Between reads it sets up the data
 * provider, logs in through the login service and loads the camera record. The static constructor
 * registers a parameter control, and a dispatcher handler shows the innermost message of any
 * unhandled UI exception.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using LANVETRO;
using LORSAVIO;
using PSBase;
using SOLLERO;
using PSSDB;
using PSClientBase;
using TORDENO.DataModel;
using System.Diagnostics;
using System.Xml.Linq;
using System.ServiceModel;


namespace PSClient2
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Runs once, before the first use of App, so the control registration is in place before
        /// Startup runs.
        /// </summary>
        static App()
        {
            Trace.WriteLine("Enter App.App");
            InitParameterControlFactory();
        }

        private static void InitParameterControlFactory()
        {
            // Maps parameters of type PSRange<DateTime> to DateRangeControl.
            var f = new PSParameterControlFactoryByType();
            f.Add(typeof(PSRange<DateTime>), false, typeof(DateRangeControl));
            PSParameterControlFactory.AddFactory(f);
        }

        /// <summary>
        /// The handler is registered on the tunnelling preview event, so the right-clicked item is
        /// selected before bubbling handlers for the same press run.
        /// </summary>
        private static void TreeViewItem_PreviewMouseRightButtonDownEvent(object sender, RoutedEventArgs e)
        {
            (sender as TreeViewItem).IsSelected = true;
        }

        /// <summary>
        /// Startup catches exceptions and stores them here instead of rethrowing them; it stays
        /// null if no step threw.
        /// </summary>
        internal Exception f_startup_ex;
        internal PSDBCamera f_camera;
        /// <summary>
        /// These two keep their defaults unless the last two input lines are read and parsed.
        /// </summary>
        internal DateTime f_position = DateTime.MinValue;
        internal TimeSpan f_time_offset = DateTimeOffset.Now.Offset;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Trace.WriteLine("Enter App.Application_Startup");
            EventManager.RegisterClassHandler(
                typeof(TreeViewItem), UIElement.PreviewMouseRightButtonDownEvent, new RoutedEventHandler(TreeViewItem_PreviewMouseRightButtonDownEvent));
            try
            {
                // An empty line, or null at end of input, shuts down with exit code 1.
                var app_info = Console.ReadLine();
                if (string.IsNullOrEmpty(app_info))
                {
                    Shutdown(1);
                    return;
                }
                var app_version = Version.Parse(app_info);
                MyMsgBox.DefaultCaption = string.Format("CyviNia, v. {0}", app_version);
                var server_host = Console.ReadLine();
                PSClientConfig.InitConfig();
                PSClientConfig.Current.ServerHost = server_host;
                // The server is asked for a provider only when the config has none; ServerHost
                // must already be set because GetLoginService reads it.
                if (!PSClientConfig.Current.HasProvider)
                {
                    XElement data_provider;
                    using (var login_svc = PSServer.GetLoginService())
                    {
                        data_provider = XElement.Parse(login_svc.CreateClientDataProvider(PSClientConfig.Current.ServerHost));
                    }
                    PSClientConfig.Current.ProviderObject = PSObject.CreateFromConfig(data_provider);
                }
                PSStatic.SetDefaultDataProvider(PSClientConfig.Current.Provider, null);
                var login = Console.ReadLine();
                // The decoded bytes are used for Login, GetRoleManager and PSClientStatic.Login.
                var password = Convert.FromBase64String(Console.ReadLine());
                PSACUser user;
                using (var login_svc = PSServer.GetLoginService())
                {
                    user = login_svc.Login(login, password);
                    user.RoleManager = (PSACRoleManager)PSBinary.Deserialize(login_svc.GetRoleManager(login, password));
                }
                PSStatic.CheckDatabase();
                PSClientStatic.Login(user, password);
                var camera_id = Guid.Parse(Console.ReadLine());
                f_camera = PSClientStatic.Database.Cameras.GetByKey(camera_id);
                Trace.WriteLine("Enter driver pre-init");
                PSDeviceIntrf.DeviceDriverManager.Get(f_camera.Driver);
                Trace.WriteLine("Exit driver pre-init");
                f_position = DateTime.FromBinary(long.Parse(Console.ReadLine()));
                // For example, "03:00:00" parses to three hours.
                f_time_offset = TimeSpan.Parse(Console.ReadLine());
            }
            catch (Exception ex)
            {
                // Reads after the failing step are skipped, so later fields keep their earlier
                // values.
                f_startup_ex = ex;
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            var ex = e.Exception;
            // For an exception wrapped twice, the loop walks down to the innermost one and shows
            // only its message.
            while (ex.InnerException != null)
                ex = ex.InnerException;
            MessageBox.Show(ex.Message);
            // Marking the exception handled keeps the application running after the message box.
            e.Handled = true;
        }
    }
}
