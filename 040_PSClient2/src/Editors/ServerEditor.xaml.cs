/*
 * WPF panel that lists the server manager's servers, one ServerEditControl per server, followed by
 * a "+" button for adding a server. Each row reports save, delete or connect actions back to
 * Sc_OnServerAction, which updates the server manager and then rebuilds the whole list. The add
 * button opens a dialog and rejects an address that is already listed. Record always returns null
 * and ignores assignments.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PSSDB;
using PS3Intrf;
using PSClientBase;
using LORSAVIO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using LANVETRO;
using System.Net.Configuration;

namespace PSClient2.Editors
{
	/// <summary>
	/// Interaction logic for ServerEditor.xaml
	/// </summary>
	public partial class ServerEditor : UserControl, IPSDBParamEditor, IPSRecordEditor
	{
		RemoteServer f_vm_server;

		public event EventHandler Changed;

		public string Category
		{
			get { return "Серверы"; }
		}

		public object Record
		{
			get
			{
				return null;
			}
			set
			{				
			}
		}

		public ServerEditor()
		{
			InitializeComponent();													
		}

		void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// In the designer the list is left empty, so the server manager is not read at design
			// time.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			ReloadServers();
		}

		void ReloadServers()
		{
			// The list is rebuilt from scratch each time, so event handlers and DataContexts
			// always match the current server list, and the add button stays last.
			sp_servers.Children.Clear();
			foreach (RemoteServer server in PSClientStatic.ServerManager.Servers)
			{
				ServerEditControl sc = new ServerEditControl();

				sc.OnServerAction += new ServerEditControl.ActionServer(Sc_OnServerAction);
				sc.DataContext = server;
				sp_servers.Children.Add(sc);

			}

			Button add_btn = new Button()
			{
				Content = "+",
				Margin = new Thickness(1.0),
				Width = 25,
				Height = 25,
				ToolTip = "Добавить сервер",
				HorizontalAlignment = HorizontalAlignment.Right
			};

			sp_servers.Children.Add(add_btn);

			add_btn.Click += new RoutedEventHandler(add_btn_Click);
		}

		/// <summary>
		/// ident is the key the row's server was stored under. If the IP has been edited since, the
		/// entry under the old key is removed first and, unless the action is a delete, the server
		/// is stored again under its new IP.
		/// </summary>
		void Sc_OnServerAction(object sender, ServerEditControl.ServerAction action, string ident)
		{
			RemoteServer f_server = (sender as ServerEditControl).RServer;

			if (f_server.IP != ident)
			{
				// Удаляем запись с неактуальным ключом
				PSClientStatic.ServerManager.DeleteServer(ident);
				if (action != ServerEditControl.ServerAction.Delete)
					PSClientStatic.ServerManager.UpdateServerInfo(f_server);
			}

			f_vm_server = (sender as ServerEditControl).RServer;

			if (action == ServerEditControl.ServerAction.Delete)
			{
				PSClientStatic.ServerManager.DeleteServer(f_vm_server.IP);
			}

			if (action == ServerEditControl.ServerAction.Save)
			{
				PSClientStatic.ServerManager.UpdateServerInfo(f_vm_server);
			}

			if (action == ServerEditControl.ServerAction.Connect)
			{
                // When the client is already configured for this server's IP, nothing happens and
                // the list is not rebuilt.
                if (PSClientStatic.Config.ServerHost == f_server.IP)
                {
                    // Уже подключен к выбранному серверу
                    return;
                }
                
                string reason;
				// A failed connection shows the reason returned by the connector in an error box.
				if (!PSServerConnector.Connect(f_vm_server, out reason))
				{
					MyMsgBox.Show(reason, "Ошибка подключения к серверу", MessageBoxButton.OK, MessageBoxImage.Error);
				}

			}

			ReloadServers();
		}

		private void add_btn_Click(object sender, RoutedEventArgs e)
		{
			Dialogs.ServerEditDialog sed = new Dialogs.ServerEditDialog();
			sed.ShowDialog();

			if (sed.DialogResult != null && sed.DialogResult.Value)
			{
				RemoteServer srv_tmp = (RemoteServer)sed.DataContext;

				// A server whose IP matches an existing entry is refused and the list is left
				// unchanged.
				if (PSClientStatic.ServerManager.Servers.Count(i => { return i.IP == srv_tmp.IP; }) > 0)
				{
					MyMsgBox.Show("Сервер с данным адресом уже существует", "Ошибка добавления сервера", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}


				// The password is taken from the dialog's password box rather than from its
				// DataContext.
				srv_tmp.Password = sed.pas_box.Password;

				PSClientStatic.ServerManager.UpdateServerInfo(srv_tmp);

				

				ReloadServers();
			}
		}


		public void CheckValues()
		{
		}

		public void Refresh()
		{
		}
	}
}
