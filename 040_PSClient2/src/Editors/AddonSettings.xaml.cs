/*
 * Lets the user save the server's current database configuration to a .vmdbinfo file, build and
 * save a new one, install one from a file, or reset it. Each handler works through
 * MainWindow.Current.Server. Each server call sits in a try block, so any exception is shown in an
 * error message box rather than passed up. Install and reset first ask for a Yes answer, then tell
 * the user the client must be restarted before the change applies. Record, Refresh and CheckValues
 * hold no state and do no work here.
 */
using PS3Intrf;
using TORDENO.DataModel;
using PSSDB;
using LANVETRO;
using System;
using System.Windows;
using System.Windows.Controls;
using PSClientBase;
using System.Linq.Expressions;

namespace PSClient2.Editors
{
    /// <summary>
    /// Логика взаимодействия для AddonSettings.xaml
    /// </summary>
    public partial class AddonSettings : UserControl, IPSDBParamEditor, IPSRecordEditor
    {
        public AddonSettings()
        {
            InitializeComponent();
        }

        public string Category { get { return "Конфигурация БД"; } }

        /// <summary>
        /// The getter always returns null and the setter throws away whatever it is given.
        /// </summary>
        public object Record { get { return null; } set {  } }

        public event EventHandler Changed;
        public void Refresh()
        {
        }

        private void get_current_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The server's live configuration is cast to PSDBInfo because Save is called on
                // that type; a failed cast is caught below like any other error.
                var dbi = (PSDBInfo)MainWindow.Current.Server.GetCurrentDbInfo();
                var sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.FileName = "Текущая конфигурация";
                sfd.DefaultExt = ".vmdbinfo";
                sfd.Filter = "Конфигурации БД CyviNia (.vmdbinfo)|*.vmdbinfo";
                // ShowDialog returns bool?, so only an explicit true writes the file; cancel or
                // null skips it.
                if (sfd.ShowDialog() == true)
                {
                    dbi.Save(sfd.FileName);
                }
            }
            catch (Exception exc)
            {
                MyMsgBox.Show(exc.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void create_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds a fresh configuration that includes reference names and the driver but
                // leaves out database metadata and reference codes.
                var dbi = (PSDBInfo)MainWindow.Current.Server.CreateDbInfo(include_db_meta: false, include_ref_codes: false, include_ref_names: true, include_driver: true);
                var sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.FileName = "Конфигурация";
                sfd.DefaultExt = ".vmdbinfo";
                sfd.Filter = "Конфигурации БД CyviNia (.vmdbinfo)|*.vmdbinfo";
                if (sfd.ShowDialog() == true)
                {
                    dbi.Save(sfd.FileName);
                }
            }
            catch (Exception exc)
            {
                MyMsgBox.Show(exc.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var od = new Microsoft.Win32.OpenFileDialog();
            od.DefaultExt = ".vmdbinfo";
            od.Filter = "Конфигурации БД CyviNia (.vmdbinfo)|*.vmdbinfo";
            if (od.ShowDialog() != true)
            {
                return;
            }
            // The confirmation shows only the file name, not the full path; any answer other than
            // Yes stops before the file is read.
            if (MyMsgBox.Show(String.Format("Вы уверены что хотите установить конфигурацию\n{0}?", System.IO.Path.GetFileName(od.FileName)), null, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                var dbi = PSDBInfo.Load(od.FileName);
                // InstallDbInfo takes the Storage form, so the loaded object is cast to it; a load
                // or cast failure lands in the catch below.
                MainWindow.Current.Server.InstallDbInfo((PSDBInfo.Storage)dbi);
                MyMsgBox.Show("Конфигурация успешно установлена.\nДля применения изменений необходимо перезапустить клиента CyviNia.", null, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                MyMsgBox.Show(exc.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

            // Reset is only attempted after an explicit Yes.
            if (MyMsgBox.Show("Вы уверены что хотите сбросить конфигурацию БД?", null, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }
            try
            {
                MainWindow.Current.Server.ResetDbInfo();
                MyMsgBox.Show("Конфигурация успешно сброшена.\nДля применения изменений необходимо перезапустить клиента CyviNia.", null, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                MyMsgBox.Show(exc.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void CheckValues()
        {
        }
    }
}
