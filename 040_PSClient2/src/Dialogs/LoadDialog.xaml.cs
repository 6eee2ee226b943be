/*
 * Shows a loading window whose label text can be changed from any thread through UpdateProgress,
 * which runs the change on the label's dispatcher.
 */
using System.Windows;

namespace PSClient2.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для LoadDialog.xaml
    /// </summary>
    public partial class LoadDialog : Window
    {
        public LoadDialog()
        {
            InitializeComponent();
        }

        public void UpdateProgress(string message)
        {
            this.label.Dispatcher.Invoke(() =>
            {
                this.label.Content = message;
            });
        }
    }
}
