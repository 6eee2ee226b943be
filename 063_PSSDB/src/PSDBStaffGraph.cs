/*
 * Describes one planned work shift per employee and date as a persisted record: the attributes map
 * it to table staff_graph with an index on date and person_id. StartMin and EndMin are minute
 * offsets that the code-only StartTime and EndTime properties add to Date to turn the stored row
 * into real moments in time.
 */
using System;
using SELRABEX;
using TORDENO.DataModel;
using System.Linq.Expressions;

namespace PSSDB {
    //  ***** =========================== *****     PSDBStaffGraph     ***** =========================== *****  
    [DMRecord("staff_graph", "График работы персонала")]
    [DMIndex("date;person_id")]
    public class PSDBStaffGraph : PSDBGUIDRecord {
        /// <summary>
        /// Instances are built around an EntityRecord wrapper, which is handed to the base record
        /// type.
        /// </summary>
        public PSDBStaffGraph(EntityRecord<PSDBStaffGraph> wrapper) : base(wrapper) { }

        [DMDataField("date", "Дата", IncludeToFilters: NBOOL.True, FilterName: "Диапазон дат")][DMColumn(visualization_level: DMVisualizationLevel.Compact, string_format: "dd.MM.yyyy")] public DateTime Date { get; set; }
        /// <summary>
        /// Links to PSDBStaff through a nullable string key person_id up to 50 characters;
        /// name_column points at person_name, the column PersonName below stores.
        /// </summary>
        [DMMasterReference("staff", "person_id", "ID сотрудника", length: 50, allow_nulls: true, name_column: "person_name")][DMColumn()] public EntityMasterReference<string, PSDBStaff> Person { get; set; }
        [DMDataField("person_name", "ФИО", length: 255, allow_nulls: true)][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public string PersonName { get; set; }
        /// <summary>
        /// Minutes from midnight of Date, since StartTime and EndTime add them with
        /// TimeSpan.FromMinutes; 480 gives 08:00.
        /// </summary>
        [DMDataField("start", "Начало")][DMColumn()] public int StartMin { get; set; }
        [DMDataField("end", "Конец")][DMColumn()] public int EndMin { get; set; }
        [DMDataField("period", "Период", length: 20, allow_nulls: true)][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public string FormatPeriod { get; set; }
        [DMDataField("zone_name", "Зона", length: 50, allow_nulls: true)][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public string ZoneName { get; set; }

        [DMDataField("work_time", "Время работы")][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public int TimeWork { get; set; }
        [DMDataField("dinner_time", "Время обеда")][DMColumn(visualization_level: DMVisualizationLevel.Compact)] public int TimeDinner { get; set; }

        //  ***** --------------------------- *****  Методы и свойства для кода  ***** --------------------------- *****  
        public DateTime StartTime { get { return Date + TimeSpan.FromMinutes(StartMin); } }
        /// <summary>
        /// A start later than the end is taken as a shift past midnight, so the end moves to the
        /// next day: StartMin 1320 and EndMin 360 on 10.03 give 10.03 22:00 to 11.03 06:00. Equal
        /// values stay on the same day and give zero length.
        /// </summary>
        public DateTime EndTime { get { if(StartMin > EndMin) return Date.AddDays(1) + TimeSpan.FromMinutes(EndMin); return Date + TimeSpan.FromMinutes(EndMin); } }

    } // public class PSDBStaffGraph

} // namespace PSSDB
