using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using LANVETRO;
using LORSAVIO;
using PSBase;
using PSClientBase;
using SOLLERO;
using TORDENO.DataModel;

namespace PSClient2
{
    /// <summary>
    /// The login: the server's users (login service), the password sent as its MD5 hash. The first login also
    /// takes the database from the server (its provider unless the client's settings name one); a change of user
    /// keeps it. Then the user and role go to PSClientStatic and the main window opens.
    /// </summary>
    public partial class LoginWindow : Window
    {
        private readonly bool f_change_user;

        public LoginWindow(bool change_user)
        {
            f_change_user = change_user;
            InitializeComponent();
            tb_server.Text = PSClientConfig.Current.ServerHost;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var login_svc = PSServer.GetLoginService())
                {
                    cb_user.ItemsSource = login_svc.GetUserNames();
                }
                if (PSClientStatic.User != null)
                    cb_user.Text = PSClientStatic.User.Name;
                else if (cb_user.Items.Count > 0)
                    cb_user.SelectedIndex = 0;
                pb_password.Focus();
            }
            catch (Exception ex)
            {
                MyMsgBox.Show(this, string.Format("Сервер {0} недоступен:{1}{2}", PSClientConfig.Current.ServerHost, Environment.NewLine, ex.Message),
                    Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Login(cb_user.Text, pb_password.Password, !f_change_user);
            }
            catch (Exception ex)
            {
                MyMsgBox.Show(this, ex.Message, "Ошибка авторизации", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            new MainWindow().Show();
            Close();
        }

        /// <summary>
        /// Signs the user in against the server of PSClientConfig; with set_provider the database comes first.
        /// </summary>
        public static void Login(string login, string password, bool set_provider)
        {
            byte[] pwd_hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(password));
            PSACUser user;
            using (var login_svc = PSServer.GetLoginService())
            {
                if (set_provider)
                {
                    if (!PSClientConfig.Current.HasProvider)
                        PSClientConfig.Current.ProviderObject = PSObject.CreateFromConfig(XElement.Parse(login_svc.CreateClientDataProvider(PSClientConfig.Current.ServerHost)));
                    PSStatic.SetDefaultDataProvider(PSClientConfig.Current.Provider, (PSDBInfo)login_svc.GetCurrentDbInfo());
                    PSStatic.CheckDatabase();
                }
                user = login_svc.Login(login, pwd_hash);
                user.RoleManager = (PSACRoleManager)PSBinary.Deserialize(login_svc.GetRoleManager(login, pwd_hash));
            }
            PSClientStatic.Login(user, pwd_hash);
            PSClientStatic.ClientContent.Reload();
        }
    }
}
