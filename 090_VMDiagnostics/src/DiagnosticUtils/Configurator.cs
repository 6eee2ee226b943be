/*
 * Reads the server and client configuration files from the installation folder into static
 * properties that the diagnostics show. Each loader catches every exception and reports it as an
 * Activate flag set to false plus an Error message, so callers check the flag instead of catching.
 * LoadServerConfig also keeps the loaded object in Server, which DiagnosticApp.TestConnection
 * reads, so a successful server load has to come before that test.
 */
using System;
using System.IO;
using PS3Intrf;
using PSBase;
using PSServerBase;

namespace DiagnosticUtils
{
    /// <summary>
    /// Настройки сервера (PSServerConfig.xml) и клиента (PSClientConfig.xml) из папки установки.
    /// </summary>
    public static class Configurator
    {
        public static bool SrvConfActivate { get; private set; }
        public static string SrvError { get; private set; }
        public static string SrvTimeCorMode { get; private set; }
        public static int SrvTimeCorMin { get; private set; }
        public static int SrvTimeAccuracy { get; private set; }

        public static bool ClientConfActivate { get; private set; }
        public static string ClientError { get; private set; }
        public static string ClientSrvHost { get; private set; }
        public static int ClientMaxCamHigh { get; private set; }
        public static bool ClientMediaProxy { get; private set; }

        /// <summary>
        /// Загруженные настройки сервера (поставщик данных для проверок БД).
        /// </summary>
        internal static PSServerConfig Server { get; private set; }

        public static void LoadServerConfig()
        {
            try
            {
                var config = new PSServerConfig();
                // The file name is taken from the config object; a missing file makes FindFile
                // throw, which ends in the catch below.
                config.LoadConfig(FindFile(config.ConfigFile));
                SrvTimeCorMode = config.TimeCorrectionMode.ToString();
                SrvTimeCorMin = config.TimeCorrectionMinPeriodMS;
                SrvTimeAccuracy = config.TimeCorrectionAccuracyMS;
                // Set only after every field was read, so a failed load keeps whatever Server held
                // before.
                Server = config;
                SrvConfActivate = true;
            }
            catch (Exception e)
            {
                // The other properties keep their earlier values on failure; only the flag and the
                // message change.
                SrvConfActivate = false;
                SrvError = e.Message;
            }
        }

        public static void LoadClientConfig()
        {
            try
            {
                var config = new ClientConfig();
                config.LoadConfig(FindFile("PSClientConfig.xml"));
                ClientSrvHost = config.ServerHost;
                ClientMaxCamHigh = config.MaxCamsInViewHighQuality;
                ClientMediaProxy = config.UseServerMediaProxy;
                ClientConfActivate = true;
            }
            catch (Exception e)
            {
                ClientConfActivate = false;
                ClientError = e.Message;
            }
        }

        /// <summary>
        /// Looks in the installation folder given by Utility.GetPath, not the working folder; the
        /// exception carries the full path both in its message and as FileName.
        /// </summary>
        private static string FindFile(string name)
        {
            string file = Path.Combine(Utility.GetPath(), name);
            if (!File.Exists(file))
                throw new FileNotFoundException(string.Format("Файл конфигурации {0} не найден.", file), file);
            return file;
        }

        /// <summary>
        /// Поля PSClientConfig (041), которые показывает диагностика.
        /// </summary>
        private sealed class ClientConfig : PSObject
        {
            /// <summary>
            /// Only these three values of the client's settings are declared here, the ones the
            /// diagnostics show.
            /// </summary>
            [PSObjectConfigField(false)]
            public string ServerHost { get; set; }
            [PSObjectConfigField(false)]
            public int MaxCamsInViewHighQuality { get; set; }
            [PSObjectConfigField(false)]
            public bool UseServerMediaProxy { get; set; }

            public ClientConfig() : base("ClientConfig") { }
        }
    }
}
