using System;
using System.Linq;
using System.Text;
using LORSAVIO;
using Microsoft.Reporting.WinForms;
using MiviRex;
using PSBase;
using PSReport;
using Xunit;

namespace Reports.Tests
{
    /// <summary>
    /// Each report of MiviRex.dll as the client runs it: created and initialized on the database, its parameters set
    /// and checked, then its data sources filled and given with its passing parameters to its RDLC definition.
    /// </summary>
    [Collection("PostgreSQL")]
    public class ReportTests
    {
        readonly ReportDatabase f_db;

        public ReportTests(ReportDatabase db)
        {
            f_db = db;
        }

        /// <summary>
        /// Ends on the last second of the day, so the next day's 10:00 operation stays outside.
        /// </summary>
        static readonly PSRange<DateTime> Day = new PSRange<DateTime>(ReportDatabase.Day, ReportDatabase.Day.AddDays(1).AddSeconds(-1));

        T Create<T>() where T : PSRDLCReport, new()
        {
            var report = new T();
            report.Initialize(f_db.DB);
            return report;
        }

        /// <summary>
        /// As the client's ReportsControl does: the parameters without a destination go to the definition, every
        /// source fills its data set; rendered as a table document.
        /// </summary>
        static string Run(PSRDLCReport report)
        {
            report.Check();
            var local = new LocalReport();
            local.LoadEmbedded(report.Assembly, report.Path);
            // Only parameters with no destination belong to the definition.
            local.SetParameters(report.Parameters.Where(i => i.Destination == null).Select(i => new ReportParameter(i.Name, i.StringValue)).ToArray());
            foreach (var i in report.Sources.Select(i => new ReportDataSource(i.Name, i.CreateDataObject())))
                local.DataSources.Add(i);
            // The rendered bytes are searched as text; Row builds the row markup to look for.
            return Encoding.UTF8.GetString(local.Render("EXCEL"));
        }

        static string Row(params object[] cells)
        {
            // Row(1, "a") gives "<tr><td>1</td><td>a</td>", with no closing tag, so it matches the
            // start of a row.
            return "<tr>" + string.Concat(cells.Select(i => "<td>" + i + "</td>"));
        }

        [Fact]
        public void CardTotalsOfTheDay()
        {
            var report = Create<PSRPTCards>();
            report.Date = Day;
            var html = Run(report);
            Assert.Contains(Row("777", "Петров", 5, 1), html);
            // Splitting on "<tr>" leaves the text before the table and the header row first;
            // exactly one data row remains.
            Assert.Single(html.Split(new[] { "<tr>" }, StringSplitOptions.None).Skip(2));
        }

        [Fact]
        public void CardEventsOfTheDayByCashRegister()
        {
            var report = Create<PSRPTCardEvents>();
            report.Date = Day;
            report.CashNo = 1;
            // 603 minutes is 10:03, the discount operation.
            Assert.Contains("<td>777</td><td>" + ReportDatabase.Day.AddMinutes(603) + "</td><td></td><td>5</td><td>Иванова</td>", Run(report));
            // Another register's events are not listed.
            report.CashNo = 2;
            Assert.DoesNotContain("777", Run(report));
        }

        [Fact]
        public void GoodReportCountsTheDayAndRefusesAnEmptyCode()
        {
            var report = Create<PSRPTIxsarioGood>();
            report.Date = Day;
            // Check refuses an empty code before anything runs.
            var error = Assert.Throws<PSReportException>(() => report.Check());
            Assert.Contains("Код", error.Message);

            report.Code = "G1";
            // From the fixture's addition of 2, the removal and the decrease of the same good.
            Assert.Contains(Row("G1", "Хлеб", 2, 1, 1), Run(report));
        }

        [Fact]
        public void CashierReportSumsTheShiftAndTheOperations()
        {
            var report = Create<PSRPTIxsarioCashier>();
            report.Date = Day;
            report.Code = "C1";
            var html = Run(report);
            // 4:00:00 runs from login to logout and 0:05:00 is the document's duration. 100, 50,
            // 30 and 5 are the sale, removed, annulled and discount amounts.
            Assert.Contains(Row("C1", "Иванова", "4:00:00", "0:05:00", "1", 1, 0, 1, 1, 1, 0, 1, 0, 100, 50, 30, 5), html);
        }

        [Fact]
        public void CashReportSumsTheShiftAndTheOperations()
        {
            var report = Create<PSRPTIxsarioCash>();
            report.Date = Day;
            report.Code = 1;
            var html = Run(report);
            // The same sums keyed by register, with the cashier given as code and name.
            Assert.Contains(Row(1, "Новая касса", "4:00:00", "0:05:00", "C1: Иванова", 1, 0, 1, 1, 1, 0, 1, 0, 100, 50, 30, 5), html);
        }

        [Fact]
        public void ViolationReportByStatus()
        {
            var report = Create<PSRPTViolations>();
            report.Date = Day;
            report.Status = PSRPTViolationsStatus.Подтвержденные;
            var html = Run(report);
            Assert.Contains("<td>Удаление товара</td><td>Подтверждено</td>", html);
            // The chosen status is printed as a heading.
            Assert.Contains("<p>Подтвержденные</p>", html);

            report.Status = PSRPTViolationsStatus.Отклоненные;
            Assert.DoesNotContain("Удаление товара", Run(report));
        }
    }
}
