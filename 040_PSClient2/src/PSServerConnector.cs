/*
 * Connects the client to a remote server while a progress dialog runs on its own UI thread, so the
 * dialog stays responsive while this thread blocks on network calls. Connect runs four stages in
 * order: ping the server, switch the data provider, log in, then reload content. Each stage that
 * fails closes the dialog, sets ServerHost back to the previous host and returns false with a
 * message. SetProvider writes the new host into the shared config before any service call, so
 * later calls in Connect use the new server.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Windows.Threading;
using PSClientBase;
using LANVETRO;

namespace PSClient2
{
    /// <summary>
    /// Encapsulates client-server  connection routine. 
    /// </summary>
    public static class PSServerConnector
    {
        /// <summary>
        /// Written by the worker thread in Connect and read by the calling thread. It stays null
        /// until the worker thread assigns it, and CloseLoadDialog does nothing while it is null.
        /// </summary>
        static MyMsgBox msg_load;

        /// <summary>
        /// WPF windows may only be touched from the thread that created them, so Close is sent to
        /// the dialog's own dispatcher. Invoke waits until Close has run.
        /// </summary>
        private static void CloseLoadDialog()
        {
            if (msg_load != null)
            {
                msg_load.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(msg_load.Close));
            }
        }
        /// <summary>
        /// Tries to connect to a server. 
        /// </summary>
        /// <returns>true if connection successful, else false.</returns>
        public static bool Connect(RemoteServer server, out string error)
        {
            // Left empty only on success. Every return of false first sets a message.
            error = "";
             
            Thread thread_load = new Thread(new ThreadStart(delegate {
                try
                {
                        msg_load = new MyMsgBox();
                        msg_load.UpdateAsProgress(string.Format("Соединение с сервером.{0}Этот процесс может занять несколько секунд...",Environment.NewLine));
                        msg_load.Closed += (object sender, EventArgs e) =>
                        {
                            // Shutting the dispatcher down ends Dispatcher.Run below, which lets
                            // the dialog thread exit once the window has closed.
                            msg_load.Dispatcher.InvokeShutdown();
                        };
                        msg_load.Show();
                        // Runs this thread's message loop until InvokeShutdown is called.
                        Dispatcher.Run();
                }
                catch
                { }
            }));
            // WPF windows need a single-threaded apartment thread.
            thread_load.SetApartmentState(ApartmentState.STA);
            thread_load.Start();
            // Saved so the failure branches can point the config back at the prior host.
            string old_server_host = PSClientConfig.Current.ServerHost;

            if (!PSClientStatic.PingServer(server.IP))
            {
                CloseLoadDialog();
                error = string.Format("Ошибка подключения к серверу:{0} Сервер с данным адресом не доступен", Environment.NewLine);
                return false;
            }
            try
            {
                // SetProvider assigns ServerHost before anything can throw, so the new host stays
                // in the config until a catch block restores it.
                SetProvider(server.IP);
            }
            catch (System.Data.SqlClient.SqlException)
            {
                error = "Ошибка подключения к базе данных";
                CloseLoadDialog();
                //Восстановить предыдущего провадера
                PSClientConfig.Current.ServerHost = old_server_host;
                try
                {
                    SetProvider(old_server_host);
                }
                catch
                { }
                return false;
            }
            catch (Exception ex)
            {
                CloseLoadDialog();
                PSClientConfig.Current.ServerHost = old_server_host;
                // If the exception message contains "Faulted", the server-not-running text is
                // shown. Any other message is passed through unchanged.
                if (ex.Message.Contains("Faulted"))
                {
                    error = string.Format("Ошибка подключения к серверу : {0} Видеомаркет Сервер не запущен или не установлен", Environment.NewLine);
                }
                else
                {
                    error = string.Format("Ошибка : {0} {1}", Environment.NewLine, ex.Message);
                }
                return false;
            }
            try
            {
                byte[] pwd_bytes = null;
                System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
                // The password is hashed with MD5 over its UTF-8 bytes. The same hash goes to
                // Login and GetRoleManager, and is then stored by PSClientStatic.Login.
                pwd_bytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(server.Password));
                SOLLERO.PSACUser user;
                using (LoginService.PSLoginServiceClient loginService = PSServer.GetLoginService())
                {
                    user = loginService.Login(server.Login, pwd_bytes);
                    byte[] data = loginService.GetRoleManager(server.Login, pwd_bytes);
                    // The role manager arrives as a byte array and is deserialized onto the
                    // logged-in user.
                    user.RoleManager = (SOLLERO.PSACRoleManager)LORSAVIO.PSBinary.Deserialize(data);
                }
                PSClientStatic.NeedReloadDatabase = true;
                PSClientStatic.Login(user, pwd_bytes);
                PSClientStatic.SetReloadParameters();
            }
            catch
            {
               
                CloseLoadDialog();
                //Востановить предыдущего провадера
                PSClientConfig.Current.ServerHost = old_server_host;
                try
                {
                    SetProvider(old_server_host);
                }
                catch
                { }
                error = "Ошибка авторизации";
                return false;
            }
            try
            {
                PSClientConfig.UpdateMediaConfig();
                PSDeviceIntrf.DeviceDriverManager.Deinitialize();
                // BeginInvoke returns without waiting, so the text change is queued on the dialog
                // thread while the content reload below goes ahead.
                if (msg_load != null)
                {
                    msg_load.Dispatcher.BeginInvoke(new Action
                    (delegate
                    {
                        msg_load.UpdateAsProgress(string.Format("Загрузка контента.{0}Этот процесс может занять несколько секунд...", Environment.NewLine));
                    }));
                }
                // Runs on the calling thread after the device drivers are deinitialized and the
                // media config is updated.
                PSClientStatic.ClientContent.Reload();
                string client = PSClientStatic.ClientIP(PSClientConfig.Current.ServerHost);
                // Records the login activity together with the client address that ClientIP
                // derives from the new server host.
                PSActivityLogger.Log(PSSDB.PSDBActivityActionType.Вход_в_Систему, MainWindow.ALogName, client);
            }
            catch (Exception ex)
            {
                CloseLoadDialog();
                //Востановить предыдущего провадера
                PSClientConfig.Current.ServerHost = old_server_host;
                try
                {
                    SetProvider(old_server_host);
                }
                catch
                { }
                error = string.Format("Ошибка внутренней операции на Клиенте:{0}{1}", Environment.NewLine,ex.Message);
                return false;
            }
            // On success the dialog is closed the same way as on failure, and the new host stays
            // in the config.
            CloseLoadDialog();
            return true;
        }
        /// <summary>
        /// Create data provider by remote host settings.
        /// </summary>
        /// <param name="server">New remote host.</param>
        private static void SetProvider(string server)
        {
            // The host is stored before the login service is created and is then passed on to
            // CreateClientDataProvider.
            PSClientConfig.Current.ServerHost = server;
            using (LoginService.PSLoginServiceClient loginService = PSServer.GetLoginService())
            {
                // The service returns provider settings as XML, which is parsed and turned into
                // the provider object.
                var xml_doc = System.Xml.Linq.XElement.Parse(loginService.CreateClientDataProvider(PSClientConfig.Current.ServerHost));
                PSClientConfig.Current.ProviderObject = PSBase.PSObject.CreateFromConfig(xml_doc);
                TORDENO.DataModel.PSDBInfo dbinfo = (TORDENO.DataModel.PSDBInfo)loginService.GetCurrentDbInfo();
                PSBase.PSStatic.SetDefaultDataProvider(PSClientConfig.Current.Provider, dbinfo);
            }
            // Runs only after the default provider is set. An exception from here goes up to the
            // caller, which is Connect.
            PSBase.PSStatic.CheckDatabase();
        }
    }
}
