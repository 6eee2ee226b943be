/*
 * Stores daily alarm-event totals for one server and one violation type in table stat_violation.
 * The two indexes, date with srv_id and date with v_type, match lookups by day plus server or by
 * day plus type.
 */
using System;
using SELRABEX;
using TORDENO.DataModel;
using System.Linq.Expressions;


namespace PSSDB {
    //  ***** =========================== *****     PSDBStatViolation     ***** =========================== *****  
    [DMRecord("stat_violation", "Статистика по тревожным событиям")]
    [DMIndex("date;srv_id")]
    [DMIndex("date;v_type")]
    public class PSDBStatViolation : PSDBGUIDRecord {
        public PSDBStatViolation(EntityRecord<PSDBStatViolation> wrapper) : base(wrapper) { }

        [DMDataField("date", "Дата", IncludeToFilters: NBOOL.True, FilterName: "Диапазон дат")][DMColumn(visualization_level: DMVisualizationLevel.Compact, string_format: "dd.MM.yyyy")] public DateTime Date { get; set; }
        /// <summary>
        /// ServerID and ServerName carry no DMColumn attribute, unlike Date and ViolationType.
        /// </summary>
        [DMDataField("srv_id", "Код объекта", length: 50)] public string ServerID { get; set; }
        [DMDataField("srv_name", "Имя объекта", length: 50)] public string ServerName { get; set; }
        /// <summary>
        /// A master reference to PSDBViolationType keyed by an Int32 in column v_type; the private
        /// setter means only code inside this class can replace it.
        /// </summary>
        [DMMasterReference("violation_type", "v_type", "Тип(код)")][DMColumn()] public TORDENO.DataModel.EntityMasterReference<Int32, PSSDB.PSDBViolationType> ViolationType { get; private set; }
        [DMDataField("cnt", "Общее количество")] public int Count { get; set; }
        [DMDataField("confirmed_cnt", "Количество подтвержденных")] public int ConfirmedCount { get; set; }
        /// <summary>
        /// Server type is the only optional text field and holds up to 20 characters.
        /// </summary>
        [DMDataField("srv_type", "Тип сервера", length: 20, allow_nulls: true)] public string ServerType { get; set; }

    } // public class PSDBStatViolation

} // namespace PSSDB
