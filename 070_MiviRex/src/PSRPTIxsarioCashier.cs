/*
 * Declares the cashier report with its date and cashier parameters. It turns the cashier records
 * it receives into IxsarioCashier rows, and each row reads its figures through this report.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PSSDB;
using PSReport;
using LORSAVIO;

namespace MiviRex
{
    [PSReportAttribute("cashier", "Основные", "CashierDataSet")]
    public sealed class PSRPTIxsarioCashier : PSRDLCReport
    {
        #region Отчетные параметры

        [PSReportParameter(FriendlyName: "Дата", Name: "rpt_date")]
        public PSRange<DateTime> Date { get; set; }

        [PSReportParameter(FriendlyName: "Кассир", Name: "code", Destination: "CashierDataSet", Reference: "cashier", Field: "code")]
        public string Code { get; set; }

        #endregion Отчетные параметры

        #region Конструкторы

        public PSRPTIxsarioCashier()
            : base("Отчет по кассиру(ам)", "MiviRex.IxsarioCashierReport.rdlc", true, "MiviRex.dll")
        {
            DateTime date = DateTime.Now.Date;
            // Defaults to today, from 00:00:00 to 23:59:59, which suits the inclusive bounds the
            // rows filter with.
            Date = new PSRange<DateTime>(date, date + TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1));
        }

        #endregion Конструкторы

        #region Методы

        public override object TransformAutoDataObject(object data_obj)
        {
            // The cast fails unless the data is a sequence of PSDBCashier. The query is lazy, so
            // rows are created only as the sequence is enumerated.
            return (from i in (IEnumerable<PSDBCashier>)data_obj select new IxsarioCashier(this, i));
        }

        #endregion Методы
    }
}
