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
    // Регион "Журнал состояния очереди"
    [DefaultIsolationLevel(IsolationLevel.ReadUncommitted)]
    [DMRecord("queue_status", "Состояние очереди")]
    [DMIndex("date", false)]
    [DMIndex("date;queue_count", false)]
    [Serializable]
    public class PSDBQueueStatus : PSDBGUIDRecord
    {
        /// <summary>
        /// The status time. The date index and the date with queue_count index serve period queries
        /// and ranking by queue length within a period.
        /// </summary>
        [DMDataField("date", DisplayName = "Дата",
           AllowEmptyValue = false, Indexed = true, Comment = "Диапазон дат")]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default, Format = "dd.MM.yyyy HH:mm:ss")]
        public DateTime Date { get; set; }
        [DMDataField("cash_no", DisplayName = "Касса",
          AllowEmptyValue = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.HighLevel)]
        public int CashNo { get; set; }
        /// <summary>
        /// Left out of SELECT, so this value is not filled when rows are loaded, and code reading
        /// loaded records must not rely on it.
        /// </summary>
        [DMDataField("is_active", DisplayName = "Активность",
           IncludeInSelect = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.HighLevel)]
        public int IsActive { get; set; }
        /// <summary>
        /// The queue length in people for this till at this time. Empty values are not allowed.
        /// </summary>
        [DMDataField("queue_count", DisplayName = "Длина очереди",
          AllowEmptyValue = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.HighLevel)]
        public int QueueCount { get; set; }
        [DMDataField("active_cash_count", DisplayName = "Количество активных касс",
        AllowEmptyValue = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.HighLevel)]
        public int CashCount { get; set; }
        /// <summary>
        /// Unlike the alarm log, the store code may be empty here, so rows without a store code are
        /// valid.
        /// </summary>
        [DMDataField("id_obj", DisplayName = "Код объекта", 
            AllowEmptyString = true, MaxLength=50)]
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
        /// A GUID-keyed record, read with ReadUncommitted by default like the alarm log.
        /// </summary>
        public PSDBQueueStatus(EntityRecord<PSDBQueueStatus> wrapper) : base(wrapper) 
        { }
    }
}
