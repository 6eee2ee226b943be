using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using PSBase;
using PSSDB;

namespace DiagnosticUtils
{
    /// <summary>
    /// Установка ПО и её данные.
    /// </summary>
    public static class DiagnosticVM
    {
        internal const string SERVER_FILE = "PSServer3.exe";
        internal const string CLIENT_FILE = "PSClient2.exe";

        /// <summary>
        /// Тип установки по программам в её папке; null - в папке нет ни сервера, ни клиента.
        /// </summary>
        public static VMType? VMTypeInstall { get; private set; }

        /// <summary>
        /// Архив собранных сведений (SaveConfiguration).
        /// </summary>
        public static string ITContextFile { get; private set; }

        public static ResultDiagnostic TypeInstall()
        {
            return ResultDiagnostic.Run("TypeInstall", "Тип установки ПО \"ВидеоМаркет\"", rd =>
            {
                bool server = File.Exists(Path.Combine(Utility.GetPath(), SERVER_FILE));
                bool client = File.Exists(Path.Combine(Utility.GetPath(), CLIENT_FILE));
                VMTypeInstall = server ? (client ? VMType.Server : VMType.SuperServer) : client ? VMType.WorkPlace : (VMType?)null;
                if (VMTypeInstall == null)
                    throw new FileNotFoundException(string.Format("В папке {0} нет ни {1}, ни {2}.", Utility.GetPath(), SERVER_FILE, CLIENT_FILE));
                return VMTypeInstall == VMType.Server ? "Сервер и рабочее место" : VMTypeInstall == VMType.SuperServer ? "Сервер" : "Рабочее место";
            });
        }

        public static ResultDiagnostic VersionVM()
        {
            return ResultDiagnostic.Run("VersionVM", "Версия ПО \"ВидеоМаркет\"", rd =>
            {
                var files = new[] { SERVER_FILE, CLIENT_FILE }.Select(i => Path.Combine(Utility.GetPath(), i)).Where(File.Exists).ToArray();
                if (files.Length == 0)
                    throw new FileNotFoundException("Программы ПО \"ВидеоМаркет\" не найдены.");
                return string.Join(Environment.NewLine, files.Select(i => string.Format("{0}: {1}", Path.GetFileName(i), FileVersionInfo.GetVersionInfo(i).FileVersion)));
            });
        }

        public static ResultDiagnostic VersionDB()
        {
            return ResultDiagnostic.Run("VersionDB", "Версия базы данных", rd =>
            {
                int version = PSStatic.GetDatabase(false).CreateParamManager().Version;
                if (version != PSStatic.DB_VERSION)
                {
                    rd.Recomendation = "Обновите базу данных утилитой DBCreator.";
                    throw new FormatException(string.Format("Версия БД {0} не соответствует версии системы {1}.", version, PSStatic.DB_VERSION));
                }
                return version.ToString();
            });
        }

        /// <summary>
        /// Лицензию читает сервер (PSServerStatic.GetLicense, PSServer3.exe); модуля лицензий в этой сборке нет,
        /// поэтому сведения о лицензии не получены.
        /// </summary>
        public static ResultDiagnostic LicInformation()
        {
            return ResultDiagnostic.Run("LicInformation", "Сведения о лицензии", rd =>
            {
                throw new NotSupportedException("Сведения о лицензии недоступны: модуль лицензий не найден.");
            });
        }

        public static ResultDiagnostic ViolationActive()
        {
            return ResultDiagnostic.Run("ViolationActive", "Включённые типы нарушений", rd =>
            {
                var types = PSStatic.GetDatabase(false).ViolationTypes.SelectWithAutoSort().Where(i => i.IsOn).ToArray();
                if (types.Length == 0)
                    rd.Recomendation = "Ни один тип нарушений не включён: сценарии не выполняются.";
                return string.Join(Environment.NewLine, types.Select(i => string.Format("{0}: {1}", i.Code, i.Name)));
            });
        }

        public static ResultDiagnostic CashInSystem()
        {
            return ResultDiagnostic.Run("CashInSystem", "Кассы в системе", rd =>
                string.Join(Environment.NewLine, PSStatic.GetDatabase(false).Cashes.SelectWithAutoSort().Select(i =>
                    string.Format("{0}: {1}{2}{3}", i.Code, i.Name, string.IsNullOrEmpty(i.IP) ? "" : ", IP " + i.IP, i.IsNotActive ? ", не активна" : ""))));
        }

