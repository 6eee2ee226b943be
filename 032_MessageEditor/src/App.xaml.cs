using System;
using System.Windows;

namespace MessageEditor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // MainWindow takes the database in a field initializer: the provider is set before it is made.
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
