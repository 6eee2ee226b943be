/*
 * Resolves and manages the folders an update works with. The install folder is the process's
 * current directory, and the remote update source comes from Settings. Temporary Update, Backup,
 * Logs and UpdateUtility folders sit under one common parent in the temp path. Each local getter
 * creates its folder when missing, so on a normal return the folder exists. The delete methods
 * reuse those getters to locate a folder and then remove it with all its contents.
 */
using System;
using System.IO;

namespace UpdateLibrary
{
    public static class Directories
    {
        /// <summary>
        /// Shared parent under the temp path; every temp getter places it between
        /// Path.GetTempPath() and the subfolder name, e.g. &lt;temp&gt;\UpdateVideoMarket\Backup.
        /// </summary>
        private static readonly string tempDirectoryName = "UpdateVideoMarket";

        public static void DeleteBackupFromTempDirectory()
        {
            var dirBackupInTemp = Directories.GetBackupInTempDirectory();
            // Delete(true) is recursive, so the whole Backup tree under temp is removed, not just
            // an empty folder.
            if (dirBackupInTemp.Exists)
                dirBackupInTemp.Delete(true);
        }

        public static void DeleteBackupInInstallDirectory()
        {
            var dirBackupInInstall = Directories.GetBackupInInstallDirectory();
            if (dirBackupInInstall.Exists)
                dirBackupInInstall.Delete(true);
        }

        public static void DeleteUpdateFromTempDirectory()
        {
            var dirUpdateInTemp = Directories.GetUpdateLocalInTempDirectory();
            if (dirUpdateInTemp.Exists)
                dirUpdateInTemp.Delete(true);
        }

        public static void DeleteUpdateUtilityFromTempDirectory()
        {
            var dirUpdateUtilityInTemp = Directories.GetUpdateUtilityInTempDirectory();
            if (dirUpdateUtilityInTemp.Exists)
                dirUpdateUtilityInTemp.Delete(true);
        }

        /// <summary>
        /// Clears Update, Backup and UpdateUtility under temp; the Logs folder is not touched, so
        /// the log written by Log survives.
        /// </summary>
        public static void DeleteAllTempDirectories()
        {
            Directories.DeleteBackupFromTempDirectory();
            Directories.DeleteUpdateFromTempDirectory();
            Directories.DeleteUpdateUtilityFromTempDirectory();
        }

        public static DirectoryInfo GetInstallDirectory()
        {
            // Uses the working directory, not the executable's location, so every install-relative
            // path depends on where the process was started.
            return new DirectoryInfo(Directory.GetCurrentDirectory());
        }

        public static DirectoryInfo GetUpdatesFromRemoteDirectory()
        {
            var directory = Settings.GetRemoteDirectoryWithUpdates();
            // Covers both an unset value and the empty string Settings returns when the XML can't
            // be read; unlike the local getters, this folder is neither checked nor created.
            if (string.IsNullOrEmpty(directory))
                throw new ApplicationException("Не указана директория с обновлениями");

            return new DirectoryInfo(directory);
        }

        public static DirectoryInfo GetUpdateLocalInTempDirectory()
        {
            var directory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), tempDirectoryName, Settings.GetUpdateLocalDirectoryName()));
            if (!directory.Exists)
                directory.Create();

            return directory;
        }

        public static DirectoryInfo GetBackupInTempDirectory()
        {
            var directory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), tempDirectoryName, Settings.GetBackupDirectoryName()));
            if (!directory.Exists)
                directory.Create();

            return directory;
        }

        public static DirectoryInfo GetBackupInInstallDirectory()
        {
            // Creates a Backup folder inside the working directory when absent.
            var directory = new DirectoryInfo(Path.Combine(Directories.GetInstallDirectory().ToString(), Settings.GetBackupDirectoryName()));
            if (!directory.Exists)
                directory.Create();

            return directory;
        }

        public static DirectoryInfo GetLogsInTempDirectory()
        {
            var filePath = Path.Combine(Path.GetTempPath(), tempDirectoryName, Settings.GetLogDirectoryName());
            var directoryInfo = new DirectoryInfo(filePath);

            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }

            // A new DirectoryInfo for the same path is returned rather than the instance used for
            // the existence check.
            var directory = new DirectoryInfo(filePath);
            return directory;
        }

        public static DirectoryInfo GetLogsFromInstallDirectory()
        {
            var filePath = Path.Combine(Directories.GetInstallDirectory().FullName, Settings.GetLogDirectoryName());
            var directoryInfo = new DirectoryInfo(filePath);

            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }

            var directory = new DirectoryInfo(filePath);

            return directory;
        }

        public static DirectoryInfo GetUpdateUtilityInTempDirectory()
        {
            var filePath = Path.Combine(Path.GetTempPath(), tempDirectoryName, Settings.GetUpdateUtilityDirectoryName());
            var directoryInfo = new DirectoryInfo(filePath);

            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }

            var directory = new DirectoryInfo(filePath);

            return directory;
        }

    }
}
