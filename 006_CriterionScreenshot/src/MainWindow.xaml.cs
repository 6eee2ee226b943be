/*
 * Lets the user maintain the criterion list. Grid edits, the add and edit dialogs, and removal all
 * go through f_wrapper, and after each add, edit or removal the grid is bound again to the
 * wrapper's list. A restart button hands off to ServiceWindow.Restart.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PSServerBase;

namespace CriterionScreenshot
{
    /// <summary>
    /// Список критериев (Criterions.xml в рабочей папке): код, имя и активность правятся в таблице,
    /// канал - в EditCriterion; каждое изменение сразу записывается в файл.
    /// </summary>
    public partial class MainWindow : Window
    {
        private CriterionWrapper f_wrapper;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // f_wrapper stays null until the window has loaded, and every handler below relies on
            // Loaded having run first.
            f_wrapper = new CriterionWrapper();
            Reload();
        }

        private void Reload()
        {
            // Setting null first makes the grid rebuild its rows from the list's current contents,
            // even when the same collection object comes back.
            data_grid.ItemsSource = null;
            data_grid.ItemsSource = f_wrapper.Criterions;
        }

        private void data_grid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // A cancelled row edit saves nothing.
            if (e.EditAction != DataGridEditAction.Commit)
                return;
            var criterion = (Criterion)e.Row.Item;
            // The row's values reach the criterion once the edit is committed.
            Dispatcher.BeginInvoke(new System.Action(() => f_wrapper.AddOrUpdateCriterion(criterion)));
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            // The new code is one above the largest: codes 2 and 5 give 6. An empty list gives 1,
            // because Max throws on an empty sequence.
            var criterion = new Criterion { Code = f_wrapper.Criterions.Count == 0 ? 1 : f_wrapper.Criterions.Max(i => i.Code) + 1 };
            // ShowDialog returns a nullable bool, and only true saves, so cancelling or closing
            // the dialog adds nothing.
            if (new EditCriterion(criterion) { Owner = this }.ShowDialog() == true)
            {
                f_wrapper.AddOrUpdateCriterion(criterion);
                Reload();
            }
        }

        private void btn_edit_Click(object sender, RoutedEventArgs e)
        {
            var criterion = data_grid.SelectedItem as Criterion;
            if (criterion == null)
                return;
            if (new EditCriterion(criterion) { Owner = this }.ShowDialog() == true)
                f_wrapper.AddOrUpdateCriterion(criterion);
            // Reload runs even after a cancelled dialog, so the grid reads the list again.
            Reload();
        }

        private void data_grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks inside a row open the editor; a double-click on a header or on
            // empty space finds no DataGridRow and is ignored.
            if (ItemsControl.ContainerFromElement(data_grid, e.OriginalSource as DependencyObject) is DataGridRow)
                btn_edit_Click(sender, e);
        }

        private void btn_remove_Click(object sender, RoutedEventArgs e)
        {
            var criterion = data_grid.SelectedItem as Criterion;
            if (criterion == null)
                return;
            f_wrapper.RemoveCriterion(criterion);
            Reload();
        }

        private void btn_restart_Click(object sender, RoutedEventArgs e)
        {
            ServiceWindow.Restart();
        }
    }
}
