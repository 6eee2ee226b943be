using System;
using System.IO;

namespace DiagnosticUtils
{
    public static class Utility
    {
        /// <summary>
        /// Папка установки: рабочая папка, в которой программу запускает клиент (и откуда сервер читает свои файлы).
        /// </summary>
        public static string GetPath()
        {
            return Environment.CurrentDirectory;
        }

        /// <summary>
        /// Папка ITContext, в которую пишутся отчёт и выписки, собираемые в архив.
        /// </summary>
        internal static string ITContextDir
        {
            get { return Path.Combine(GetPath(), "ITContext"); }
        }

        public static void ITContextDirCheck()
        {
            Directory.CreateDirectory(ITContextDir);
        }
    }
}
