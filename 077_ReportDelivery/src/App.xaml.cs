using System;
using System.Windows;
using PSBase;
using PSServerBase;

namespace ReportDelivery
{
  /// <summary>
  /// Starts the settings of the report delivery job: the database is the server's (PSServerConfig.xml in the
  /// working folder), then MainWindow loads the job's config from it.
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
        MessageBox.Show(ex.Message, "Рассылка отчетов", MessageBoxButton.OK, MessageBoxImage.Error);
        Shutdown();
      }
    }
  }
}
