using System;
using System.Windows;

namespace DBCleaner
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // PSDBCleaner works on the server's database: the provider comes from PSServerConfig.xml.
            try
            {
                PSServerBase.PSServerConfig.InitConfig();
                PSBase.PSStatic.SetDefaultDataProvider(PSServerBase.PSServerConfig.Current.Provider, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.Shutdown();
            }
        }
    }
}
