/*
 * Edits monitoring settings held in a PSDBParamManager and manages the diagnostic servers shown in
 * a division, region and server tree. Two panels take turns: grid_main holds the tree and
 * settings, grid_edit holds the form for one server, and the add, save, cancel and double-click
 * handlers swap their Visibility. Changes to the server list go through
 * PSClientStatic.DiagnosticSrvManager, and ReloadServers then refills the tree. Other buttons test
 * the Orion connection, mail sending and the API page, or open dialogs on the shared database.
 */
using PSClient2.DiagnosticTree;
using PSClientBase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using UserControl = System.Windows.Controls.UserControl;

namespace PSClient2.Editors
{
    /// <summary>
    /// Interaction logic for MonitoringEditor.xaml
    /// </summary>
    public partial class MonitoringEditor : UserControl, PSSDB.IPSDBParamEditor
    {
        /// <summary>
        /// Set through Record; the Orion test reads its OrionDB, so Record must hold a manager
        /// before that button is used.
        /// </summary>
        PSSDB.PSDBParamManager f_manager;

        /// <summary>
        /// Bound once as the tree's ItemsSource; ReloadServers clears and refills this same
        /// instance, so the binding is never replaced.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DivisionTreeElement> Divisions { get; set; }

        public MonitoringEditor()
        {
            InitializeComponent();
            Divisions = new System.Collections.ObjectModel.ObservableCollection<DivisionTreeElement>();
            tree.ItemsSource = Divisions;
        }

        /// <summary>
        /// Loaded can fire again when the control is re-attached; this flag limits the server load
        /// to the first time, while the panel reset repeats.
        /// </summary>
        private bool f_is_loaded = false;
        #region IPSDBParamEditor

        public string Category { get { return "Система мониторинга"; } }

        /// <summary>
        /// Accepts null or a PSDBParamManager and binds both settings group boxes to it; any other
        /// type throws InvalidCastException.
        /// </summary>
        public object Record
        {
            get { return f_manager; }
            set
            {
                if ((value == null) || (value is PSSDB.PSDBParamManager))
                {
                    f_manager = (value as PSSDB.PSDBParamManager);
                    gb_ticket_sender.DataContext = f_manager;
                    gb_settings.DataContext = f_manager;
                }
                else
                    throw new InvalidCastException("Ожидалось PSDBParamManager");
            }
        }
        #endregion

        public event EventHandler Changed;
        private void ChangedHandler(object sender, EventArgs e)
        {
            if (Changed != null) Changed(this, e);
        }

