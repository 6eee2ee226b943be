/*
 * Main window of the update tool: it shows a title with the assembly version, holds one Updater,
 * and handles three buttons. The manual-update button logs the start and asks the Updater whether
 * an installation version exists and meets the minimum. It then checks for a newer version on the
 * remote side, and if one is found it hides this window and opens UpdateWindow with the same
 * Updater. The other two buttons open the update log in Notepad or the backup folder, if they
 * exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using UpdateLibrary;
using System.IO;
using SELRABEX;
using LANVETRO;

namespace VMInstallationUpdate.Windows
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        #region //Variables

        /// <summary>
        /// Created once in the constructor and handed on to UpdateWindow, so the checks done here
        /// and the update share one instance.
        /// </summary>
        Updater updater;

        #endregion

        #region //Constructor

        /// <summary>
        /// Конструктор главного окна.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            this.Title = Settings.GetProgrammNameAndVersionForWindowsTitle();

            updater = new Updater();
        }

        #endregion

        #region //Methods

        /// <summary>
        /// Запускает обновление.
        /// </summary>
        private void RunUpdate()
        {
            ArgsObject obj = new ArgsObject();
            // Sets the static IsStartUpdate flag so that code reading ArgsObject treats this run
            // as a start update.
            obj.SetIsAutoUpdate();
            // The window is hidden, not closed, before the update window appears.
            this.Visibility = Visibility.Hidden;
            UpdateWindow window = new UpdateWindow(updater);
            window.Show();
        }

        #endregion

        #region //Events

        /// <summary>
        /// Обновить клиент.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Событие.</param>
        private void button_UpdateClient_Click(object sender, RoutedEventArgs e)
        {
            Log log = new Log();
            log.WriteLine("Запуск обновления вручную.");
            // A null version means no client or server file was found in the installation, so the
            // update stops before any remote check.
            if (updater.CurrentInstallationVersion() == null)
            {
                MyMsgBox.Show(this, "Требуется наличие в инсталляции файла клиента или сервера.", "ВидеоМаркет", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (!updater.CheckMinimumRequaredVersion())
            {
                MyMsgBox.Show(this, string.Format("Обновление возможно только начиная с версии \"{0}\".", updater.GetMinimumRequiredVersion().ToString()   ), "ВидеоМаркет", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Only the remote lookup and the launch are inside this try; the two checks above run
            // outside it.
            try
            {
                if (updater.FoundedActualUpdateOnRemote())
                {
                    log.WriteLine(string.Format("Найдено актуальное обновление: \"{0}\".", updater.GetActualVersionOnRemote().ToString()));
                    RunUpdate();
                }
                else
                {
                    log.WriteLine(string.Format("Обновление ВидеоМаркет не требуется."));
                    MyMsgBox.Show(this, "Обновление ВидеоМаркет не требуется.");
                }
            }
            catch (Exception er)
            {
                MyMsgBox.Show(this, string.Format("{0}", er), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                log.WriteLine(string.Format("Ошибка: {0}", er));
                // After an error the log is copied from the temporary location into the
                // installation, where button_OpenLog_Click looks for it.
                log.CopyLogFromTempToInstall();
            }
        }

        /// <summary>
        /// Открыть журнал обновлений.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Событие.</param>
        private void button_OpenLog_Click(object sender, RoutedEventArgs e)
        {
            // The path joins the install logs directory and the log file name with a backslash.
            string log = string.Format("{0}\\{1}", Directories.GetLogsFromInstallDirectory(), UpdateLibrary.Settings.GetLogFileName());
            if (!File.Exists(log))
            {
                MyMsgBox.Show(this, "Файл с логами отсутствует.");
                return;
            }
            // Notepad is started from a fixed System32 path with the log path as its argument.
            Process.Start(@"C:\Windows\System32\notepad.exe", log);
        }

        /// <summary>
        /// Открыть резервную копию.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Событие.</param>
        private void button_OpenBackup_Click(object sender, RoutedEventArgs e)
        {
            if (!Directories.GetBackupInInstallDirectory().Exists)
            {
                MyMsgBox.Show(this, "Резервная копия отсутствует.");
                return;
            }
            // Passes the folder path to Process.Start so the system opens the folder itself.
            Process.Start(Directories.GetBackupInInstallDirectory().FullName);
        }

        #endregion
    }
}
