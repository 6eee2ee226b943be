/*
 * Starts the update utility and picks its first window from the command line. OnStartup first
 * requires the install-directory log file check to pass, then parses the arguments, points the
 * update library at the remote update path, and dispatches to one of three modes. Each mode writes
 * to the shared Log instance and sets StartupUri to the main window or the update window, which
 * WPF opens after OnStartup returns. Error paths also copy the log to the install directory and
 * show a message box.
 */
using System;
using System.Windows;
using UpdateLibrary;

namespace VMInstallationUpdate
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Shared by every mode and error path; it is created in the constructor so it already
        /// exists when OnStartup runs.
        /// </summary>
        private Log log;

        public App()
        {
            log = new Log();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            //проверка лог файла
            if (!CheckBusyLogFileInInstallDirectory())
            {
                App.Current.Shutdown();
                // The return keeps the argument parsing and mode dispatch from running once
                // shutdown has been requested.
                return;
            }

            //проверка параметров командной строки
            if (!LoadAndCheckArgs())
                return;

            // The modes are tested in this order, so a manual update wins if several flags are
            // set. If none is set, the application is shut down.
            if (ArgsObject.IsManualUpdate)
            {
                RunManualUpdate();
                return;
            }

            if (ArgsObject.IsStartUpdate)
            {
                RunAutoUpdate();
                return;
            }

            if (ArgsObject.IsInstallUpdate)
            {
                RunInstallUpdate();
                return;
            }

            App.Current.Shutdown();
        }

        private void RunAutoUpdate()
        {
            var updater = new Updater();
            log.ClearLog();
            log.WriteLine("Запуск утилиты обновления в режиме автоматического обновления.");

            // Stays false if the remote check throws, because the catch block returns before this
            // value is read.
            bool ActualExistUpdateOnRemote = false;
            try
            {
                // The version taken from the command line is passed to the remote lookup; if the
                // lookup throws, the main window opens with an error message instead of the update
                // window.
                ActualExistUpdateOnRemote = updater.FoundedActualUpdateOnRemote(ArgsObject.UpdateVersion);
                if (ActualExistUpdateOnRemote)
                    log.WriteLine($"Найдено актуальное обновление: \"{updater.GetActualVersionOnRemote().ToString()}\".");
            }
            catch(Exception ex)
            {
                StartupUri = new Uri("Windows/MainWindow.xaml", UriKind.Relative);
                log.WriteLine($"Невозможно получить информацию об обновлении.{ex}");
                log.CopyLogFromTempToInstall(); //обновление лог файла в директории установки
                MessageBox.Show($"Невозможно получить информацию об обновлении. {ex}", "Ошибка");
                return;
            }

            if (ActualExistUpdateOnRemote)
            {
                StartupUri = new Uri("Windows/UpdateWindow.xaml", UriKind.Relative);
            }
            else
            {
                StartupUri = new Uri("Windows/MainWindow.xaml", UriKind.Relative);

                // A null result means the installed client version could not be found, and that
                // case gets its own log line and message.
                Version currentVersion = updater.CurrentInstallationVersion();
                if (currentVersion != null)
                {
                    log.WriteLine($"Обновление ВидеоМаркет не требуется. Текущая версия \"{currentVersion}\".");
                    MessageBox.Show($"Обновление ВидеоМаркет не требуется. Текущая версия \"{currentVersion}\".", "Обновление ВидеоМаркет");

                }
                else
                {
                     log.WriteLine("Невозможно узнать установленную версию клиентского приложения.");
                    MessageBox.Show("Невозможно узнать установленную версию клиентского приложения.", "Обновление ВидеоМаркет");
                }
            }
        }

        private void RunManualUpdate()
        {
            log.ClearLog();
            log.WriteLine("Запуск утилиты обновления для ручного обновления.");
            StartupUri = new Uri("Windows/MainWindow.xaml", UriKind.Relative);
        }

        private void RunInstallUpdate()
        {
            // Unlike the other two modes, the log is not cleared here, so lines already in the log
            // are kept and this run adds to them.
            log.WriteLine("Запуск обновлённой утилиты обновления.");
            StartupUri = new Uri("Windows/UpdateWindow.xaml", UriKind.Relative);
        }

        private bool LoadAndCheckArgs()
        {
            try
            {
                ArgsObject arg = new ArgsObject();
                string[] args = Environment.GetCommandLineArgs();
                arg.Parse(args);
                // Runs only after Parse has succeeded; an exception from either call is handled by
                // the catch block below.
                UpdateLibrary.Settings.SetRemoteDirectoryWithUpdates(ArgsObject.UpdatePath);
                return true;
            }
            catch (Exception ex)
            {
                // The main window is chosen and false is returned, so OnStartup stops without
                // calling Shutdown and this window still opens.
                StartupUri = new Uri("Windows/MainWindow.xaml", UriKind.Relative);
                log.ClearLog();
                log.WriteLine($"Ошибка в аргументах командной строки. {ex}");
                log.CopyLogFromTempToInstall(); //обновление лог файла в директории установки
                MessageBox.Show($"{ex}", "Ошибка в аргументах командной строки.");
                return false;
            }
        }

        public static bool CheckBusyLogFileInInstallDirectory()
        {
            // The path is built from the install directory, the log directory name and the log
            // file name, joined with backslashes.
            string installLogFile = $"{Directories.GetInstallDirectory()}\\{UpdateLibrary.Settings.GetLogDirectoryName()}\\{UpdateLibrary.Settings.GetLogFileName()}";

            // A false result from CheckBusy shows the request to close the log file and stops
            // startup; a true result lets OnStartup continue.
            bool busyFile = new FileUtil().CheckBusy(installLogFile);
            if (!busyFile)
            {
                MessageBox.Show("Закройте лог файл и запустите утилиту обновления заново.", "Ошибка.");
            }
            return busyFile;
        }
    }
}
