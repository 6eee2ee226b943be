/*
 * Shows a month grid of staff work periods, one row per staff member and one column per day, and
 * lets the user edit a day cell through a popup. Picking a date rebuilds the grid through
 * LoadData. Double-clicking a day cell stores it in f_cur_cell and opens the popup. The popup's
 * period list, f_periods, is loaded once and kept until Reload clears it. On close, the chosen
 * period and dinner minutes are written back through StaffMonthGraph.Update, so a cell must have
 * been stored by the double-click before the close handler runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using PSSDB;
using PSClientBase;
using PSClientIntrf;
using System.Collections.ObjectModel;

namespace PSClient2.AnaliticsControls
{
    /// <summary>
    /// Interaction logic for StaffGraphControl.xaml
    /// </summary>
    public partial class StaffGraphControl : UserControl, IPSReloadControl
    {
        /// <summary>
        /// Starts at MinValue so that the first real date selection always differs from it and
        /// triggers a load.
        /// </summary>
        private DateTime f_last_date = DateTime.MinValue;
        /// <summary>
        /// The day cell being edited; set by the double-click handler and read again when the popup
        /// closes.
        /// </summary>
        private DataGridCell f_cur_cell;
        private List<StaffMonthGraph> collection = new List<StaffMonthGraph>();
        private ObservableCollection<PSDBPeriod> f_periods = new ObservableCollection<PSDBPeriod>();
        /// <summary>
        /// True only when the popup was closed by double-clicking a period; otherwise the close
        /// keeps the cell's existing text and only the dinner time changes.
        /// </summary>
        private bool popub_lst_dbl_click = false;
        public StaffGraphControl()
        {
            InitializeComponent();            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            date.SelectedDate = DateTime.Now;            
        }

        private void LoadData(DateTime period)
        {
            // The old rows and columns are dropped before the rebuild, so columns from a previous
            // month never remain.
            collection.Clear();
            grid_graph.Columns.Clear();
            grid_graph.ItemsSource = null;

            SELRABEXDatabase database = PSClientStatic.Database;
            List<PSDBStaff> staff_list = database.Staff.SelectWithAutoSort().ToList();
            // With no staff the grid is left with no columns and no rows.
            if (staff_list.Count() == 0)
            {
                return;
            }            
            DateTime f_min_date = new DateTime(period.Year, period.Month, 1);
            // This is the last day of the month, e.g. February 2024 gives 1 Feb + 28 days = 29
            // Feb; the filter below includes both ends.
            DateTime f_max_date = f_min_date.AddDays(DateTime.DaysInMonth(period.Year, period.Month) - 1);
            List<PSDBStaffGraph> graph = database.StaffGraph.Select(database.StaffGraph.Filter(x => x.Date >= f_min_date && x.Date <= f_max_date)).ToList();
            foreach (PSDBStaff staff in staff_list)
            {
                PSDBStaffGraph[] temp = graph.Where(x => x.Person.TypedKey == staff.ID).ToArray();
                StaffMonthGraph staff_month = new StaffMonthGraph(staff, temp);
                collection.Add(staff_month);

                // Matched records are removed, so each later staff member scans a shorter list and
                // each record belongs to at most one row.
                graph = graph.Where(x => x.Person.TypedKey != staff.ID).ToList();
            }

            // The name column uses counter 0, so the first day column gets 1 and day N of the
            // month binds to "DayN.FormatPeriod".
            int counter = 0;
            DateTime f_date = new DateTime(period.Year, period.Month, 1);
            Style f_orange = new Style(typeof(TextBlock));
            f_orange.Setters.Add(new Setter() { Property = TextBlock.TextWrappingProperty, Value = TextWrapping.Wrap });
            f_orange.Setters.Add(new Setter() { Property = TextBlock.BackgroundProperty, Value = Brushes.LightSalmon });

            Style f_white = new Style(typeof(TextBlock));
            f_white.Setters.Add(new Setter() { Property = TextBlock.TextWrappingProperty, Value = TextWrapping.Wrap });
            
            DataGridTextColumn f_column = new DataGridTextColumn();
            f_column.ElementStyle = f_white;
            f_column.Width = 150;
            f_column.Header = "Сотрудник";
            f_column.Binding = new Binding("Name");
            grid_graph.Columns.Add(f_column);
            counter++;

            // Adds one column per day until the month changes, e.g. 30 columns (Day1..Day30) for a
            // 30-day month.
            while (period.Month == f_date.Month)
            {
                f_column = new DataGridTextColumn();
                f_column.Width = 43;
                if (f_date.DayOfWeek == DayOfWeek.Saturday || f_date.DayOfWeek == DayOfWeek.Sunday)
                {
                    f_column.ElementStyle = f_orange;
                }
                else
                {
                    f_column.ElementStyle = f_white;
                }
                // The header shows the day number, a line break, then the day-of-week abbreviation
                // in parentheses, in the current culture.
                f_column.Header = f_date.ToString(string.Format("d{0}(ddd)", Environment.NewLine));
                // The handlers below read this path back as the column's SortMemberPath to find
                // which day a cell stands for.
                f_column.Binding = new Binding(string.Format("Day{0}.FormatPeriod", counter));
                grid_graph.Columns.Add(f_column);

                f_date = f_date.AddDays(1);
                counter++;
            }

            grid_graph.ItemsSource = collection;            
        }

        private void date_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!date.SelectedDate.HasValue)
            {
                return;
            }

            DateTime t = date.SelectedDate.Value;
            // Only the date part is compared, so selecting the same day again does not reload,
            // while any other day (even in the same month) does.
            if (f_last_date.Date == t.Date)
            {
                return;
            }

            LoadData(t);
            f_last_date = t;
        }

        private void DataGridCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            f_cur_cell = null;
            DataGridCell f_cell = (DataGridCell)sender;
            // The name column is bound to "Name", so double-clicks on it are ignored and
            // f_cur_cell stays null.
            if (f_cell.Column.SortMemberPath.StartsWith("Day"))
            {                
                f_cur_cell = f_cell;
                ShowPopupPeriods();                
            }
        }

        private void ShowPopupPeriods()
        {
            // Periods are fetched from the database only while the list is empty, i.e. the first
            // time or after Reload.
            if (f_periods.Count() == 0)
            {
                SELRABEXDatabase database = PSClientStatic.Database;
                List<PSDBPeriod> temp = database.Periods.SelectWithAutoSort().ToList();
                foreach (var t in temp)
                {
                    f_periods.Add(t);
                }
            }

            PopupWindow.IsOpen = true;
            // The same ObservableCollection stays bound, so later adds and deletes show in the
            // list without rebinding.
            if (lb_periods.ItemsSource == null)
            {
                lb_periods.ItemsSource = f_periods;
            }
                        
            string f_day = f_cur_cell.Column.SortMemberPath;
            // Turns "Day5.FormatPeriod" into "Day5", the key GetGraphic and Update take.
            string f_day_short = f_day.Substring(0, f_day.IndexOf('.'));            
            PSDBStaffGraph f_graph = ((StaffMonthGraph)f_cur_cell.DataContext).GetGraphic(f_day_short);
            if (f_graph != null)
            {
                tb_dinner.Text = f_graph.TimeDinner.ToString(); 
            }
            else
            {
                // With no stored record for that day, the dinner field defaults to 60.
                tb_dinner.Text = "60";
            }            
        }

        private void lst_periods_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            popub_lst_dbl_click = true;
            PopupWindow.IsOpen = false;
        }

        private void lb_periods_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            tb_start.Text = "";
            tb_end.Text = "";
            object obj = lb_periods.SelectedValue;
            if (obj == null)
            {
                return;
            }

            // A period such as "09:00-18:00" splits into start and end; text without exactly one
            // dash leaves both fields blank.
            string[] temp = ((PSDBPeriod)obj).Period.Split('-');
            if (temp.Count() != 2)
            {
                return;
            }

            tb_start.Text = temp[0];
            tb_end.Text = temp[1];
        }

        private void btn_period_add_Click(object sender, RoutedEventArgs e)
        {
            string f_str_period = GetStrPeriod(tb_start.Text, tb_end.Text);
            if (string.IsNullOrEmpty(f_str_period))
            {
                return;
            }
            
            // GetStrPeriod normalises the text, so "9-18" becomes "09:00-18:00" and is treated as
            // a duplicate of an existing "09:00-18:00".
            if(f_periods.Where(i=>i.Period == f_str_period).Count() == 0)
            {
                SELRABEXDatabase database = PSClientStatic.Database;
                PSDBPeriod f_period = database.Periods.CreateEntityRecord();
                f_period.Period = f_str_period;
                f_period.Insert();
                f_periods.Add(f_period);
            }
        }

        private void btn_period_del_Click(object sender, RoutedEventArgs e)
        {
            object obj = lb_periods.SelectedValue;
            if (obj == null)
            {
                return;
            }

            PSDBPeriod f_period = (PSDBPeriod)obj;
            // The "Нет" entry cannot be deleted; on close it clears the cell's period.
            if (f_period.Period == "Нет")
            {
                return;
            }

            f_period.Delete();
            f_periods.Remove(f_period);
        }

        private string GetStrPeriod(string time_start, string time_end)
        {
            try
            {
                if (string.IsNullOrEmpty(time_start) || string.IsNullOrEmpty(time_end))
                {
                    return null;
                }

                // A bare hour gets minutes appended, e.g. "9" becomes "9:00" and is formatted as
                // "09:00".
                if (!time_start.Contains(":"))
                {
                    time_start += ":00";
                }

                if (!time_end.Contains(":"))
                {
                    time_end += ":00";
                }

                TimeSpan f_start = TimeSpan.Parse(time_start);
                TimeSpan f_end = TimeSpan.Parse(time_end);
                // Values of a day or more are rejected; unparsable text also yields null, through
                // the catch.
                if (f_start.Days == 0 && f_end.Days == 0)
                {
                    return TimeSpan.Parse(time_start).ToString(@"hh\:mm") + "-" + TimeSpan.Parse(time_end).ToString(@"hh\:mm");
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        private void PopupWindow_Closed(object sender, EventArgs e)
        {            
            // The cell's current text is the value saved unless a period was chosen by
            // double-click.
            string f_time = (f_cur_cell.Content as TextBlock).Text;
            if (popub_lst_dbl_click)
            {
                object obj = lb_periods.SelectedValue;
                if (obj == null)
                {
                    // With nothing selected, this returns without calling Update, so neither the
                    // period nor the dinner time is saved.
                    return;
                }

                string t = ((PSDBPeriod)obj).Period;
                if (t != "Нет")
                {
                    f_time = t;
                }
                else
                {
                    f_time = "";
                }

                (f_cur_cell.Content as TextBlock).Text = f_time;                
            }

            int f_time_din;
            // Dinner text that is not a whole number is saved as 0 minutes.
            if (!int.TryParse(tb_dinner.Text, out f_time_din))
            {
                f_time_din = 0;
            }

            // Uses the same "DayN" key as ShowPopupPeriods. Update then receives that key, the
            // period text, the dinner minutes and the selected date.
            string f_day = f_cur_cell.Column.SortMemberPath;
            string f_day_short = f_day.Substring(0, f_day.IndexOf('.'));            
            ((StaffMonthGraph)f_cur_cell.DataContext).Update(f_day_short, f_time, f_time_din, date.SelectedDate.Value);

            // Cleared so that the next close without a list double-click keeps the cell's text.
            popub_lst_dbl_click = false;
        }


        #region IPSReloadControl Members

        /// <summary>
        /// f_last_date is left unchanged, so the grid is rebuilt only when a date with a different
        /// day is selected.
        /// </summary>
        public void Reload()
        {
            f_periods.Clear();
            collection.Clear();
            grid_graph.Columns.Clear();
            grid_graph.ItemsSource = null;
        }

        #endregion
    }
}
