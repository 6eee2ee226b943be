using System;
using System.Windows;
using PSBase;
using PSServerBase;

namespace ViolationScreenshot
{
    /// <summary>
    /// Starts the settings of the screenshot job: the database is the server's (PSServerConfig.xml in the working
    /// folder), then MainWindow loads the job's config from it.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                PSServerConfig.InitConfig();
                PSStatic.SetDefaultDataProvider(PSServerConfig.Current.Provider, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Скриншоты нарушений", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
            }
        }
    }
}
