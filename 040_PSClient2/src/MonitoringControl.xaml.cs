/*
 * Shows a tree of regions and diagnostic servers; double-clicking a server sends four asynchronous
 * requests (bolid, video, cash, info) through a shared manager and fills four tabs from the
 * replies. Replies come back through the manager's ReqStatusCompleted event. They are filtered by
 * the selected server's IP and routed by action to builders that fill observable collections bound
 * to tree views, or that add text blocks to the info panel. Each tab has a status text block that
 * shows a wait message while its request is pending, shows error text on failure or an empty
 * result, and collapses once data has been shown. The shared state is f_cur_server, which is set
 * before the requests go out, and f_lock_div_update, which decides whether Loaded rebuilds the
 * server tree. A ticket control can temporarily replace the monitoring grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PSClientBase;
using PSClient2.DiagnosticTree;
using LANVETRO;
using BolidLib;
using Microsoft.Win32;
using System.Xml.Linq;
using APIResponseParser;
using System.Windows.Controls.Primitives;
using PSSDB;

namespace PSClient2
{
	public partial class MonitoringControl : UserControl, IPSTabControl
	{
		/// <summary>
		/// When true, Loaded only re-expands the division tree instead of rebuilding it.
		/// Double-clicking a region sets it, and the context-menu action with tag "1" clears it.
		/// </summary>
		private bool f_lock_div_update = false;
		/// <summary>
		/// Null means no server is chosen. The reply handler ignores every reply while it is null.
		/// </summary>
		private DiagnosticServer? f_cur_server = null;
		private const string STR_WAIT = "Сбор информации ...";
		private const string STR_OBJ_NOT_SELECT = "Сервер мониторинга не выбран";

		private TicketControl f_ticket_ctrl = null;
		/// <summary>
		/// Each of these collections is bound in the constructor to its tree view, so clearing or
		/// adding items updates the tab directly.
		/// </summary>
		private ObservableCollection<DivisionTreeElement> Divisions { get; set; }
		private ObservableCollection<DeviceTreeElement> VideoDevices { get; set; }
		private ObservableCollection<DeviceTreeElement> CashDevices { get; set; }
		private ObservableCollection<BolidConfigTree> BolidConfigs { get; set; }

		#region Инициализация

		public MonitoringControl()
		{
			InitializeComponent();

			Divisions = new ObservableCollection<DivisionTreeElement>();
			VideoDevices = new ObservableCollection<DeviceTreeElement>();
			BolidConfigs = new ObservableCollection<BolidConfigTree>();
			CashDevices = new ObservableCollection<DeviceTreeElement>();
			tree_divisions.ItemsSource = Divisions;
			tree_video.ItemsSource = VideoDevices;
			tree_orion.ItemsSource = BolidConfigs;
			tree_cashes.ItemsSource = CashDevices;

			// Reply data reaches this control only through this subscription.
			PSClientStatic.DiagnosticSrvManager.ReqStatusCompleted += DiagnosticSrvManager_ReqStatusCompleted;
		}

		/// <summary>
		/// Handles replies in this order: errors first, then bolid, then info, then the video and
		/// cash lists. Those two share one builder, and any other action is ignored. An exception
		/// anywhere, including in SetServerInfo and SetBolidConfigStatus, ends up in
		/// SetRequestError for that action's tab.
		/// </summary>
		private void DiagnosticSrvManager_ReqStatusCompleted(APIResponseParser.APIResponse resp)
		{
			try
			{
				if(f_cur_server == null || resp.IP != f_cur_server.Value.IP) //Проверка IP - модуль запросов синглтон и мог быть вызван в другой вкладке
					return;

				var action = resp.Action;
				if(!string.IsNullOrEmpty(resp.Error))
				{
					SetRequestError(action, resp.Error);
					return;
				}

				if(action == APIActions.bolidstatus)
				{
					SetBolidConfigStatus(resp.Data);
					ExpandFirstTreeNodes(tree_orion);
					orion_status.Visibility = Visibility.Collapsed;
					return;
				}
				if(action == APIActions.info)
				{
					SetServerInfo(resp.Data);
					return;
				}

				// The target collection is cleared before parsing, so a reply replaces earlier
				// entries rather than appending to them.
				if(action == APIActions.videostatus)
					VideoDevices.Clear();
				else if(action == APIActions.cashstatus)
					CashDevices.Clear();
				else
					return;

				// The cast expects a list; any other type throws, and the catch below shows the
				// exception message on the tab.
				var response_data = (List<APIStatusElement>)resp.Data;
				if(response_data.Count == 0)
				{
					SetRequestError(action, "Элементы не найдены");
					return;
				}

				foreach(var el in response_data)
				{
					// StateCode goes through its string form, so it must be a StateType name or a
					// number. Otherwise Enum.Parse throws and the whole reply is reported as an
					// error, with the items added so far left in the collection.
					var tree_element = new DeviceTreeElement() { Name = el.Name, StatusCode = el.Status, StateType = (StateType)Enum.Parse(typeof(StateType), el.StateCode.ToString()) };

					// The child collection is always created, even when there are no children, so
					// the bound tree gets an empty collection rather than null.
					tree_element.Elements = new ObservableCollection<DeviceTreeElement>();
					if(el.Elements != null)
					{
						foreach(var sub_el in el.Elements)
						{
							var sub_tree_element = new DeviceTreeElement() { Name = sub_el.Name, StatusCode = sub_el.Status, StateType = (StateType)Enum.Parse(typeof(StateType), sub_el.StateCode.ToString()) };
							tree_element.Elements.Add(sub_tree_element);
						}
					}

					if(action == APIActions.videostatus)
						VideoDevices.Add(tree_element);
					else if(action == APIActions.cashstatus)
						CashDevices.Add(tree_element);
				}

				// The status text is hidden only after every item is added, so on any exception it
				// stays visible with the error.
				if(action == APIActions.videostatus)
					video_status.Visibility = Visibility.Collapsed;
				else if(action == APIActions.cashstatus)
					cash_status.Visibility = Visibility.Collapsed;
			}
			catch(Exception ex)
			{
				SetRequestError(resp.Action, ex.Message);
			}
		}

		/// <summary>
		/// Rebuilds the info panel from an XElement array. Each recognised element name adds a
		/// heading and value pair; unrecognised names are skipped.
		/// </summary>
		private void SetServerInfo(object data)
		{
			sp_main_info.Children.Clear();
			if(!(data is XElement[]))
			{
				SetRequestError(APIActions.info, "Формат данных не XML");
				return;
			}

			foreach(var data_el in (XElement[])data)
			{
				var name = data_el.Name.ToString();

				if(name == "os")
				{
					SetInfoParam("Операционная система", data_el.Value);
				}
				else if(name == "processors")
				{
					if(data_el.HasElements)
					{
						var value = string.Join(Environment.NewLine, data_el.Elements().Select(i => i.Value));
						SetInfoParam("Процессор", value);
					}
				}
				else if(name == "ram")
				{
					// The second field is subtracted from the total to get "free", so the busy
					// percentage comes from the second field. For "8192:2048": free = 6144, busy =
					// 2048*100/8192 = 25. Integer division truncates, and a total of 0 throws into
					// the handler's catch.
					var info = data_el.Value.Split(':');
					var total = Int32.Parse(info[0]);
					var free = total - Int32.Parse(info[1]);
					var busy = ((total - free) * 100) / total;
					var value = string.Format("Всего {0} (MB) / Свободно {1} (MB) / Занято {2}%", total, free, busy);
					SetInfoParam("Оперативная память", value);
				}
				else if(name == "addresses")
				{
					if(data_el.HasElements)
					{
						var value = string.Join(" / ", data_el.Elements().Select(i => i.Value));
						SetInfoParam("Сеть", value);
					}
				}
				else if(name == "disks")
				{
					if(data_el.HasElements)
					{
						var info = "";
						foreach(var disk in data_el.Elements())
						{
							// Each disk value is drive:total:free. For "C:1000:250", busy =
							// (1000-250)*100/1000 = 75, giving "Диск C: 1000 / 250 (Занято 75%)".
							var vals = disk.Value.Split(':');
							var total = Int32.Parse(vals[1]);
							var busy = ((total - Int32.Parse(vals[2])) * 100) / total;
							info += string.Format("Диск {0}: {1} / {2} (Занято {3}%){4}", vals[0], vals[1], vals[2], busy, Environment.NewLine);
						}
						SetInfoParam("Информация о дисках, МБ (всего/свободно)", info.Trim());
					}
				}
				else if(name == "vm_params")
				{
					if(data_el.HasElements)
					{
						foreach(var param in data_el.Elements())
						{
							if(param.Name == "version")
								SetInfoParam("Версия ВидеоМаркет", param.Value);
							else if(param.Name == "db_size")
								SetInfoParam("Размер БД", param.Value);
							else if(param.Name == "license")
							{
								var vals = param.Value.Split(';');
								// This return leaves the whole method, so later params and
								// elements are skipped and info_status is not collapsed.
								if(vals.Length < 3)
									return;
								// For "10;2;K1;A;B" this gives "Кассы=10 УРМ=2 Ключ=K1", and
								// fields from index 3 onward become the module list "A, B".
								var val = string.Format("Кассы={0} УРМ={1} Ключ={2}", vals[0], vals[1], vals[2]);
								var modules = new List<string>();
								for(int i = 3; i < vals.Length; i++)
									modules.Add(vals[i]);
								if(modules.Count > 0)
									val += "\r\nМодули:\r\n" + string.Join(", ", modules);
								SetInfoParam("Установленная лицензия", val);
							}
							else if(param.Name == "hasp")
								SetInfoParam("HASP ключ", param.Value);
						}
					}
				}
			}

			// Reached only after every element has been processed, hiding the wait or error text.
			info_status.Visibility = System.Windows.Visibility.Collapsed;
		}

		/// <summary>
		/// Adds the heading block first and then the value block, so the panel's children alternate
		/// heading, value.
		/// </summary>
		private void SetInfoParam(string name, string format_value)
		{
			var key = new TextBlock()
			{
				Margin = new Thickness(10.0, 0, 0, 0),
				Text = string.Format("{0} :", name),
				FontSize = 16,
				Foreground = new SolidColorBrush(Colors.Yellow)
			};
			sp_main_info.Children.Add(key);

			var val = new TextBlock()
			{
				FontSize = 14,
				Text = format_value,
				TextWrapping = TextWrapping.Wrap
			};
			sp_main_info.Children.Add(val);
		}

		/// <summary>
		/// Configs whose Elements is null are not added at all, while devices with no drivers still
		/// get an empty child collection.
		/// </summary>
		private void SetBolidConfigStatus(object data)
		{
			BolidConfigs.Clear();
			var response_data = (List<APIBolidConfigStatus>)data;
			if(response_data.Count == 0)
				SetRequestError(APIActions.bolidstatus, "Элементы не найдены");
			else
			{
				foreach(var el in response_data)
				{
					var configTreeElement = new BolidConfigTree() { Name = el.Name, Source = el.Source };
					if(el.Elements != null)
					{
						var device_collection = new ObservableCollection<DeviceTreeElement>();
						foreach(var device in el.Elements)
						{
							var device_tree_element = new DeviceTreeElement()
							{
								Name = device.Name,
								StatusCode = device.Status,
								StatusName = BolidUtils.GetStatusName(device.Status),
								StateType = (StateType)Enum.Parse(typeof(StateType), device.StateCode.ToString()),
								Error = device.Error
							};

							device_tree_element.Elements = new ObservableCollection<DeviceTreeElement>();
							if(device.Elements != null)
							{
								foreach(var driver in device.Elements)
								{
									var driver_tree_element = new DeviceTreeElement()
									{
										Name = driver.Name,
										StatusCode = driver.Status,
										StatusName = BolidUtils.GetStatusName(driver.Status),
										StateType = (StateType)Enum.Parse(typeof(StateType), driver.StateCode.ToString()),
										Error = driver.Error
									};

									device_tree_element.Elements.Add(driver_tree_element);
								}
							}

							device_collection.Add(device_tree_element);

						}
						configTreeElement.Elements = device_collection;

						BolidConfigs.Add(configTreeElement);
					}
				}
			}
		}

		/// <summary>
		/// Clears the tab's data and shows the message. For info, visibility is not changed, so the
		/// text appears only if info_status is already visible, for example after SetTabsToWait.
		/// Other actions are ignored.
		/// </summary>
		private void SetRequestError(APIActions action, string error)
		{
			if(action == APIActions.videostatus)
			{
				VideoDevices.Clear();
				video_status.Text = error;
				video_status.Visibility = Visibility.Visible;
			}
			else if(action == APIActions.bolidstatus)
			{
				BolidConfigs.Clear();
				orion_status.Text = error;
				orion_status.Visibility = Visibility.Visible;
			}
			else if(action == APIActions.cashstatus)
			{
				CashDevices.Clear();
				cash_status.Text = error;
				cash_status.Visibility = Visibility.Visible;
			}
			else if(action == APIActions.info)
			{
				sp_main_info.Children.Clear();
				info_status.Text = error;
			}
		}

		///<summary>Выполнение закрытия окна</summary>
		public void Closing(object sender, CancelEventArgs e, bool is_active) { }

		#endregion

		#region Действия с оборудованием

		/// <summary>
		/// Rebuilds the server list unless a region double-click has locked it.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if(!f_lock_div_update)
				ReloadServers();
			else
				ExpandFirstTreeNodes(tree_divisions);
		}

		/// <summary>
		/// Resets everything: reloads divisions, empties all tabs, hides the status texts, forgets
		/// the current server and hides the tab area until a new server is chosen.
		/// </summary>
		private void ReloadServers()
		{
			Divisions.Clear();
			foreach(var div_el in StaticDiagnostic.GetTreeDivisionElements())
				Divisions.Add(div_el);

			ExpandFirstTreeNodes(tree_divisions);

			ClearStatusCollections();
			video_status.Visibility = Visibility.Collapsed;
			orion_status.Visibility = Visibility.Collapsed;
			cash_status.Visibility = Visibility.Collapsed;
			info_status.Visibility = Visibility.Collapsed;

			f_cur_server = null;
			tb_pos_object.Text = STR_OBJ_NOT_SELECT;
			tab_status.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Only top-level items are touched. ContainerFromIndex returns null for containers not yet
		/// generated, and those are skipped, which is why this is also called from tree_orion's
		/// Loaded and after each bolid reply.
		/// </summary>
		private void ExpandFirstTreeNodes(TreeView tree)
		{
			ItemContainerGenerator gen = tree.ItemContainerGenerator;
			for(int i = tree.Items.Count - 1; i >= 0; i--)
			{
				var item = gen.ContainerFromIndex(i) as ItemsControl;
				if(item != null)
				{
					var ti = item as TreeViewItem;
					if(ti != null)
						ti.IsExpanded = true;
				}
			}
		}

		private void tree_orion_Loaded(object sender, RoutedEventArgs e)
		{
			ExpandFirstTreeNodes(tree_orion);
		}

		/// <summary>
		/// Only a server with IsAPIEnabled starts requests; otherwise an error box is shown.
		/// </summary>
		private void tree_divisions_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			var selectedItem = tree_divisions.SelectedItem;
			if(selectedItem is DiagnosticServer)
			{
				var server_el = (DiagnosticServer)tree_divisions.SelectedItem;
				if(!server_el.IsAPIEnabled)
				{
					MyMsgBox.Show("Сервер мониторинга недоступен", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// The wait state is set before the requests are sent, so it cannot overwrite a
				// reply that has already been applied.
				SetTabsToWait();

				// Assigned before sending, because the handler drops replies whose IP does not
				// match this server.
				f_cur_server = server_el;
				PSClientStatic.DiagnosticSrvManager.SendRequestAsync(server_el.IP, APIActions.bolidstatus);
				PSClientStatic.DiagnosticSrvManager.SendRequestAsync(server_el.IP, APIActions.videostatus);
				PSClientStatic.DiagnosticSrvManager.SendRequestAsync(server_el.IP, APIActions.cashstatus);
				PSClientStatic.DiagnosticSrvManager.SendRequestAsync(server_el.IP, APIActions.info);

				tb_pos_object.Text = GetPosObjString();
				tab_status.Visibility = Visibility.Visible;
			}
			else if(selectedItem is RegionTreeElement)
				f_lock_div_update = true;
		}

		private void SetTabsToWait()
		{
			ClearStatusCollections();

			sp_main_info.Children.Clear();
			video_status.Text = STR_WAIT;
			video_status.Visibility = Visibility.Visible;
			orion_status.Text = STR_WAIT;
			orion_status.Visibility = Visibility.Visible;
			cash_status.Text = STR_WAIT;
			cash_status.Visibility = Visibility.Visible;
			info_status.Text = STR_WAIT;
			info_status.Visibility = Visibility.Visible;
		}

		private void ClearStatusCollections()
		{
			VideoDevices.Clear();
			BolidConfigs.Clear();
			CashDevices.Clear();
		}

		/// <summary>
		/// The ContextMenu's Tag selects the action: "1" reloads the server tree and clears the
		/// lock, and "2" resets the tabs and re-requests all four statuses for the current server,
		/// doing nothing if none is selected.
		/// </summary>
		private void menu_ubdate_Click(object sender, RoutedEventArgs e)
		{
			if(!(sender is MenuItem))
				return;

			var contex = ((MenuItem)sender).Parent as ContextMenu;
			if(contex == null)
				return;

			var tag = contex.Tag.ToString();
			if(tag == "1")
			{
				ReloadServers();
				f_lock_div_update = false;
			}
			if(tag == "2")
			{
				if(f_cur_server == null)
					return;

				SetTabsToWait();
				PSClientStatic.DiagnosticSrvManager.SendRequestAsync(f_cur_server.Value.IP, APIActions.bolidstatus);
				PSClientStatic.DiagnosticSrvManager.SendRequestAsync(f_cur_server.Value.IP, APIActions.videostatus);
				PSClientStatic.DiagnosticSrvManager.SendRequestAsync(f_cur_server.Value.IP, APIActions.cashstatus);
				PSClientStatic.DiagnosticSrvManager.SendRequestAsync(f_cur_server.Value.IP, APIActions.info);
			}
		}

		/// <summary>
		/// Builds the header from whichever of ID, name and address are non-empty. For ID "12",
		/// name "Shop" and address "Main st" the result is " [12] 'Shop' (Main st)", with a leading
		/// space.
		/// </summary>
		private string GetPosObjString()
		{
			if(f_cur_server == null)
				return STR_OBJ_NOT_SELECT;

			var server = f_cur_server.Value;
			StringBuilder sb = new StringBuilder();
			if(!string.IsNullOrEmpty(server.ID))
				sb.Append(string.Format(" [{0}]", server.ID));
			if(!string.IsNullOrEmpty(server.Name))
				sb.Append(string.Format(" '{0}'", server.Name));
			if(!string.IsNullOrEmpty(server.Address))
				sb.Append(string.Format(" ({0})", server.Address));

			return sb.ToString();
		}

		#endregion

		/// <summary>
		/// A new TicketControl is created on each click, and any earlier one is removed from the
		/// grid first.
		/// </summary>
		private void btn_open_tickets_Click(object sender, RoutedEventArgs e)
		{
			grid_tickets.Children.Clear();
			f_ticket_ctrl = new TicketControl();
			f_ticket_ctrl.Closed += F_ticket_ctrl_Closed;
			grid_tickets.Children.Add(f_ticket_ctrl);
			grid_tickets.Visibility = Visibility.Visible;
			grid_monitoring.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Restores the monitoring grid, unsubscribes and drops the reference, so the closed
		/// control is no longer held by this one.
		/// </summary>
		private void F_ticket_ctrl_Closed()
		{
			grid_tickets.Visibility = Visibility.Hidden;
			grid_monitoring.Visibility = Visibility.Visible;
			f_ticket_ctrl.Closed -= F_ticket_ctrl_Closed;
			grid_tickets.Children.Clear();
			f_ticket_ctrl = null;
		}
	}
}
