using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LANVETRO;
using LORSAVIO;
using PSClientBase;
using SELRABEX;

namespace PSClient2
{
    /// <summary>
    /// The client's start: settings from PSClientConfig.xml, the parameter editors of reports, the stored theme,
    /// then the login window, which opens the main window.
    /// </summary>
    public partial class App : Application
    {
        static App()
        {
            InitParameterControlFactory();
        }

        /// <summary>
        /// Date ranges of report parameters get DateRangeControl; selections from a reference table get
        /// ReferenceLookup (PSClientParameterControlFactory); the rest the base editors.
        /// </summary>
        private static void InitParameterControlFactory()
        {
            var f = new PSParameterControlFactoryByType();
            f.Add(typeof(PSRange<DateTime>), false, typeof(DateRangeControl));
            PSParameterControlFactory.AddFactory(f);
            PSParameterControlFactory.AddFactory(new PSClientParameterControlFactory());
        }

        private static void TreeViewItem_PreviewMouseRightButtonDownEvent(object sender, RoutedEventArgs e)
        {
            (sender as TreeViewItem).IsSelected = true;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            EventManager.RegisterClassHandler(
                typeof(TreeViewItem), UIElement.PreviewMouseRightButtonDownEvent, new RoutedEventHandler(TreeViewItem_PreviewMouseRightButtonDownEvent));
            PSClientConfig.InitConfig();
            LoadTheme();
            new LoginWindow(false).Show();
        }

        /// <summary>
        /// The theme chosen in the global settings (kept per user by TmpParamManager) replaces the first Themes
        /// dictionary.
        /// </summary>
        private void LoadTheme()
        {
            var theme = TmpParamManager.GetParamValue(ParamType.Theme);
            if (theme == null)
                return;
            var dicts = Resources.MergedDictionaries;
            var current = dicts.FirstOrDefault(x => x.Source != null && x.Source.OriginalString.StartsWith("Themes"));
            if (current != null)
                dicts[dicts.IndexOf(current)] = new ResourceDictionary() { Source = new Uri(string.Format("Themes/{0}.xaml", theme), UriKind.Relative) };
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            var ex = e.Exception;
            Trace.WriteLine(ex.ToString());
            while (ex.InnerException != null)
                ex = ex.InnerException;
            MyMsgBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            e.Handled = true;
        }
    }
}
