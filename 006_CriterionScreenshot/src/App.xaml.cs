/*
 * Loads the server configuration at application startup and makes its data provider the default
 * for later database access.
 */
using System.Windows;
using PSServerBase;
using PSBase;
using PSSDB;
using TORDENO.DataModel;

namespace CriterionScreenshot
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The provider is read from PSServerConfig.Current on the next line, so InitConfig has
            // to run first.
            PSServerConfig.InitConfig();
            PSStatic.SetDefaultDataProvider(PSServerConfig.Current.Provider, null);
        }
    }
}
