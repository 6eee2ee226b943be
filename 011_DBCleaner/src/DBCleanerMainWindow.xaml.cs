/*
 * Runs a manual database cleanup from this window. The start button asks for Yes/No confirmation,
 * then builds a PSDBCleaner from the day count and the approved-violations checkbox. It runs the
 * cleaner on the UI thread under a wait cursor and reports success or the exception message. On
 * load, the window swaps the application's theme dictionary for the one named by a stored
 * parameter.
 */
namespace DBCleaner
{
    using System;
    using System.Windows;
    using System.Linq;
    using PSServerBase;
    using System.Windows.Input;
    using LANVETRO;

    /// <summary>
    /// Interaction logic for DBCleanerMainWindow.xaml
    /// </summary>
    public partial class DBCleanerMainWindow : Window
    {
        public DBCleanerMainWindow()
        {
            InitializeComponent();
            // Set here so that message boxes shown later can fall back to the window title as
            // their caption.
            LANVETRO.MyMsgBox.DefaultCaption = this.Title;
        }

        private void exit_buttton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void start_buttton_Click(object sender, RoutedEventArgs e)
        {
            if (MyMsgBox.Show(this, @"Выполнить очистку сейчас?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                MessageBoxResult.No)
            {
                return;
            }
            // The previous cursor is restored after either branch, and because the catch handles
            // every exception, that restore always runs.
            var old = Cursor;
            Cursor = Cursors.Wait;
            try
            {
                // An empty day field falls back to 30 days.
                PSDBCleaner job = new PSDBCleaner()
                {
                    Days = days_upd.Value ?? 30,
                    SaveApprovedViolations = save_approved_chb.IsChecked.Value
                };
                job.Run();
                MyMsgBox.Show(@"Очистка завершена.", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                MyMsgBox.Show(this, string.Format(@"Ошибка выполнения: {0}", ex.Message), null, 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            Cursor = old;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                object theme = SELRABEX.TmpParamManager.GetParamValue(SELRABEX.ParamType.Theme);
                if (theme != null)
                {
                    string themePath = string.Format(@"Themes\{0}.xaml", theme);
                    var dicts = Application.Current.Resources.MergedDictionaries;
                    // The swap happens only when no merged dictionary already points at the
                    // requested theme; for example, a theme value of Dark gives Themes\Dark.xaml.
                    // The first dictionary whose source begins with Themes is then replaced in
                    // place, which keeps its position in the merge order. Any failure leaves the
                    // current theme unchanged.
                    if (dicts.All(x => !x.Source.OriginalString.Contains(themePath)))
                    {
                        var switchDic = dicts.FirstOrDefault(x => x.Source.OriginalString.StartsWith("Themes"));
                        if (switchDic != null)
                        {
                            var resDic = new ResourceDictionary();
                            resDic.Source = new Uri(themePath, UriKind.Relative);
                            dicts[dicts.IndexOf(switchDic)] = resDic;
                        }
                    }
                }
            }
            catch { }
        }
    }
}
