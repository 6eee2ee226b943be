/*
 * Builds the violation report for the day before the passed date: the file name and report date
 * show that day, and the data set holds violations from it up to the passed moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Reporting.WinForms;
using PSBase;

namespace PSServer3
{
    public sealed class PSViolationReportJob : PSServerBase.PSLastDayReportJob
    {
        public PSViolationReportJob() : base("ViolationReport", "PSReportResource.dll", "PSReportResource.ViolationReport.rdlc", true) { }

        protected override String GenerateFileNameWithoutExtension(DateTime date)
        {
            // Shifted back one day so the name matches the reported day, as InitReport does.
            date -= TimeSpan.FromDays(1);
            return String.Format("Отчет по нарушениям за {0}", date.ToShortDateString());
        }

        protected override void InitReport(LocalReport report, DateTime date)
        {
            // Kept as the window's upper end before date moves back; both bounds are inclusive, so
            // a record at exactly max_date is counted.
            DateTime max_date = date;
            date -= TimeSpan.FromDays(1);

            var tmp = PSStatic.GlobalDatabase;
            report.SetParameters(new List<ReportParameter>()
            {
                new ReportParameter("rpt_date", date.ToLongDateString()),
                new ReportParameter("rpt_type", "Все"),
                new ReportParameter("rpt_status", "Все")
            });
            // Rows come sorted ascending by Date.
            var data = tmp.Violations.Select(tmp.Violations.Asc(i => i.Date), tmp.Violations.Filter(i => i.Date >= date && i.Date <= max_date));
            report.DataSources.Add(new ReportDataSource("ViolationDataSet", data));
        }
    }
}
