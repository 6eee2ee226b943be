/*
 * Recursive file-system helpers: one counts files through a folder tree, the other finds files
 * that cannot be opened exclusively. The folder overload of CheckBusy walks the tree and calls the
 * single-file overload for each file, collecting every file for which it returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UpdateLibrary
{
    /// <summary>
    /// Возможности работы с файловой системой
    /// </summary>
    public class FileUtil
    {
        /// <summary>
        /// Количество файлов в папке (рекурсивное)
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public int CountFilesInDirectory(DirectoryInfo directory, string searchPattern = null)
        {
            // A null folder counts as zero; a given search pattern filters files at every level,
            // but subfolders are always descended.
            if (directory == null) return 0;

            int counter = 0;

            var files = String.IsNullOrEmpty(searchPattern) ? directory.GetFiles() : directory.GetFiles(searchPattern);
            foreach (var file in files)
            {
                counter++;
            }

            var dirs = directory.GetDirectories();
            foreach (var dir in dirs)
            {
                counter += CountFilesInDirectory(dir, searchPattern);
            }

            return counter;
        }

        /// <summary>
        /// Проверка, занят ли файл определённым FileStream-ом
        /// </summary>
        /// <param name="fileNameFull"></param>
        /// <returns></returns>
        public bool CheckBusy(string fileNameFull)
        {
            // A missing file yields true, the same result as a file that opened successfully.
            if (!File.Exists(fileNameFull)) return true;

            FileStream fs = null;
            try
            {
                // Read-write with FileShare.None fails while any other handle has the file open;
                // any exception, access denial included, gives false.
                fs = new FileStream(fileNameFull, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Список занятых файлов. Проверяет файлы в папке.
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public List<FileInfo> CheckBusy(DirectoryInfo directory)
        {
            // A null folder yields null rather than an empty list.
            if (directory == null) return null;

            var result = new List<FileInfo>();

            var files = directory.GetFiles();
            foreach (var file in files)
            {
                if (!this.CheckBusy(file.FullName))
                    result.Add(file);
            }

            var dirs = directory.GetDirectories();
            foreach (var dir in dirs)
            {
                // Each subfolder's results are appended, so the list covers the whole tree.
                foreach (var file in CheckBusy(dir))
                {
                    result.Add(file);
                }
            }

            return result;
        }

    }
}
