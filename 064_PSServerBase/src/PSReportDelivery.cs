using System;
using System.Collections.Generic;
using System.Linq;
using PSBase;
using PS3Intrf;
using PSSDB;
using PSServerIntrf;
using SSRSUtils;
using MailUtils;

namespace PSServerBase
{
    /// <summary>
    /// Рассылка отчетов (job_config схемы ReportDelivery.xml, настраивается утилитой ReportDelivery).
    /// Каждый день в Time отчеты сервера отчетов, отмеченные в справочнике отчетов для рассылки, строятся за
    /// прошедший период и отправляются по адресам отчета: ежедневные - за вчера, еженедельные (по понедельникам) -
    /// за прошлую неделю, ежемесячные (первого числа) - за прошлый месяц.
    /// </summary>
    public sealed class PSReportDelivery : PSJob
    {
        #region Настройки

        /// <summary>
        /// Время запуска в рамках суток.
        /// </summary>
        [PSObjectConfigField(false)]
        public TimeSpan Time
        {
            get { return ((PSAlarmSheduler)Sheduler).Time; }
            set { ((PSAlarmSheduler)Sheduler).Time = value; }
        }

        /// <summary>
        /// Time as a date for the settings' time picker (only the time part counts), as PSDBCleaner does.
        /// </summary>
        public DateTime? NullableDate
        {
            get { return DateTime.MinValue + Time; }
            set { if (value.HasValue) Time = value.Value.TimeOfDay; else Time = TimeSpan.Zero; }
        }

        [PSObjectConfigField(false)]
        public string SMTP { get; set; }

        [PSObjectConfigField(false)]
        public int Port { get; set; }

        /// <summary>
        /// Адрес отправителя.
        /// </summary>
        [PSObjectConfigField(false)]
        public string Mail { get; set; }

        [PSObjectConfigField(false)]
        public string MailLogin { get; set; }

        [PSObjectConfigField(false)]
        public string Password { get; set; }

        /// <summary>
        /// Папка для построенных отчетов; пустая - папка "Документы" пользователя службы.
        /// </summary>
        [PSObjectConfigField(false)]
        public string TempDir { get; set; }

        [PSObjectConfigField(false)]
        public ReportExtension RExtension { get; set; }

        /// <summary>
        /// Все отчеты одного адресата - одним письмом.
        /// </summary>
        [PSObjectConfigField(false)]
        public bool IsOneMessage { get; set; }

        #endregion

        public PSReportDelivery()
            : base("ReportDelivery", new PSAlarmSheduler(), PSJobFlags.None)
        {
            SMTP = Mail = MailLogin = Password = TempDir = "";
            Port = 25;
            RExtension = ReportExtension.PDF;
        }

        public override void Run()
        {
            Run(DateTime.Now);
        }

        /// <summary>
        /// Builds and mails the reports due on now's day. A report that fails (not on the server, not rendered, not
        /// mailed) is logged and the others still go; the job ends with an exception naming the failures.
        /// </summary>
        public void Run(DateTime now)
        {
            var db = PSStatic.GetDatabase(false);
            var config = new ReportsConfigurator(db);
            config.LoadConfig();

            var server = new SSRS();
            if (!server.Initialize(config.ServerURL, config.Credentials))
                throw new PSException(string.Format("Сервер отчетов {0} недоступен: {1}", config.ServerURL, server.LastError));

            var today = now.Date;
            var errors = new List<string>();
            // Адрес -> построенные для него файлы (для IsOneMessage).
            var by_address = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var mail = new MailSender(SMTP, Port, Mail, MailLogin, Password);

            foreach (var record in db.Reports.SelectWithAutoSort().ToArray())
            {
                var periods = new List<KeyValuePair<DateTime, DateTime>>();
                if (record.IsDay)
                    periods.Add(new KeyValuePair<DateTime, DateTime>(today.AddDays(-1), today));
                if (record.IsWeek && today.DayOfWeek == DayOfWeek.Monday)
                    periods.Add(new KeyValuePair<DateTime, DateTime>(today.AddDays(-7), today));
                if (record.IsMonth && today.Day == 1)
                    periods.Add(new KeyValuePair<DateTime, DateTime>(today.AddMonths(-1), today));

                foreach (var period in periods)
                {
                    var report = new SSRSReport(record);
                    if (report.Addresses == null)
                    {
                        errors.Add(string.Format("{0}: не заданы адреса рассылки", record.Name));
                        LogError(errors.Last());
                        break;
                    }
                    report.RepExtension = RExtension;
                    report.AddParameter("start", RepParamType.DateTime, period.Key);
                    report.AddParameter("end", RepParamType.DateTime, period.Value);

                    string file;
                    if (!server.RenderReport(report, TempDir, out file))
                    {
                        errors.Add(string.Format("{0}: {1}", record.Name, server.LastError));
                        LogError(errors.Last());
                        continue;
                    }
                    Log("Отчет \"{0}\" построен: {1}", record.Name, file);

                    if (IsOneMessage)
                    {
                        foreach (var address in report.Addresses)
                        {
                            if (!by_address.ContainsKey(address))
                                by_address[address] = new List<string>();
                            by_address[address].Add(file);
                        }
                    }
                    else if (!mail.SendMessage(report.Name, string.Format("Отчет \"{0}\" за период с {1:d} по {2:d}.", report.Name, period.Key, period.Value.AddDays(-1)), report.Addresses, new[] { file }))
                    {
                        errors.Add(string.Format("{0}: {1}", record.Name, mail.GetLastError()));
                        LogError(errors.Last());
                    }
                    else
                        Log("Отчет \"{0}\" отправлен: {1}", record.Name, string.Join(", ", report.Addresses));
                }
            }

            foreach (var pair in by_address)
            {
                if (!mail.SendMessage(string.Format("Отчеты за {0:d}", today.AddDays(-1)), "Отчеты во вложении.", new[] { pair.Key }, pair.Value.ToArray()))
                {
                    errors.Add(string.Format("{0}: {1}", pair.Key, mail.GetLastError()));
                    LogError(errors.Last());
                }
                else
                    Log("Отчеты ({0}) отправлены: {1}", pair.Value.Count, pair.Key);
            }

            if (errors.Count > 0)
                throw new PSException("Рассылка отчетов с ошибками:\r\n" + string.Join("\r\n", errors));
        }
    }
}
