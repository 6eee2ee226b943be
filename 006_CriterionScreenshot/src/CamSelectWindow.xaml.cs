/*
 * Lists the database cameras in a grid and lets the user pick one by double-clicking its row. The
 * pick is stored in Camera and the window closes. Camera stays null if the window closes any other
 * way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PSSDB;
using PSBase;

namespace CriterionScreenshot
{
    public partial class CamSelectWindow : Window
    {
        public PSDBCamera Camera { get; private set; }

        public CamSelectWindow()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SELRABEXDatabase psss = PSStatic.GetDatabase(false);
            data_grid.ItemsSource = psss.Cameras.SelectWithAutoSort();
        }

        private void data_grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (data_grid.SelectedItem == null) { return;}
            // A row may still be selected while the double-click lands on a header or on empty
            // grid space, so only a click inside a DataGridRow counts as a choice.
            if (!(ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) is DataGridRow)) return;
            
            Camera = (PSDBCamera)data_grid.SelectedItem;
            this.Close();
        }
    }
}
