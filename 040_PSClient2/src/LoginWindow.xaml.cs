/*
 * Fills the user list from the server's login service when the window loads; OK signs in through
 * ClientLogin and then opens the main window. A change of user passes set_provider as false, so
 * the database chosen at the first sign-in stays.
 */
using System;
using System.Windows;
using LANVETRO;
using PSClientBase;

namespace PSClient2
{
    /// <summary>
    /// The login window: the server's users (login service), then the sign-in (ClientLogin) and the main window.
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// True when the window is opened to switch users; ClientLogin receives its inverse as
        /// set_provider.
        /// </summary>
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
                // A login service is opened for each call and disposed of once the names are read.
                using (var login_svc = PSServer.GetLoginService())
                {
                    cb_user.ItemsSource = login_svc.GetUserNames();
                }
                // On a change of user, the current user's name is preselected; otherwise the first
                // name on the list, if there is one.
                if (PSClientStatic.User != null)
                    cb_user.Text = PSClientStatic.User.Name;
                else if (cb_user.Items.Count > 0)
                    cb_user.SelectedIndex = 0;
                pb_password.Focus();
            }
            catch (Exception ex)
            {
                // If the server can't be reached, the window stays open with an empty list and the
                // host shown in the message.
                MyMsgBox.Show(this, string.Format("Сервер {0} недоступен:{1}{2}", PSClientConfig.Current.ServerHost, Environment.NewLine, ex.Message),
                    Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var login_svc = PSServer.GetLoginService())
                {
                    // The combo's text, not its selection, is the login, so a typed name works
                    // too.
                    ClientLogin.Login(login_svc, cb_user.Text, pb_password.Password, !f_change_user);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.Show(this, ex.Message, "Ошибка авторизации", MessageBoxButton.OK, MessageBoxImage.Error);
                // A failed sign-in keeps the window open for another try; the main window opens
                // only after a sign-in without an exception.
                return;
            }
            new MainWindow().Show();
            Close();
        }
    }
}
