using PSClientBase;
using PSClientIntrf;
using PSSDB;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for QueueControl.xaml
    /// </summary>
    public partial class QueueControl : System.Windows.Controls.UserControl, IPSReloadControl, IPSProcessObjControl
    {
        private PSDBRecord f_cur_record = null;
        private PSDBTransaction f_cur_trans = null;
        /// <summary>
        /// Словарь с данными о количеству людей в очереди для касс
        /// </summary>
        private readonly SortedDictionary<int, QueueControlCounter> f_dic_counters = new SortedDictionary<int, QueueControlCounter>();
        /// <summary>
        /// Serializes ProcessObject calls so that f_cur_record, f_cur_trans and the counter panel
        /// are changed by one caller at a time.
        /// </summary>
        private readonly object lock_obj=new object();
        private QueueContent f_content;
        private QueueControlCounter f_ctrl_counter;

        /// <summary>
        /// Инициализирует новый объект класса <see cref="QueueControl"/>.
        /// </summary>
        public QueueControl()
        {
            InitializeComponent();
            this.pictureBoxLoading.Image = Properties.Resources.loading;
        }


        /// <summary>
        /// Only transactions with OperType СостояниеОчереди change the view. Other records still
        /// replace f_cur_record but leave f_cur_trans as it was.
        /// </summary>
        public void ProcessObject(object obj)
        {
            lock (lock_obj)
            {
                if (obj is PSDBRecord)
                {
                    this.f_cur_record = obj as PSDBRecord;
                    if (this.f_cur_record is PSDBTransaction)
                    {
                        this.f_cur_trans = (PSDBTransaction)this.f_cur_record;
                        if (this.f_cur_trans.OperType == OperType.СостояниеОчереди)
                        {
                            if (this.wp_load.Visibility == this.Visibility)
                            {
                                this.wp_load.Visibility = Visibility.Collapsed;
                            }
                            this.Refresh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Обновляет значения в счетчике очереди по номеру кассы.
        /// </summary>
        private void Refresh()
        {
            // There is one counter per cash number, and a later transaction for the same cash only
            // updates its numbers.
            int cash = this.f_cur_trans.CashNo;
            this.f_content = new QueueContent()
            {
                Cash = cash,
                QueueCount = (int)this.f_cur_trans.Quantity.Value,
            };
            if (this.f_dic_counters.ContainsKey(cash))
            {
                this.f_ctrl_counter = this.f_dic_counters[cash];
               
            }
            else
            {
                //Временно очищаем список, для сохранения порядка (сделано, чтобы не переписывать существующие ключи/значения)
                this.sp_queues.Children.Clear();
                this.f_ctrl_counter = new QueueControlCounter();
                this.f_dic_counters.Add(cash, this.f_ctrl_counter);
                //Wrap руками обойти не получается
                foreach (KeyValuePair<int, QueueControlCounter> pair in this.f_dic_counters)
                {
                    this.sp_queues.Children.Add(pair.Value);
                }
            }
            // Each call binds a fresh QueueContent, so the counter shows the quantity of the
            // latest transaction.
            this.f_ctrl_counter.RefreshContent(this.f_content);           
        }

        /// <summary>
        /// Обработчик события загрузки юзер-контрола
        /// </summary>
        /// <param name="sender">Объект, инициирующий событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Filled once on the first load; Reload refreshes it after that.
            if (this.tb_pos_object.Text == "")
            {
                this.tb_pos_object.Text = this.GetPosObjString();
            }
            if (PSClientStatic.NeedReloadQueues)
            {
                this.Reload();
            }
        }

        /// <summary>
        /// Перезагружает данные для элемента контроля в случае изменения данных на сервере.
        /// </summary>
        public void Reload()
        {
            // The dictionary is cleared as well as the panel, so the next queue transaction for
            // each cash creates a new counter. The loading panel stays visible until such a
            // transaction arrives.
            this.f_dic_counters.Clear();
            this.sp_queues.Children.Clear();
            this.wp_load.Visibility = Visibility.Visible;
            // Reset so the next Loaded event does not reload again.
            PSClientStatic.NeedReloadQueues = false;
            this.tb_pos_object.Text = this.GetPosObjString();
        }

        /// <summary>
        /// Получает строку, описыващую объект РТО.
        /// </summary>
        /// <returns>Строка, описыващую объект РТО.</returns>
        private string GetPosObjString()
        {
            // Example: ID "12", Name "Shop" and an empty Address give " [12] 'Shop'". Each part
            // carries a leading space, and all-empty fields give an empty string.
            PSDBPOSObject po = PSClientStatic.Database.ActivePOSObject;
            System.Text.StringBuilder temp_builder = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(po.ID))
            {
                temp_builder.Append(string.Format(" [{0}]", po.ID));
            }
            if (!string.IsNullOrEmpty(po.Name))
            {
                temp_builder.Append(string.Format(" '{0}'", po.Name));
            }
            if (!string.IsNullOrEmpty(po.Address))
            {
                temp_builder.Append(string.Format(" ({0})", po.Address));
            }
            return temp_builder.ToString();
        }
         
    }
    /// <summary>
    /// Элемент контроля для отображения текущего состояния кассы
    /// </summary>
    public partial class QueueControlCounter : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Инициализирует новый объект класса <see cref="QueueControlCounter"/>.
        /// </summary>
        public QueueControlCounter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Обновляет значения контроля.
        /// </summary>
        public void RefreshContent(QueueContent content)
        {
            this.DataContext = content;
        }
    }

    /// <summary>
    /// Опорные данные для отображения в QueueControlCounter
    /// </summary>
    public struct QueueContent
    {
        public  int Cash { get; set; }
        public  int QueueCount { get; set; }
        
    }
}
