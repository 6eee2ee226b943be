/*
 * Updates an installation in place from a shared folder of versioned update directories. It finds
 * the newest matching update and copies it to a temporary folder, backs up the install directory,
 * overwrites the installation, then merges XML settings and a user data file back from the backup;
 * it can also restore the backup. The long steps run on thread-pool tasks through Task.Run and
 * report either their own *Ended event or ErrorCached, so a caller starts the next step from a
 * handler instead of awaiting. All events share one UpdaterEventArgs instance carrying the file
 * total, the current file name and the last exception. File copying and XML checks poll volatile
 * pause and cancel flags between items, and the chosen remote update directory is cached after the
 * first successful lookup.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace UpdateLibrary
{
    public class Updater
    {
        readonly Log log;
        /// <summary>
        /// Handed to every event raised by this instance, so handlers see the same object each
        /// time; Exception is assigned on failures but never cleared here, so it keeps the last
        /// error.
        /// </summary>
        readonly UpdaterEventArgs eventArgs;
        private readonly FileUtil files;

        /// <summary>
        /// Raised once per copied file from inside CopyFiles, on the worker thread of whichever
        /// async step is copying.
        /// </summary>
        public event EventHandler<UpdaterEventArgs> FileProcessed;
        /// <summary>
        /// Common failure event for every async step and for the synchronous restore and DBCreator
        /// helpers; the exception is in eventArgs.Exception.
        /// </summary>
        public event EventHandler<UpdaterEventArgs> ErrorCached;
        public event EventHandler<UpdaterEventArgs> StopServerEnded;
        public event EventHandler<UpdaterEventArgs> DownloadUpdateEnded;
        public event EventHandler<UpdaterEventArgs> CheckOpportunityUpdateEnded;
        public event EventHandler<UpdaterEventArgs> CreateBackupEnded;
        public event EventHandler<UpdaterEventArgs> UpdateFilesInInstallitionEnded;
        public event EventHandler<UpdaterEventArgs> CancelUpdateEnded;
        public event EventHandler<UpdaterEventArgs> SyncSettingEnded;

        /// <summary>
        /// Attribute name whose value pairs an element in an updated XML file with its counterpart
        /// in the backup copy.
        /// </summary>
        const string syncKeyName = "xid";

        /// <summary>
        /// Cache filled by GetActualUpdateDirectoryOnRemote; once set, every later lookup returns
        /// it regardless of the version argument.
        /// </summary>
        DirectoryInfo actualUpdateDirectoryOnRemote;
        /// <summary>
        /// Volatile because SetPause and SetCancel write these from the caller's thread while the
        /// Task.Run workers read them between files and XML elements.
        /// </summary>
        private volatile bool pause = false;
        private volatile bool cancel = false;

        public Updater()
        {
            log = new Log();
            eventArgs = new UpdaterEventArgs();
            files = new FileUtil();
        }

        /// <summary>
        /// Never returns false: a missing remote directory is logged and then thrown as a plain
        /// Exception.
        /// </summary>
        public bool CheckCorrectRemoteDiretoryWithUpdates()
        {
            DirectoryInfo remoteUpdateDir = Directories.GetUpdatesFromRemoteDirectory();

            if (remoteUpdateDir.Exists)
                return true;
            else
            {
                log.WriteLine($"Ошибка. Неверно указан путь к папке с обновлениями. Заданный путь : {remoteUpdateDir}");
                throw new Exception($"Ошибка. Неверно указан путь к папке с обновлениями. Заданный путь : {remoteUpdateDir}");
            }
        }

        public Version GetMinimumRequiredVersion()
        {
            // Fixed lower bound for installations this updater accepts, compared in
            // CheckMinimumRequaredVersion.
            return new Version("5.2.1.123");
        }

        /// <summary>
        /// Returns false both when no version can be read from the installation and when it is
        /// below the minimum; only the second case logs and copies the log from temp to the install
        /// directory here.
        /// </summary>
        public bool CheckMinimumRequaredVersion()
        {
            Version curVer = CurrentInstallationVersion();

            if (curVer == null) return false;

            Version minVer = GetMinimumRequiredVersion();

            if (curVer < minVer)
            {
                log.WriteLine($"Обновление возможно только начиная с версии \"{minVer.ToString()}\".");
                log.CopyLogFromTempToInstall();
                return false;
            }

            return true;
        }

        public Version GetActualVersionOnRemote()
        {
            DirectoryInfo dir = GetActualUpdateDirectoryOnRemote();

            if (dir == null) return null;

            // The version is parsed from the folder name rather than from file metadata, so it
            // matches the value used when the folder was chosen.
            return GetVersion(dir.Name);
        }

        /// <summary>
        /// Reads FileVersion from the client executable if present, otherwise from the server
        /// executable, so an installation with both reports the client's version.
        /// </summary>
        public Version CurrentInstallationVersion()
        {
            try
            {
                string dirName = Directories.GetInstallDirectory().FullName;

                if (ClientInstalled())
                    return new Version(FileVersionInfo.GetVersionInfo(Path.Combine(dirName, Settings.GetClientName())).FileVersion);
                else if (ServerInstalled())
                    return new Version(FileVersionInfo.GetVersionInfo(Path.Combine(dirName, Settings.GetServerName())).FileVersion);
                else
                    return null;
            }
            catch
            {
                log.WriteLine($"Требуется наличие в инсталляции файла клиента или сервера.");
                log.CopyLogFromTempToInstall();
                return null;
            }
        }

        /// <summary>
        /// With ver given, only a remote folder with exactly that version counts; without it, any
        /// newer matching folder does. The cache in GetActualUpdateDirectoryOnRemote can return an
        /// earlier result instead.
        /// </summary>
        public bool FoundedActualUpdateOnRemote(Version ver = null)
        {
            log.WriteLine("Проверка наличия обновления.");

            if (GetActualUpdateDirectoryOnRemote(ver) == null)
                return false;

            return true;
        }

        //Получить директорию с последним обновлением
        public DirectoryInfo GetActualUpdateDirectoryOnRemote(Version ver = null)
        {
            // Caching means the first successful lookup fixes the update for the rest of the run,
            // including for DownloadUpdateAsync and GetActualVersionOnRemote.
            if (actualUpdateDirectoryOnRemote != null)
                return actualUpdateDirectoryOnRemote;

            Version currentInstallationVersion = CurrentInstallationVersion();
            if (currentInstallationVersion == null) return null;

            string installDirName = Directories.GetInstallDirectory().FullName;
            string clientFileName = Settings.GetClientName();
            string serverFileName = Settings.GetServerName();
            // Presence of the client and server executables defines the installation kind that a
            // remote update must match below.
            bool isCurrentInstallationClient = File.Exists(Path.Combine(installDirName, clientFileName));
            bool isCurrentInstallationServer = File.Exists(Path.Combine(installDirName, serverFileName));

            var remoteUpdates = Directories.GetUpdatesFromRemoteDirectory().GetDirectories();
            List<DirectoryInfo> foundedUpdates = new List<DirectoryInfo>();
            Version actualVersion = null;

            foreach (DirectoryInfo remoteUpdate in remoteUpdates)
            {
                Version remoteVer = GetVersion(remoteUpdate.Name);

                // Folders whose names hold no four-part number are logged and skipped, not treated
                // as errors.
                if (remoteVer == null)
                    log.WriteLine($"Невозможно узнать версию обновления из названия удалённой папки \"{Settings.GetRemoteDirectoryWithUpdates()}\\{remoteUpdate.Name}\"");
                else
                {
                    // An explicit version requests that exact update, even one not newer than the
                    // installation; otherwise only strictly newer versions pass.
                    if (ver != null)
                    {
                        if (remoteVer != ver)
                            continue;
                    }
                    else
                        if (remoteVer <= currentInstallationVersion)
                        continue;

                    bool IsRemoteUpdateForClientAssembly = File.Exists(Path.Combine(remoteUpdate.FullName, clientFileName));
                    bool IsRemoteUpdateForServerAssembly = File.Exists(Path.Combine(remoteUpdate.FullName, serverFileName));

                    if ((isCurrentInstallationClient &&
                        !isCurrentInstallationServer &&
                        (IsRemoteUpdateForClientAssembly && !IsRemoteUpdateForServerAssembly)) ||
                        (!isCurrentInstallationClient &&
                        isCurrentInstallationServer &&
                        (!IsRemoteUpdateForClientAssembly && IsRemoteUpdateForServerAssembly)) ||
                        (isCurrentInstallationClient &&
                        isCurrentInstallationServer &&
                        (IsRemoteUpdateForClientAssembly && IsRemoteUpdateForServerAssembly)))
                    {
                        foundedUpdates.Add(remoteUpdate);

                        // Using <= keeps the highest version seen; folders sharing a version leave
                        // it unchanged.
                        if (actualVersion == null || actualVersion <= remoteVer)
                            actualVersion = GetVersion(remoteUpdate.Name);
                    }

                }
            }

            foreach (DirectoryInfo foundedUpdate in foundedUpdates)
            {
                if (actualVersion == GetVersion(foundedUpdate.Name))
                {
                    actualUpdateDirectoryOnRemote = foundedUpdate;
                    return actualUpdateDirectoryOnRemote;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on a pool thread and reports through StopServerEnded or ErrorCached; with no server
        /// executable installed it succeeds at once without touching the service.
        /// </summary>
        public void StopLocalServerAsync()
        {
            Task.Run(() =>
            {
                try
                {
                    if (!ServerInstalled())
                    {
                        StopServerEnded?.Invoke(this, eventArgs);
                        return;
                    }

                    ServiceController sc = new ServiceController(Settings.GetServiceServerName());
                    if (sc.Status == ServiceControllerStatus.Stopped)
                    {
                        log.WriteLine("Остановка сервера \"ВидеоМаркет сервер\" не требуется, так как он не запущен.");

                        StopServerEnded?.Invoke(this, eventArgs);

                        return;
                    }

                    // A running service that reports CanStop as false skips the stop attempt and
                    // falls through to the status check, which then reports failure.
                    if (sc.CanStop)
                    {
                        log.WriteLine("Попытка остановки службы \"ВидеоМаркет сервер\".");

                        sc.Stop();
                        // Waits up to one minute; on timeout WaitForStatus throws
                        // System.ServiceProcess.TimeoutException, which the catch below turns into
                        // ErrorCached.
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
                        // Refresh reloads the cached Status so the check below sees the state
                        // after stopping.
                        sc.Refresh();
                    }

                    if (sc.Status == ServiceControllerStatus.Stopped)
                    {
                        log.WriteLine("Служба \"ВидеоМаркет сервер\" успешно остановлена.");

                        StopServerEnded?.Invoke(this, eventArgs);
                    }
                    else
                    {
                        log.WriteLine("Не удалось остановить службу \"ВидеоМаркет сервер\".");

                        eventArgs.Exception = new ApplicationException("Не удалось остановить службу \"ВидеоМаркет сервер\".");
                        ErrorCached?.Invoke(this, eventArgs);
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLine($"Ошибка остановки сервера. {ex}");

                    eventArgs.Exception = ex;
                    ErrorCached?.Invoke(this, eventArgs);
                }

            });
        }

        /// <summary>
        /// Synchronous, unlike stopping; returns true when no server is installed. Exceptions from
        /// the service calls, including a one-minute wait timeout, are not caught here and reach
        /// the caller.
        /// </summary>
        public bool StartLocalServer()
        {
            if (!ServerInstalled())
                return true;

            ServiceController sc = new ServiceController(Settings.GetServiceServerName());

            if (sc.Status != ServiceControllerStatus.Running)
            {
                log.WriteLine("Попытка запуска службы \"ВидеоМаркет сервер\".");
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));
            }

            if (sc.Status == ServiceControllerStatus.Running)
            {
                log.WriteLine("Служба \"ВидеоМаркет сервер\" успешно запущена.");
                return true;
            }
            else
                log.WriteLine("Не получилось запустить службу \"ВидеоМаркет сервер\".");

            return false;
        }

        /// <summary>
        /// Fills eventArgs.TotalFiles before copying so FileProcessed handlers can show progress
        /// against it.
        /// </summary>
        public void DownloadUpdateAsync()
        {
            Task.Run(() =>
            {
                try
                {
                    DirectoryInfo dirTo = Directories.GetUpdateLocalInTempDirectory();
                    DirectoryInfo dirForCopy = GetActualUpdateDirectoryOnRemote();

                    // When no suitable update exists the task ends quietly, raising neither
                    // DownloadUpdateEnded nor ErrorCached.
                    if (dirForCopy == null) return;

                    Version ver = GetVersion(dirForCopy.Name);

                    eventArgs.TotalFiles = files.CountFilesInDirectory(dirForCopy);

                    log.WriteLine($"Загрузка обновления \"{ver.ToString()}\" из удалённой папки \"{Settings.GetRemoteDirectoryWithUpdates()}\\{dirForCopy.Name}\".");

                    // Copies the remote update's contents directly into the temp update directory,
                    // with subfolders recreated under it.
                    CopyFiles(dirForCopy, dirTo);

                    log.WriteLine($"Обновление \"{ver.ToString()}\" успешно загружено в папку {dirTo}");

                    // A second copy of the downloaded update goes into the temp utility directory,
                    // and it raises FileProcessed for each file again.
                    CopyFiles(Directories.GetUpdateLocalInTempDirectory(), Directories.GetUpdateUtilityInTempDirectory());

                    DownloadUpdateEnded?.Invoke(this, eventArgs);
                }
                catch (Exception ex)
                {
                    log.WriteLine($"Ошибка скачивания обновления. {ex}");

                    eventArgs.Exception = ex;
                    ErrorCached?.Invoke(this, eventArgs);
                }
            });
        }

        /// <summary>
        /// Fails with an ApplicationException listing the full path of every file returned by
        /// FileUtil.CheckBusy for the install directory; an empty list raises
        /// CheckOpportunityUpdateEnded.
        /// </summary>
        public void CheckOpportunityUpdateAsync()
        {
            Task.Run(() =>
            {
                try
                {
                    DirectoryInfo _installDir = Directories.GetInstallDirectory();
                    FileUtil _files = new FileUtil();

                    var _busyFiles = _files.CheckBusy(_installDir);
                    if (_busyFiles.Count > 0)
                    {
                        string temp = "Обнаружены файлы, занятые другими процессами:\n";
                        foreach (var _busyFile in _busyFiles)
                        {
                            temp += $"{_busyFile.FullName}\n";
                        }
                        throw new ApplicationException(temp);

                    }

                    CheckOpportunityUpdateEnded?.Invoke(this, eventArgs);
                }
                catch (Exception ex)
                {
                    log.WriteLine($"Ошибка проверки возможности обновления. {ex}");

                    eventArgs.Exception = ex;
                    ErrorCached?.Invoke(this, eventArgs);

                }

            });
        }

        //Создать резервную копию
        public void CreateBackupAsync()
        {
            Task.Run(() =>
            {
                try
                {
                    log.WriteLine($"Создание резервной копии ВидеоМаркет версии {CurrentInstallationVersion()}");

                    // Clears any previous backup in the install directory before the new backup is
                    // taken.
                    Directories.DeleteBackupInInstallDirectory();

                    // The names read reversed: the copy below goes from the install directory
                    // (dirTo) into the temp backup directory (dirForCopy).
                    DirectoryInfo dirForCopy = Directories.GetBackupInTempDirectory();
                    DirectoryInfo dirTo = Directories.GetInstallDirectory();

                    CopyFiles(dirTo, dirForCopy);

                    log.WriteLine("Резервная копия ВидеоМаркет успешно создана.");

                    CreateBackupEnded?.Invoke(this, eventArgs);
                }
                catch (Exception ex)
                {
                    log.WriteLine($"Ошибка создания резервной копии. {ex}");

                    eventArgs.Exception = ex;
                    ErrorCached?.Invoke(this, eventArgs);
                }
            });
        }

        public void UpdateFilesInInstallationAsync()
        {
            Task.Run(() =>
            {
                try
                {
                    DirectoryInfo dirFrom = Directories.GetUpdateLocalInTempDirectory();
                    DirectoryInfo dirTo = Directories.GetInstallDirectory();

                    log.WriteLine($"Обновление инсталляции \"ВидеоМаркета\" с версии \"{CurrentInstallationVersion()}\" до \"{GetActualVersionOnRemote()}\".");


                    // Overwrites same-named files in the installation with the downloaded ones;
                    // files present only in the installation are left in place.
                    CopyFiles(dirFrom, dirTo);

                    log.WriteLine("Файлы инсталляции успешно обновлены.");

                    UpdateFilesInInstallitionEnded?.Invoke(this, eventArgs);
                }
                catch (Exception ex)
                {
                    log.WriteLine($"Ошибка обновления файлов в инсталляции. {ex}");

                    eventArgs.Exception = ex;
                    ErrorCached?.Invoke(this, eventArgs);
                }

            });
        }

        public void UpdateSettingsAsync()
        {
            Task.Run(() =>
            {
                DirectoryInfo dirFrom = Directories.GetBackupInTempDirectory();
                DirectoryInfo dirTo = Directories.GetInstallDirectory();
                try
                {
                    log.WriteLine("Синхронизация настроек.");

                    // XML settings are merged first, then the Users.data file is copied back from
                    // the backup, overwriting the one just installed.
                    SyncXMLDocuments();
                    // The pattern applies at every level of the backup tree, so a Users.data in a
                    // backup subfolder lands in the same-named subfolder of the install directory.
                    CopyFiles(dirFrom, dirTo, "Users.data", false);

                    log.WriteLine("Настройки успешно синхронизированы.");

                    SyncSettingEnded?.Invoke(this, eventArgs);
                }
                catch (Exception ex)
                {
                    log.WriteLine($"Ошибка синхронизации настроек. {ex}");

                    eventArgs.Exception = ex;
                    ErrorCached?.Invoke(this, eventArgs);
                }
            });
        }

        /// <summary>
        /// Runs synchronously and reports failures only through ErrorCached; it raises no
        /// completion event.
        /// </summary>
        public void CopyBackupFromTempToInstallDirectory()
        {
            DirectoryInfo dirFrom = Directories.GetBackupInTempDirectory();
            DirectoryInfo dirTo = Directories.GetBackupInInstallDirectory();

            try
            {
                CopyFiles(dirFrom, dirTo);
            }
            catch (Exception ex)
            {
                log.WriteLine($"{ex}");

                eventArgs.Exception = ex;
                ErrorCached?.Invoke(this, eventArgs);
            }
        }

        /// <summary>
        /// Only for server installations: runs DBCreator.exe from the install directory with
        /// /SILENT and blocks until it exits, with no time limit.
        /// </summary>
        public void RunDBCreator()
        {
            try
            {
                if (!ServerInstalled())
                    return;

                string dic = Directories.GetInstallDirectory().FullName;
                string file = Path.Combine(dic, @"DBCreator.exe");
                string arguments = "/SILENT";

                Process p = Process.Start(new ProcessStartInfo(file, arguments)
                {
                    WorkingDirectory = dic,
                    CreateNoWindow = true
                });

                p.WaitForExit();

                // A non-zero exit code is only logged; it raises no event and the method still
                // returns normally.
                if (p.ExitCode != 0)
                    log.WriteLine("Ошибка DBCreator.");
            }
            catch (Exception ex)
            {
                log.WriteLine($"Ошибка работы утилиты DBCreator. {ex}");

                eventArgs.Exception = ex;
                ErrorCached?.Invoke(this, eventArgs);
            }
        }

        private void DeleteOldBackup()
        {
            string oldBackup = $@"{Directories.GetInstallDirectory().FullName}\{Settings.GetBackupDirectoryName()}\{Settings.GetBackupDirectoryName()}";
            if (Directory.Exists(oldBackup))
            {
                DirectoryInfo dir = new DirectoryInfo(oldBackup);
                dir.Delete(true);
            }
        }

        //Сохранить лог в директорию инсталляции.
        public void SaveLog()
        {
            // Logs the success message before the copy, so it is part of the log saved to the
            // install directory.
            log.WriteLine($"Обновление \"ВидеоМаркет\" успешно завершено.");

            log.CopyLogFromTempToInstall();
        }

        /// <summary>
        /// While true, CopyFiles and SyncXMLDocuments idle in 100 ms sleeps before their next item
        /// on the worker thread.
        /// </summary>
        public void SetPause(bool pause)
        {
            this.pause = pause;
        }

        /// <summary>
        /// While true, CopyFiles and SyncXMLDocuments return before their next item; the flag stays
        /// set until cleared here.
        /// </summary>
        public void SetCancel(bool cancel)
        {
            this.cancel = cancel;
        }

        //Отмена обновления
        public void CancelUpdate()
        {
            log.WriteLine("Отмена инсталляции.");

            DirectoryInfo dirTo = Directories.GetInstallDirectory();
            DirectoryInfo dirFrom = Directories.GetBackupInTempDirectory();

            CopyFiles(dirFrom, dirTo);

            log.WriteLine("Отмена инсталляции успешно завершена.");

            CancelUpdateEnded?.Invoke(this, eventArgs);
        }

        //Получить версию из строки
        private Version GetVersion(string stringWithVersionNumber)
        {
            // Underscores become dots so that folder names like "5_2_3_10" parse as 5.2.3.10.
            stringWithVersionNumber = stringWithVersionNumber.Replace("_", ".");
            // Only the first four-part number in the string is used; "5.2.3" or "v5" yields null.
            Regex reg = new Regex(@"\d+\.\d+\.\d+\.\d+");
            MatchCollection matches = reg.Matches(stringWithVersionNumber);
            if (matches.Count > 0)
                return new Version(matches[0].Value);

            return null;
        }

        //Установлен ли клиент в директории инсталляции
        private bool ClientInstalled()
        {
            string installDirName = Directories.GetInstallDirectory().FullName;
            string clientFileName = Settings.GetClientName();

            return File.Exists(Path.Combine(installDirName, clientFileName));
        }

        //Установлен ли сервер в директории инсталляции
        private bool ServerInstalled()
        {
            string installDirName = Directories.GetInstallDirectory().FullName;
            string serverFileName = Settings.GetServerName();

            return File.Exists(Path.Combine(installDirName, serverFileName));
        }

        /// <summary>
        /// Copies the files of copiedDirectory straight into directoryTo, then recurses with
        /// isCreateMainFolder true so each subfolder becomes a same-named folder under the
        /// destination. Source A holding x and subfolder B holding y, copied to D, gives D\x and
        /// D\B\y. Existing files are overwritten.
        /// </summary>
        private void CopyFiles(DirectoryInfo copiedDirectory, DirectoryInfo directoryTo, string searchPattern = null, bool isCreateMainFolder = false)
        {
            if (directoryTo == null)
                throw new ArgumentNullException(nameof(directoryTo));
            if (copiedDirectory == null)
                throw new ArgumentNullException(nameof(copiedDirectory));

            DirectoryInfo subDir = isCreateMainFolder ?
                new DirectoryInfo(Path.Combine(directoryTo.FullName, copiedDirectory.Name)) :
                directoryTo;

            // Creating the target folder first lets a missing destination work at any depth of the
            // recursion.
            if (!subDir.Exists)
                subDir.Create();

            FileInfo[] files;
            if (string.IsNullOrEmpty(searchPattern))
                files = copiedDirectory.GetFiles();
            else
                files = copiedDirectory.GetFiles(searchPattern);

            foreach (var fileInSubDir in files)
            {
                // Pause and cancel are checked before every file at every recursion level; a
                // cancel returns from the current level only, and the parent loop still enters
                // later subfolders.
                while (pause) { Thread.Sleep(100); }
                if (cancel)
                    return;
                

                fileInSubDir.CopyTo(Path.Combine(subDir.FullName, fileInSubDir.Name), true);

                // Set after the copy succeeds, so handlers see the name of the file just written.
                eventArgs.CurrentProcessedFileName = fileInSubDir.Name;

                FileProcessed?.Invoke(this, eventArgs);
            }

            foreach (DirectoryInfo dirInSubDir in copiedDirectory.GetDirectories())
                CopyFiles(dirInSubDir, subDir, searchPattern, true);

        }

        //Обновить документ XML синхронизируя элементы по атрибуту xid
        private XDocument SyncXMLDocument(XDocument documentFromUpdate, XDocument documentFromBackup)
        {

            var xElementsFromDocumentUpdate = from p in (documentFromUpdate.Root.Descendants())
                                              where p.Attribute(syncKeyName) != null
                                              select p;

            foreach (var xElementUpdate in xElementsFromDocumentUpdate)
            {
                string syncKey = xElementUpdate.Attribute(syncKeyName).Value;

                var xElementsFromDocumentBackup = from p in (documentFromBackup.Root.Descendants())
                                                  where p.Attribute(syncKeyName) != null &&
                                                  p.Attribute(syncKeyName).Value == syncKey
                                                  select p;

                XElement xElementBackup = null;
                // Update elements with no backup counterpart keep their new values; backup-only
                // elements and attributes are dropped.
                if (xElementsFromDocumentBackup.Count() > 0)
                {
                    xElementBackup = xElementsFromDocumentBackup.First();

                    if (xElementBackup != null)
                    {
                        //Копирование значение тэга.
                        if (!xElementUpdate.HasElements)
                            xElementUpdate.Value = xElementBackup.Value;

                        //Копирование значений всех атрибутов
                        foreach (XAttribute atrib in xElementUpdate.Attributes())
                        {
                            string atribName = atrib.Name.LocalName;
                            XAttribute atribBackup = xElementBackup.Attribute(atribName);
                            if (atribBackup != null)
                                xElementUpdate.Attribute(atribName).Value = atribBackup.Value;
                        }
                    }
                }
            }

            return documentFromUpdate;
        }

        /// <summary>
        /// Two passes: the first checks every top-level *.xml in the install directory for repeated
        /// xid values, and the second merges each file with its same-named backup and saves it over
        /// the install file.
        /// </summary>
        private void SyncXMLDocuments()
        {
            List<FileInfo> filesInstallDir = new List<FileInfo>(Directories.GetInstallDirectory().GetFiles("*.xml"));

            foreach (var fileInstallDir in filesInstallDir)
            {
                var xElementsFromDocumentUpdate = from p in (XDocument.Load(fileInstallDir.FullName).Root.Descendants())
                                                  where p.Attribute(syncKeyName) != null
                                                  select p;

                List<string> syncKeys = new List<string>();
                foreach (var xElementUpdate in xElementsFromDocumentUpdate)
                {
                    // Cancelling during the check returns before the merge pass, so no XML file is
                    // rewritten.
                    while (pause) { Thread.Sleep(100); }
                    if (cancel)
                        return;

                    string syncKey = xElementUpdate.Attribute(syncKeyName).Value;
                    // A repeated xid throws before any file is saved, so a duplicate in any one
                    // file blocks the merge of all of them.
                    if (syncKeys.Exists(c => c == syncKey) == true)
                        throw new ApplicationException($"В конфигурационном файле \"{fileInstallDir.FullName}\" присутствиет не уникальный ключ синхронизации со значением \"{syncKey}\"");
                    syncKeys.Add(syncKey);
                }
            }

            var filesBackupDir = Directories.GetBackupInTempDirectory().GetFiles("*.xml");
            foreach (var fileFromUpdate in filesInstallDir)
            {
                // Names are compared with ==, which is case-sensitive; install XML files with no
                // same-named backup file stay as installed.
                if (filesBackupDir.Where(c => c.Name == fileFromUpdate.Name).Count() > 0)
                {
                    var fileFromBackup = filesBackupDir.Where(c => c.Name == fileFromUpdate.Name).First();
                    if (fileFromBackup != null)
                    {
                        var document = SyncXMLDocument(XDocument.Load(fileFromUpdate.FullName), XDocument.Load(fileFromBackup.FullName));
                        // Saving rewrites the install file from the merged document, replacing its
                        // previous formatting.
                        document.Save(fileFromUpdate.FullName);
                    }
                }
            }

        }

    }
}