        public void CheckValues()
        {
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// Opens and disposes a connection just to prove it works; the success message is reached
        /// only if Open does not throw.
        /// </summary>
        private void btn_test_orion_Click(object sender, RoutedEventArgs e)
        {
            using (SqlConnection con = new SqlConnection(f_manager.OrionDB))
            {
                con.Open();
            }
            System.Windows.MessageBox.Show("Соединение успешно установлено!");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns early in the designer so no server load is attempted there.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return;

            // Every load returns to the main panel and unbinds any server left in the edit form.
            gb_edit_server.DataContext = null;
            grid_edit.Visibility = Visibility.Hidden;
            grid_main.Visibility = Visibility.Visible;
            if(!f_is_loaded)
            {
                ReloadServers();
                f_is_loaded = true;
            }
        }

        /// <summary>
        /// The shared manager reloads first, and the tree is rebuilt from StaticDiagnostic only
        /// after that.
        /// </summary>
        private void ReloadServers()
        {
            PSClientStatic.DiagnosticSrvManager.ReloadServers();
            Divisions.Clear();

            foreach(var el in StaticDiagnostic.GetTreeDivisionElements())
                Divisions.Add(el);
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            grid_main.Visibility = Visibility.Hidden;
            grid_edit.Visibility = Visibility.Visible;
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            if(!CheckInfoValues())
            {
                LANVETRO.MyMsgBox.Show("Не заполнены необходимые поля", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // CheckInfoValues guarantees IP, name and ID; division, region and address may be
            // empty.
            APIResponseParser.APIObjInfo info = new APIResponseParser.APIObjInfo()
            {
                IP = tb_ip.Text,
                ID = tb_id.Text,
                Division = tb_division.Text,
                Region = tb_region.Text,
                Name = tb_name.Text,
                Address = tb_address.Text
            };
            PSClientBase.PSClientStatic.DiagnosticSrvManager.UpdateServerInfo(info);
            ReloadServers();
            grid_edit.Visibility = Visibility.Hidden;
            grid_main.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// IsNullOrEmpty does not trim, so whitespace-only text passes.
        /// </summary>
        private bool CheckInfoValues()
        {
            return !string.IsNullOrEmpty(tb_ip.Text) && !string.IsNullOrEmpty(tb_name.Text) && !string.IsNullOrEmpty(tb_id.Text);
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            grid_edit.Visibility = Visibility.Hidden;
            grid_main.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Fetches object info for the typed IP through a new local PSDiagnosticSrvManager, not the
        /// shared one, and only fills grid_info with it.
        /// </summary>
        private void btn_getdata_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tb_ip.Text)) return;
            PSClientBase.PSDiagnosticSrvManager dsrvmanager = new PSClientBase.PSDiagnosticSrvManager();
            var resp = dsrvmanager.SendRequest(tb_ip.Text, APIResponseParser.APIActions.objinfo, null, 10);
            // Error is checked first; a response with no error but null Data means the server
            // lacks this action.
            if (!string.IsNullOrEmpty(resp.Error))
            {
                LANVETRO.MyMsgBox.Show(resp.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else if (resp.Data == null)
            {
                LANVETRO.MyMsgBox.Show("Сервер API не поддерживает данную операцию", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            grid_info.DataContext = resp.Data;
        }

        /// <summary>
        /// Gathers IPs from the selected node: every server of every region for a division, the
        /// region's servers, or one server. Only division and region deletes ask for confirmation.
        /// For any other selected type the list stays empty and DeleteServer still runs.
        /// </summary>
        private void menu_delete_Click(object sender, RoutedEventArgs e)
        {
            var item = tree.SelectedItem;
            if (item == null) return;
            
            List<string> ips = new List<string>();
            if((item as DivisionTreeElement) != null)
            {
                DivisionTreeElement element = (DivisionTreeElement)item;
                if (!ConfirmDeleteTreeItem(element.DivName)) return;
                ips = new List<string>();
                foreach(var region in element.Regions)
                {
                    ips.AddRange(region.Servers.Select<DiagnosticServer, string>(x => x.IP));
                }
            }
            else if((item as RegionTreeElement) != null)
            {
                RegionTreeElement element = (RegionTreeElement)item;
                if (!ConfirmDeleteTreeItem(element.RegName)) return;
                ips.AddRange(element.Servers.Select<DiagnosticServer, string>(x => x.IP));
            }
            else if(item is DiagnosticServer)
            {
                DiagnosticServer obj = (DiagnosticServer)item;
                ips.Add(obj.IP);
            }
            PSClientBase.PSClientStatic.DiagnosticSrvManager.DeleteServer(ips.ToArray());
            ReloadServers();
        }

        /// <summary>
        /// Only No cancels; any other result counts as confirmation.
        /// </summary>
        private bool ConfirmDeleteTreeItem(string name)
        {
            if (LANVETRO.MyMsgBox.Show($"Вы действительно хотите удалить все элементы \r\n из узла '{name}'?", "Подтверждение", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No) return false;
            return true;
        }

        /// <summary>
        /// Only server nodes open the form; tb_ip is filled directly and the server becomes
        /// gb_edit_server's DataContext.
        /// </summary>
        private void tree_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (tree.SelectedItem is DiagnosticServer item)
            {
                tb_ip.Text = item.IP;
                gb_edit_server.DataContext = item;
                grid_edit.Visibility = Visibility.Visible;
                grid_main.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// tb_ticket_sender must hold four '+'-separated fields passed to MailSender, the second
        /// parsed as an int; "x+10+y+z" gives x, 10, y and z, while three or five fields are
        /// rejected before connecting. Parse or sender exceptions are shown by the catch.
        /// </summary>
        private void btn_test_mail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(string.IsNullOrEmpty(tb_ticket_sender.Text)) return;
                string[] logininfo = tb_ticket_sender.Text.Split('+');
                if (logininfo.Count() != 4)
                {
                    LANVETRO.MyMsgBox.Show("Неверные параметры отправки", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                MailUtils.MailSender mail_sender = new MailUtils.MailSender(logininfo[0], int.Parse(logininfo[1]), logininfo[2], "", logininfo[3]);
                // On failure the reason comes from GetLastError, not from an exception.
                bool res = mail_sender.TestConnection(15);
                if(res)
                {
                    LANVETRO.MyMsgBox.Show("Тестовое сообщение успешно отправлено", null, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    LANVETRO.MyMsgBox.Show(mail_sender.GetLastError(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                LANVETRO.MyMsgBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        private void btn_test_api_Click(object sender, RoutedEventArgs e)
        {
            IPAddress ip;
            // The text must parse as an IP address before it is put into the URL opened with the
            // default handler for http links.
            if(!IPAddress.TryParse(tb_ticket_ip.Text, out ip))
            {
                LANVETRO.MyMsgBox.Show("Неверный адрес", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            System.Diagnostics.Process.Start(string.Format("http://{0}:19996/api_test", tb_ticket_ip.Text));
        }

        /// <summary>
        /// This and the reglament window open modeless with Show, while the priority window uses
        /// ShowDialog; each gets the shared database and this control's window as owner.
        /// </summary>
        private void btn_edit_bolid_Click(object sender, RoutedEventArgs e)
        {
            Dialogs.BolidConfigWindow window = new Dialogs.BolidConfigWindow(PSClientBase.PSClientStatic.Database);
            window.Owner = Window.GetWindow(this);
            window.Show();
        }

        private void btn_priority_Click(object sender, RoutedEventArgs e)
        {
            Dialogs.ServicePriorityWindow window = new Dialogs.ServicePriorityWindow(PSClientBase.PSClientStatic.Database);
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        private void btn_edit_reglament_Click(object sender, RoutedEventArgs e)
        {
            Dialogs.ReglamentServiceWindow window = new Dialogs.ReglamentServiceWindow(PSClientBase.PSClientStatic.Database);
            window.Owner = Window.GetWindow(this);
            window.Show();
        }
    }
}
