using System.Configuration;

namespace ReportLib.Properties
{
    /// <summary>
    /// The library's settings: the address of the report server's catalog service, which the installer finds and
    /// saves for the service's client.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings f_default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return f_default; }
        }

        [UserScopedSetting]
        [SpecialSetting(SpecialSetting.WebServiceUrl)]
        [DefaultSettingValue("http://127.0.0.1/ReportServer/ReportService2010.asmx")]
        public string WebReference_RS2010
        {
            get { return (string)this["WebReference_RS2010"]; }
            set { this["WebReference_RS2010"] = value; }
        }
    }
}
