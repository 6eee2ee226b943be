/*
 * Same daily alarm-event totals as PSDBStatViolation, with a cashier name added as one more
 * dimension, in table stat_violation_cashier. Its four indexes all start with date and then add
 * server, type, cashier, or cashier with type.
 */
using System;
using SELRABEX;
using TORDENO.DataModel;
using System.Linq.Expressions;


namespace PSSDB {
    //  ***** =========================== *****     PSDBStatViolationCashier     ***** =========================== *****  
    [DMRecord("stat_violation_cashier", "Статистика по тревожным событиям")]
    [DMIndex("date;srv_id")]
    [DMIndex("date;v_type")]
    [DMIndex("date;cashier_name")]
    [DMIndex("date;cashier_name;v_type")]
    public class PSDBStatViolationCashier : PSDBGUIDRecord {
        public PSDBStatViolationCashier(EntityRecord<PSDBStatViolationCashier> wrapper) : base(wrapper) { }

        [DMDataField("date", "Дата", IncludeToFilters: NBOOL.True, FilterName: "Диапазон дат")][DMColumn(visualization_level: DMVisualizationLevel.Compact, string_format: "dd.MM.yyyy")] public DateTime Date { get; set; }
        [DMDataField("srv_id", "Код объекта", length: 50)] public string ServerID { get; set; }
        [DMDataField("srv_name", "Имя объекта", length: 50)] public string ServerName { get; set; }
        /// <summary>
        /// Cashier is identified only by a required name of up to 50 characters, with no reference
        /// to another record.
        /// </summary>
        [DMDataField("cashier_name", "Кассир", length: 50)] public string CashierName { get; set; }
        /// <summary>
        /// Keyed by an Int32 in column v_type like PSDBStatViolation, and only this class can
        /// replace it through the private setter.
        /// </summary>
        [DMMasterReference("violation_type", "v_type", "Тип(код)")][DMColumn()] public TORDENO.DataModel.EntityMasterReference<Int32, PSSDB.PSDBViolationType> ViolationType { get; private set; }
        /// <summary>
        /// The total and confirmed counts are stored as separate integers, and the shown code keeps
        /// no rule between them.
        /// </summary>
        [DMDataField("cnt", "Общее количество")] public int Count { get; set; }
        [DMDataField("confirmed_cnt", "Количество подтвержденных")] public int ConfirmedCount { get; set; }
        [DMDataField("srv_type", "Тип сервера", length: 20, allow_nulls: true)] public string ServerType { get; set; }

    } // public class PSDBStatViolationCashier

} // namespace PSSDB
