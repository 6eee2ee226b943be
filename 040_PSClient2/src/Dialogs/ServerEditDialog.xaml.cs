/*
 * Dialog for entering or editing a remote server connection. A default server record is bound at
 * construction, a caller may swap in an existing one through DataContext, and OK is accepted only
 * when the login, address and name fields are filled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using PSClientBase;

namespace PSClient2.Dialogs
{
    /// <summary>
    /// Interaction logic for ServerEditDialog.xaml
    /// </summary>
    public partial class ServerEditDialog : Window
    {
        public ServerEditDialog()
        {
            InitializeComponent();

            // Defaults to the loopback address and an empty password.
            this.DataContext = new PSClientBase.RemoteServer() { IP = "127.0.0.1", Name="Сервер", Login="Администратор", Password=""};
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // The password is not checked, so an empty password is accepted.
            if(String.IsNullOrEmpty(tp_login.Text) || String.IsNullOrEmpty(tp_ip.Text) || String.IsNullOrEmpty(tp_name.Text))
            {
                LANVETRO.MyMsgBox.Show("Заполнены не все поля", "Ошибка ввода данных", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Setting DialogResult closes the window and makes ShowDialog return true.
            this.DialogResult = true;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The password box is filled by hand since PasswordBox.Password is not a bindable
            // dependency property. An active server keeps its address field locked, and nothing
            // here re-enables it.
            RemoteServer rs = (RemoteServer)this.DataContext;
            pas_box.Password = rs.Password;
            if (rs.IsActive)
                tp_ip.IsEnabled = false;
        }
    }
}
