/*
 * Describes one row of the queue_status table: the queue length and active desk count at a cash
 * desk at a given moment. The object's code, name, region and division are copied in as text. The
 * table is indexed by date and by date with queue length, and reads default to ReadUncommitted.
 */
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
        [DMDataField("date", friendly_name: "Дата",
           description: "Диапазон дат")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart, string_format: "dd.MM.yyyy HH:mm:ss")]
        public DateTime Date { get; set; }
        /// <summary>
        /// This column has no index of its own here, unlike the same column in queue_alarm.
        /// </summary>
        [DMDataField("cash_no", friendly_name: "Касса")]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public int CashNo { get; set; }
        /// <summary>
        /// Stored as an int rather than a bool, so the type itself does not restrict it to 0 and 1.
        /// </summary>
        [DMDataField("is_active", friendly_name: "Активность")]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public int IsActive { get; set; }
        /// <summary>
        /// Second part of the date;queue_count index, which suits searches for long queues within a
        /// time range.
        /// </summary>
        [DMDataField("queue_count", friendly_name: "Длина очереди")]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public int QueueCount { get; set; }
        /// <summary>
        /// The property is named CashCount, but it maps to the active_cash_count column, so it
        /// counts active desks only.
        /// </summary>
        [DMDataField("active_cash_count", friendly_name: "Количество активных касс")]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public int CashCount { get; set; }
        /// <summary>
        /// Same 50-character limit as pos_object.id.
        /// </summary>
        [DMDataField("id_obj", friendly_name: "Код объекта", 
            length: 50)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string IDObject { get; set; }
        [DMDataField("name_obj", friendly_name: "Наименование объекта", length: 255)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string NameObject { get; set; }
        [DMDataField("region_obj", friendly_name: "Регион", length: 255)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string Region { get; set; }
        [DMDataField("division_obj", friendly_name: "Дивизион", length: 255)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string Division { get; set; }



        /// <summary>
        /// Passes the typed wrapper straight to the GUID-keyed base; no field gets a default value.
        /// </summary>
        public PSDBQueueStatus(EntityRecord<PSDBQueueStatus> wrapper) : base(wrapper) 
        { }
    }
}
