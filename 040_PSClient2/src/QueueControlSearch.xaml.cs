/*
 * Shows the average queue length at each cash desk for a chosen date range, split into fixed
 * time-of-day slots, plus incident figures for a desk picked from that table. A search click reads
 * the date pickers and slot size on the UI thread and hands them to a background task. That task
 * builds and runs an SQL query, turns the result into one string list per desk, and posts back to
 * the dispatcher, where the grid columns are built and bound. Selecting a row starts a second task
 * that counts that desk's queue alarms and posts the totals back. The search button and the grid
 * stay disabled while their task runs, and the matching finish method re-enables them.
 */
using PSBase;
using PSClientBase;
using PSClientIntrf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for QueueControlSearch.xaml
    /// </summary>
    public partial class QueueControlSearch : System.Windows.Controls.UserControl, IPSReloadControl
    {
        /// <summary>
        /// Параметры для передачи в асинхронную задачу
        /// </summary>
        private class TaskParams
        {
            /// <summary>
            /// Snapshot of the search inputs. It is taken on the UI thread because the background
            /// task cannot read WPF controls, which belong to the thread that created them.
            /// </summary>
            public DateTime Start { get; private set; }
            public DateTime End { get; private set; }
            public TimeSpan Interval { get; private set; }
            public TaskParams(DateTime start, DateTime end, TimeSpan interval)
            {
                this.Start = start;
                this.End = end;
                this.Interval = interval;
            }
        }

        /// <summary>
        /// Опорные данные для отображения об инцидентах.
        /// </summary>
        private struct AlarmsInfo
        {
            /// <summary>
            /// Set as the DataContext of gb_alarms. A default value has AlarmCount 0, which
            /// FinishLoadAlarmInfo treats as "no incidents found".
            /// </summary>
            public int Cash { get; set; }
            public int AlarmCount { get; set; }
            public int AlarmPlayCount { get; set; }
            public int NotResolved { get; set; }
            public string Percent { get; set; }                
        }

        
        /// <summary>
        /// Инициализирует новый объект класса <see cref="QueueControlSearch"/>.
        /// </summary>
        public QueueControlSearch()
        {
            this.InitializeComponent();
            // Both pickers start on today, so an immediate search covers the current day.
            this.dt_start.SelectedDate = DateTime.Today;
            this.dt_end.SelectedDate = DateTime.Today;
        }

        /// <summary>
        /// Обработчик события загрузки юзер-контрола
        /// </summary>
        /// <param name="sender">Объект, инициирующий событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Получает начальную дату поиска.
        /// </summary>
        /// <value>Начальная дата поиска.</value>
        public DateTime StartDate
        {
            get
            {
                DateTime cur_start;
                // If the picker text does not parse, the search falls back to today at midnight.
                if (DateTime.TryParse(this.dt_start.Text, out cur_start))
                {
                    return cur_start;
                }
                return DateTime.Today;
            }           
        }

        /// <summary>
        /// Получает конечную дату поиска.
        /// </summary>
        /// <value>Конечная дата поиска.</value>
        public DateTime EndDate
        {
            get
            {
                DateTime cur_end;
                if (DateTime.TryParse(this.dt_end.Text, out cur_end))
                {
                    // The chosen day's midnight plus 23 hours, so the range ends at 23:00 of that
                    // day; readings after 23:00 fall outside the date filter.
                    return cur_end.AddHours(23);
                }
                return DateTime.Today.AddHours(23);
            }
        }

        /// <summary>
        /// Получает значение кванта группировки данных в минутах.
        /// </summary>
        /// <value>Значение кванта группировки данных в минутах.</value>
        public int Kvant
        {
            get
            {
                // A missing value or one outside the control's Minimum–Maximum range gives a
                // 30-minute slot instead.
                if (this.kvant.Value != null && this.kvant.Value <= this.kvant.Maximum && this.kvant.Value >= this.kvant.Minimum)
                {
                    return this.kvant.Value.Value;
                }
                return 30;
            }
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку поиска очередей.
        /// </summary>
        /// <param name="sender">Объект, инициирующий событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void btn_go_Click(object sender, RoutedEventArgs e)
        {
            // Stays disabled until FinishLoadQueueData runs, so only one search runs at a time.
            this.btn_go.IsEnabled = false;
            this.grid.Columns.Clear();
            this.grid.ItemsSource = null;
            this.grid.Visibility = Visibility.Collapsed;
            this.tb_caption_alarm.Visibility = Visibility.Collapsed;
            this.gb_alarms.Visibility = Visibility.Collapsed;
            this.tb_caption_queue.Visibility = Visibility.Visible;
            this.tb_caption_queue.Text = "Сбор информации по очередям . . .";
            // StartDate, EndDate and Kvant are read here on the UI thread, before the task starts
            // on a pool thread.
            Task task = new Task(this.LoadQueueData, new TaskParams(this.StartDate, this.EndDate, TimeSpan.FromMinutes(this.Kvant)));
            task.Start();
        }

        /// <summary>
        /// Выводит данные о количестве очередей.
        /// </summary>
        /// <param name="state">Объект, содержащий параметры поиска очередей.</param>
        private void LoadQueueData(object state)
        {
            // These two lists are declared outside the try block so the catch can still post
            // whatever was gathered. If the failure happens before any desk row is added, the UI
            // shows the "not found" message.
            List<object> sourceCollection = new List<object>();
            List<string> intervals = new List<string>();
            try
            {
                TaskParams prms = (TaskParams)state;
                // The outer select averages queue_count per slot label and desk. The inner select
                // gives each reading a label from the CASE branches built below.
                StringBuilder builder = new StringBuilder("select T1.interval, T1.cash_no, AVG(T1.queue_count) from");
                builder.AppendLine("(select \"interval\" = case");
                TimeSpan kvant = prms.Interval;

                // Slots always cover 09:00 to 23:00 of each day, whatever the chosen dates.
                TimeSpan start = new TimeSpan(9, 0, 0);
                TimeSpan end = new TimeSpan(23, 0, 0);

                TimeSpan time_from = start;


                #region columns
                System.Collections.Generic.List<System.Windows.Controls.DataGridTextColumn> columns = new List<DataGridTextColumn>();

                int column_counter = 0;
                DataGridTextColumn column = new DataGridTextColumn();
                column.Header = "Касса";
                column.Binding = new System.Windows.Data.Binding(string.Format("[{0}]", column_counter));
                columns.Add(column);
                column_counter++;

                #endregion

                // The end is inclusive. With a 30-minute slot, keys run 09:00, 09:30, …, 23:00,
                // which gives 29 slots; the last one spans 23:00–23:30.
                while (time_from <= end)
                {
                    string key = string.Format("{0:00}:{1:00}", time_from.Hours, time_from.Minutes);
                    intervals.Add(key);
                    // Adjacent ranges share their boundary. CASE takes the first matching branch,
                    // so a reading at exactly 09:30 counts toward the 09:00 slot.
                    builder.AppendLine(string.Format("when cast(date as time) between '{0}' and '{1}' then '{2}'", time_from, time_from.Add(kvant), key));
                    time_from = time_from.Add(kvant);

                    #region columns
                    column = new DataGridTextColumn();
                    column.Header = key;
                    column.Binding = new System.Windows.Data.Binding(string.Format("[{0}]", column_counter));
                    columns.Add(column);
                    column_counter++;
                    #endregion
                }
                // A reading matching no branch (for example, before 09:00) gets a NULL label. NULL
                // fails the <> '' test below, so it drops out.
                builder.AppendLine("end , cash_no, queue_count ");
                builder.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "FROM queue_status where date between '{0:yyyy-MM-ddTHH:mm:ss}' and '{1:yyyy-MM-ddTHH:mm:ss}' ) T1 ", prms.Start, prms.End));
                builder.AppendLine(" where T1.interval <> '' ");
                builder.AppendLine("group by T1.interval, T1.cash_no");
                string query = builder.ToString();
                DbDataReader reader = PSClientConfig.Current.Provider.Select(query);
                ObservableCollection<object> sources = new ObservableCollection<object>();
                if (reader != null)
                {
                    DataTable queues = new DataTable();
                    // Loads the whole result into memory so the reader can be closed before the
                    // rows are grouped by desk.
                    queues.Load(reader);
                    reader.Close();
                    var q_rows = queues.AsEnumerable();
                    // Result columns by position: 0 is the slot label, 1 is the desk number, 2 is
                    // the average queue.
                    string[] cash_numbers = q_rows.Select<DataRow, string>(x => x.ItemArray[1].ToString()).Distinct().ToArray();
                    for (int i = 0; i < cash_numbers.Length; i++)
                    {
                        string cash = cash_numbers[i];
                        var cash_queues = q_rows.Where<DataRow>(x => x.ItemArray[1].ToString() == cash);
                        // Every slot starts at "0", so a desk with no readings in a slot shows 0
                        // there rather than leaving a gap.
                        Dictionary<string, string> id_values = intervals.ToDictionary(x => x, y => y = "0");
                        foreach (var row in cash_queues)
                        {
                            string id = row.ItemArray[0].ToString();
                            // Labels not among the generated keys are ignored.
                            if (id_values.ContainsKey(id))
                            {
                                id_values[id] = row.ItemArray[2].ToString();
                            }
                        }
                        // Each grid row is a list: the desk number at index 0, then one value per
                        // slot. This matches the "[n]" column bindings built in
                        // FinishLoadQueueData.
                        List<string> ocr = new List<string>() { cash };
                        ocr.AddRange(id_values.Values.ToArray());
                        sourceCollection.Add(ocr);
                    }
                }
                // Results go back through the dispatcher because the grid may only be touched on
                // the UI thread. Send is the highest dispatcher priority.
                this.Dispatcher.BeginInvoke(new Action<List<string>, List<object>>(
                    ( _columns, _data) =>
                    {
                        this.FinishLoadQueueData(_columns, _data);
                    }), System.Windows.Threading.DispatcherPriority.Send, intervals, sourceCollection);
            }
            catch
            {
                this.Dispatcher.BeginInvoke(new Action<List<string>, List<object>>(
                    ( _columns, _data) =>
                    {
                        this.FinishLoadQueueData(_columns, _data);
                    }), System.Windows.Threading.DispatcherPriority.Send, intervals, sourceCollection);
            }
        }

        /// <summary>
        /// Обновляет данные об очередях.
        /// </summary>
        /// <param name="intervals">Временные интервалы для измерения очередей</param>
        /// <param name="source">Данные об обслуживании кассой клиентов</param>
        private void FinishLoadQueueData(List<string> intervals, List<object> source)
        {
            #region prepare data grid
            try
            {
                // An empty source covers both a query with no rows and a failure before any row
                // was built.
                if (source.Count == 0)
                {
                    this.tb_caption_queue.Visibility = System.Windows.Visibility.Visible;
                    this.tb_caption_queue.Text = "Информация не найдена. Попробуйте изменить временной интервал поиска";
                    this.btn_go.IsEnabled = true;
                    return;
                }

                int column_counter = 0;
                DataGridTextColumn column = new DataGridTextColumn();
                column.Header = "Касса";
                // Column 0 shows the desk number. Slot column n binds to index n of the row list.
                column.Binding = new System.Windows.Data.Binding(string.Format("[{0}]", column_counter));
                this.grid.Columns.Add(column);
                column_counter++;
                foreach (string interval in intervals)
                {
                    column = new DataGridTextColumn();
                    column.Header = interval;
                    column.Binding = new System.Windows.Data.Binding(string.Format("[{0}]", column_counter));
                    this.grid.Columns.Add(column);
                    column_counter++;
                }
                this.grid.ItemsSource = source;
                this.tb_caption_queue.Visibility = System.Windows.Visibility.Collapsed;
                this.grid.Visibility = System.Windows.Visibility.Visible;
                          
            }
            catch
            {
                // The button is still re-enabled below, so the user can search again.
                this.tb_caption_queue.Text = "Ошибка при создании таблицы";
            }
            #endregion
            this.btn_go.IsEnabled = true;

        }

        /// <summary>
        /// Обработчик события изменения выбраной строки
        /// </summary>
        /// <param name="sender">Объект, инициирующий событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rows are the List<string> objects built in LoadQueueData; a null selection, as after
            // a grid reset, is ignored.
            List<string> info = ((DataGrid)sender).SelectedItem as List<string>;
            if (info == null) return;
            int cash;
            // Only rows whose first cell parses as an integer start an alarm lookup.
            if (int.TryParse(info[0], out cash))
            {
                // Keeps the selection from changing until FinishLoadAlarmInfo re-enables the grid.
                this.grid.IsEnabled = false;
                this.tb_caption_alarm.Text = "Сбор информации по инцидентам";
                this.tb_caption_alarm.Visibility = System.Windows.Visibility.Visible;
                this.gb_alarms.Visibility = System.Windows.Visibility.Collapsed;
                // The dates are read here on the UI thread and captured by the lambda, so the task
                // never touches the pickers.
                DateTime start = this.StartDate;
                DateTime end = this.EndDate;
                Task task = new Task(() => this.LoadQueueAlarms(cash, start, end));
                task.Start();
            }
        }

        /// <summary>
        /// Выводит данные об инцидентах кассы.
        /// </summary>
        /// <param name="cash">Задействованная в инциденте касса</param>
        /// <param name="start">Начальная дата, на которую выполняется поиск инцидентов</param>
        /// <param name="end">Конечная дата, на которую выполняется поиск инцидентов</param>
        private void LoadQueueAlarms(int cash, DateTime start, DateTime end)
        {
            AlarmsInfo info = new AlarmsInfo();
            try
            {
                var db = PSClientStatic.Database;
                List<PSSDB.PSDBQueueAlarm> alarms;
                List<object> filters = new List<object>();
                // Both filters are passed together: alarms for this desk whose Date lies within
                // the range, inclusive at both ends.
                filters.Add(PSClientStatic.Database.QueueAlarms.Filter(i => i.CashNo == cash));
                filters.Add(PSClientStatic.Database.QueueAlarms.Filter(i => i.Date >= start && i.Date <= end));
                alarms = PSClientStatic.Database.QueueAlarms.Select(filters.ToArray()).ToList<PSSDB.PSDBQueueAlarm>();
                int count = alarms.Count();
                if (count != 0)
                {
                    // This variable counts alarms with IsResolved true. The remainder, notAlarm,
                    // is what goes into the NotResolved field.
                    int notResolved = alarms.Where(x => x.IsResolved == true).Count();
                    int notAlarm = count - notResolved;
                    int alarmPlay = alarms.Where(x => x.IsPlayNotification == true).Count();
                    // Computed as resolved ÷ total × 100. For example, 3 resolved out of 4 gives
                    // 75, formatted as a fixed-point string such as 75.00, and NotResolved is 1.
                    decimal percentage = (decimal)notResolved / (decimal)count * 100;
                    info = new AlarmsInfo()
                    {
                        Cash = cash,
                        AlarmCount = count,
                        NotResolved = notAlarm,
                        AlarmPlayCount = alarmPlay,
                        Percent = percentage.ToString("F")
                    };
                }
                this.Dispatcher.BeginInvoke(new Action<AlarmsInfo>
                    (_info =>
                    {
                        this.FinishLoadAlarmInfo(_info);
                    }), System.Windows.Threading.DispatcherPriority.Send, info);
            }
            catch
            {
                // On failure, info is usually still the default with AlarmCount 0, so the UI
                // reports that no incidents were found.
                this.Dispatcher.BeginInvoke(new Action<AlarmsInfo>
                    (_info =>
                    {
                        this.FinishLoadAlarmInfo(_info);
                    }), System.Windows.Threading.DispatcherPriority.Send, info);
            }
        }

        /// <summary>
        /// Обновляет данные об инцидентах кассы
        /// </summary>
        /// <param name="info">Опорные данные об инцидентах кассы</param>
        private void FinishLoadAlarmInfo(AlarmsInfo info)
        {
            // Re-enabled first so the grid is usable again even when nothing was found.
            this.grid.IsEnabled = true;
            if (info.AlarmCount == 0)
            {
                // The caption stays visible and now shows this message in place of the loading
                // text.
                this.tb_caption_alarm.Text = "Инциденты для кассы не найдены";
                return;
            }
            this.tb_caption_alarm.Visibility = System.Windows.Visibility.Collapsed;
            this.gb_alarms.DataContext = info;
            this.gb_alarms.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Перезагружает данные для элемента контроля в случае изменения данных на сервере.
        /// </summary>
        public void Reload()
        {
            // Only resets the view and leaves the button enabled; new data appears after the user
            // searches again.
            this.btn_go.IsEnabled = true;
            this.grid.Columns.Clear();
            this.grid.ItemsSource = null;
            this.grid.Visibility = Visibility.Collapsed;
            this.tb_caption_alarm.Visibility = Visibility.Collapsed;
            this.gb_alarms.Visibility = Visibility.Collapsed;
            this.tb_caption_queue.Visibility = Visibility.Collapsed;
        }
    }
}
