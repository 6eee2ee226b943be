/*
 * Edits Bolid configurations stored in the database and shows the device tree of the selected one.
 * Selecting a record in the configs list loads its element rows into BolidElements, which the tree
 * displays as devices with their child elements. Add and double-click switch to the edit grid,
 * bound to a new or cloned record, and lock the list. Save builds element rows from the chosen
 * device type, writes the configuration, replaces its element rows and returns to the list; cancel
 * just returns. Delete removes a configuration together with its element rows.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PSSDB;
using LANVETRO;
using BolidLib;
using System.IO;
using PSClient2.DiagnosticTree;

namespace PSClient2.Dialogs
{
    public partial class BolidConfigWindow : Window
    {
        /// <summary>
        /// Database context used for every query, insert and delete in the window; it is supplied
        /// by the caller and never replaced.
        /// </summary>
        private SELRABEXDatabase f_db;

        public BolidConfigWindow(SELRABEXDatabase db)
        {
            f_db = db;
            InitializeComponent();
            // The collection is created and bound once here; later code only clears and refills
            // it, so the tree keeps the same source.
            BolidElements = new ObservableCollection<BolidTreeElement>();
            tree.ItemsSource = BolidElements;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
        }
        private void Refresh()
        {
            configs.Query = f_db.BolidConfigs.SelectWithAutoSort();
            // Clearing the edit grid binding, when it held a record, also fires
            // grid_edit_DataContextChanged, which empties the file and name boxes.
            grid_edit.DataContext = null;
        }
        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            grid_elements.Visibility = System.Windows.Visibility.Collapsed;
            grid_edit.Visibility = System.Windows.Visibility.Visible;
            grid_edit.DataContext = f_db.BolidConfigs.CreateEntityRecord();
            // Preselects the radio button tagged 0 as the device type for a new record; First
            // throws if no such button exists.
            sp_dev_types.Children.OfType<RadioButton>().First(i => i.Tag.ToString() == "0").IsChecked = true;
        }
        private void btn_del_Click(object sender, RoutedEventArgs e)
        {
            var b_config = (PSDBBolidConfig)configs.SelectedRecord;
            if (b_config == null)
                return;
            if (MyMsgBox.Show(string.Format("Удалить конфигурацию '{0}'{1} и все всязанные с ней элементы?", b_config.Name, Environment.NewLine),
                "Подтверждение",
                MessageBoxButton.YesNo,
                icon: MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                // Element rows are matched by their Config key and deleted before the
                // configuration itself; the tree is emptied because it may still show the deleted
                // configuration's elements.
                f_db.BolidElements.Delete(x => x.Config.TypedKey == b_config.ID);
                b_config.Delete();
                BolidElements.Clear();
                Refresh();
            }
        }
        private void configs_DoubleClick(object sender, RoutedEventArgs e)
        {
            var b_config = (PSDBBolidConfig)configs.SelectedRecord;
            if (b_config == null)
                return;
            grid_elements.Visibility = System.Windows.Visibility.Collapsed;
            grid_edit.Visibility = System.Windows.Visibility.Visible;
            // The edit grid is bound to a clone rather than the listed record, and the list is
            // disabled so the selection cannot change mid-edit.
            grid_edit.DataContext = b_config.Clone();
            grid_configs.IsEnabled = false;
            // Checks the radio button whose Tag matches the stored DeviceType; for a power supply
            // the name box is then set from ExtraInfo, overriding whatever RadioButton_Checked may
            // have set.
            sp_dev_types.Children.OfType<RadioButton>().First(i => i.Tag.ToString() == b_config.DeviceType.ToString()).IsChecked = true;
            if (b_config.DeviceType == (int)BolidDeviceType.PowerSupply)
                tb_rip12_name.Text = b_config.ExtraInfo;

        }
        private void configs_SelectedRecordChanged(object sender, RoutedEventArgs e)
        {
            var b_config = (PSDBBolidConfig)configs.SelectedRecord;
            if (b_config == null)
            {
                // A null selection leaves the tree showing the previous configuration.
                return;
            }
            BolidElements.Clear();
            var arr_db_device = f_db.BolidElements.Select(
                f_db.BolidElements.Filter(x => x.Config.TypedKey == b_config.ID)).ToArray();

            // With no rows for this configuration the tree stays empty after the Clear above.
            if (arr_db_device.Count() == 0)
                return;
            // Builds a two-level tree: rows with OwnerCode zero or less are roots, and each root
            // takes the rows whose OwnerCode equals its Code. For example a row with Code 5 and
            // OwnerCode 0 becomes a root and a row with OwnerCode 5 its child; rows owned by a
            // child are not shown.
            foreach (var device in arr_db_device.Where(x => x.OwnerCode <= 0))
            {
                BolidTreeElement bolidDevice = new BolidTreeElement() { ID = device.Code, Name = device.Name, ModbusID = device.ModbusID };
                List<BolidTreeElement> zones = new List<BolidTreeElement>();
                foreach (var zone in arr_db_device.Where(x => x.OwnerCode == device.Code))
                {
                    var level2 = new BolidTreeElement() { ID = zone.Code, Name = zone.Name, ModbusID = zone.ModbusID };
                    zones.Add(level2);
                }
                bolidDevice.Elements = zones;
                BolidElements.Add(bolidDevice);
            }
        }
        private void btn_edit_save_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The device type comes from the Tag of the checked radio button; First throws if
                // none is checked, and the catch reports the message.
                var b_config = (BolidDeviceType)int.Parse(
                    sp_dev_types.Children.OfType<RadioButton>().First(
                    i => i.IsChecked == true).Tag.ToString());

                BolidElement[] bolidElements = null;
                if (b_config == BolidDeviceType.PowerSupply)
                {
                    String rip12Name = tb_rip12_name.Text;
                    if (string.IsNullOrEmpty(rip12Name))
                        throw new Exception("Не заполнены необходимые поля");
                    // A power supply configuration gets a single main device element named from
                    // the text box, with fixed ID and ModbusID values.
                    BolidElement rip12 = new BolidElement()
                    {
                        ID = 1,
                        ModbusID = 247,
                        Name = rip12Name,
                        ElType = BolidElementType.Device,
                        IsMain = true
                    };
                    bolidElements = new BolidElement[] { rip12 };
                }
                else if (b_config == BolidDeviceType.S2000PP)
                {
                    bool hasConfig = !string.IsNullOrEmpty(tb_file_config.Text);
                    bool hasCnu = !string.IsNullOrEmpty(tb_file_cnu.Text);
                    if (string.IsNullOrEmpty(tb_name.Text) || string.IsNullOrEmpty(tb_source.Text))
                        throw new Exception("Не заполнены необходимые поля");

                    // Exactly one of the two files is an error; when neither is given,
                    // bolidElements stays null and the configuration's existing element rows are
                    // kept at save.
                    if ((hasConfig && !hasCnu) || (hasCnu && !hasConfig))
                        throw new Exception("Указаны не все файлы конфигурации");

                    if (hasConfig && hasCnu)
                    {
                        string err;
                        var arrBolidElements = new BolidConfigLoader();
                        // The .cnu file gives a map from element Path to Modbus ID and the config
                        // file gives the element list; each call returns null with err set on
                        // failure.
                        var modbusIds = arrBolidElements.GetModbusDeviceID(tb_file_cnu.Text, out err);
                        if (modbusIds == null)
                            throw new Exception(err);

                        bolidElements = arrBolidElements.GetBolidElements(tb_file_config.Text, out err);
                        if (bolidElements == null)
                            throw new Exception(err);
                        // eCount mirrors the loop position, so the Modbus ID is written into the
                        // original array at the same index as the element read from the copy;
                        // elements whose Path is not in the map keep their loaded ModbusID.
                        int eCount = 0;
                        foreach (var element in bolidElements.ToArray())
                        {
                            if (modbusIds.ContainsKey(element.Path))
                            {
                                bolidElements[eCount].ModbusID = modbusIds[element.Path];
                            }
                            eCount++;
                        }
                    }
                }
                // The record saved is whatever grid_edit is bound to: the new record from btn_add
                // or the clone from double-click.
                var db_conf_rec = (PSDBBolidConfig)grid_edit.DataContext;
                db_conf_rec.DeviceType = (int)b_config;
                if (b_config == BolidDeviceType.PowerSupply)
                {
                    db_conf_rec.ExtraInfo = tb_rip12_name.Text;
                }
                // The configuration is saved before the element rows, which are keyed by
                // db_conf_rec.ID.
                db_conf_rec.InsertOrUpdate();

                if (bolidElements != null)
                {
                    // Old element rows are removed first, so a re-import replaces them rather than
                    // adding to them.
                    f_db.BolidElements.Delete(x => x.Config.TypedKey == db_conf_rec.ID);
                    foreach (var bolidElem in bolidElements)
                    {
                        var db_bolid_rec = f_db.BolidElements.CreateEntityRecord();
                        db_bolid_rec.Code = bolidElem.ID;
                        db_bolid_rec.Name = bolidElem.Name;
                        db_bolid_rec.OwnerCode = bolidElem.OwnerID;
                        db_bolid_rec.ModbusID = bolidElem.ModbusID;
                        db_bolid_rec.Config.TypedKey = db_conf_rec.ID;
                        // Loader element types map onto database types: Device becomes BolidDevice
                        // and every other type becomes BolidElement.
                        if (bolidElem.ElType == BolidElementType.Device)
                            db_bolid_rec.Type = ElementType.BolidDevice;
                        else
                            db_bolid_rec.Type = ElementType.BolidElement;
                        db_bolid_rec.IsMain = bolidElem.IsMain;
                        db_bolid_rec.Insert();
                    }
                }

                // Reached only without an exception; on any failure above, the edit grid stays
                // open and the message box shows the reason.
                grid_elements.Visibility = System.Windows.Visibility.Visible;
                grid_edit.Visibility = System.Windows.Visibility.Collapsed;
                grid_configs.IsEnabled = true;
                Refresh();
            }
            catch (Exception ex)
            {
                MyMsgBox.Show(ex.Message, "Ошибка сохранения конфигурации", MessageBoxButton.OK, icon: MessageBoxImage.Error);
            }
        }
        private void btn_edit_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Discards the edited record by dropping the binding; nothing is written to the
            // database.
            grid_edit.DataContext = null;
            grid_elements.Visibility = System.Windows.Visibility.Visible;
            grid_edit.Visibility = System.Windows.Visibility.Collapsed;
            grid_configs.IsEnabled = true;
        }

        private void btn_file_config_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".txt";
            // The filter shows only files with the default extension.
            dialog.Filter = string.Format("Конфигурация Болид ({0})|*{0}", dialog.DefaultExt);
            if (dialog.ShowDialog() == true)
            {
                tb_file_config.Text = dialog.FileName;
            }
        }
        private void btn_file_cnu_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".cnu";
            dialog.Filter = string.Format("Конфигурация C2000-ПП ({0})|*{0}", dialog.DefaultExt);
            if (dialog.ShowDialog() == true)
            {
                tb_file_cnu.Text = dialog.FileName;
            }
        }
        /// <summary>
        /// Top-level tree items, filled by configs_SelectedRecordChanged and cleared after a
        /// delete.
        /// </summary>
        private ObservableCollection<BolidTreeElement> BolidElements { get; set; }

        private void grid_edit_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every binding change, so switching records, cancelling or refreshing empties
            // the file paths and the power supply name.
            tb_file_cnu.Text = "";
            tb_file_config.Text = "";
            tb_rip12_name.Text = null;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Tag holds the device type number as text; only the power supply type is handled
            // here, filling the name from the bound record's ExtraInfo or a default name when it
            // is empty.
            var type = int.Parse((sender as RadioButton).Tag.ToString());
            if (type == (int)BolidDeviceType.PowerSupply)
            {
                var currDbConf = grid_edit.DataContext as PSDBBolidConfig;
                var extraInfo = currDbConf.ExtraInfo;
                if (string.IsNullOrEmpty(extraInfo))
                {
                    this.tb_rip12_name.Text = "РИП-12";
                }
                else
                {
                    this.tb_rip12_name.Text = extraInfo;
                }
            }
        }
    }
}
