/*
 * Runs one of two background jobs over a chosen date range, set of cashes and set of violation
 * types. One job deletes stored violations; the other replays stored transactions through a
 * scenario processor, whose output is written back to the database. A button click attaches the
 * matching DoWork handler and starts the single BackgroundWorker with a WorkerParams snapshot of
 * the selections. The completion handler detaches both handlers and re-enables the controls. Log
 * lines from any thread are queued under a lock and moved into the log list by a 100 ms timer, and
 * selections are restored from an XML file at startup and saved on close.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using DM = TORDENO.DataModel;
using Expr = TORDENO.DataModel.DataFilters;
using PSClient2;
using PSServerBase;
using PSServerIntrf;
using PSServer3;
using PS3Intrf;
using PSBase;
using PSSDB;
using System.Xml.Linq;

namespace ViolationTracker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, ILogger, IDisposable
    {
        /// <summary>
        /// Set by Window_Closing; once the running job finishes, the completion handler reads it
        /// and closes the window.
        /// </summary>
        private bool f_do_close_after_action;

        /// <summary>
        /// Cap on the log list: with 1024 lines shown, each new line first removes the oldest one.
        /// </summary>
        private const int MAX_LOG_ITEMS = 1024;

        public bool InProgress { get { return f_worker.IsBusy; } }
        private DispatcherTimer f_log_timer;
        /// <summary>
        /// Shared by both jobs; only one runs at a time, because the start buttons are disabled
        /// while it is busy and RunWorkerAsync would throw if called again.
        /// </summary>
        private BackgroundWorker f_worker = new BackgroundWorker()
        {
            WorkerReportsProgress = true,
            WorkerSupportsCancellation = true
        };

        private readonly SELRABEXDatabase f_db = PSStatic.GetDatabase(false);

        /// <summary>
        /// Filled by Log from any thread and emptied by the timer tick; every access holds a lock
        /// on the list itself.
        /// </summary>
        private List<string> f_waiting_messages = new List<string>();

        public MainWindow()
        {
            InitializeComponent();

            f_worker.ProgressChanged += f_worker_ProgressChanged;
            f_worker.RunWorkerCompleted += f_worker_RunWorkerCompleted;

            // The two lists are filled before LoadConfig, because restoring saved selections
            // matches keys against items already in the lists.
            UpdateControls();
            UpdateViolationTypes();
            UpdateCashes();
            LoadConfig();

            // Send is the highest DispatcherPriority, so ticks run ahead of other queued
            // dispatcher work.
            f_log_timer = new DispatcherTimer(DispatcherPriority.Send);
            f_log_timer.Interval = TimeSpan.FromMilliseconds(100);
            f_log_timer.Tick += f_log_timer_Tick;
            f_log_timer.Start();
            // Registers the window with PSStatic, so messages passed to its loggers also arrive
            // through Log.
            PSStatic.AddLogger(this);
        }

        private void f_log_timer_Tick(object sender, EventArgs e)
        {
            string[] messages;

            // Copying and clearing under the lock keeps the lock short and lets worker threads
            // keep queueing while the list is updated.
            lock (f_waiting_messages)
            {
                messages = f_waiting_messages.ToArray();
                f_waiting_messages.Clear();
            }

            if (messages.Length == 0)
                return;

            foreach (string msg in messages)
            {
                if (log.Items.Count >= MAX_LOG_ITEMS)
                    log.Items.RemoveAt(0);
                log.Items.Add(msg);
            }

            // The early return guarantees at least one line was added, so indexing Count - 1 never
            // hits an empty list.
            log.ScrollIntoView(log.Items[log.Items.Count - 1]);
            log.UpdateLayout();
        }

        private void UpdateCashes()
            { cashes.ItemsSource = f_db.Cashes.SelectWithAutoSort().ToArray(); }
        private void UpdateViolationTypes()
            { violations.ItemsSource = f_db.ViolationTypes.SelectWithAutoSort().ToArray(); }
        private void UpdateControls()
        {
            // The start buttons and the stop button swap state with InProgress, so a job cannot be
            // started twice and stop only applies to a running one.
            delete_selected_btn.IsEnabled = !InProgress;
            start_btn.IsEnabled = !InProgress;
            stop_btn.IsEnabled = InProgress && f_worker.WorkerSupportsCancellation;
            progress.Visibility = InProgress && f_worker.WorkerReportsProgress ? Visibility.Visible : Visibility.Collapsed;
        }

        private void DeleteViolations(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, so it works only from the WorkerParams snapshot and never
            // reads the controls.
            var pars = (WorkerParams)e.Argument;
            f_worker.ReportProgress(0);

            try
            {
                LogMessage("Создание запросов...");

                List<DM.IDataFilter> dfilters = new List<DM.IDataFilter>();
                // Violation states (063 PSDBViolationState) have no deleted state: every violation in the range is matched.
                var transFilter = f_db.Violations.Filter(i => i.Date >= pars.From && i.Date <= pars.Till);

                // One And filter per cash and violation type pair: 2 cashes and 3 types give 6
                // filters, each with the date range, one cash ID and one type code. With no cash
                // or no type selected, the list stays empty and the job goes straight to 100%.
                foreach (PSDBCash cash in pars.Cashes)
                {
                    foreach (PSDBViolationType type in pars.ViolationTypes)
                    {
                        List<DM.IDataFilter> filters = new List<DM.IDataFilter>();
                        filters.Add(transFilter);
                        filters.Add(new Expr.Equals(f_db.Violations.GetFieldIdent(i => i.Cash), cash.ID));
                        filters.Add(new Expr.Equals(f_db.Violations.GetFieldIdent(i => i.ViolationType), type.Code));

                        dfilters.Add(new Expr.And(filters.ToArray()));
                    }
                }

                int total = 0, processed = 0;
                foreach (DM.IDataFilter filter in dfilters)
                {
                    // Cancellation is checked between deletes, so a request takes effect only
                    // after the current Delete returns.
                    if (f_worker.CancellationPending)
                        throw new OperationCanceledException();

                    // total sums rows deleted by all filters so far, and the log shows that
                    // running sum, not the count of the last delete.
                    total += f_db.Violations.Delete(filter);
                    // Progress counts filters, not rows: after the 2nd of 6 filters it reports
                    // 33%.
                    NotifyProgress(++processed, dfilters.Count);
                    LogMessage("Удалено {0} записей", total);
                }

                f_worker.ReportProgress(100);
                LogMessage("Очистка заверешена");
            }
            catch (OperationCanceledException)
            {
                // Rows removed by earlier filters stay deleted.
                LogMessage("Очистка прервана");
            }
            catch (Exception exc)
            {
                LogMessage("Очистка заверешена с ошибками");
                ShowMessage("Ошибка очистки: {0}", exc.Message);
            }
        }

        private void NotifyProgress(int progress, int all)
        {
            // Multiplying in long keeps progress * 100 from overflowing int on large counts; 3 of
            // 7 gives 300 / 7 = 42. all must be non-zero, and the result is clamped to 0..100.
            int percents = (int)((((long)progress) * 100) / all);
            if (percents < 0) percents = 0;
            else if (percents > 100) percents = 100;
            f_worker.ReportProgress(percents);
        }

        private void Process(object sender, DoWorkEventArgs e)
        {
            var pars = (WorkerParams)e.Argument;
            f_worker.ReportProgress(0);

            try
            {
                // Holds query instructions of several kinds (row limit, filters, sort orders); the
                // count query below takes only the IDataFilter items out of it.
                List<object> istruct = new List<object>();
                istruct.Add(DM.QueryInstruction.Top(int.MaxValue));
                istruct.Add(f_db.Transactions.Filter(i => i.Date >= pars.From && i.Date <= pars.Till));
                // The cash filter is added only if some cash in the database is left unselected;
                // with every cash selected, the date range alone decides.
                if (f_db.Cashes.Select().Any(i => !pars.Cashes.Contains(i)))
                {
                    istruct.Add(new Expr.Or(
                        pars.Cashes.Select(i => new Expr.Equals(f_db.Transactions.GetFieldIdent(t => t.Cash), i.ID)).ToArray()
                    ));
                }

                LogMessage("Запрос числа операций...");
                // The total is the denominator for progress; if the select later returns more rows
                // than counted, NotifyProgress clamps the percentage at 100.
                int total = f_db.Transactions.Count(
                    f_db.Transactions.Defination.PrimaryKey,
                    new Expr.And(istruct.OfType<DM.IDataFilter>().ToArray()));

                if (f_worker.CancellationPending)
                    throw new OperationCanceledException();

                // Transactions are fed in date order, with Sorter ordering those that share a
                // date.
                istruct.Add(new DM.SortFieldIdentInfo(
                    f_db.Transactions.GetFieldIdent(i => i.Date),
                    System.Data.SqlClient.SortOrder.Ascending));
                istruct.Add(new DM.SortFieldIdentInfo(
                    f_db.Transactions.GetFieldIdent(i => i.Sorter),
                    System.Data.SqlClient.SortOrder.Ascending));

                // ManualTypeList limits the processor to the violation types selected in the
                // window.
                PSScenarioProcessor processor = new PSScenarioProcessor()
                {
                    BlockingMode = true,
                    ManualTypeList = pars.ViolationTypes,
                    IsRealTime = false,
                };

                TrackerSource source = new TrackerSource();
                // Transactions pushed into source pass through processor, and what processor emits
                // reaches TrackerDestination, which writes it to the database.
                PSFilter.Connect(source, processor, new TrackerDestination());
                source.Start();

                try
                {
                    LogMessage("Выполнение запроса");

                    int processed = 0;
                    int lastupdate = 0;
                    // The limit, filter and sort instructions all go into this select, so rows
                    // arrive in the sorted order.
                    foreach (var trans in f_db.Transactions.Select(istruct.ToArray()))
                    {
                        if (f_worker.CancellationPending)
                            throw new OperationCanceledException();

                        source.Push(trans);
                        processed++;

                        NotifyProgress(processed, total);

                        // TickCount is in milliseconds, so a progress line is logged at most once
                        // every 2 seconds; the int subtraction stays correct when TickCount wraps.
                        int tick = Environment.TickCount;
                        if (tick - lastupdate > 2000)
                        {
                            lastupdate = tick;
                            LogMessage("Обработано {0} операций", processed);
                        }
                    }

                    // After the last push, the job pauses 5 seconds, logs the final count and then
                    // waits on the processor's queue before reporting completion.
                    Thread.Sleep(5000);
                    LogMessage("Обработано {0} операций", processed);

                    processor.WaitForQueue();
                }
                finally
                {
                    // Stops the source whether the loop ends normally, is cancelled or throws.
                    source.Stop();
                }

                f_worker.ReportProgress(100);
                LogMessage("Обработка заверешена");
            }
            catch (OperationCanceledException)
            {
                LogMessage("Обработка прервана");
            }
            catch (Exception exc)
            {
                LogMessage("Обработка заверешена с ошибками");
                ShowMessage("Ошибка обработки: {0}", exc.Message);
            }
        }

        private void f_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both handlers are removed whichever job ran, so the next click attaches exactly one;
            // leaving one attached would make the following run execute both jobs.
            f_worker.DoWork -= DeleteViolations;
            f_worker.DoWork -= Process;

            UpdateControls();
            // Reached after Window_Closing refused to close during a job; this Close goes through
            // because the worker is no longer busy.
            if (f_do_close_after_action)
                Close();
        }
        private void f_worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
            { progress.Value = e.ProgressPercentage; }

        /// <summary>
        /// Level 2 equals MaxLogLevel, so these messages always pass the level check in Log.
        /// </summary>
        private void LogMessage(string msg) { Log("ViolationTracker", msg, 2);  }
        private void LogMessage(string format, params object[] args) { LogMessage(string.Format(format, args));  }

        private void ShowMessage(string msg)
        {
            // Calls from the worker thread go to the UI thread through a synchronous Invoke, so
            // the worker waits until the box is closed.
            if (Dispatcher.CheckAccess())
                System.Windows.MessageBox.Show(msg);
            else Dispatcher.Invoke(new Action<string>((_msg) => { System.Windows.MessageBox.Show(_msg); }), msg);
        }
        private void ShowMessage(string format, params object[] args)
            { ShowMessage(string.Format(format, args)); }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (InProgress)
            {
                // Closing is refused while a job runs; cancellation is requested, and the flag
                // below makes the completion handler close the window once the job stops.
                e.Cancel = true;

                if (f_worker.WorkerSupportsCancellation)
                {
                    f_worker.CancelAsync();
                    LogMessage("Операция не завершена. Передан запрос на остановку.");
                }
                else LogMessage("Ожидание завершения операции");
            }

            // Also set when nothing is running; then the window simply closes and the flag is not
            // read again.
            f_do_close_after_action = true;
        }

        private void delete_selected_btn_Click(object sender, RoutedEventArgs e)
        {
            // The handler must be attached before RunWorkerAsync and stays attached until
            // RunWorkerCompleted removes it.
            f_worker.DoWork += DeleteViolations;
            LogMessage("Запуск очистки");
            // WorkerParams reads the controls here, on the UI thread, before the job starts.
            f_worker.RunWorkerAsync(new WorkerParams(this));
            UpdateControls();
        }

        private void start_btn_Click(object sender, RoutedEventArgs e)
        {
            f_worker.DoWork += Process;
            LogMessage("Запуск обработки");
            f_worker.RunWorkerAsync(new WorkerParams(this));
            UpdateControls();
        }

        private void stop_btn_Click(object sender, RoutedEventArgs e)
        {
            // Only sets CancellationPending; the job stops at its next check and logs the
            // interruption itself.
            f_worker.CancelAsync();
            LogMessage("Передан запрос на остановку");
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's parent ContextMenu is placed on the list box it was opened from, so
            // one handler serves any CheckListBox that carries this menu.
            var clb = GetCheckListBox(sender);
            foreach (object item in clb.Items)
                clb.SelectedItems.Add(item);
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            var clb = GetCheckListBox(sender);
            clb.SelectedItems.Clear();
        }

        /// <summary>
        /// Throws InvalidCastException if the menu is opened on anything other than a CheckListBox.
        /// </summary>
        private static CheckListBox GetCheckListBox(object sender)
            { return (CheckListBox)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget; }

        //
        // config
        //
        private static readonly string ConfigFile = Path.Combine(Environment.GetFolderPath(
            Environment.SpecialFolder.ApplicationData), "ViolationTracker.xml");

        private void SaveConfig()
        {
            // Stores both dates and the selected keys as comma-joined lists of violation type
            // codes and cash IDs, for example "1,4,7".
            XDocument xDoc = new XDocument(
                new XElement("ViolationTracker",
                    new XElement("From", date_range.From.Value),
                    new XElement("Till", date_range.Till.Value),
                    new XElement("ViolationTypes", string.Join(",", violations.SelectedItems.OfType<PSDBViolationType>().Select(i => i.Code))),
                    new XElement("Cashes", string.Join(",", cashes.SelectedItems.OfType<PSDBCash>().Select(i => i.ID)))));
            xDoc.Save(ConfigFile);
        }

        private void LoadConfig()
        {
            if (File.Exists(ConfigFile))
            {
                // The file must hold all four elements; if one is missing, a cast or .Value
                // throws, and the exception escapes the constructor.
                XElement root = XDocument.Load(ConfigFile).Root;
                date_range.From = (DateTime)root.Element("From");
                date_range.Till = (DateTime)root.Element("Till");

                // Empty parts are dropped, so a list saved with nothing selected restores no
                // selection; type keys parse as int and cash keys as Guid, matching the primary
                // keys they are compared with.
                SelectFromKeyList(violations,
                    root.Element("ViolationTypes").Value.Split(new char[] { ',' })
                    .Where(i => !string.IsNullOrEmpty(i)).Select(i => int.Parse(i)));
                SelectFromKeyList(cashes,
                    root.Element("Cashes").Value.Split(new char[] { ',' })
                    .Where(i => !string.IsNullOrEmpty(i)).Select(i => Guid.Parse(i)));
            }
        }

        /// <summary>
        /// Compares each key with Equals against item primary keys, so the boxed key must have the
        /// primary key's type; keys with no matching item are skipped, and SingleOrDefault throws
        /// if two items share a key.
        /// </summary>
        private static void SelectFromKeyList(CheckListBox clb, IEnumerable keys)
        {
            clb.SelectedItems.Clear();
            foreach (var key in keys)
            {
                var item = clb.Items.OfType<PSDBRecord>().SingleOrDefault(i => i.PrimaryKey.Equals(key));
                if (item != null)
                    clb.SelectedItems.Add(item);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stops the timer before saving the current dates and selections.
            f_log_timer.Stop();
            SaveConfig();
        }

        //
        // struct'ы
        //
        private sealed class WorkerParams
        {
            public readonly DateTime From;
            public readonly DateTime Till;
            public readonly PSDBViolationType[] ViolationTypes;
            public readonly PSDBCash[] Cashes;

            /// <summary>
            /// Snapshot taken on the UI thread so the worker never touches controls; violation
            /// types are looked up again by code and those GetByKey does not find are dropped,
            /// while cashes are taken as selected.
            /// </summary>
            public WorkerParams(MainWindow mw)
            {
                From = mw.date_range.From.Value;
                Till = mw.date_range.Till.Value;
                ViolationTypes = mw.violations.SelectedItems
                    .OfType<PSDBViolationType>()
                    .Select(i => i.Database.ViolationTypes.GetByKey(i.Code))
                    .Where(i => i != null)
                    .ToArray();
                Cashes = mw.cashes.SelectedItems
                    .OfType<PSDBCash>().ToArray();
            }
        }

        public int MaxLogLevel { get { return 2; } }
        /// <summary>
        /// Called from the UI thread, the worker and PSStatic; it only queues the line, and the
        /// timer tick displays it.
        /// </summary>
        public void Log(string sender, string message, int level = 0)
        {
            // Messages above level 2 are ignored.
            if (level > MaxLogLevel)
                return;

            string msg = string.Format("{0}: {1}", sender, message);

            lock (f_waiting_messages)
                f_waiting_messages.Add(msg);
        }

        public void Dispose()
        {
        }
    }
}
