/*
 * Editor for service priorities and for the priority assigned to each element type, shown in two
 * data grids bound to observable collections owned by the window. Refresh rebuilds both
 * collections from the database, and committed cell edits write the value into the bound record
 * and update it in the database. Deleting a priority first resets references to it in element
 * types and tickets to 0, then deletes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using PSSDB;

namespace PSClient2.Dialogs
{
    /// <summary>
    /// Interaction logic for ServicePriorityWindow.xaml
    /// </summary>
    public partial class ServicePriorityWindow : Window
    {
        SELRABEXDatabase f_db;
        /// <summary>
        /// Both collections are created once in the constructor and afterwards only cleared and
        /// refilled, so the grid sources set in Window_Loaded stay valid.
        /// </summary>
        ObservableCollection<PSDBServicePriority> f_priority_items;
        ObservableCollection<PSDBElementType> f_element_items;

        public ServicePriorityWindow(SELRABEXDatabase db)
        {
            InitializeComponent();
            f_db = db;
            f_priority_items = new ObservableCollection<PSDBServicePriority>();
            f_element_items = new ObservableCollection<PSDBElementType>();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            data_priority.ItemsSource = f_priority_items;
            data_elements.ItemsSource = f_element_items;
            Refresh();
        }

        private void add_priority_Click(object sender, RoutedEventArgs e)
        {
            // New code is the current maximum plus one, and the default Name gets the code
            // appended; e.g. a maximum of 4 gives code 5 and a Name ending in "5". The record is
            // inserted at once, before any editing.
            int new_code = f_db.ServicePriority.Max<int>(i => i.Code, null) + 1;
            PSDBServicePriority rec = f_db.ServicePriority.CreateEntityRecord();
            rec.Code = new_code;
            rec.Name += new_code;
            rec.Insert();
            f_priority_items.Add(rec);
        }

        private void del_priority_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied to an array first, because removing items from the bound
            // collection changes SelectedItems during the loop.
            foreach (PSDBServicePriority item in data_priority.SelectedItems.OfType<PSDBServicePriority>().ToArray())
            {
                if (item != null)
                {
                    PSDBServicePriority db_rec = item;
                    //элементы
                    var db = f_db.ElementTypes.Filter(i => i.Priority.TypedKey == db_rec.Code);
                    foreach (PSDBElementType et in f_db.ElementTypes.Select(db).ToArray())
                    {
                        // References to the deleted priority are reset to 0 rather than removed,
                        // for element types and then tickets, before the priority itself is
                        // deleted.
                        et.Priority.TypedKey = 0;
                        et.Update();
                    }
                    //заявки
                    db = f_db.Tickets.Filter(i => i.Priority.TypedKey == db_rec.Code);
                    foreach (PSDBTicket et in f_db.Tickets.Select(db).ToArray())
                    {
                        et.Priority.TypedKey = 0;
                        et.Update();
                    }
                    //удаление в справочнике
                    db_rec.Delete();
                    f_priority_items.Remove(db_rec);
                }
            }
            // The final refresh reloads both grids, so element types show their reset priority.
            Refresh();
        }

        private void data_elements_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // Only committed edits in bound columns are saved; cancelled edits and other
                // column kinds are ignored.
                if (e.EditAction == DataGridEditAction.Commit && (e.Column is DataGridBoundColumn))
                {
                    PSDBElementType item = e.Row.DataContext as PSDBElementType;
                    // The binding source is pushed explicitly because CellEditEnding fires before
                    // the grid commits the binding, so Update would otherwise store the old value.
                    PushEditedValue(e.EditingElement);
                    if (item != null)
                        item.Update();
                }
            }
            catch (Exception err)
            {
                // On any failure both grids are reloaded from the database, dropping the edited
                // value, and the message is shown.
                Refresh();
                MessageBox.Show(err.Message);
            }
        }

        private void data_priority_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.EditAction == DataGridEditAction.Commit && (e.Column is DataGridBoundColumn))
                {
                    var head_idx = (e.Row.GetIndex());
                    // Blank text cancels the save by reloading, so an empty value is never
                    // written.
                    if (String.IsNullOrEmpty((e.EditingElement as TextBox).Text))
                    {
                        Refresh();
                        return;
                    }
                    PSDBServicePriority item = e.Row.DataContext as PSDBServicePriority;
                    PushEditedValue(e.EditingElement);
                    if (item != null)
                        item.Update();
                }
            }
            catch (Exception err)
            {
                Refresh();
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Handles only TextBox and CheckBox editors; any other editing element is left as is.
        /// </summary>
        private static void PushEditedValue(FrameworkElement el)
        {
            var tb = el as TextBox;
            if (tb != null)
            {
                var be = tb.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                    be.UpdateSource();
            }
            var cb = el as CheckBox;
            if (cb != null)
            {
                var be = cb.GetBindingExpression(CheckBox.IsCheckedProperty);
                if (be != null)
                    be.UpdateSource();
            }
        }

        void Refresh()
        {
            f_priority_items.Clear();
            f_element_items.Clear();

            // Priorities are ordered by Code and element types by PriorityCode, on top of whatever
            // order the query returns.
            foreach (PSDBServicePriority item in f_db.ServicePriority.SelectWithAutoSort().ToArray().OrderBy(x => x.Code))
            {
                f_priority_items.Add(item);
            }

            foreach (PSDBElementType item in f_db.ElementTypes.SelectWithAutoSort().ToArray().OrderBy(x => x.PriorityCode))
            {
                f_element_items.Add(item);
            }
        }
    }
}
