/*
 * A settings editor that binds its XAML to a PSDBParamManager record and handles three actions. It
 * saves the active POS object. It checks a remote folder for a newer client version and, if the
 * user agrees, starts the update utility and closes the client. It switches the colour theme by
 * replacing a merged resource dictionary. Change notifications are passed on through Changed. A
 * snapshot of the working cash count taken at each notification lets Refresh log when that count
 * has changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using PSClientBase;
using SELRABEX;
using PSSDB;
using LANVETRO;
using UpdateLibrary;
using static UpdateLibrary.Enums;

namespace PSClient2.Editors
{
    /// <summary>
    /// Interaction logic for GlobalSettingsGeneral.xaml
    /// </summary>
    public partial class GlobalSettingsGeneral : UserControl, IPSDBParamEditor
    {
        /// <summary>
        /// Holds the record given through Record and also serves as DataContext, so the XAML
        /// bindings read and write this manager directly.
        /// </summary>
        PSDBParamManager f_manager;
        /// <summary>
        /// Snapshot of CashWorkCount, re-read after each change notification; Refresh compares it
        /// with the manager's current count.
        /// </summary>
        int f_cashes_work;
        /// <summary>
        /// Raised just before this handler assigns cb_themes.SelectedItem itself, so the
        /// SelectionChanged event caused by that assignment is skipped once.
        /// </summary>
        bool lock_theme;

        public string Category { get { return "Параметры"; } }


        public object Record
        {
            set
            {
                // Null is accepted and clears the bindings; any other type throws, so callers must
                // pass a PSDBParamManager or null.
                if (value == null || value is PSDBParamManager)
                {
                    f_manager = (PSDBParamManager)value;
                    DataContext = f_manager;
                }
                else
                    throw new System.InvalidCastException("Ожидалось PSDBParamManager");
            }

            get { return f_manager; }
        }

        public event EventHandler Changed;

        public GlobalSettingsGeneral()
        {
            InitializeComponent();




        }

        /// <summary>
        /// Subscribers are notified first, with this control as sender; the cash count is read
        /// afterwards from the static manager, not from f_manager.
        /// </summary>
        private void ChangedHandler(object sender, EventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
            f_cashes_work = PSClientStatic.DBParamManager.CashWorkCount;
        }

        public void Refresh()
        {
            // Logs only when the count differs, passing the old snapshot and the new value; equal
            // counts write nothing.
            if (f_cashes_work != f_manager.CashWorkCount)
                PSActivityLogger.Log(PSDBActivityActionType.Изменен_параметр_Действующие_кассы, "Администрирование", f_cashes_work, f_manager.CashWorkCount);

        }

        private void global_titler_Loaded(object sender, RoutedEventArgs e)
        {
            global_titler.ItemsSource = PSClientStatic.ClientContent.Titlers;
        }

        private void exp_pos_obj_Loaded(object sender, RoutedEventArgs e)
        {
            exp_pos_obj.DataContext = PSClientStatic.Database.ActivePOSObject;
        }

        private void btn_pos_update_Click(object sender, RoutedEventArgs e)
        {
            // Persists the POS object that exp_pos_obj was bound to when it loaded.
            PSClientStatic.Database.ActivePOSObject.InsertOrUpdate();


        }


        public void CheckValues()
        {


        }

        private void btn_Update_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var remote_dir = PSClientStatic.DBParamManager.RemoteDirectoryWithUpdates;
                // The folder is checked before anything is written to Settings or an Updater is
                // used, so a bad path stops here with an error box.
                if (string.IsNullOrEmpty(remote_dir) || !Directory.Exists(remote_dir))
                {
                    MyMsgBox.Show("Неверно указан путь к папке обновлений", "Ошибка запуска утилиты обновления", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var updater = new UpdateLibrary.Updater();

                Settings.SetRemoteDirectoryWithUpdates(remote_dir);

                var version = MainWindow.Current.ServerVersion;

                bool is_find_updates = false;
                if (version == null)
                {
                    MyMsgBox.Show("Не удалось определить версию сервера", null, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                else
                {

                    // With a local server the search runs without a server version, and the newest
                    // version found in the folder replaces the server's. Otherwise the search
                    // looks for the server's own version.
                    if (PSClientConfig.Current.ServerHost == "127.0.0.1")
                    {
                        is_find_updates = updater.FoundedActualUpdateOnRemote(null);
                        version = updater.GetActualVersionOnRemote();
                    }
                    else
                    {
                        is_find_updates = updater.FoundedActualUpdateOnRemote(version);
                    }
                }

                // Only the local branch can reach this with null, when the folder yields no
                // version.
                if (version == null)
                {
                    MyMsgBox.Show("Установлена актуальная версия или обновления не найдены", null, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                var currVersion = Assembly.GetEntryAssembly().GetName().Version;
                if (version <= currVersion)
                {
                    MyMsgBox.Show(string.Format("Установлена актуальная версия {0}. Обновление не требуется", version), null, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (!is_find_updates)
                {
                    MyMsgBox.Show(string.Format("Обновление версии {0} не найдено", version), null, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (MyMsgBox.Show($"Найдено обновление ВидеоМаркет версии {version}. Установить обновление?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                // The command line is the descriptions of StartUpdate, UpdatePath, the quoted
                // folder and UpdateVersion, followed by the version. Quoting keeps a folder path
                // with spaces as one argument.
                string arguments = EnumUtils.GetDescription(UpdateArgs.StartUpdate);
                arguments += " " + EnumUtils.GetDescription(UpdateArgs.UpdatePath); // from dir
                arguments += " \"" + remote_dir + "\""; //dir path
                arguments += " " + EnumUtils.GetDescription(UpdateArgs.UpdateVersion); // update version
                arguments += " " + version;

                var fileName = Settings.GetUpdateUtilityFileName();

                Process.Start(fileName, arguments);

                // The client exits right after starting the utility. Any exception thrown in the
                // whole sequence is shown in full instead, and the client keeps running.
                Application.Current.Shutdown();
            }
            catch (Exception exp)
            {
                MyMsgBox.Show(exp.ToString(), "Ошибка запуска утилиты обновления", MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }

        private void btn_path_dlg_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            // The dialog opens at the user's Personal folder when the box is empty, otherwise at
            // the typed path.
            var selectedPath = ""; if (string.IsNullOrEmpty(tb_path.Text))
            {
                selectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                selectedPath = tb_path.Text;
            }

            dialog.SelectedPath = selectedPath;


            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tb_path.Text = dialog.SelectedPath;
            }


        }

        private void btn_del_path_Click(object sender, RoutedEventArgs e)
        {
            tb_path.Text = "";
        }


        private void cb_themes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Consumes the flag set in the Escape branch below, so restoring the stored theme does
            // not run this logic a second time.
            if (lock_theme == true)
            {
                lock_theme = false;
                return; // вызывается только из за сброса к дефолтному значению
            }
            var selectedTag = ((sender as ComboBox)
            ?.SelectedItem as ComboBoxItem)?.Tag?.ToString();

            // With no stored theme yet, only the selection is recorded; no resource dictionary is
            // swapped in that case.
            if(!(TmpParamManager.GetParamValue(ParamType.Theme) is object dbValue))
                TmpParamManager.SetParamValue(SELRABEX.ParamType.Theme, selectedTag);
            else
            {
                var dbTheme = dbValue.ToString();

                var allThemes = cb_themes.Items.Cast<ComboBoxItem>().Select(x => x.Tag.ToString());

                // A stored theme that matches no combo item tag stops the handler, which also
                // keeps First below from failing.
                if (!allThemes.Contains(dbTheme))
                    return;

                // Текущая тема совпала с темой в БД, тогда не сохраняем ее в БД
                if (selectedTag == dbTheme)
                    return;

                // Если нажали Эскейп при выборе темы, то нужно вернуть свою 
                if (cb_themes.Text == "")
                {
                    // An empty combo text is taken as a cancelled choice. The stored theme is
                    // reselected, and the flag makes the event that this raises return at once.
                    selectedTag = dbTheme;
                    lock_theme = true;
                    cb_themes.SelectedItem = cb_themes.Items.Cast<ComboBoxItem>().First(x => x.Tag.ToString() == dbTheme);
                }
                else
                    TmpParamManager.SetParamValue(SELRABEX.ParamType.Theme, selectedTag);

                // Example: tag "Dark" gives "Themes\Dark.xaml".
                string theme = $"Themes\\{selectedTag}.xaml";

                var mergedDictionaries = Application.Current.Resources.MergedDictionaries;

                // Swaps only when no merged dictionary already has this source. The first
                // dictionary whose source starts with "Themes" is replaced at the same index, so
                // its place in the merge order is kept. If there is no such dictionary, nothing
                // changes.
                if (mergedDictionaries.All(x => !x.Source.OriginalString
                .Contains(theme)))
                {
                    var defTheme = mergedDictionaries.FirstOrDefault(x => x.Source.OriginalString
                    .StartsWith("Themes"));

                    if (defTheme != default)
                    {
                        var resource = new ResourceDictionary();
                        resource.Source = new Uri(theme, UriKind.Relative);
                        mergedDictionaries[mergedDictionaries.IndexOf(defTheme)] = resource;
                    }
                }
            }
        }
    }
}
