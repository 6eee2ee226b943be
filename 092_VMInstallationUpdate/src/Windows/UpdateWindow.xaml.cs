/*
 * Runs a two-stage application update from a WPF window, driven by events from an Updater, and
 * shuts the application down when a stage ends. In start mode the window clears temp folders,
 * stops the local server, downloads the update and launches the newer update utility from the temp
 * directory with install arguments. In install mode it checks whether the update is possible,
 * makes a backup, updates installation files, syncs configuration and finishes installation. Each
 * phase attaches its own Ended, ErrorCached and sometimes FileProcessed handlers, and both outcome
 * handlers detach that same set before going on, so the shared ErrorCached event only reaches the
 * current phase. The currentPhase field decides which step label SetUI highlights and how EndWork
 * winds down, while isWorkEnding stops later steps and turns off the close prompt once shutdown
 * has begun.
 */
namespace VMInstallationUpdate.Windows
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using SELRABEX;
    using LANVETRO;
    using UpdateLibrary;

    /// <summary>
    /// Логика взаимодействия для UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        /// <summary>
        /// Phase the window is in. It is set before each SetUI call and is read by EndWork to
        /// choose how to wind down, so it must be updated before either is called for a new step.
        /// </summary>
        private UpdatePhase currentPhase;

        /// <summary>
        /// Log written on failures and on user cancellation; every EndWork path copies it from temp
        /// into the installation before shutdown.
        /// </summary>
        private Log log;

        /// <summary>
        /// The single Updater whose async operations and events drive every phase; all handlers
        /// attach to and detach from this instance.
        /// </summary>
        private Updater updater;

        /// <summary>
        /// Files reported so far in the current copying phase; it is reset to zero whenever a new
        /// phase with a progress bar starts, so the percentage restarts from zero.
        /// </summary>
        private int counterFilesProcessed;

        /// <summary>
        /// Foreground read from the title text in the constructor; SetUI uses it to reset every
        /// step label before highlighting one.
        /// </summary>
        private Brush defaultBrush;

        /// <summary>
        /// Font size read from the download step label; SetUI uses it as the base size, and the
        /// highlighted label gets this plus 2.
        /// </summary>
        private double defaulFontSize;

        /// <summary>
        /// Set once shutdown has begun, by EndWork or after launching the newer utility; it makes
        /// Window_Closing skip its prompt and stops OnSyncSettingEnded from running further steps.
        /// </summary>
        private bool isWorkEnding;

        /// <summary>
        ///  Фаза выполнения обновления.
        /// </summary>
        private enum UpdatePhase
        {
            /// <summary>
            ///  Предварительная подготовка.
            /// </summary>
            [Description("Предварительная подготовка")]
            PreliminaryPreparation,

            /// <summary>
            ///  Остановка локального сервера.
            /// </summary>
            [Description("Остановка локального сервера")]
            StopingLocalServer,

            /// <summary>
            ///  Загрузка обновления.
            /// </summary>
            [Description("Загрузка обновления")]
            DownloadingUpdate,

            /// <summary>
            ///  Запуск утилиты обновления.
            /// </summary>
            [Description("Запуск новой утилиты обновления")]
            RunNewestUpdateUtility,

            /// <summary>
            /// Проверка возможности обновления.
            /// </summary>
            [Description("Проверка возможности обновления")]
            CheckOpportunityUpdate,

            /// <summary>
            /// Создание резервной копии.
            /// </summary>
            [Description("Создание резервной копии")]
            CreatingBackup,

            /// <summary>
            /// Обновление файлов.
            /// </summary>
            [Description("Обновление файлов")]
            UpdatingFiles,

            /// <summary>
            /// Синхронизация конфигурационных файлов.
            /// </summary>
            [Description("Синхронизация конфигурационных файлов")]
            SyncConfigFiles,

            /// <summary>
            /// Завершение инсталляции.
            /// </summary>
            [Description("Завершение инсталляции")]
            EndInstallation,

            /// <summary>
            ///  Обновление успешно завершено.
            /// </summary>
            [Description("Обновление успешно завершено")]
            UpdateSuccessEnded
        }

        /// <summary>
        /// Инициализирует новый объект типа <see cref="UpdateWindow"/> используя состояние по умолчанию.
        /// </summary>
        public UpdateWindow()
            : this(new Updater())
        {
        }

        /// <summary>
        /// Инициализирует новый объект типа <see cref="UpdateWindow"/> используя заданного updater.
        /// </summary>
        /// <param name="updater">
        /// Объект для обновления приложения.
        /// </param>
        public UpdateWindow(Updater updater)
        {
            // The controls must exist before the Dispatcher calls below read and write them.
            this.InitializeComponent();
            this.log = new Log();
            // A null argument falls back to a fresh Updater, so this.updater is never null after
            // construction.
            if (updater != null)
            {
                this.updater = updater;
            }
            else
            {
                this.updater = new Updater();
            }

            this.Title = VMInstallationUpdate.Settings.GetProgrammNameAndVersionForWindowsTitle();
            // These Invoke calls are made on the window's own thread, so each one finishes before
            // the constructor goes on; the default brush and font size are therefore captured
            // before SetUI first changes any label.
            this.Dispatcher.Invoke(() => { this.label_ProcessedFileName.Content = string.Empty; });
            this.Dispatcher.Invoke(() => { this.defaultBrush = this.text_Title.Foreground; });
            this.Dispatcher.Invoke(() => { this.defaulFontSize = this.text_Download.FontSize; });
            // The null-conditional access assigns null instead of throwing when no remote
            // directory is found for ArgsObject.UpdateVersion.
            this.Dispatcher.Invoke(() => { this.text_DirectoryUpdate.Text = this.updater.GetActualUpdateDirectoryOnRemote(ArgsObject.UpdateVersion)?.FullName; });
            this.Dispatcher.Invoke(() => { this.text_DirectoryInstallation.Text = Directories.GetInstallDirectory()?.FullName; });
            this.counterFilesProcessed = 0;
        }

        /// <summary>
        /// Вызывается в момент загрузки окна.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The run mode comes from command-line state. IsStartUpdate runs the start chain (stop
            // server, download, launch utility) and IsInstallUpdate runs the install chain; if
            // both are set IsStartUpdate wins, and with neither flag the window starts no work.
            if (ArgsObject.IsStartUpdate)
            {
                // PreliminaryPreparation is set first, so any failure before the server is stopped
                // ends through EndWork without trying to restart the server.
                this.currentPhase = UpdatePhase.PreliminaryPreparation;
                try
                {
                    // If the remote update directory is rejected, the exception text is shown and
                    // the method returns; no handler is attached and EndWork is not called, so the
                    // window stays open.
                    this.updater.CheckCorrectRemoteDiretoryWithUpdates();
                }
                catch (Exception exception)
                {
                    MyMsgBox.Show(this, $"{exception} ", "Ошибка");
                    return;
                }

                // чистим пути в темп
                if (!this.DeleteTempDirectories())
                {
                    // The phase is still PreliminaryPreparation here, so EndWork only copies the
                    // log and shuts down.
                    this.EndWork();
                    return;
                }

                // The phase and UI change first. Then both handlers for this phase are attached
                // before StopLocalServerAsync starts, so the call cannot complete or fail before a
                // handler is listening.
                this.currentPhase = UpdatePhase.StopingLocalServer;
                this.SetUI();

                // set events handlers
                this.updater.StopServerEnded += this.OnStopServerEnded;
                // ErrorCached is shared by all phases, so each phase attaches its own error
                // handler and removes it again in both outcomes.
                this.updater.ErrorCached += this.OnStopServerErrorCached;

                // останавливаем локальную версию сервера
                this.updater.StopLocalServerAsync();
            }
            else if (ArgsObject.IsInstallUpdate)
            {
                // Install mode starts directly at the check phase; stopping the server and
                // downloading belong to the start run.
                this.currentPhase = UpdatePhase.CheckOpportunityUpdate;
                this.SetUI();

                // set events handlers
                this.updater.CheckOpportunityUpdateEnded += this.OnCheckOpportunityUpdateEnded;
                this.updater.ErrorCached += this.OnCheckOpportunityUpdateErrorCached;

                this.updater.CheckOpportunityUpdateAsync();
            }
        }

        /// <summary>
        /// Вызывается после остановки сервера.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnStopServerEnded(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.StopServerEnded -= this.OnStopServerEnded;
            this.updater.ErrorCached -= this.OnStopServerErrorCached;

            // The stop-phase handlers are already detached, so a later ErrorCached from the
            // download reaches only OnDownloadErrorCached.
            this.currentPhase = UpdatePhase.DownloadingUpdate;
            this.SetUI();

            // set events handlers
            this.updater.DownloadUpdateEnded += this.OnDownloadUpdateEnded;
            this.updater.ErrorCached += this.OnDownloadErrorCached;
            // FileProcessed feeds OnFileProcessed, which moves the progress bar;
            // counterFilesProcessed was last set to zero in the constructor.
            this.updater.FileProcessed += this.OnFileProcessed;

            // скачиваем обновление
            this.updater.DownloadUpdateAsync();
        }

        /// <summary>
        /// Вызывется при ошибке остановки сервера.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnStopServerErrorCached(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.StopServerEnded -= this.OnStopServerEnded;
            this.updater.ErrorCached -= this.OnStopServerErrorCached;

            // Cancel is hidden because this phase is already ending; Invoke then blocks until the
            // error box is dismissed, and only after that does EndWork run.
            this.Dispatcher.BeginInvoke(new Action(() => this.button_Cancel.Visibility = Visibility.Hidden));

            this.Dispatcher.Invoke(() =>
            {
                MyMsgBox.Show(this, $"{e.Exception}", "Ошибка");
            });

            // currentPhase is still StopingLocalServer, so EndWork tries to start the local server
            // again, copies the log and shuts down.
            this.EndWork();
        }

        /// <summary>
        /// Вызывается после обработки загруки обновлений.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnDownloadUpdateEnded(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.DownloadUpdateEnded -= this.OnDownloadUpdateEnded;
            this.updater.ErrorCached -= this.OnDownloadErrorCached;
            this.updater.FileProcessed -= this.OnFileProcessed;

            // The file name label is cleared asynchronously; RunNewestUpdateUtility then runs
            // while currentPhase is still DownloadingUpdate.
            this.Dispatcher.BeginInvoke(new Action(() => this.label_FileName.Content = string.Empty));

            this.RunNewestUpdateUtility();
        }

        /// <summary>
        /// Вызывается при ошибкеа в процессе скачивания обновления.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnDownloadErrorCached(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.DownloadUpdateEnded -= this.OnDownloadUpdateEnded;
            this.updater.ErrorCached -= this.OnDownloadErrorCached;
            this.updater.FileProcessed -= this.OnFileProcessed;

            this.Dispatcher.BeginInvoke(new Action(() => this.label_FileName.Content = string.Empty));
            this.Dispatcher.BeginInvoke(new Action(() => this.button_Cancel.Visibility = Visibility.Hidden));

            this.Dispatcher.Invoke(() =>
            {
                // e?.Exception keeps the message buildable even if the event arrives without
                // arguments.
                MyMsgBox.Show(this, $"Ошибка скачивания обновления. {e?.Exception}", "Ошибка");
            });

            // The phase is DownloadingUpdate, so EndWork restarts the server, copies the log and
            // shuts down.
            this.EndWork();
        }

        /// <summary>
        /// Вызывается после обработки проверки возможности обновления.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnCheckOpportunityUpdateEnded(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.CheckOpportunityUpdateEnded -= this.OnCheckOpportunityUpdateEnded;
            this.updater.ErrorCached -= this.OnCheckOpportunityUpdateErrorCached;

            // Invoke, unlike BeginInvoke, clears the label before this handler goes on to start
            // the backup phase.
            this.Dispatcher.Invoke(() => this.label_FileName.Content = string.Empty);
            this.currentPhase = UpdatePhase.CreatingBackup;
            this.SetUI();
            this.Dispatcher.BeginInvoke(new Action(() => this.progressBar_FilesCopied.Value = 0));
            // The counter and the progress bar are reset together, so the backup percentage starts
            // from zero for this phase.
            this.counterFilesProcessed = 0;

            // set events handlers
            this.updater.CreateBackupEnded += this.OnCreateBackupEnded;
            this.updater.ErrorCached += this.OnCreateBackupErrorCached;
            this.updater.FileProcessed += this.OnFileProcessed;

            // создаем резервную копию
            this.updater.CreateBackupAsync();
        }

        /// <summary>
        /// Вызывается при ошибке проверки возможности обновления.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnCheckOpportunityUpdateErrorCached(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.CheckOpportunityUpdateEnded -= this.OnCheckOpportunityUpdateEnded;
            this.updater.ErrorCached -= this.OnCheckOpportunityUpdateErrorCached;

            this.Dispatcher.BeginInvoke(new Action(() => this.label_FileName.Content = string.Empty));
            this.Dispatcher.BeginInvoke(new Action(() => this.button_Cancel.Visibility = Visibility.Hidden));
            // The bar is set to 100 before the error box appears.
            this.Dispatcher.BeginInvoke(new Action(() => this.progressBar_FilesCopied.Value = 100));

            this.Dispatcher.Invoke(() =>
            {
                MyMsgBox.Show(this, $"Ошибка проверки возможности обновления. {e?.Exception}", "Ошибка");
            });

            // The phase is CheckOpportunityUpdate, so EndWork uses StartServerSaveLogEndWork and
            // does not call updater.CancelUpdate.
            this.EndWork();
        }

        /// <summary>
        /// Вызывается после обработки создания резервной копии.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnCreateBackupEnded(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.CreateBackupEnded -= this.OnCreateBackupEnded;
            this.updater.ErrorCached -= this.OnCreateBackupErrorCached;
            this.updater.FileProcessed -= this.OnFileProcessed;

            this.Dispatcher.BeginInvoke(new Action(() => this.label_FileName.Content = string.Empty));
            // From here on the phase is UpdatingFiles, which EndWork treats as needing
            // updater.CancelUpdate if anything later fails or is cancelled.
            this.currentPhase = UpdatePhase.UpdatingFiles;
            this.SetUI();
            this.Dispatcher.BeginInvoke(new Action(() => this.progressBar_FilesCopied.Value = 0));
            // The counter is reset with the bar so the file-update percentage starts again from
            // zero instead of going on from the backup count.
            this.counterFilesProcessed = 0;

            // set events handlers
            this.updater.UpdateFilesInInstallitionEnded += this.OnUpdateFilesInInstallitionEnded;
            this.updater.ErrorCached += this.OnUpdateFilesInInstallitionErrorCached;
            this.updater.FileProcessed += this.OnFileProcessed;

            // обновляем файлы в инсталляции
            this.updater.UpdateFilesInInstallationAsync();
        }

        /// <summary>
        /// Вызывается при ошибке создания резервной копии.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnCreateBackupErrorCached(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.CreateBackupEnded -= this.OnCreateBackupEnded;
            this.updater.ErrorCached -= this.OnCreateBackupErrorCached;
            this.updater.FileProcessed -= this.OnFileProcessed;

            this.Dispatcher.BeginInvoke(new Action(() => this.label_FileName.Content = string.Empty));
            this.Dispatcher.BeginInvoke(new Action(() => this.button_Cancel.Visibility = Visibility.Hidden));

            this.Dispatcher.Invoke(() =>
            {
                MyMsgBox.Show(this, $"Ошибка создания резервной копии. {e?.Exception}", "Ошибка");
            });

            // CreatingBackup still ends through StartServerSaveLogEndWork; CancelUpdate is used
            // only from UpdatingFiles onward.
            this.EndWork();
        }

        /// <summary>
        /// Вызывается после обработки обновления файлов в инсталляции.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnUpdateFilesInInstallitionEnded(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.ErrorCached -= this.OnUpdateFilesInInstallitionErrorCached;
            this.updater.UpdateFilesInInstallitionEnded -= this.OnUpdateFilesInInstallitionEnded;
            this.updater.FileProcessed -= this.OnFileProcessed;

            // SyncConfigFiles does not attach FileProcessed, so the bar stays at the zero set here
            // until the end step sets it to 100.
            this.Dispatcher.BeginInvoke(new Action(() => this.progressBar_FilesCopied.Value = 0));
            this.Dispatcher.BeginInvoke(new Action(() => this.label_FileName.Content = string.Empty));
            this.currentPhase = UpdatePhase.SyncConfigFiles;
            this.SetUI();

            // set events handlers
            this.updater.SyncSettingEnded += this.OnSyncSettingEnded;
            this.updater.ErrorCached += this.OnSyncSettingsErrorCached;

            // синхронизируем файлы конфигурации
            this.updater.UpdateSettingsAsync();
        }

        /// <summary>
        /// Вызывается при ошибке обновления файлов в инсталляции.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnUpdateFilesInInstallitionErrorCached(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.ErrorCached -= this.OnUpdateFilesInInstallitionErrorCached;
            this.updater.UpdateFilesInInstallitionEnded -= this.OnUpdateFilesInInstallitionEnded;
            this.updater.FileProcessed -= this.OnFileProcessed;

            this.Dispatcher.BeginInvoke(new Action(() => this.label_FileName.Content = string.Empty));
            this.Dispatcher.Invoke(() =>
            {
                MyMsgBox.Show(this, $"Ошибка обновления файлов в инсталляции. {e?.Exception}", "Ошибка");
            });

            // SetUICancelUpdate swaps the step list for the cancel title before EndWork. For
            // UpdatingFiles, EndWork calls updater.CancelUpdate, restarts the server only if that
            // did not throw, copies the log and shuts down.
            this.SetUICancelUpdate();
            this.EndWork();
        }

        /// <summary>
        /// Вызывается после окончания синхронизации конфигурационных файлов.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnSyncSettingEnded(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.SyncSettingEnded -= this.OnSyncSettingEnded;
            this.updater.ErrorCached -= this.OnSyncSettingsErrorCached;

            // SetUI hides the Cancel button for EndInstallation. The steps below are called
            // directly, not through Async methods and Ended events, and one error handler covers
            // all of them.
            this.currentPhase = UpdatePhase.EndInstallation;
            this.SetUI();

            // set events handlers
            this.updater.ErrorCached += this.OnEndInstallationErrorCached;

            // копируем из темп в инсталляцию служебные файлы
            this.updater.CopyBackupFromTempToInstallDirectory();
            // isWorkEnding is checked after each step. If an ErrorCached raised during a step has
            // already reached OnEndInstallationErrorCached, its EndWork has set the flag, and the
            // remaining steps are skipped because cancellation and shutdown are under way.
            if (this.isWorkEnding)
            {
                return;
            }

            // запускаем утилиту создания таблиц.
            this.updater.RunDBCreator();
            if (this.isWorkEnding)
            {
                return;
            }

            // запускаем локальную версию сервера
            this.StartLocalServer();
            // StartLocalServer reports its own exceptions through the log and a message box, not
            // through ErrorCached, so this check only stops here if the flag was set in some other
            // way.
            if (this.isWorkEnding)
            {
                return;
            }

            // сохраняем лог в инсталляции
            this.updater.SaveLog();
            if (this.isWorkEnding)
            {
                return;
            }

            // снимаем обработку событий
            this.updater.ErrorCached -= this.OnEndInstallationErrorCached;
            // The end-phase error handler is removed and the bar filled only after every step has
            // passed.
            this.Dispatcher.BeginInvoke(new Action(() => this.progressBar_FilesCopied.Value = 100));

            // UpdateSuccessEnded makes EndWork show the success message before shutdown, and makes
            // Window_Closing skip its prompt.
            this.currentPhase = UpdatePhase.UpdateSuccessEnded;
            this.EndWork();
        }

        /// <summary>
        /// Вызывается при ошибке синхронизации конфигурационных файлов.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnSyncSettingsErrorCached(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.SyncSettingEnded -= this.OnSyncSettingEnded;
            this.updater.ErrorCached -= this.OnSyncSettingsErrorCached;

            this.Dispatcher.BeginInvoke(new Action(() => this.label_FileName.Content = string.Empty));
            this.Dispatcher.Invoke(() =>
            {
                MyMsgBox.Show(this, $"Ошибка синхронизации настроек. {e?.Exception}", "Ошибка");
            });

            // The phase is SyncConfigFiles, so EndWork takes the CancelUpdate path.
            this.SetUICancelUpdate();
            this.EndWork();
        }

        /// <summary>
        /// Вызывается при ошибке завершения инсталляции.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnEndInstallationErrorCached(object sender, UpdaterEventArgs e)
        {
            // снимаем обработку событий
            this.updater.ErrorCached -= this.OnEndInstallationErrorCached;

            // The phase is EndInstallation at this point, so the shutdown that follows also goes
            // through CancelUpdate.
            this.Dispatcher.BeginInvoke(new Action(() => this.progressBar_FilesCopied.Value = 100));
            this.Dispatcher.Invoke(() =>
            {
                MyMsgBox.Show(this, $"Ошибка завершении инсталляции. {e?.Exception}", "Ошибка");
            });

            this.SetUICancelUpdate();
            this.EndWork();
        }

        /// <summary>
        /// Очищает временные директории.
        /// </summary>
        /// <returns> Возвращает true если успешно </returns>
        private bool DeleteTempDirectories()
        {
            try
            {
                // Any exception from clearing the temp directories is logged, shown, and turned
                // into a false result, so Window_Loaded can end the run instead of letting the
                // exception escape.
                Directories.DeleteAllTempDirectories();
            }
            catch (Exception exception)
            {
                this.log.WriteLine($"Невозможно очистить временные папки. {exception}");
                this.Dispatcher.Invoke(() =>
                {
                    MyMsgBox.Show(this, $"Невозможно очистить временные папки. {exception}", "Ошибка");
                });

                return false;
            }

            return true;
        }

        /// <summary>
        /// Запускает локальный сервер.
        /// </summary>
        /// <returns> Возвращает true если успешно </returns>
        private bool StartLocalServer()
        {
            // The server is started only when its executable exists at the install directory
            // joined to the server file name with a backslash.
            string installLocation = Directories.GetInstallDirectory().FullName;
            string serverFileName = Settings.GetServerName();

            // only if file exist
            if (File.Exists($@"{installLocation}\{serverFileName}"))
            {
                try
                {
                    // The updater's own result is returned; an exception is logged and shown, and
                    // gives false.
                    return this.updater.StartLocalServer();
                }
                catch (Exception exception)
                {
                    this.log.WriteLine($"Не получилось запустить службу \"ВидеоМаркет сервер\". {exception}");
                    this.Dispatcher.Invoke(() =>
                    {
                        MyMsgBox.Show(this, $"Не получилось запустить службу \"ВидеоМаркет сервер\".\n{exception}");
                    });

                    return false;
                }
            }

            // A missing server file counts as success, since there is nothing to start.
            return true;
        }

        /// <summary>
        /// Отменяет обновление, запускает сервер, сохраняет лог и завершает работу программы.
        /// </summary>
        private void CancelUpdateStartServerSaveLogEndWork()
        {
            // successCancelUpdate controls the server restart: the server is started only when
            // CancelUpdate returned without throwing.
            bool successCancelUpdate = false;
            try
            {
                this.updater.CancelUpdate();
                successCancelUpdate = true;
            }
            catch (Exception exception)
            {
                successCancelUpdate = false;
                this.log.WriteLine($"Ошибка отмены инсталляции. {exception}");
                this.Dispatcher.Invoke(() =>
                {
                    MyMsgBox.Show(this, $"Ошибка отмены инсталляции. {exception}");
                });
            }

            if (successCancelUpdate)
            {
                this.StartLocalServer();
            }

            // The log is copied and the application shut down whether or not the cancel succeeded.
            this.log.CopyLogFromTempToInstall();
            this.Dispatcher.Invoke(() => Application.Current.Shutdown());
        }

        /// <summary>
        /// Запускает сервер, сохраняет лог и завершает работу программы.
        /// </summary>
        private void StartServerSaveLogEndWork()
        {
            // EndWork uses this for the phases from StopingLocalServer to CreatingBackup and after
            // a failed utility launch: no CancelUpdate call, only a server start attempt, a log
            // copy and shutdown.
            this.StartLocalServer();
            this.log.CopyLogFromTempToInstall();
            this.Dispatcher.Invoke(() => Application.Current.Shutdown());
        }

        /// <summary>
        /// Устанавливает корректное завершение программы в зависимости от фаз выполнения.
        /// </summary>
        private void EndWork()
        {
            // The flag is set before any branch, so Window_Closing returns early and
            // OnSyncSettingEnded stops, even while a branch below is still showing a message box.
            this.isWorkEnding = true;
            // Every UpdatePhase value has a case here; a new value would need one too, or EndWork
            // would only set isWorkEnding and leave the application running.
            switch (this.currentPhase)
            {
                // запускаем локальную версию сервера, сохраняем лог, завершаем работу программы
                case UpdatePhase.PreliminaryPreparation:
                    // The server has not been stopped yet in this phase, so only the log is copied
                    // before shutdown.
                    this.log.CopyLogFromTempToInstall();
                    this.Dispatcher.Invoke(() => Application.Current.Shutdown());
                    break;
                case UpdatePhase.StopingLocalServer:
                    this.StartServerSaveLogEndWork();
                    break;
                case UpdatePhase.DownloadingUpdate:
                    this.StartServerSaveLogEndWork();
                    break;
                // After the newer updater fails to start, this process restarts the server,
                // saves the log and shuts down.
                case UpdatePhase.RunNewestUpdateUtility:
                    this.StartServerSaveLogEndWork();
                    break;
                case UpdatePhase.CheckOpportunityUpdate:
                    this.StartServerSaveLogEndWork();
                    break;
                case UpdatePhase.CreatingBackup:
                    this.StartServerSaveLogEndWork();
                    break;
                case UpdatePhase.UpdatingFiles:
                // From UpdatingFiles on, file updating has already started, so these phases go
                // through updater.CancelUpdate before the server is restarted.
                case UpdatePhase.SyncConfigFiles:
                case UpdatePhase.EndInstallation:
                    this.CancelUpdateStartServerSaveLogEndWork();
                    break;

                // сохраняем лог, завершаем работу программы
                case UpdatePhase.UpdateSuccessEnded:
                    // On success the log is copied first, then a blocking success message is
                    // shown, and shutdown happens once it is dismissed.
                    this.log.CopyLogFromTempToInstall();
                    this.Dispatcher.Invoke(() => { MyMsgBox.Show(this, "Обновление успешно завершено.", "ВидеоМаркет"); });

                    this.Dispatcher.Invoke(
                        () =>
                        {
                            Application.Current.Shutdown();
                        });
                    break;
            }
        }

        /// <summary>
        /// Настраивает пользовательский интерфейс.
        /// </summary>
        private void SetUI()
        {
            // All step labels are reset to the captured defaults before one is highlighted, so the
            // +2 size never adds up: with a default of 14 the current step shows at 16 and goes
            // back to 14 when the phase moves on.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.text_StopingServer.Foreground = this.defaultBrush;
                this.text_Download.Foreground = this.defaultBrush;
                this.text_CheckOpportunityUpdate.Foreground = this.defaultBrush;
                this.text_CreateBackup.Foreground = this.defaultBrush;
                this.text_UpdateFiles.Foreground = this.defaultBrush;
                this.text_SyncConfigFiles.Foreground = this.defaultBrush;
                this.text_EndInstallation.Foreground = this.defaultBrush;

                this.text_StopingServer.FontSize = this.defaulFontSize;
                this.text_Download.FontSize = this.defaulFontSize;
                this.text_CheckOpportunityUpdate.FontSize = this.defaulFontSize;
                this.text_CreateBackup.FontSize = this.defaulFontSize;
                this.text_UpdateFiles.FontSize = this.defaulFontSize;
                this.text_SyncConfigFiles.FontSize = this.defaulFontSize;
                this.text_EndInstallation.FontSize = this.defaulFontSize;

                // PreliminaryPreparation, RunNewestUpdateUtility and UpdateSuccessEnded have no
                // case, so no label is highlighted for them.
                switch (this.currentPhase)
                {
                    case UpdatePhase.StopingLocalServer:
                        this.label_ProcessedFileName.Content = string.Empty;
                        this.text_StopingServer.Foreground = Brushes.LightBlue;
                        this.text_StopingServer.FontSize += 2;
                        break;
                    case UpdatePhase.DownloadingUpdate:
                        this.text_Download.Foreground = Brushes.LightBlue;
                        this.text_Download.FontSize += 2;
                        break;
                    case UpdatePhase.CheckOpportunityUpdate:
                        this.text_CheckOpportunityUpdate.Foreground = Brushes.LightBlue;
                        this.text_CheckOpportunityUpdate.FontSize += 2;
                        break;
                    case UpdatePhase.CreatingBackup:
                        this.text_CreateBackup.Foreground = Brushes.LightBlue;
                        this.text_CreateBackup.FontSize += 2;
                        break;
                    case UpdatePhase.UpdatingFiles:
                        this.text_UpdateFiles.Foreground = Brushes.LightBlue;
                        this.text_UpdateFiles.FontSize += 2;
                        break;
                    case UpdatePhase.SyncConfigFiles:
                        this.text_SyncConfigFiles.Foreground = Brushes.LightBlue;
                        this.text_SyncConfigFiles.FontSize += 2;
                        break;
                    case UpdatePhase.EndInstallation:
                        this.text_EndInstallation.Foreground = Brushes.LightBlue;
                        this.text_EndInstallation.FontSize += 2;
                        // Cancel is hidden from the last phase on, so it cannot be used during the
                        // end-installation steps.
                        this.button_Cancel.Visibility = Visibility.Hidden;
                        break;
                }
            }));
        }

        /// <summary>
        /// Устанавливает UI в случае отмены обновления.
        /// </summary>
        private void SetUICancelUpdate()
        {
            // Each change is queued separately with BeginInvoke, so this returns at once and the
            // UI updates when the dispatcher runs them; the step list and the progress bar are
            // hidden, and only the cancel title remains.
            this.Dispatcher.BeginInvoke(new Action(() => this.text_Title.Text = "Отмена инсталляции"));
            this.Dispatcher.BeginInvoke(new Action(() => this.button_Cancel.Visibility = Visibility.Hidden));
            this.Dispatcher.BeginInvoke(new Action(() => this.text_StopingServer.Visibility = Visibility.Hidden));
            this.Dispatcher.BeginInvoke(new Action(() => this.text_Download.Visibility = Visibility.Hidden));
            this.Dispatcher.BeginInvoke(new Action(() => this.text_CheckOpportunityUpdate.Visibility = Visibility.Hidden));
            this.Dispatcher.BeginInvoke(new Action(() => this.text_CreateBackup.Visibility = Visibility.Hidden));
            this.Dispatcher.BeginInvoke(new Action(() => this.text_UpdateFiles.Visibility = Visibility.Hidden));
            this.Dispatcher.BeginInvoke(new Action(() => this.text_SyncConfigFiles.Visibility = Visibility.Hidden));
            this.Dispatcher.BeginInvoke(new Action(() => this.text_EndInstallation.Visibility = Visibility.Hidden));
            this.Dispatcher.BeginInvoke(new Action(() => this.progressBar_FilesCopied.Visibility = Visibility.Hidden));
        }

        /// <summary>
        /// Запускает утилиту обновления.
        /// </summary>
        private void RunNewestUpdateUtility()
        {
            // Запускаем утилиту обновления.
            string portArguments = $@"{SELRABEX.EnumUtils.GetDescription(Enums.UpdateArgs.InstallPath)}";
            // The arguments come out in this order: the InstallPath switch, the quoted current
            // directory, the InstallUpdate switch, the UpdatePath switch, the quoted remote update
            // directory, the UpdateVersion switch and ArgsObject.UpdateVersion. Each switch text
            // is the enum value's Description, and the quotes keep paths with spaces as one
            // argument.
            portArguments += $" \"{Directory.GetCurrentDirectory()}\"";
            portArguments += $" {SELRABEX.EnumUtils.GetDescription(Enums.UpdateArgs.InstallUpdate)}";
            portArguments += $" {SELRABEX.EnumUtils.GetDescription(Enums.UpdateArgs.UpdatePath)}";
            portArguments += $" \"{Settings.GetRemoteDirectoryWithUpdates()}\"";
            portArguments += $" {SELRABEX.EnumUtils.GetDescription(Enums.UpdateArgs.UpdateVersion)}";
            portArguments += $" {ArgsObject.UpdateVersion}";

            try
            {
                // The newer utility is started from the temp directory. On success this process
                // marks itself as ending and shuts down without restarting the server.
                Process.Start($@"{Directories.GetUpdateUtilityInTempDirectory()}\{Settings.GetUpdateUtilityFileName()}", portArguments);
                this.isWorkEnding = true;
                this.Dispatcher.Invoke(() => Application.Current.Shutdown());
            }
            catch (Exception exception)
            {
                this.log.WriteLine($"Ошибка запуска утилиты обновления.\n{exception}");
                this.Dispatcher.BeginInvoke(new Action(() => this.button_Cancel.Visibility = Visibility.Hidden));
                this.Dispatcher.Invoke(() =>
                {
                    MyMsgBox.Show(this, $"Ошибка запуска утилиты обновления.\n{exception}", "Ошибка");
                });

                // The phase is changed only on failure, and EndWork then restarts the server,
                // saves the log and exits.
                this.currentPhase = UpdatePhase.RunNewestUpdateUtility;
                this.EndWork();
            }
        }

        /// <summary>
        /// Вызывается при обработке очередного файла обновления.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnFileProcessed(object sender, UpdaterEventArgs e)
        {
            // Progress is counter / TotalFiles * 100, capped at 100. For example, 3 of 12 gives
            // 25, and 2 of 3 gives 66.67, which Convert.ToInt32 rounds to 67. With TotalFiles 0
            // the double division gives infinity, because the counter is at least 1, and the cap
            // turns it into 100.
            this.counterFilesProcessed++;
            double progress = Convert.ToDouble(this.counterFilesProcessed) / Convert.ToDouble(e.TotalFiles) * 100;
            if (progress > 100)
            {
                progress = 100;
            }

            // The file name and the progress value are posted with BeginInvoke, so this handler
            // does not wait for the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.label_FileName.Content = e.CurrentProcessedFileName;
            }));

            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.progressBar_FilesCopied.Value = Convert.ToInt32(progress);
                }));
        }

        /// <summary>
        /// Обработка события кнопки отмены установки обновления.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // The updater is paused while the question is open and resumed afterwards, whatever
            // the answer.
            this.updater.SetPause(true);
            if (MyMsgBox.Show(this, "Отменить установку обновления?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.log.WriteLine("Пользователем запущен процесс отмены установки обновления.");
                // On Yes the UI switches to the cancel view, the updater is told to cancel, and
                // EndWork winds down according to currentPhase.
                this.SetUICancelUpdate();
                this.updater.SetCancel(true);
                this.EndWork();
            }

            // SetPause(false) also runs after EndWork has begun shutting down.
            this.updater.SetPause(false);
        }
        
        /// <summary>
        /// Обработка события закрытия окна установки обновления.
        /// </summary>
        /// <param name="sender">
        /// Объект, инициирующий событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // There is no prompt once the update has succeeded or shutdown has begun, so closes
            // caused by the application ending go through.
            if (this.currentPhase == UpdatePhase.UpdateSuccessEnded || this.isWorkEnding)
            {
                return;
            }

            // Yes cancels the same way as the Cancel button; No sets e.Cancel and keeps the window
            // open.
            if (MyMsgBox.Show(this, "Отменить установку обновления?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.log.WriteLine("Пользователем запущен процесс отмены установки обновления.");
                this.SetUICancelUpdate();
                this.updater.SetCancel(true);
                this.EndWork();
            }
            else
            {
                e.Cancel = true;
            }

            this.updater.SetPause(false);
        }
    }
}
