/*
 * Declares the general violations report, its parameters and its filtering by status. Date, type,
 * cash and cashier each carry two parameter attributes: a visible one bound to a ViolationDataSet
 * field, and a hidden one named with an rpt_ prefix. Status has only rpt_status, with no dataset
 * field, so its condition on DB_State is added in EditFilters.
 */
using System;
using System.Collections.Generic;

using PSSDB;
using PSReport;
using LORSAVIO;
using TORDENO.DataModel;

namespace MiviRex
{
    /// <summary>
    /// Статус нарушения.
    /// </summary>
    public enum PSRPTViolationsStatus
    {
        /// <summary>
        /// Все has no case in EditFilters, so it adds no state filter.
        /// </summary>
        Все,
        Необработанные,
        Обработанные,
        Подтвержденные,
        Отклоненные
    }

    /// <summary>
    /// Общий отчет по нарушениям.
    /// </summary>
    [PSReportAttribute("violation", "Основные", "ViolationDataSet")]
    public sealed class PSRPTViolations : PSRDLCReport
    {
        #region Параметры отчета

        [PSReportParameter(FriendlyName: "Дата", Name: "date", Destination: "ViolationDataSet", Field: "date"), PSReportParameter(FriendlyName: null, Name: "rpt_date", IsHidden: true)]
        public PSRange<DateTime> Date { get;set; }

        [PSReportParameter(FriendlyName: "Тип", Name: "type", Destination: "ViolationDataSet", Field: "type"), PSReportParameter(FriendlyName: null, Name: "rpt_type", IsHidden: true)]
        public int? Type { get; set; }

        [PSReportParameter(FriendlyName: "Cтатус", Name: "rpt_status")]
        public PSRPTViolationsStatus Status { get; set; }

        [PSReportParameter(FriendlyName: "Касса", Name: "cash", Destination: "ViolationDataSet", Field: "cash_id->code"), PSReportParameter(FriendlyName: null, Name: "rpt_cash", IsHidden: true)]
        public int? CashNo { get; set; }

        [PSReportParameter(FriendlyName: "Кассир", Name: "cashier", Destination: "ViolationDataSet", Field: "cashier_code"), PSReportParameter(FriendlyName: null, Name: "rpt_cashier", IsHidden: true)]
        public string Cashier { get; set; }

        #endregion Параметры отчета

        #region Конструкторы

        public PSRPTViolations()
            : base("Общий отчет по нарушениям", "PSReportResource.ViolationReport.rdlc", true, "PSReportResource.dll")
        {
            DateTime date = DateTime.Now.Date;
            Date = new PSRange<DateTime>(date, date + TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1));
            // The default Все leaves the violation state unfiltered.
            Status = PSRPTViolationsStatus.Все;
        }

        #endregion Конструкторы

        #region Методы

        public override void EditFilters(ICollection<IDataFilter> filters)
        {
            // The base class's filters are kept, and the status condition is appended after them.
            base.EditFilters(filters);

            SELRABEXDatabase db = (SELRABEXDatabase)DB;

            switch(Status)
            {
                case PSRPTViolationsStatus.Необработанные:
                    // Необработанные maps to state 0.
                    filters.Add(db.Violations.Filter(i => i.DB_State == 0));
                    break;
                case PSRPTViolationsStatus.Обработанные:
                    // Обработанные covers both state 1 and state 2, the union of Отклоненные and
                    // Подтвержденные.
                    filters.Add(db.Violations.Filter(i => i.DB_State == 2 || i.DB_State == 1));
                    break;
                case PSRPTViolationsStatus.Отклоненные:
                    filters.Add(db.Violations.Filter(i => i.DB_State == 1));
                    break;
                case PSRPTViolationsStatus.Подтвержденные:
                    filters.Add(db.Violations.Filter(i => i.DB_State == 2));
                    break;
            }
        }

        #endregion Методы
    }
}
