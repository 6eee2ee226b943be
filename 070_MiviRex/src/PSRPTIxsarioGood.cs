/*
 * Declares the goods report with a required code parameter and a date range. It turns the goods
 * records it receives into IxsarioGood rows, and each row computes its figures when it is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PSSDB;
using PSReport;
using LORSAVIO;

namespace MiviRex
{
    /// <summary>
    /// Отчет по товару.
    /// </summary>
    [PSReportAttribute("good", "Основные", "GoodDataSet")]
    public sealed class PSRPTIxsarioGood : PSRDLCReport
    {
        #region Отчетные параметры

        [PSReportParameter(FriendlyName: "Дата", Name: "rpt_date")]
        public PSRange<DateTime> Date { get; set; }

        /// <summary>
        /// Code is required here, and IxsarioGood filters transactions on this value.
        /// </summary>
        [PSReportParameter(FriendlyName: "Код", Name: "code", IsRequired: true, Destination: "GoodDataSet", Reference: "good", Field: "code")]
        public string Code { get; set; }

        #endregion Отчетные параметры

        #region Конструкторы

        public PSRPTIxsarioGood()
            : base("Отчет по товару", "MiviRex.IxsarioGoodReport.rdlc", true, "MiviRex.dll")
        {
            DateTime date = DateTime.Now.Date;
            // Defaults to the whole of today, from 00:00:00 to 23:59:59 inclusive.
            Date = new PSRange<DateTime>(date, date + TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1));
        }

        #endregion Конструкторы

        #region Методы

        public override object TransformAutoDataObject(object data_obj)
        {
            // Wraps each record lazily, so the constructors' database queries run only when the
            // sequence is enumerated.
            return (from i in (IEnumerable<PSDBGood>)data_obj select new IxsarioGood(i, this));
        }

        #endregion Методы
    }
}
