/*
 * Holds the recorded working-time result for one employee on one date, in table staff_work indexed
 * by date and person_id. It stores planned, actual, late and overtime minutes next to entry and
 * exit counts, and declares ReadUncommitted as its default isolation level.
 */
using System;
using System.Data;
using SELRABEX;
using TORDENO.DataModel;
using System.Linq.Expressions;


namespace PSSDB {
    //  ***** =========================== *****     PSDBStaffWork     ***** =========================== *****  
    [DMRecord("staff_work", "Контроль рабочего времени")]
    [DMIndex("date;person_id")]
    [DefaultIsolationLevel(IsolationLevel.ReadUncommitted)]
    public class PSDBStaffWork : PSDBGUIDRecord {
        /// <summary>
        /// The EntityRecord wrapper goes straight to the base record type.
        /// </summary>
        public PSDBStaffWork(EntityRecord<PSDBStaffWork> wrapper) : base(wrapper) { }

        [DMDataField("date", "Дата", IncludeToFilters: NBOOL.True, FilterName: "Диапазон дат")][DMColumn(visualization_level: DMVisualizationLevel.Compact, string_format: "dd.MM.yyyy")] public DateTime Date { get; set; }
        /// <summary>
        /// A plain required string of up to 50 characters, not a master reference as in
        /// PSDBStaffGraph, so no link to PSDBStaff is declared here.
        /// </summary>
        [DMDataField("person_id", "ID сотрудника", length: 50)][DMColumn()] public string PersonID { get; set; }
        [DMDataField("person_name", "ФИО", length: 255, allow_nulls: true)][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public string PersonName { get; set; }

        /// <summary>
        /// The captions of these four fields mark their values as minutes, like StartMin and EndMin
        /// in the staff graph.
        /// </summary>
        [DMDataField("fact_time", "Факт (мин.)")][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public int FactTime { get; set; }
        [DMDataField("plan_time", "План (мин.)")][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public int PlanTime { get; set; }
        [DMDataField("late_time", "Опоздание (мин.)")][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public int LateTime { get; set; }
        [DMDataField("extra_time", "Переработка (мин.)")][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public int ExtraTime { get; set; }

        /// <summary>
        /// Counts of entries and exits for the day, kept as whole numbers with no derived
        /// properties.
        /// </summary>
        [DMDataField("in_cnt", "Вход")][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public int InCount { get; set; }
        [DMDataField("out_cnt", "Выход")][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public int OutCount { get; set; }

        /// <summary>
        /// Zone and period use the same column names, lengths and nullability as in PSDBStaffGraph.
        /// </summary>
        [DMDataField("zone_name", "Зона", length: 50, allow_nulls: true)][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public string ZoneName { get; set; }
        [DMDataField("period", "Период", length: 20, allow_nulls: true)][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public string FormatPeriod { get; set; }

    } // public class PSDBStaffWork

} // namespace PSSDB
