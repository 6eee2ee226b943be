/*
 * Computes a visitor-to-purchase conversion rate for a time window within one day. The button
 * handler reads a device driver and identifier from Conversion.xml and creates the device. It then
 * awaits three background queries in sequence: a count of matching documents in the window, and
 * the people counter's In value at the window's start and at its end. The difference between the
 * two counter readings is taken as the number of visitors, and the message shows both counts and
 * the rate. The loaded and date-change handlers keep the date picker and the two time pickers
 * consistent.
 */
using PSBase;

using PSClientBase;

using PSDeviceIntrf;

using PSPeopleCounter;

using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;

using PSSDB;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using Xceed.Wpf.Toolkit;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для ConversionControl.xaml
    /// </summary>
    public partial class ConversionControl : UserControl
    {
        public ConversionControl()
        {
            InitializeComponent();
        }
        #region TypeOfConversion

        enum ConversionType
        {
            Transaction,
            Document
        }

        #endregion

        /// <summary>
        /// Stops the date from being reset when the control is loaded a second time.
        /// </summary>
        bool f_loaded = false;

        /// <summary>
        /// Runs the counter request on a thread pool thread so the UI stays responsive; only the In
        /// value of the result is used.
        /// </summary>
        private async Task<int> GetCounterValue(IPSPeopleCounter counter, DateTime pos)
        {
            PSPeopleCounterResult res = await Task.Run(() => counter.Request(pos));
            return res.In;
        }

        /// <summary>
        /// Counts records whose Date lies in from..till inclusive, on a thread pool thread with a
        /// database obtained from PSStatic.GetDatabase(true). Transactions are filtered by Oper key
        /// 5 and documents by type key 1; any other type throws.
        /// </summary>
        private async Task<int> GetDBCount(ConversionType type, DateTime from, DateTime till)
        {
            int res = await Task.Run(() =>
            {
                SELRABEXDatabase db = PSBase.PSStatic.GetDatabase(true);

                switch (type)
                {
                    case ConversionType.Transaction:
                        return db.Transactions
                            .Count(db.Transactions.GetFieldDef(i => i.ID), db.Transactions.Filter(i =>
                                i.Date >= from &&
                                i.Date <= till &&
                                i.Oper.TypedKey == 5));

                    case ConversionType.Document:
                        return db.Documents
                            .Count(db.Documents.GetFieldDef(i => i.ID), db.Documents.Filter(i =>
                                i.Date >= from &&
                                i.Date <= till &&
                                i._Type.TypedKey == 1));
                }

                throw new Exception("InvalidType");
            });

            return res;
        }

        private async void btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the time of day of each time picker is used, added to the selected date;
                // for example, 09:00 and 18:30 give a window from 09:00 to 18:30 on that day. An
                // empty picker makes Value.Value throw, which the catch below shows.
                DateTime dt_from = date.SelectedDate.Value + from.Value.Value.TimeOfDay;
                DateTime dt_till = date.SelectedDate.Value + till.Value.Value.TimeOfDay;

                ConversionType conv_type;
                conv_type = ConversionType.Document;

                // Loaded by a relative path, so the file is resolved against the process's current
                // directory.
                XDocument doc = XDocument.Load("Conversion.xml");
                if (doc.Root == null || doc.Root.Name != "Conversion") throw new Exception("Неверный корневой элемент в Conversion.xml.");

                XElement driver_el = doc.Root.Element("Driver");
                if (driver_el == null) throw new Exception("В Conversion.xml не найден тэг Driver.");

                string driver = driver_el.Value;

                XElement id_el = doc.Root.Element("Ident");
                if (id_el == null) throw new Exception("В Conversion.xml не найден тэг Ident.");

                string id = id_el.Value;

                IPSDevice d = DeviceDriverManager.Get(driver).CreateDeviceFromIdent(id);

                // Rejects a device that cannot report people counts before any query runs.
                if (!d.PossiblySupportsType(PSPeopleCounterType.ID))
                {
                    throw new Exception("Данное устройство не поддерживает счетчики посетителей.");
                }

                IPSPeopleCounter counter = d as IPSPeopleCounter;
                // The button stays disabled while the queries are awaited, so a second click
                // cannot start an overlapping run.
                btn.IsEnabled = false;
                msg.Text = "Запрос данных...";

                int db_count = await GetDBCount(conv_type, dt_from, dt_till);
                
                int start_counter = await GetCounterValue(counter, dt_from);
                
                int end_counter = await GetCounterValue(counter, dt_till);

                StringWriter res = new StringWriter();
                // Visitors are the difference of two cumulative counter readings; for example,
                // 1200 at the start and 1400 at the end give 200.
                int count = end_counter - start_counter;
                res.WriteLine("Количество вошедших посетителей = {0}", count);
                res.WriteLine("Количество покупок = {0}", db_count);

                // Zero or a negative visitor count would divide by zero or give a meaningless
                // rate, so only a message is written.
                if (count <= 0) 
                {
                    res.Write("Конверсия не может быть расчитана");
                }
                else 
                {
                    // Truncated to a whole percent: 31 purchases over 200 visitors is 15.5, shown
                    // as 15%.
                    res.Write("Конверсия = {0}%", (int)(((double)db_count / (double)count) * 100));
                
                }

                msg.Text = res.ToString();
            }
            catch (Exception er)
            {
                // Any failure, such as a missing XML element or a driver error, only replaces the
                // message text.
                msg.Text = er.Message;
            }

            // Re-enabled after both success and failure, because the catch handles every
            // exception.
            btn.IsEnabled = true;
        }

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!f_loaded)
            {
                DateTime dt = DateTime.Now.Date;
                date.SelectedDate = dt;
                f_loaded = true;
            }
        }

        private void date_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs whenever the date changes, including the first set in userControl_Loaded.
            DateTime date = this.date.SelectedDate.Value.Date;
            DateTime now = DateTime.Now;
            if (now.Date == date)
            {
                // For today's date, the end time is set to the current time of day.
                till.Value = date + now.TimeOfDay;
            }

            // If the start time of day is later than the end, the start is reset to midnight of
            // the end value's date; for example, a start of 20:00 with an end of 15:10 becomes
            // 00:00.
            if (from.Value.Value.TimeOfDay > till.Value.Value.TimeOfDay)
            {
                from.Value = till.Value.Value.Date;
            }
        }
    }
}
