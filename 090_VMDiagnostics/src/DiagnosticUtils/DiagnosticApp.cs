/*
 * Checks the software the program depends on. Each check wraps its body in ResultDiagnostic.Run
 * with an element name and a test name; the body returns the text to show, throws with a message
 * when the check fails, and may set Recomendation or Error on the result. Installation checks read
 * the registry or COM registration, running checks list Windows services matched by name through
 * ServicesRun, and the two database checks use the data provider. TestConnection installs the
 * provider from the server settings as the default one that DBSize then uses, so it runs first and
 * needs Configurator.LoadServerConfig to have succeeded.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using PSBase;
using TORDENO.DataModel;

namespace DiagnosticUtils
{
    /// <summary>
    /// Программы, от которых зависит ПО: офисный пакет, кодеки, SQL Server и Reporting Services, служба сервера, БД.
    /// </summary>
    public static class DiagnosticApp
    {
        /// <summary>
        /// Фильтр-декодер H.264, через который клиент показывает видео (044 PSH264ToRGB32Decoder).
        /// </summary>
        private const string H264_DECODER_CLSID = "{EE30215D-164F-4A92-A4EB-9D4C13390F9F}";
        /// <summary>
        /// Root key of SQL Server in the registry; SSRSInstall looks under its Instance Names\RS
        /// subkey.
        /// </summary>
        private const string SQL_SERVER_KEY = @"SOFTWARE\Microsoft\Microsoft SQL Server";

        /// <summary>
        /// Подключение к БД сервера удалось (TestConnection).
        /// </summary>
        public static bool DBConnectAccess { get; private set; }

        public static ResultDiagnostic OpenOfficeInstall()
        {
            return ResultDiagnostic.Run("OpenOffice", "Установка OpenOffice", rd =>
            {
                // Set before the check and cleared after it passes, so the recommendation stays on
                // the result only when the check throws.
                rd.Recomendation = "Для выгрузки таблиц в Calc установите OpenOffice.";
                // Only looks the ProgID up; null means it is not registered, and no instance is
                // created.
                if (Type.GetTypeFromProgID("com.sun.star.ServiceManager") == null)
                    throw new InvalidOperationException("OpenOffice не установлен.");
                rd.Recomendation = null;
                return "Установлен";
            });
        }

        public static ResultDiagnostic CodecsInstall()
        {
            return ResultDiagnostic.Run("Codecs", "Установка кодеков", rd =>
            {
                // OpenSubKey gives null when the class is not registered; the using disposes the
                // key on both paths.
                using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + H264_DECODER_CLSID))
                {
                    if (key == null)
                    {
                        rd.Recomendation = "Установите кодеки, поставляемые с ПО.";
                        throw new InvalidOperationException(string.Format("Декодер H.264 {0} не зарегистрирован.", H264_DECODER_CLSID));
                    }
                    // A null value name reads the key's default value, which is shown after the
                    // label.
                    return string.Format("Декодер H.264: {0}", key.GetValue(null));
                }
            });
        }

        public static ResultDiagnostic MSSQLInstall()
        {
            return ResultDiagnostic.Run("MSSQL", "Установка MS SQL Server", rd =>
            {
                using (var key = Registry.LocalMachine.OpenSubKey(SQL_SERVER_KEY))
                {
                    // A missing key, a missing value or a value that is not a string array all
                    // count as not installed.
                    var instances = key == null ? null : key.GetValue("InstalledInstances") as string[];
                    if (instances == null || instances.Length == 0)
                        throw new InvalidOperationException("MS SQL Server не установлен.");
                    return "Экземпляры: " + string.Join(", ", instances);
                }
            });
        }

        public static ResultDiagnostic MSSQLRun()
        {
            // Any service whose name starts with MSSQL matches, in any case, so the default
            // instance and named instances are all listed.
            return ServicesRun("MSSQL", "Работа MS SQL Server", i => i.StartsWith("MSSQL", StringComparison.OrdinalIgnoreCase));
        }

        public static ResultDiagnostic SSRSInstall()
        {
            return ResultDiagnostic.Run("SSRS", "Установка Reporting Services", rd =>
            {
                using (var key = Registry.LocalMachine.OpenSubKey(SQL_SERVER_KEY + @"\Instance Names\RS"))
                {
                    // A key with no values counts as not installed; the value names are shown as
                    // the instances.
                    if (key == null || key.ValueCount == 0)
                        throw new InvalidOperationException("Reporting Services не установлены.");
                    return "Экземпляры: " + string.Join(", ", key.GetValueNames());
                }
            });
        }

        public static ResultDiagnostic SSRSRun()
        {
            // Matches both service naming forms, names that start with ReportServer and the exact
            // name SQLServerReportingServices.
            return ServicesRun("SSRS", "Работа Reporting Services", i => i.StartsWith("ReportServer", StringComparison.OrdinalIgnoreCase) ||
                i.Equals("SQLServerReportingServices", StringComparison.OrdinalIgnoreCase));
        }

        public static ResultDiagnostic VMRun()
        {
            // Exact, case-sensitive match on the service name.
            return ServicesRun("VMServer", "Работа службы сервера ПО \"ВидеоМаркет\"", i => i == "PSServer3");
        }

        /// <summary>
        /// Подключение к БД поставщиком из настроек сервера; поставщик становится поставщиком данных проверок БД.
        /// </summary>
        public static ResultDiagnostic TestConnection()
        {
            // Reset before the run so a failed attempt never keeps the flag of an earlier success.
            DBConnectAccess = false;
            return ResultDiagnostic.Run("DataBase", "Подключение к базе данных", rd =>
            {
                // Server is set only by a successful Configurator.LoadServerConfig.
                IDataProvider provider = Configurator.Server.Provider;
                // Set before connecting, so the later database checks use this provider even when
                // the connection fails.
                PSStatic.SetDefaultDataProvider(provider);
                // The connection is opened and closed at once; reaching the flag means it opened.
                using (provider.OpenConnection())
                    DBConnectAccess = true;
                return string.Format("База данных: {0}", provider.DatabaseName);
            });
        }

        public static ResultDiagnostic DBSize()
        {
            return ResultDiagnostic.Run("DataBase", "Размер базы данных", rd =>
            {
                using (DbConnection con = PSStatic.DataProvider.OpenConnection())
                using (DbCommand cmd = con.CreateCommand())
                {
                    // The query follows the connection type: SQL Server gives the size in 8 KB
                    // pages, hence the product with 8192, so 1280 pages make 10485760 bytes; the
                    // other branch asks PostgreSQL for bytes directly.
                    cmd.CommandText = con is SqlConnection ? "SELECT SUM(CAST(size AS bigint)) * 8192 FROM sys.database_files" :
                        "SELECT pg_database_size(current_database())";
                    // Bytes over 1024*1024 give megabytes with one decimal: 10485760 bytes show as
                    // 10.0 MB, with the current culture's decimal sign.
                    return string.Format("{0:0.0} МБ", Convert.ToDouble(cmd.ExecuteScalar()) / (1024 * 1024));
                }
            });
        }

        /// <summary>
        /// Состояние служб Windows, выбранных по имени; ни одной - ошибка.
        /// </summary>
        private static ResultDiagnostic ServicesRun(string element_name, string test_name, Func<string, bool> filter)
        {
            return ResultDiagnostic.Run(element_name, test_name, rd =>
            {
                // The filter sees only the service name, not the display name.
                var services = ServiceController.GetServices().Where(i => filter(i.ServiceName)).ToArray();
                if (services.Length == 0)
                    throw new InvalidOperationException("Служба не найдена.");
                // A matching service that is not running sets Error, but the body still returns,
                // so the text lists every match with its status.
                if (services.Any(i => i.Status != ServiceControllerStatus.Running))
                    rd.Error = "Служба не запущена.";
                return string.Join(Environment.NewLine, services.Select(i => string.Format("{0}: {1}", i.ServiceName, i.Status)));
            });
        }
    }
}
