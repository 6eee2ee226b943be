/*
 * Shows a list of staff records, lets the user edit them, and keeps monthly shift records for each
 * staff member. StaffControl fills grid_staff from the Staff table. It opens grid_edit as an
 * inline editor for a new or selected record and saves or deletes through the record's own
 * methods, then re-queries the grid after each change. StaffMonthGraph holds one person's shift
 * records for a month in the properties Day1 to Day31 and reaches them by name through reflection.
 * Its Update method creates, changes or deletes one day's record and derives the start, end and
 * worked minutes from a period string.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PSClientIntrf;
using PSSDB;
using LANVETRO;

namespace PSClient2.AnaliticsControls
{
    /// <summary>
    /// Логика взаимодействия для StaffControl.xaml
    /// </summary>
    public partial class StaffControl : UserControl, IPSReloadControl
    {
        public StaffControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reload, the IPSReloadControl entry point, runs the same query as the first load.
        /// </summary>
        public void Reload()
        {
            Refresh();
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            // The new record exists only in memory until save calls InsertOrUpdate on it;
            // cancelling discards it without a database write.
            grid_edit.DataContext = PSClientBase.PSClientStatic.Database.Staff.CreateEntityRecord();
            grid_edit.Visibility = Visibility.Visible;
        }

        private void btn_del_Click(object sender, RoutedEventArgs e)
        {
            object rec = grid_staff.SelectedRecord;
            if (rec == null)
            {
                return;
            }

            PSDBStaff staff = (PSDBStaff)rec;
            var r = MyMsgBox.Show(string.Format("Вы дейсвтиельно хотите удалить сотрудника\r\n№ {0}\r\n{1}",
                staff.ID,
                staff.Name),
                "Подтвердите удаление",
                MessageBoxButton.YesNo,
                MessageBoxImage.Asterisk);

            // The dialog offers only Yes and No, so any answer other than No goes on to delete.
            if (r == MessageBoxResult.No)
            {
                return;
            }

            // The person's StaffGraph rows, matched on the staff ID, are deleted before the staff
            // record itself.
            staff.Database.StaffGraph.Delete(staff.Database.StaffGraph.Filter(i => i.Person.TypedKey == staff.ID));
            staff.Delete();
            Refresh();
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, so this flag limits
        /// the automatic query to the first time.
        /// </summary>
        private bool is_loaded = false;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (is_loaded)
            {
                return;
            }

            Refresh();
            is_loaded = true;
        }

        void Refresh()
        {
            // Assigning a new query is what reloads the grid, so every change path ends here.
            grid_staff.Query = PSClientBase.PSClientStatic.Database.Staff.SelectWithAutoSort();
        }

        private void grid_staff_DoubleClick(object sender, RoutedEventArgs e)
        {
            object rec = grid_staff.SelectedRecord;
            if (rec == null)
            {
                return;
            }

            // The selected record object itself becomes the editor's DataContext, so save writes
            // that same instance.
            grid_edit.DataContext = (PSDBStaff)rec;
            grid_edit.Visibility = Visibility.Visible;
        }

        private void btn_edit_save_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckStaffData())
            {
                MyMsgBox.Show("Не заполнены обязательные поля", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ((PSDBStaff)grid_edit.DataContext).InsertOrUpdate();
            grid_edit.Visibility = Visibility.Collapsed;
            Refresh();

        }

        private void btn_edit_cancel_Click(object sender, RoutedEventArgs e)
        {
            grid_edit.Visibility = Visibility.Collapsed;
        }

        bool CheckStaffData()
        {
            // Only the ID and name boxes are required, and a missing DataContext also fails the
            // check, which keeps save from casting null.
            return grid_edit.DataContext != null && !string.IsNullOrEmpty(tb_id.Text) && !string.IsNullOrEmpty(tb_name.Text);
        }
    }

    public class StaffMonthGraph
    {
        public string Name { get; set; }
        public PSDBStaffGraph Day1 { get; set; }
        public PSDBStaffGraph Day2 { get; set; }
        public PSDBStaffGraph Day3 { get; set; }
        public PSDBStaffGraph Day4 { get; set; }
        public PSDBStaffGraph Day5 { get; set; }
        public PSDBStaffGraph Day6 { get; set; }
        public PSDBStaffGraph Day7 { get; set; }
        public PSDBStaffGraph Day8 { get; set; }
        public PSDBStaffGraph Day9 { get; set; }
        public PSDBStaffGraph Day10 { get; set; }
        public PSDBStaffGraph Day11 { get; set; }
        public PSDBStaffGraph Day12 { get; set; }
        public PSDBStaffGraph Day13 { get; set; }
        public PSDBStaffGraph Day14 { get; set; }
        public PSDBStaffGraph Day15 { get; set; }
        public PSDBStaffGraph Day16 { get; set; }
        public PSDBStaffGraph Day17 { get; set; }
        public PSDBStaffGraph Day18 { get; set; }
        public PSDBStaffGraph Day19 { get; set; }
        public PSDBStaffGraph Day20 { get; set; }
        public PSDBStaffGraph Day21 { get; set; }
        public PSDBStaffGraph Day22 { get; set; }
        public PSDBStaffGraph Day23 { get; set; }
        public PSDBStaffGraph Day24 { get; set; }
        public PSDBStaffGraph Day25 { get; set; }
        public PSDBStaffGraph Day26 { get; set; }
        public PSDBStaffGraph Day27 { get; set; }
        public PSDBStaffGraph Day28 { get; set; }
        public PSDBStaffGraph Day29 { get; set; }
        public PSDBStaffGraph Day30 { get; set; }
        public PSDBStaffGraph Day31 { get; set; }

        /// <summary>
        /// Kept as the person key for graph records that Update creates.
        /// </summary>
        private string f_staff_id;

        public StaffMonthGraph(PSDBStaff staff, PSDBStaffGraph[] day_graphics)
        {
            f_staff_id = staff.ID;
            this.Name = staff.Name;
            // A null array, or one with more than 31 records, leaves every Day property null while
            // Name and the ID are still set.
            if(day_graphics == null || day_graphics.Count() > 31)
            {
                return;
            }

            SetGraphForDays(day_graphics);
        }

        private void SetGraphForDays(PSDBStaffGraph[] day_graphics)
        {
            foreach (var gr in day_graphics)
            {
                // The target property comes from the day of the month, so a record dated the 5th
                // goes to Day5. If two records share a day, the later one wins.
                this.GetType().GetProperty(string.Format("Day{0}", gr.Date.Day)).SetValue(this, gr);
            }
        }

        /// <summary>
        /// prop_name must be one of the Day properties. For an unknown name GetProperty returns
        /// null, and the GetValue call then throws.
        /// </summary>
        public PSDBStaffGraph GetGraphic(string prop_name)
        {
            return (PSDBStaffGraph)this.GetType().GetProperty(prop_name).GetValue(this, null);
        }

        public void Update(string prop_day, string format_period, int dinner_min, DateTime period)
        {
            System.Reflection.PropertyInfo p = this.GetType().GetProperty(prop_day);
            PSDBStaffGraph graph = (PSDBStaffGraph)p.GetValue(this, null);
            // An empty period means the day is cleared: that person's StaffWork row for the same
            // date is removed first, then the graph record, then the property is set to null.
            if (string.IsNullOrEmpty(format_period))
            {
                if (graph != null)
                {
                    var selrabex_db = graph.Database;
                    var dw = selrabex_db.StaffWork.Select(selrabex_db.StaffWork.Filter(x => x.Date == graph.Date && x.PersonID == graph.Person.TypedKey)).FirstOrDefault();
                    if (dw != null)
                    {
                        dw.Delete();
                    }

                    graph.Delete();
                    p.SetValue(this, null);
                }

                return;
            }

            // The day number comes from the property name ("Day12" gives 12), and period supplies
            // only the year and month. A day past the month's end, such as Day31 in a 30-day
            // month, makes the DateTime constructor throw.
            int day_inx = int.Parse(prop_day.Replace("Day", ""));
            if (graph == null)
            {
                // A new record is filled, given its calculated minutes, inserted, and then stored
                // back into its Day property.
                graph = PSClientBase.PSClientStatic.Database.StaffGraph.CreateEntityRecord();
                graph.Person.TypedKey = f_staff_id;
                graph.PersonName = this.Name;
                graph.TimeDinner = dinner_min;
                graph.FormatPeriod = format_period;
                graph.Date = new DateTime(period.Year, period.Month, day_inx);

                this.SetCalculatedFields(format_period, dinner_min, ref graph);
                graph.Insert();

                SetGraphForDays(new PSDBStaffGraph[] {graph});
            }
            else
            {
                // An existing record is written only when the period or the dinner time differs.
                // Its Date is never changed here.
                if (graph.FormatPeriod != format_period || graph.TimeDinner != dinner_min)
                {
                    graph.FormatPeriod = format_period;
                    this.SetCalculatedFields(format_period, dinner_min, ref graph);
                    graph.Update();
                    SetGraphForDays(new PSDBStaffGraph[] { graph });
                }
            }
        }

        /// <summary>
        /// The period is split on '-', and each half is parsed by TimeSpan.Parse into minutes since
        /// midnight.
        /// </summary>
        void SetCalculatedFields(string format_period, int dinner_min, ref PSDBStaffGraph graph)
        {
            string[] d_arr = format_period.Split(new char[] {'-'});
            int start_min = (int)TimeSpan.Parse(d_arr[0]).TotalMinutes;
            // A start at midnight is moved to minute 1.
            if (start_min == 0)
            {
                start_min = 1;
            }

            int end_min = (int)TimeSpan.Parse(d_arr[1]).TotalMinutes;
            // An end at midnight becomes 1439, so "08:00-00:00" counts as a same-day period.
            if (end_min == 0)
            {
                end_min = 1439;
            }
            
            graph.StartMin = start_min;
            graph.EndMin = end_min;
            graph.TimeDinner = dinner_min;

            int work_min = 0;
            // For example, "08:00-17:00" with 60 dinner minutes gives 1020 - 480 - 60 = 480.
            if (start_min < end_min)
            {
                // НАРМАЛЬНЫЙ период
                work_min = end_min - start_min - dinner_min;
            }
            else if (start_min == end_min)
            {
                // Equal start and end count as a full 1440-minute day, with no dinner time
                // subtracted.
                work_min = 1440;
            }
            else
            {
                // ПЕРЕХОД
                work_min = 1440 - start_min + end_min - dinner_min;
            }

            // An overnight period such as "22:00-06:00" with 30 dinner minutes gives 1440 - 1320 +
            // 360 - 30 = 450.
            graph.TimeWork = work_min;
        }
    }
}
