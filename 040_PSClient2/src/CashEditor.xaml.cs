/*
 * Edits one cash record in a WPF form bound to that record. Assigning Record fills in a missing
 * POS object and cash code, loads that POS object's cameras into the main camera list and then
 * sets the DataContext. The extra-camera list box is rebuilt from the same cameras when it loads.
 * Checking or unchecking an extra camera rewrites a comma-separated list of camera codes in a text
 * box. CheckValues trims the input and rejects an IP that another cash already uses.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using PSClientBase;
using PS3Intrf;
using PSSDB;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для CashEditor.xaml
    /// </summary>
    public partial class CashEditor : UserControl, IPSRecordEditor
    {
        /// <summary>
        /// Record being edited. It is null until Record is assigned, and again after null is
        /// assigned.
        /// </summary>
        private PSDBCash f_cash;

        public CashEditor()
        {

            InitializeComponent();
        }

        /// <summary>
        /// Реализация интерфейса IPSRecordEditor
        /// </summary>
        #region IPSRecordEditor Members

        //      DataContext этого контрола: PSDB(Cash)
        public object Record
        {
            get { return f_cash; }
            set
            {
                // Only null or a PSDBCash is accepted; anything else throws InvalidCastException.
                if (value == null || value is PSDBCash)
                {
                    f_cash = (PSDBCash)value;
                    if (f_cash == null) { DataContext = null; return; }

                    // The POS object is resolved first because the code and camera steps below
                    // both read POSObject.TypedRecord. With no reference, the first POS object in
                    // auto-sort order is taken, and First throws if there is none.
                    if (!f_cash.POSObject.HasReference)
                    {
                        f_cash.POSObject.TypedKey = f_cash.Database.POSObjects.SelectWithAutoSort().First().Code;
                    }

                    // A new cash gets one more than the highest Code among its POS object's
                    // cashes; for example, existing codes 1, 2 and 5 give 6.
                    if (f_cash.Code <= 0)
                    {
                        f_cash.Code = f_cash.POSObject.TypedRecord.Cashes.Max(i => i.Code, null) + 1;
                    }

                    // Only the cameras of the cash's own POS object are offered.
                    camera_combo.ItemsSource = f_cash.POSObject.TypedRecord.Cameras.SelectWithAutoSort();

                    DataContext = f_cash;
                }
                else throw new InvalidCastException("Ожидалось PSDBCash");
            }
        }

        public event EventHandler Changed;

        /// <summary>
        /// Re-raises the event with this control as the sender, passing the original event args on.
        /// </summary>
        private void ChangedHandler(object sender, EventArgs e)
        {
            if (Changed != null) Changed(this, e);
        }
        #endregion

        private void clear_camera_button_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the main camera choice; the extra-camera check boxes are left as they
            // are.
            camera_combo.SelectedItem = null;
        }

        public void Refresh()
        {
            // Reloads the cash by ID. No match leaves f_cash null, and more than one match makes
            // SingleOrDefault throw.
            f_cash = PSClientStatic.Database.Cashes.Select(i => i.ID == f_cash.ID).SingleOrDefault();
            PSClientStatic.ClientContent.InsertOrUpdate(f_cash);
        }

        private void clear_extra_camera_button_Click(object sender, RoutedEventArgs e)
        {
            // Each box that was checked raises Unchecked, which rebuilds the code text, so once
            // every box is cleared that text is empty.
            foreach (CheckBox checkbox in listBox.Items)
            {
                checkbox.IsChecked = false;
            }
        }

        private void select_camera_button_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the extra-camera panel between shown and collapsed.
            if (grid_extra_cameras.Visibility == Visibility.Collapsed)
            {
                grid_extra_cameras.Visibility = Visibility.Visible;
            }
            else
            {
                grid_extra_cameras.Visibility = Visibility.Collapsed;
            }
        }
        
        private void listBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Before a record is assigned there is nothing to list.
            if (f_cash == null) return;

            ListBox l_lb = sender as ListBox;

            // The list is rebuilt from scratch on each load, so boxes are not added twice.
            l_lb.Items.Clear();

            var cameras = f_cash.POSObject.TypedRecord.Cameras.SelectWithAutoSort().ToArray();
            // Extra camera codes already stored on the cash; a camera whose code is in this array
            // starts checked.
            int[] cashCams = f_cash.GetExtraCameras();

            // If the POS object has no cameras, the list is left
            // empty.
            if (cameras.Count() == 0)
            {
                return;
            }

            foreach (PSDBCamera cam in cameras)
            {
                CheckBox chb = new CheckBox
                {
                    Content = cam,
                    IsChecked = cashCams.Contains(cam.Code)
                };
                // Checked and Unchecked both go to the same handler, which rebuilds the whole code
                // list.
                chb.Checked += Chb_Checked;
                chb.Unchecked += Chb_Checked;

                l_lb.Items.Add(chb);
            }
        }

        private void Chb_Checked(object sender, RoutedEventArgs e)
        {
            string str = "";
            // Walks every box in list order; for example, checked cameras with codes 3 and 7 give
            // "3,7", and no checked box gives "". Each item must be a CheckBox, or the foreach
            // cast throws.
            foreach (CheckBox checkbox in listBox.Items)
            {
                if (checkbox.IsChecked.Value)
                {
                    if (str == "")
                    {
                        str = (checkbox.Content as PSDBCamera).Code.ToString();
                    }
                    else
                    {
                        str += string.Format(",{0}", (checkbox.Content as PSDBCamera).Code);
                    }
                }
            }
            tb_extra_cams.Text = str;
        }

        public void CheckValues()
        {
            //  ограничения
            if (!string.IsNullOrEmpty(tb_name.Text)) tb_name.Text = tb_name.Text.Trim();

            // The IP is trimmed and written back before the duplicate check, so matching uses the
            // trimmed text, while stored IPs are compared exactly as they are.
            if (!string.IsNullOrEmpty(tb_ip.Text))
            {
                string ip = tb_ip.Text = tb_ip.Text.Trim();
                PSDBCash c = PSClientStatic.Database.Cashes.SelectWithAutoSort().FirstOrDefault(i => !String.IsNullOrEmpty(i.IP) && i.IP == ip);

                // A match with the same ID is the record itself and passes; any other cash with
                // that IP makes CheckValues throw with that cash's name.
                if (c != null && c.ID != f_cash.ID)
                {
                    throw new Exception(String.Format("IP is already in use {0}", c.Name));
                }
            }
        }
    }
}
