using System.IO;
using PSBase;
using PS3Intrf;

namespace PSServerBase
{
    /// <summary>
    /// Как сервер согласует время транзакций со своими часами.
    /// </summary>
    public enum PSTimeCorrectionMode
    {
        /// <summary>
        /// Время транзакции остаётся как есть.
        /// </summary>
        NoCorrection = 0,
        /// <summary>
        /// Время транзакции заменяется временем сервера.
        /// </summary>
        ServerTime = 1,
        /// <summary>
        /// По времени транзакций подводятся системные часы сервера.
        /// </summary>
        SystemTime = 2,
        /// <summary>
        /// Время задаёт касса (машина-источник) целиком; сервер его не трогает.
        /// </summary>
        MachineFully = 3,
    }

    /// <summary>
    /// Настройки сервера из PSServerConfig.xml в рабочей папке: поставщик данных (ProviderObject) и
    /// коррекция времени. Один экземпляр хранится в Current.
    /// </summary>
    public sealed class PSServerConfig : PSConfig
    {
        [PSObjectConfigField(false)]
        public PSTimeCorrectionMode TimeCorrectionMode { get; set; }
        [PSObjectConfigField(false)]
        public int TimeCorrectionMinPeriodMS { get; set; }
        [PSObjectConfigField(false)]
        public int TimeCorrectionAccuracyMS { get; set; }
        /// <summary>
        /// Граф фильтров сервера (PSServer3.PSGraphBuilder): источники и общая цепочка преобразователей.
        /// </summary>
        [PSObjectConfigField(false)]
        public PSAbstractGraphBuilder Graph { get; set; }
        /// <summary>
        /// Адрес и порт служб WCF для клиентов (net.tcp://ServerHost:ServerPort/PSServer3/...).
        /// </summary>
        [PSObjectConfigField(false)]
        public string ServerHost { get; set; }
        [PSObjectConfigField(false)]
        public int ServerPort { get; set; }
        /// <summary>
        /// Адрес (префикс HttpListener), на котором задача PSHttpHostJob отвечает на запросы HTTP API.
        /// </summary>
        [PSObjectConfigField(false)]
        public string APIHostPrefix { get; set; }

        /// <summary>
        /// Значения по-умолчанию остаются для полей, которых нет в файле.
        /// </summary>
        public PSServerConfig()
            : base(@"ServerConfig", @"PSServerConfig.xml")
        {
            this.TimeCorrectionMode = PSTimeCorrectionMode.NoCorrection;
            this.TimeCorrectionMinPeriodMS = 60000;
            this.TimeCorrectionAccuracyMS = 2000;
            this.ServerHost = "127.0.0.1";
            this.ServerPort = 19999;
            this.APIHostPrefix = "http://*:19996/";
        }

        #region Static Properties

        public static new PSServerConfig Current { get; private set; }

        #endregion

        #region Static Methods

        /// <summary>
        /// Вызывается один раз при старте. Без файла настроек создаются и сохраняются настройки по-умолчанию.
        /// </summary>
        public static void InitConfig()
        {
            if (PSServerConfig.Current != null) throw new PSException(@"Конфигурацию можно инициализировать только 1 раз.", null);
            PSServerConfig.Current = new PSServerConfig();
            if (File.Exists(PSServerConfig.Current.ConfigFile))
                PSServerConfig.Current.Load();
            else
            {
                PSServerConfig.Current.CreateDefaultConfig();
                PSServerConfig.Current.Save();
            }
            PSConfig.SetDefaultConfig(PSServerConfig.Current);
        }

        #endregion
    }
}
