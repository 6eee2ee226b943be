/*
 * Appends timestamped lines to update.log in the temp Logs folder, copies that file into the
 * install folder's Logs, and can empty it. Writes are serialized by a static lock shared by all
 * instances. Each write opens and closes the file, creating folder and file as needed, and
 * failures while writing are silently dropped.
 */
using System;
using System.IO;

namespace UpdateLibrary
{
    public class Log
    {
        /// <summary>
        /// Static so that separate Log instances in one process do not append at the same time.
        /// </summary>
        private static object locker = new object();

        public void WriteLine(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            lock (locker)
            {
                FileStream fileStream = null;
                try
                {
                    // FileMode.Append creates the file if absent and positions writes at its end.
                    fileStream = new FileStream(Path.Combine(Directories.GetLogsInTempDirectory().FullName, Settings.GetLogFileName()), FileMode.Append);
                    using (StreamWriter streamWriter = new StreamWriter(fileStream))
                    {
                        // Each part below is left-padded to two digits, e.g. hour 9 becomes 09,
                        // giving day.month.year hour:minute:second in local time.
                        DateTime now = DateTime.Now;
                        string day = now.Day.ToString();
                        if (day.Length == 1)
                        {
                            day = "0" + day;
                        }
                        string month = now.Month.ToString();
                        if (month.Length == 1)
                        {
                            month = "0" + month;
                        }
                        string year = now.Year.ToString();
                        string hour = now.Hour.ToString();
                        if (hour.Length == 1)
                        {
                            hour = "0" + hour;
                        }
                        string minute = now.Minute.ToString();
                        if (minute.Length == 1)
                        {
                            minute = "0" + minute;
                        }
                        string second = now.Second.ToString();
                        if (second.Length == 1)
                        {
                            second = "0" + second;
                        }
                        streamWriter.WriteLine($"{day}.{month}.{year} {hour}:{minute}:{second} {message}");
                    }
                }
                catch
                {
                }
                finally
                {
                    // Also closes the stream when the StreamWriter was never created.
                    if (fileStream != null)
                        fileStream.Dispose();
                }
            }
        }
        /// <summary>
        /// скопировать лог-файл из папки Temp в папку установки UpdUtl, чтобы ДТ сравнил дату последней операции, когда будем обновляться ещё раз и сопоставил в БД действие Update с его успешностью
        /// </summary>
        public void CopyLogFromTempToInstall()
        {
            // Both paths are resolved before the try, so folder-creation errors reach the caller;
            // only the copy is caught.
            var logsFileFromTemp = Path.Combine(Directories.GetLogsInTempDirectory().FullName, Settings.GetLogFileName());
            var logsFileFromInstall = Path.Combine(Directories.GetLogsFromInstallDirectory().FullName, Settings.GetLogFileName());

            try
            {
                var file = new FileInfo(logsFileFromTemp);
                // Overwrites any existing install-side log; a missing temp log makes CopyTo throw,
                // and that error is then written to the temp log.
                file.CopyTo($@"{logsFileFromInstall}", true);
            }
            catch (Exception ex)
            {
                this.WriteLine($"Ошибка копирования файла с логами {ex}");
            }
        }

        /// <summary>
        /// очищает лог-файл в папке Temp. используется в целях отладки
        /// </summary>
        public void ClearLog()
        {
            var logsFileFromTemp = Path.Combine(Directories.GetLogsInTempDirectory().FullName, Settings.GetLogFileName());

            // Opening with append set to false truncates the file to zero length; nothing happens
            // when it does not exist.
            if (File.Exists(logsFileFromTemp))
            {
                StreamWriter sw = new StreamWriter(logsFileFromTemp, false);
                sw.Write("");
                sw.Close();
            }
        }
    }
}
