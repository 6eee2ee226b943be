/*
 * A window for editing layout groups and the layouts inside each group, shown in two grids. The
 * constructor loads the groups the current user may see, sorted by name, into a collection view.
 * Whenever the current group changes, the layouts view is rebuilt from that group's layouts,
 * ordered by Sorter. Rows are written to the database when a row edit ends, or when a layout's
 * parameters change. New rows get the next free numbered name, and rows removed from either view
 * are deleted from the database by the collection-changed handlers.
 */
using PSClientBase;
using TORDENO.DataModel;
using PSSDB;
using LANVETRO;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для LayoutEditor.xaml
    /// </summary>
    public partial class LayoutEditor : Window
    {
        /// <summary>
        /// Groups shown in the upper grid; f_lg is the group whose layouts are currently shown, or
        /// null when no group is current.
        /// </summary>
        private List<PSDBLayoutGroup> f_groups;
        private ListCollectionView f_groups_bind;
        private PSDBLayoutGroup f_lg;

        /// <summary>
        /// Layouts of f_lg and their view; both are replaced each time the current group changes.
        /// </summary>
        private List<PSDBLayout> f_layouts;
        private ListCollectionView f_layouts_bind;

        public LayoutEditor()
        {
            InitializeComponent();
            // A group is listed when it belongs to the current user, or when it is marked for all
            // users and the user is a layout administrator.
            f_groups = new List<PSDBLayoutGroup>(
                PSClientStatic.Database.LayoutGroups.Select(
                    PSClientStatic.Database.LayoutGroups.Filter((i) => ((i.AllUsers == true && PSClientStatic.User.Role.Layout.IsAdmin == true) || i.User == PSClientStatic.User.ID)),
                    new SortFieldIdentInfo(
                        PSClientStatic.Database.LayoutGroups.GetFieldIdent<string>(i => i.Name),
                        SortOrder.Ascending
                    )
                )
            );
            f_groups_bind = new ListCollectionView(f_groups);
            // The CollectionChanged handler attached next deletes groups removed from this view
            // from the database.
            f_groups_bind.CurrentChanged += F_groups_bind_CurrentChanged;
            ((INotifyCollectionChanged)f_groups_bind).CollectionChanged += LayoutEditor_CollectionChanged;
            groups.ItemsSource = f_groups_bind;
            // Users who are not layout administrators do not see the all_users_col and
            // individual_cam_col columns.
            if (!PSClientStatic.User.Role.Layout.IsAdmin)
            {
                this.all_users_col.Visibility = Visibility.Collapsed;
                this.individual_cam_col.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Groups reported in OldItems, for example a row deleted in the grid, are deleted from the
        /// database at once. New and edited groups are saved in groups_RowEditEnding instead.
        /// </summary>
        private void LayoutEditor_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (PSDBLayoutGroup lg in e.OldItems.OfType<PSDBLayoutGroup>())
                {
                    lg.Delete();
                }
            }
        }

        /// <summary>
        /// Builds a fresh view over the current group's layouts, sorted by Sorter, so the layouts
        /// grid always shows f_lg. When no group is current, all layout fields are cleared and the
        /// grid is emptied.
        /// </summary>
        private void F_groups_bind_CurrentChanged(object sender, EventArgs e)
        {
            PSDBLayoutGroup lg = (PSDBLayoutGroup)f_groups_bind.CurrentItem;
            if (lg != null)
            {
                f_lg = lg;
                f_layouts = new List<PSDBLayout>(
                    lg.Layouts.Select()
                    .OrderBy(i => i.Sorter)
                );
                f_layouts_bind = new ListCollectionView(f_layouts);
                ((INotifyCollectionChanged)f_layouts_bind).CollectionChanged += LayoutEditor_CollectionChanged1;
                layouts.ItemsSource = f_layouts_bind;
            }
            else
            {
                f_lg = null;
                f_layouts = null;
                f_layouts_bind = null;
                layouts.ItemsSource = null;
            }
        }

        /// <summary>
        /// As for groups, layouts reported in OldItems of the current view are deleted from the
        /// database.
        /// </summary>
        private void LayoutEditor_CollectionChanged1(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (PSDBLayout l in e.OldItems.OfType<PSDBLayout>())
                {
                    l.Delete();
                }
            }
        }

        /// <summary>
        /// Supplies the row the grid adds: a group record for the current user and the active POS
        /// object, saved when its row edit ends.
        /// </summary>
        private void groups_AddingNewItem(object sender, AddingNewItemEventArgs e)
        {
            PSDBLayoutGroup lg = PSClientStatic.Database.LayoutGroups.CreateEntityRecord();
            lg.POSObject.TypedKey = PSClientStatic.Database.ActivePOSObject.Code;
            lg.User = PSClientStatic.User.ID;

            // The name number is one above the largest number in existing names of the form
            // "Группа N". For example, "Группа 1" and "Группа 3" leave i0 = 4, and with no such
            // names the result is "Группа 1". Names with a non-numeric suffix are skipped.
            int i0 = 1;
            foreach (PSDBLayoutGroup lg1 in f_groups)
            {
                int i;
                if (lg1.Name.StartsWith("Группа ") &&
                    int.TryParse(lg1.Name.Substring("Группа ".Length), out i) &&
                    i >= i0)
                {
                    i0 = i + 1;
                }
            }
            lg.Name = "Группа " + i0;
            e.NewItem = lg;
        }

        /// <summary>
        /// Same numbering scheme with "Раскладка N", counted only within the current group. The
        /// record is linked to f_lg, so adding a layout needs a current group.
        /// </summary>
        private void layouts_AddingNewItem(object sender, AddingNewItemEventArgs e)
        {
            PSDBLayout layout = PSClientStatic.Database.Layouts.CreateEntityRecord();
            layout.LayoutGroup.TypedKey = f_lg.ID;

            int i0 = 1;
            foreach (PSDBLayout l in f_layouts)
            {
                int i;
                if (l.Name.StartsWith("Раскладка ") &&
                    int.TryParse(l.Name.Substring("Раскладка ".Length), out i) &&
                    i >= i0)
                {
                    i0 = i + 1;
                }
            }

            layout.Name = "Раскладка " + i0;
            e.NewItem = layout;
        }

        /// <summary>
        /// Saves the group when its row edit ends. If the save throws, the edit is cancelled so the
        /// row stays in edit mode, and the error message is shown.
        /// </summary>
        private void groups_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            PSDBLayoutGroup lg = (PSDBLayoutGroup)e.Row.Item;
            Trace.WriteLine(string.Format("RowEditEnding: {0}, {1}", e.EditAction, lg.Name));
            try
            {
                lg.InsertOrUpdate();
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                MyMsgBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// The size and order of a layout (its row details) are saved as soon as they change.
        /// </summary>
        private void layout_param_Changed(object sender, EventArgs e)
        {
            // The sender is the row-details control, whose DataContext is the layout; any other
            // DataContext is ignored.
            var layout = ((FrameworkElement)sender).DataContext as PSDBLayout;
            if (layout != null)
                layout.InsertOrUpdate();
        }

        /// <summary>
        /// Same save-or-cancel handling as groups_RowEditEnding, applied to a layout.
        /// </summary>
        private void layouts_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            PSDBLayout layout = (PSDBLayout)e.Row.Item;
            Trace.WriteLine(string.Format("RowEditEnding: {0}, {1}", e.EditAction, layout.Name));
            try
            {
                layout.InsertOrUpdate();
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                MyMsgBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