        /// <summary>
        /// Соответствие IP-адресов кассам, как его строит сервер (PSIPIdentDisrtibutor): неверный адрес и адрес
        /// двух касс - ошибки.
        /// </summary>
        public static ResultDiagnostic IPCashMap()
        {
            return ResultDiagnostic.Run("IPCashMap", "Соответствие IP-адресов кассам", rd =>
            {
                var map = new Dictionary<IPAddress, int>();
                var errors = new List<string>();
                foreach (var cash in PSStatic.GetDatabase(false).Cashes.SelectWithAutoSort().Where(i => !string.IsNullOrEmpty(i.IP)))
                {
                    IPAddress address;
                    int other;
                    if (!IPAddress.TryParse(cash.IP, out address))
                        errors.Add(string.Format("Неверный IP адрес '{0}' кассы {1}.", cash.IP, cash.Code));
                    else if (map.TryGetValue(address, out other) && other != cash.Code)
                        errors.Add(string.Format("Для адреса {0} уже задано соответствие кассе {1} (касса {2}).", address, other, cash.Code));
                    else
                        map[address] = cash.Code;
                }
                rd.Information = string.Join(Environment.NewLine, map.Select(i => string.Format("{0} - касса {1}", i.Key, i.Value)));
                if (errors.Count > 0)
                    throw new FormatException(string.Join(Environment.NewLine, errors));
                return rd.Information;
            });
        }

        public static ResultDiagnostic ReportConfig()
        {
            return ResultDiagnostic.Run("ReportConfig", "Конфигурация отчётов", rd =>
            {
                string file = Path.Combine(Utility.GetPath(), "ReportConfig.xml");
                if (!File.Exists(file))
                    throw new FileNotFoundException(string.Format("Файл {0} не найден.", file));
                var doc = XDocument.Load(file);
                return string.Format("Отчётов: {0}", doc.Descendants("Report").Count());
            });
        }

        /// <summary>
        /// Ошибки журнала "Application" за 7 дней - в ITContext/EventLogErrors.txt.
        /// </summary>
        public static ResultDiagnostic LogEventError()
        {
            return ResultDiagnostic.Run("LogEventError", "Ошибки в журнале событий", rd =>
            {
                var since = DateTime.Now.AddDays(-7);
                var sb = new StringBuilder();
                int count = 0;
                using (var log = new EventLog("Application"))
                {
                    foreach (EventLogEntry entry in log.Entries)
                    {
                        if (entry.EntryType != EventLogEntryType.Error || entry.TimeGenerated < since)
                            continue;
                        sb.AppendFormat("{0} {1}: {2}{3}", entry.TimeGenerated, entry.Source, entry.Message, Environment.NewLine);
                        count++;
                    }
                }
                File.WriteAllText(Path.Combine(Utility.ITContextDir, "EventLogErrors.txt"), sb.ToString());
                return string.Format("Ошибок за 7 дней: {0}", count);
            });
        }

        /// <summary>
        /// Архив ITContext_&lt;компьютер&gt;_&lt;время&gt;.zip в папке установки: папка ITContext, файлы настроек и журналы.
        /// </summary>
        public static ResultDiagnostic SaveConfiguration()
        {
            return ResultDiagnostic.Run("SaveConfiguration", "Сохранение конфигурации", rd =>
            {
                string path = Utility.GetPath();
                string file = Path.Combine(path, string.Format("ITContext_{0}_{1:yyyyMMdd_HHmmss}.zip", Environment.MachineName, DateTime.Now));
                using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
                {
                    foreach (var f in Directory.GetFiles(path, "*.xml").Concat(Directory.GetFiles(path, "*.config")))
                        zip.CreateEntryFromFile(f, Path.GetFileName(f));
                    foreach (var dir in new[] { Utility.ITContextDir, Path.Combine(path, "Logs") }.Where(Directory.Exists))
                        foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                            zip.CreateEntryFromFile(f, f.Substring(path.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/'));
                }
                ITContextFile = file;
                return file;
            });
        }
    }
}
