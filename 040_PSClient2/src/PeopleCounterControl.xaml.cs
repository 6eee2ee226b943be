/*
 * Shows, for one chosen day and time window, how many documents the database holds against how
 * many visitors the counter cameras report, and their ratio as a conversion percentage. The
 * analysis button handler reads the window and lists the counter cameras. It counts documents on a
 * worker thread, then asks each camera's device for its In value at both ends of the window. Each
 * camera's result or error, and the final summary, are added to sp_data as bordered text blocks.
 */
using PeopleCounter = PSPeopleCounter;
using PSBase;
using PSClientIntrf;
using PSDeviceIntrf;
using PSSDB;
using DorbeNia;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading.Tasks;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для PeopleCounterControl.xaml
    /// </summary>
    public partial class PeopleCounterControl : UserControl, IPSReloadControl
    {
        /// <summary>
        /// Set once the date picker has been defaulted to today; Reload clears it so the next
        /// Loaded event defaults the date again.
        /// </summary>
        private bool f_loaded;

        public PeopleCounterControl()
        {
            this.InitializeComponent();
        }


        public void Reload()
        {
            f_loaded = false;
            tb_status.Text = "";
            sp_data.Children.Clear();
        }

        private async void btn_analys_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled for the whole run; failures inside the try are caught
            // below, so the closing steps that re-enable it still run.
            btn_analys.IsEnabled = false;
            sp_data.Children.Clear();

            try
            {
                // Only the time of day of the from and till pickers is used, added to the selected
                // day: a from of 09:30 gives the selected day at 09:30. An empty date or time
                // throws inside the try and is shown as a message block.
                var dt_from = date.SelectedDate.Value + from.Value.Value.TimeOfDay;
                var dt_till = date.SelectedDate.Value + till.Value.Value.TimeOfDay;

                tb_status.Text = "Получение информации о каналах...";

                var db = PSStatic.GetDatabase(true);

                var lst_cams = db.Cameras.SelectWithAutoSort().Where(x => x.IsCounter).ToList();
                // With no counter cameras the analysis stops here, and this message is shown
                // instead of a summary.
                if(lst_cams.Count == 0)
                    throw new Exception("Не найдены устройства, поддерживающие подсчет посетителей");

                tb_status.Text = "Запрос информации из базы данных...";
                // Awaits resume on the UI thread, so the status and panel updates between them
                // need no dispatching.
                var db_count = await this.GetDBCount(dt_from, dt_till);

                tb_status.Text = "Получение статистики от каналов...";
                var all_count = 0;

                foreach (var cam in lst_cams)
                {
                    // A failing device adds an error block and the loop moves on; a device that
                    // doesn't report the counter type is skipped without any block.
                    try
                    {
                        var device = DeviceDriverManager.Get(cam.Driver)
                        .CreateDeviceFromIdent(cam.Ident);

                        if(device.PossiblySupportsType(PeopleCounter.PSPeopleCounterType.ID))
                        {
                            var ctr = (PeopleCounter.IPSPeopleCounter) device;

                            var start_counter = await this.GetCounterValue(ctr, dt_from);
                            var end_counter = await this.GetCounterValue(ctr, dt_till);

                            // Visitors for the window are the difference of the two readings: In
                            // values of 1520 and 1610 give 90.
                            var val = end_counter - start_counter;
                            all_count += val;

                            sp_data.Children.Add(
                                this.CreateInfoElement(
                                    $"<< {cam.Name} >> {Environment.NewLine}" +
                                    $"Вход : {val} (чел.)"
                                )
                            );
                        }
                    }
                    catch (Exception ex)
                    {
                        sp_data.Children.Add(
                            this.CreateInfoElement(
                            $"<< {cam.Name} >> :{Environment.NewLine}" +
                            $"{ex.Message}"
                            )
                        );
                    }
                }

                // Conversion is documents per visitor as a truncated percentage, so 30 documents
                // and 90 visitors give 33. With no visitors it stays 0 instead of dividing by
                // zero.
                var k = 0;
                if (all_count > 0)
                    k = (int)(((double)db_count / (double)all_count) * 100);

                var sb = new StringBuilder();
                sb.AppendLine(String.Format($"\r\nКоличество чеков - {db_count} шт."));
                sb.AppendLine(String.Format($"Посетителей - {all_count} чел."));
                sb.AppendLine(String.Format($"Конверсия - {k}%"));


                sp_data.Children.Add(
                    this.CreateInfoElement(
                        sb.ToString()
                        ));
            }
            catch (Exception ex)
            {
                sp_data.Children.Add(
                    this.CreateInfoElement(ex.Message)
                    );
            }

            tb_status.Text = "Анализ данных завершен";
            sp_data.Visibility = Visibility.Visible;
            btn_analys.IsEnabled = true;
        }

        private async Task<int> GetCounterValue(PeopleCounter.IPSPeopleCounter counter,DateTime pos)
        {
            var r = await Task.Run(() => counter.Request(pos));
            return r.In;
        }

        /// <summary>
        /// Counts document IDs whose Date lies in the inclusive range from..till and whose type key
        /// is 1, using a database handle opened inside the task.
        /// </summary>
        private async Task<int> GetDBCount(DateTime from, DateTime till)
        {
            return await Task.Run(() =>
            {
                var db = PSStatic.GetDatabase(true);
                var count = db.Documents.Count(db.Documents.GetFieldDef(i => i.ID),
                                db.Documents.Filter(i => i.Date >= from && i.Date <= till && i._Type.TypedKey == 1));

                return count;
            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.f_loaded)
            {
                var now = DateTime.Now.Date;

                date.SelectedDate = now;

                this.f_loaded = true;
            }
        }

        private UIElement CreateInfoElement(string text)
        {
            var tb = new TextBlock()
            {
                Margin = new Thickness(5),
                Text = text,
                TextWrapping = TextWrapping.WrapWithOverflow,
                FontSize = 14
            };

            return new Border()
            {
                BorderThickness = new Thickness(2),
                BorderBrush = new SolidColorBrush(Colors.Gray),
                Child = tb
            };
        }
    }
}
