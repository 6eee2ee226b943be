/*
 * Holds the client's connection and media-proxy settings as one process-wide instance in Current.
 * InitConfig builds it with the constructor defaults and calls Load on it. It then registers it
 * through PSConfig.SetDefaultConfig and copies the proxy values into PSVideoIntrf.PSMediaConfig
 * via UpdateMediaConfig. Current stays null until InitConfig runs, so UpdateMediaConfig does
 * nothing before that.
 */
using PSBase;
using PS3Intrf;
using SOLLERO;

namespace PSClientBase
{
    public sealed class PSClientConfig : PSConfig
    {
        [PSObjectConfigField(false)]
        public string ServerHost { get; set; }
        [PSObjectConfigField(false)]
        public int ServerPort { get; private set; }
        [PSObjectConfigField(false)]
        public bool UseServerMediaProxy { get; private set; }
        [PSObjectConfigField(false)]
        public bool UseProxyLowQuality { get; private set; }
        [PSObjectConfigField(false)]
        public int MaxCamsInViewHighQuality { get; private set; }
        [PSObjectConfigField(false)]
        public int ServerMediaProxyPort { get; private set; }
        [PSObjectConfigField(false)]
        public bool UsePingServer { get; private set; }
        /// <summary>
        /// These defaults are in place before InitConfig calls Load. UseServerMediaProxy and
        /// UseProxyLowQuality are not set here, so they start as false.
        /// </summary>
        public PSClientConfig()
            : base(@"ClientConfig", @"PSClientConfig.xml")
        {
            this.ServerHost = "127.0.0.1";
            this.ServerPort = 19999;
            this.ServerMediaProxyPort = 19998;
            this.MaxCamsInViewHighQuality = 4;
            this.UsePingServer = true;
        }

        #region Static Properties

        public static PSClientConfig Current { get; private set; }

        #endregion

        #region Static Methods

        public static void InitConfig()
        {
            // A second call throws PSException, so initialisation happens once per process.
            if (PSClientConfig.Current != null) throw new PSException(@"Конфигурацию можно инициализировать только 1 раз.", null);
            PSClientConfig.Current = new PSClientConfig();
            PSClientConfig.Current.Load();
            PSConfig.SetDefaultConfig(PSClientConfig.Current);
            // Runs after Load so the media layer gets the loaded values rather than the defaults.
            PSClientConfig.UpdateMediaConfig();
        }
        /// <summary>
        /// Only ServerHost has a public setter. After changing it, call this again so
        /// PSMediaConfig.ProxyHost follows. ServerPort is not copied; the proxy uses
        /// ServerMediaProxyPort.
        /// </summary>
        public static void UpdateMediaConfig()
        {
            if (PSClientConfig.Current == null) return;
            PSVideoIntrf.PSMediaConfig.UseProxy = PSClientConfig.Current.UseServerMediaProxy;
            PSVideoIntrf.PSMediaConfig.UseProxyLowQuality = PSClientConfig.Current.UseProxyLowQuality;
            PSVideoIntrf.PSMediaConfig.ProxyHost = PSClientConfig.Current.ServerHost;
            PSVideoIntrf.PSMediaConfig.ProxyPort = PSClientConfig.Current.ServerMediaProxyPort;
        }

        #endregion
    }
}
