using System;
using System.Windows;
using System.Windows.Controls;
using PSClientBase;

namespace PSClient2.Editors
{
    /// <summary>
    /// One remote server of ServerEditor (DataContext: a RemoteServer). Its buttons report the action with the
    /// address the entry was stored under, so a changed address replaces the old entry.
    /// </summary>
    public partial class ServerEditControl : UserControl
    {
        public enum ServerAction { Save, Delete, Connect }

        public delegate void ActionServer(object sender, ServerAction action, string ident);

        public event ActionServer OnServerAction;

        private string f_ident;

        public ServerEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The server as edited, with the password typed (a PasswordBox can't be bound).
        /// </summary>
        public RemoteServer RServer
        {
            get
            {
                var server = (RemoteServer)DataContext;
                server.Password = pas_box.Password;
                return server;
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is RemoteServer))
                return;
            var server = (RemoteServer)DataContext;
            f_ident = server.IP;
            pas_box.Password = server.Password;
            // The connected server's address is the one in use: it is not edited or deleted here.
            tb_ip.IsEnabled = !server.IsActive;
            btn_delete.IsEnabled = !server.IsActive;
        }

        private void RaiseAction(ServerAction action)
        {
            if (OnServerAction != null)
                OnServerAction(this, action, f_ident);
        }

        private void btn_connect_Click(object sender, RoutedEventArgs e)
        {
            RaiseAction(ServerAction.Connect);
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            RaiseAction(ServerAction.Save);
        }

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            RaiseAction(ServerAction.Delete);
        }
    }
}
