#region Using directives

using System;
using System.Data;
using System.ComponentModel;

using TORDENO;
using TORDENO.DataModel;

using PS3Intrf;

#endregion
namespace PSSDB
{
    // Регион "Журнал очередей событий"
    [DefaultIsolationLevel(IsolationLevel.ReadUncommitted)]
    [DMRecord("queue_alarm", "Превышение очереди")]
    [DMIndex("date", false)]
    [DMIndex("cash_no")]
    [DMIndex("date;cash_no")]
    [Serializable]
    public class PSDBQueueAlarm : PSDBGUIDRecord
    {
        /// <summary>
        /// The alarm time. It is indexed both alone and together with cash_no, so period filters
        /// and per-till lookups within a period avoid full scans.
        /// </summary>
        [DMDataField("date", DisplayName = "Дата",
           AllowEmptyValue = false, Indexed = true, Comment = "Диапазон дат")]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default, Format = "dd.MM.yyyy HH:mm:ss")]
        public DateTime Date { get; set; }
        /// <summary>
        /// The till number is read-only in the grid because it identifies where the alarm was
        /// raised.
        /// </summary>
        [DMDataField("cash_no", DisplayName = "Касса",
          AllowEmptyValue = false, ReadOnly = true)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public int CashNo { get; set; }
        /// <summary>
        /// The allowed queue length in people and the waiting period in minutes, stored with each
        /// alarm as its threshold.
        /// </summary>
        [DMDataField("max_count", DisplayName = "Допустимая очередь(чел.)")]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public int MaxCount { get; set; }
        [DMDataField("time_wait", DisplayName = "Период ожидания(мин.)")]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public int TimeWait { get; set; }
        /// <summary>
        /// The only flag an operator is meant to change in the grid, marking the alarm as resolved.
        /// </summary>
        [DMDataField("is_resolve", DisplayName = "Разрешен", ReadOnly = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public bool IsResolved { get; set; }
        /// <summary>
        /// The store code is copied onto the alarm as plain text, not as a link to pos_object. The
        /// store name, region and division are copied the same way, so the row can be filtered and
        /// shown without a join.
        /// </summary>
        [DMDataField("id_obj", DisplayName = "Код объекта",
         AllowEmptyString = false, MaxLength=50)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string IDObject { get; set; }
        [DMDataField("name_obj", DisplayName = "Наименование объекта", MaxLength = 255,
            AllowEmptyString = true, ReadOnly = true)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string NameObject { get; set; }
        [DMDataField("region_obj", DisplayName = "Регион", MaxLength = 255,
            AllowEmptyString = true)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string Region { get; set; }
        [DMDataField("division_obj", DisplayName = "Дивизион", MaxLength = 255,
          AllowEmptyString = true)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string Division { get; set; }
        /// <summary>
        /// Till counts at the moment of the alarm, read-only snapshots kept for context.
        /// </summary>
        [DMDataField("cash_cnt", DisplayName = "Кол-во действующих касс", ReadOnly = true)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public int WorkCashesCount { get; set; }
        [DMDataField("active_cash_cnt", DisplayName = "Кол-во активных касс", ReadOnly = true)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public int ActiveCashesCount { get; set; }
        [DMDataField("all_cash_cnt", DisplayName = "Кол-во касс", ReadOnly = true)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public int CashesCount { get; set; }
        [DMDataField("is_play", DisplayName = "Звуковое оповещение", Comment = "Звуковое оповещение")]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public bool IsPlayNotification { get; set; }


        /// <summary>
        /// The base class supplies the GUID key. Reads use ReadUncommitted by default, so a log
        /// view may show rows that are not yet committed.
        /// </summary>
        public PSDBQueueAlarm(EntityRecord<PSDBQueueAlarm> wrapper) : base(wrapper)
        { }
    }
}
