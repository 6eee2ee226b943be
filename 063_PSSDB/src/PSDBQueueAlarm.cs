/*
 * Describes one row of the queue_alarm table, each row standing for a queue that exceeded its
 * limit at a cash desk. It records the time, desk number, allowed length, wait period, whether the
 * alarm was resolved and whether a sound alert plays. The object's code, name, region and division
 * are copied in as plain text, along with three desk counts, so a row can be read without going to
 * pos_object. Reads default to ReadUncommitted, so they may see rows that are not yet committed.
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
        /// Moment of the alarm, displayed as day, month, year, then hours, minutes and seconds.
        /// </summary>
        [DMDataField("date", friendly_name: "Дата",
           description: "Диапазон дат")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart, string_format: "dd.MM.yyyy HH:mm:ss")]
        public DateTime Date { get; set; }
        /// <summary>
        /// Desk number, indexed on its own and together with date, so lookups by desk, or by desk
        /// within a time range, can use an index.
        /// </summary>
        [DMDataField("cash_no", friendly_name: "Касса")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int CashNo { get; set; }
        /// <summary>
        /// Allowed queue length, in people according to the column caption.
        /// </summary>
        [DMDataField("max_count", friendly_name: "Допустимая очередь(чел.)")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int MaxCount { get; set; }
        /// <summary>
        /// Wait period, in minutes according to the column caption.
        /// </summary>
        [DMDataField("time_wait", friendly_name: "Период ожидания(мин.)")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int TimeWait { get; set; }
        /// <summary>
        /// The property is IsResolved, but the stored column is is_resolve.
        /// </summary>
        [DMDataField("is_resolve", friendly_name: "Разрешен")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public bool IsResolved { get; set; }
        /// <summary>
        /// Length 50, the same as the id column of pos_object, so a full object code fits.
        /// </summary>
        [DMDataField("id_obj", friendly_name: "Код объекта",
         length: 50)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string IDObject { get; set; }
        /// <summary>
        /// Allows 255 characters, while pos_object.name is limited to 50.
        /// </summary>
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
        /// Three separate counts are kept: cash_cnt for working desks, active_cash_cnt for active
        /// desks and all_cash_cnt for all desks. Each is a plain integer, and nothing here ties
        /// them to one another.
        /// </summary>
        [DMDataField("cash_cnt", friendly_name: "Кол-во действующих касс")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int WorkCashesCount { get; set; }
        [DMDataField("active_cash_cnt", friendly_name: "Кол-во активных касс")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int ActiveCashesCount { get; set; }
        [DMDataField("all_cash_cnt", friendly_name: "Кол-во касс")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int CashesCount { get; set; }
        [DMDataField("is_play", friendly_name: "Звуковое оповещение", description: "Звуковое оповещение")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public bool IsPlayNotification { get; set; }


        /// <summary>
        /// Unlike PSDBPOSObject, the constructor takes a typed EntityRecord of this class and only
        /// hands it to the GUID-keyed base.
        /// </summary>
        public PSDBQueueAlarm(EntityRecord<PSDBQueueAlarm> wrapper) : base(wrapper)
        { }
    }
}
