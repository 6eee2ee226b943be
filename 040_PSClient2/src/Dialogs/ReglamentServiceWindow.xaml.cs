/*
 * Dialog for maintaining service schedule records. A data grid lists the records, and an editor
 * panel edits one record at a time together with a month-by-day checkbox grid built in code.
 * Loading fills the list first and then builds the grid, so the grid exists before any record is
 * opened. Opening a record (add or double-click) pushes its schedule into the checkboxes, and
 * saving reads the checked cells back into a month-to-days dictionary, stores it on the record and
 * reloads the list. Column index is the month (1–12), row index is the day (1–31), and row 0 and
 * column 0 hold header labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Collections;
using System.Data.SqlClient;
using System.Globalization;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;
using PSSDB;
using PSClientBase;

namespace PSClient2.Dialogs
{
    /// <summary>
    /// Interaction logic for ReglamentServiceWindow.xaml
    /// </summary>
    public partial class ReglamentServiceWindow : Window
    {
        /// <summary>
        /// Database handle passed in by the caller; used for listing, creating records and finding
        /// free codes.
        /// </summary>
        SELRABEXDatabase f_db;
        public ReglamentServiceWindow(SELRABEXDatabase db)
        {
            InitializeComponent();
            f_db = db;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
            CreateSheduleControl();
        }

        private void Refresh()
        {
            // Reloads the list, hides the editor and clears its binding, so unsaved edits in the
            // panel are dropped.
            data_grid.Query = f_db.ServiceReglament.SelectWithAutoSort();
            grid_editor.Visibility = Visibility.Collapsed;
            grid_editor.DataContext = null;
        }

        void CreateSheduleControl()
        {
            // Thirteen columns: column 0 for day labels plus one per month. The 32 rows are row 0
            // for month labels plus days 1–31.
            for (int col_idx = 0; col_idx < 13; col_idx++)
            {
                ColumnDefinition cd = new ColumnDefinition() { Width = new GridLength(40) };
                grid_schedule.ColumnDefinitions.Add(cd);
            }
            for (int row_idx = 0; row_idx < 32; row_idx++)
            {
                RowDefinition rd = new RowDefinition() { Height = new GridLength(20) };
                grid_schedule.RowDefinitions.Add(rd);
            }
            int idx = 1;
            // The array of abbreviated month names has thirteen entries, so only the first twelve
            // are placed, in columns 1–12 of row 0.
            foreach (string m in DateTimeFormatInfo.CurrentInfo.AbbreviatedMonthNames.Take(12).ToArray())
            {
                Label test_lb = new Label()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontSize = 15,
                    Content = m
                };
                // Double-clicking a month header toggles that whole column.
                test_lb.MouseDoubleClick += CheckColumn_MouseDoubleClick;
                grid_schedule.Children.Add(test_lb);
                Grid.SetRow(test_lb, 0);
                Grid.SetColumn(test_lb, idx);
                idx++;
            }
            // Each day row gets a two-digit label in column 0, e.g. "07", that toggles the row on
            // double-click, followed by twelve checkboxes in columns 1–12. Every day 1–31 has a
            // box in every month, including dates such as 31 in a 30-day month.
            for (int row_idx = 1; row_idx < 32; row_idx++)
            {
                Label month_lb = new Label()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    FontSize = 14,
                    Content = row_idx.ToString("00"),
                    BorderThickness = new Thickness(2)
                };
                month_lb.MouseDoubleClick += CheckRow_MouseDoubleClick;
                grid_schedule.Children.Add(month_lb);
                Grid.SetRow(month_lb, row_idx);
                Grid.SetColumn(month_lb, 0);
                for (int col_idx = 1; col_idx < 13; col_idx++)
                {
                    CheckBox chb = new CheckBox()
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    grid_schedule.Children.Add(chb);
                    Grid.SetRow(chb, row_idx);
                    Grid.SetColumn(chb, col_idx);
                }
            }
        }

        /// <summary>
        /// Clears every checkbox, then checks the cell at column = month key and row = day for each
        /// listed day. Keys or days outside the grid find no checkbox and are skipped. Example: {3:
        /// [1, 15]} leaves only the boxes for day 1 and day 15 in the third month column checked.
        /// </summary>
        void SetSheduleValues(Dictionary<int, int[]> dic_schedule)
        {
            UIElement[] child_elements = grid_schedule.Children.Cast<UIElement>().Where(x => x is CheckBox).ToArray();
            foreach (UIElement element in child_elements)
            {
                (element as CheckBox).IsChecked = false;
            }
            foreach (KeyValuePair<int, int[]> kv in dic_schedule)
            {
                int month = kv.Key;
                int[] days = kv.Value;
                for (int day_idx = 0; day_idx < days.Length; day_idx++)
                {
                    int day = days[day_idx];
                    UIElement fe = child_elements.Where(x => Grid.GetColumn(x) == month && Grid.GetRow(x) == day).FirstOrDefault();
                    if (fe != null)
                        (fe as CheckBox).IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Inverse of SetSheduleValues: groups checked boxes by column into month-to-days arrays. A
        /// month with no checked day is absent from the result rather than mapped to an empty
        /// array, and days come out in ascending order because boxes were added row by row.
        /// </summary>
        Dictionary<int, int[]> GetSheduleValues()
        {
            Dictionary<int, List<int>> res = new Dictionary<int, List<int>>();
            UIElement[] child_elements = grid_schedule.Children.Cast<UIElement>().Where(x => (x is CheckBox && ((x as CheckBox).IsChecked == true))).ToArray();
            foreach (UIElement element in child_elements)
            {
                int col_idx = Grid.GetColumn(element);
                int row_idx = Grid.GetRow(element);
                if (!res.ContainsKey(col_idx))
                    res.Add(col_idx, new List<int>() { row_idx });
                else
                    res[col_idx].Add(row_idx);
            }
            return res.ToDictionary(i => i.Key, i => i.Value.ToArray());
        }

        private void CheckRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Uses the row of the clicked label; if any box in that row is checked, all are
            // cleared, otherwise all are checked.
            int row_idx = Grid.GetRow(e.Source as UIElement);
            UIElement[] child_elements = grid_schedule.Children.Cast<UIElement>().Where(x => (Grid.GetRow(x) == row_idx && x is CheckBox)).ToArray();
            bool check = child_elements.Any(x => (x as CheckBox).IsChecked == true);
            foreach (UIElement element in child_elements)
            {
                (element as CheckBox).IsChecked = (!check);
            }
        }

        private void CheckColumn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same toggle rule as the row handler, applied to the clicked month column.
            int col_idx = Grid.GetColumn(e.Source as UIElement);
            UIElement[] child_elements = grid_schedule.Children.Cast<UIElement>().Where(x => (Grid.GetColumn(x) == col_idx && x is CheckBox)).ToArray();
            bool check = child_elements.Any(x => (x as CheckBox).IsChecked == true);
            foreach (UIElement element in child_elements)
            {
                (element as CheckBox).IsChecked = (!check);
            }
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            PSDBServiceReglament db_rec = grid_editor.DataContext as PSDBServiceReglament;
            // A record without a positive Code is treated as new and gets the lowest free code
            // before it is stored.
            if (db_rec.Code <= 0)
                db_rec.Code = GetNewCode();
            // The schedule is read from the checkboxes only here, so grid changes reach the record
            // only on save.
            db_rec.SetShedule(GetSheduleValues());
            db_rec.InsertOrUpdate();
            Refresh();
        }

        /// <summary>
        /// Returns the smallest positive integer not yet used as a code, scanning 1 up to max+1 so
        /// a free value is always found. Example: codes {1, 2, 4} give 3, {1, 2} give 3, and an
        /// empty table gives 1.
        /// </summary>
        int GetNewCode()
        {
            int res = 1;

            IEnumerable<int> codes = from i in f_db.ServiceReglament.SelectWithAutoSort() select i.Code;

            if (codes.Count() > 0)
                for (int idx = 1; idx <= codes.Max() + 1; idx++)
                {
                    if (!codes.Contains(idx))
                    {
                        res = idx;
                        break;
                    }
                }
            return res;
        }

        private void btn_del_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected record at once, with no confirmation, then reloads the list.
            if (data_grid.SelectedRecord != null)
            {
                (data_grid.SelectedRecord as PSDBServiceReglament).Delete();
                Refresh();
            }
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            grid_editor.Visibility = Visibility.Visible;
            // A fresh record is bound to the editor; its Code stays unset until save assigns one.
            PSDBServiceReglament new_rec = f_db.ServiceReglament.CreateEntityRecord() as PSDBServiceReglament;
            grid_editor.DataContext = new_rec;
            SetSheduleValues(new_rec.GetDicSchedule());
        }

        private void data_grid_SelectedRecordChanged(object sender, RoutedEventArgs e)
        {
            // Changing the selection hides the editor without saving.
            grid_editor.Visibility = Visibility.Collapsed;
        }

        private void data_grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (data_grid.SelectedRecord != null)
            {
                // The editor is bound to the record returned by CreateCopy rather than to the
                // selected record itself.
                PSDBRecord db_rec = (data_grid.SelectedRecord as PSDBServiceReglament).CreateCopy() as PSDBRecord;
                grid_editor.DataContext = db_rec;
                SetSheduleValues((db_rec as PSDBServiceReglament).GetDicSchedule());
                grid_editor.Visibility = Visibility.Visible;
            }
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only hides the panel; the bound record stays as DataContext until the next
            // Refresh or open.
            grid_editor.Visibility = Visibility.Collapsed;
        }
    }
}
