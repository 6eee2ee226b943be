/*
 * Sets up a fresh PostgreSQL database, a local report server holding one report, a report
 * configuration file and three report records. Delivery jobs are then built from a copy of the
 * default ReportDelivery.xml job config. The tests check what the jobs render into a per-test
 * folder and send to a small SMTP receiver started in each test. Jobs run either directly at a
 * fixed Monday morning or through the job dispatcher a couple of seconds ahead of the real clock.
 * The receiver stores each connection's SMTP dialogue in a shared list, and WaitFor polls that
 * list under the same lock because delivery finishes on other threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DataProviders.PostgreSQL;
using PSBase;
using PSServerBase;
using PSSDB;
using ReportLib.WebReference;
using ReportServer;
using SSRSUtils;
using Shared.Tests;
using Xunit;

namespace ReportDelivery.Tests
{
    /// <summary>
    /// The report delivery job from its job config (063's default as the settings program saves it), run by the server's
    /// dispatcher or at a given time, against the report server stand-in and an SMTP receiver on 127.0.0.1, with a
    /// database of its own.
    /// </summary>
    public sealed class ReportDeliveryTests : IDisposable
    {
        /// <summary>
        /// Jobs are run at seven hours past this day, after the default 06:30 job time; being a
        /// Monday makes the weekly record due as well.
        /// </summary>
        static readonly DateTime Today = new DateTime(2024, 3, 4);  // a Monday

        readonly PGSQLProvider f_provider;
        readonly SELRABEXDatabase f_db;
        readonly ReportServerHost f_server;
        readonly string f_dir;

        public ReportDeliveryTests()
        {
            // Relative paths, such as ReportConfig.xml written below, then land in the test
            // binaries' folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // A new database name for each test instance keeps tests apart; Dispose drops it
            // again.
            f_provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_rd_" + Guid.NewGuid().ToString("N") };
            PSStatic.SetDefaultDataProvider(f_provider);
            f_db = PSStatic.GetDatabase(false);
            f_db.CreateDatabase(true);

            var url = string.Format("http://127.0.0.1:{0}/ReportServer/", Ports.Free());
            f_server = new ReportServerHost(url);
            f_server.Start();
            Warning[] warnings;
            var catalog = new ReportingService2010 { Url = url + "ReportService2010.asmx" };
            // The folder chain and the Violations report exist on the server; Cards is listed in
            // ReportConfig.xml but never created here, which the missing-report test relies on.
            catalog.CreateFolder("Nordavo", "/", null);
            catalog.CreateFolder("PSSDB6", "/Nordavo", null);
            // The report body prints its start parameter, so a rendered file contains the start
            // date the job passed, as the Monday test checks.
            catalog.CreateCatalogItem("Report", "Violations", "/Nordavo/PSSDB6", true, Encoding.UTF8.GetBytes(
                "<Report><Body><ReportItems><Textbox Name=\"t\"><Value>Нарушения с </Value><Value>=Parameters!start.Value</Value></Textbox>" +
                "</ReportItems></Body><ReportParameters><ReportParameter Name=\"start\" /><ReportParameter Name=\"end\" /></ReportParameters></Report>"), null, out warnings);
            File.WriteAllText("ReportConfig.xml", "<Reports><Group Name=\"Основные\">" +
                "<Report SName=\"/Nordavo/PSSDB6/Violations\" Name=\"Нарушения\" Hide=\"false\" />" +
                "<Report SName=\"/Nordavo/PSSDB6/Cards\" Name=\"Карты\" Hide=\"false\" /></Group></Reports>");
            new ReportsConfigurator(f_db).UpdateConfiguration(url, new NetworkCredential());

            // Three records on the same server report: a daily one to two semicolon-separated
            // addresses, a weekly one, and one with neither flag that a Monday run leaves out.
            AddReport("/Nordavo/PSSDB6/Violations", "Нарушения", "boss@shop.example; audit@shop.example", true, false);
            AddReport("/Nordavo/PSSDB6/Violations", "Нарушения за неделю", "boss@shop.example", false, true);
            AddReport("/Nordavo/PSSDB6/Violations", "Нарушения за месяц", "boss@shop.example", false, false);

            // Each test instance gets its own output folder, passed as the job's TempDir, so
            // counting its files counts only this run's renders.
            f_dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rd_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(f_dir);
        }

        public void Dispose()
        {
            f_server.Dispose();
            f_provider.DropDatabase();
            Directory.Delete(f_dir, true);
        }

        void AddReport(string path, string name, string address, bool day, bool week)
        {
            var rec = f_db.Reports.CreateEntityRecord();
            rec.Path = path;
            // The text after the last slash, e.g. Violations from the report's path; a path
            // without a slash gives the whole path, since LastIndexOf returns -1 and the substring
            // starts at 0.
            rec.FileName = path.Substring(path.LastIndexOf('/') + 1);
            rec.Name = name;
            rec.Address = address;
            rec.IsDay = day;
            rec.IsWeek = week;
            rec.Insert();
        }

        /// <summary>
        /// The job config as the settings program saves it (a copy of 063's default ReportDelivery.xml with its values,
        /// active), and the job as the server's dispatcher builds it from that.
        /// </summary>
        PSReportDelivery CreateJob(int smtp_port, bool one_message, string format = "EXCEL", string time = "06:30:00")
        {
            // Single throws unless exactly one default config for this schema exists; the copy
            // gets a new ID and is marked non-default and active before Insert, so it is stored
            // beside the default as a separate record.
            var config = (PSDBJobConfig)f_db.JobConfigs.Select(i => i.Shema == "ReportDelivery.xml" && i.IsDefault == true).Single().CreateCopy();
            config.ID = Guid.NewGuid();
            config.IsDefault = false;
            config.IsActive = true;
            // Every setting is stored as text: the port as its decimal digits and IsOneMessage as
            // True or False.
            config.SetConfigProperty("Time", time);
            config.SetConfigProperty("SMTP", "127.0.0.1");
            config.SetConfigProperty("Port", smtp_port.ToString());
            config.SetConfigProperty("Mail", "server@shop.example");
            config.SetConfigProperty("TempDir", f_dir);
            config.SetConfigProperty("RExtension", format);
            config.SetConfigProperty("IsOneMessage", one_message.ToString());
            config.Insert();
            // The job is built from the stored config's XML root and cast, so a config describing
            // another job type fails here with an InvalidCastException.
            return (PSReportDelivery)PSObject.CreateFromConfig(config.XMLSource.Root);
        }

        /// <summary>
        /// An SMTP receiver on 127.0.0.1 that keeps every message's dialogue.
        /// </summary>
        static List<string> Receive(TcpListener listener)
        {
            // Returned at once and filled later by the accept loop; any reader must take the same
            // lock.
            var mails = new List<string>();
            Task.Run(() =>
            {
                while (true)
                {
                    TcpClient client;
                    // Stopping the listener makes AcceptTcpClient throw, which ends the loop and
                    // the task.
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    using (client)
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        var seen = new StringBuilder();
                        writer.WriteLine("220 localhost");
                        string line;
                        // Every command line is recorded and anything other than DATA or QUIT is
                        // answered 250 OK, so the MAIL FROM and RCPT TO lines end up in the
                        // transcript the tests search.
                        while ((line = reader.ReadLine()) != null)
                        {
                            seen.AppendLine(line);
                            if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                            {
                                writer.WriteLine("354 go on");
                                // The body is recorded up to the line holding a single dot, which
                                // ends DATA in SMTP; that dot is not kept.
                                while ((line = reader.ReadLine()) != null && line != ".")
                                    seen.AppendLine(line);
                                writer.WriteLine("250 queued");
                            }
                            else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
                            {
                                writer.WriteLine("221 bye");
                                break;
                            }
                            else
                                writer.WriteLine("250 OK");
                        }
                        // One entry per connection, added only when the client quits or
                        // disconnects, so a connection sending several messages yields a single
                        // transcript.
                        lock (mails)
                            mails.Add(seen.ToString());
                    }
                }
            });
            return mails;
        }

        /// <summary>
        /// Started by the server's job dispatcher from its job config, at its time the job renders the daily report for
        /// yesterday in its default format (PDF) and mails it to the report's addresses.
        /// </summary>
        [Fact]
        public void TheDispatcherRunsItAtItsTime_TheDailyReportIsMailed()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var dispatcher = new PSServer3.PSJobDispatcher();
            try
            {
                var mails = Receive(listener);
                // The start time is two seconds ahead of the real clock in HH:mm:ss form, so the
                // dispatcher runs the job shortly after Start.
                var job = CreateJob(((IPEndPoint)listener.LocalEndpoint).Port, false, "PDF", DateTime.Now.AddSeconds(2).ToString("HH:mm:ss"));
                dispatcher.LoadJobs(f_db);
                dispatcher.Start();

                // Only the daily record goes to the audit address, so its RCPT line picks out the
                // daily message among any others the run sends; the same message must also reach
                // the record's other address.
                var daily = WaitFor(mails, m => m.Any(i => i.Contains("RCPT TO:<audit@shop.example>"))).Single(i => i.Contains("RCPT TO:<audit@shop.example>"));
                Assert.Contains("RCPT TO:<boss@shop.example>", daily);
                Assert.Contains("MAIL FROM:<server@shop.example>", daily);
                // The daily file carries the previous day in brackets; the expected name uses the
                // real date because this run follows the real clock.
                var file = string.Format("Нарушения[{0:dd.MM.yyyy}].pdf", DateTime.Today.AddDays(-1));
                Assert.Equal(new[] { file }, Attachments(daily));
                Assert.StartsWith("%PDF-", File.ReadAllText(Path.Combine(f_dir, file)));
            }
            finally
            {
                dispatcher.Stop();
                listener.Stop();
            }
        }

        /// <summary>
        /// On a Monday the weekly report goes too, for the last week; the monthly one is not due. A report missing on
        /// the server is a bad record: the others still go and the run ends with its error.
        /// </summary>
        [Fact]
        public void OnAMondayTheWeeklyReportToo_AReportMissingOnTheServerIsAnError()
        {
            // A daily record for the report that exists only in ReportConfig.xml, not on the
            // server.
            AddReport("/Nordavo/PSSDB6/Cards", "Карты", "boss@shop.example", true, false);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var mails = Receive(listener);
                // The run throws only after the other reports are done, so the files and mails
                // checked below are still produced.
                var ex = Assert.Throws<PSException>(() => CreateJob(((IPEndPoint)listener.LocalEndpoint).Port, false).Run(Today.AddHours(7)));
                Assert.Contains("Карты: Не найден файл 'Cards'", ex.Message);

                var files = Directory.GetFiles(f_dir).Select(Path.GetFileName).OrderBy(i => i).ToArray();
                // EXCEL renders as .xls; the weekly name carries the range from seven days back
                // through the run day, the daily one the previous day, while the flagless record
                // and the missing report add no file.
                Assert.Equal(new[] { "Нарушения за неделю[26.02.2024 - 04.03.2024].xls", "Нарушения[03.03.2024].xls" }, files);
                // files[1] is the daily render, whose text holds the previous day as printed from
                // the start parameter.
                Assert.Contains(new DateTime(2024, 3, 3).ToString(), File.ReadAllText(Path.Combine(f_dir, files[1])));
                // Two messages: the daily one addressed to both its recipients and the weekly one.
                Assert.Equal(2, WaitFor(mails, 2).Count);
            }
            finally { listener.Stop(); }
        }

        /// <summary>
        /// With IsOneMessage each address gets one message with all its reports.
        /// </summary>
        [Fact]
        public void OneMessagePerAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var mails = Receive(listener);
                // With one message per address, the boss address gets the daily and weekly reports
                // together and the audit address only the daily one, two messages in all.
                CreateJob(((IPEndPoint)listener.LocalEndpoint).Port, true).Run(Today.AddHours(7));
                var all = WaitFor(mails, 2);
                var boss = all.Single(i => i.Contains("RCPT TO:<boss@shop.example>"));
                Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(boss, "content-disposition: attachment", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Count);
                Assert.Equal(new[] { "Нарушения[03.03.2024].xls" }, Attachments(all.Single(i => i.Contains("RCPT TO:<audit@shop.example>"))));
            }
            finally { listener.Stop(); }
        }

        /// <summary>
        /// No receiver on the mail server's port: the reports are built, the run ends with the mail error.
        /// </summary>
        [Fact]
        public void UnreachableReceiverEndsWithTheMailError()
        {
            // No listener is started on this port, so sending fails; on a Monday the daily and
            // weekly reports are still rendered before that, hence two files.
            var ex = Assert.Throws<PSException>(() => CreateJob(Ports.Free(), false).Run(Today.AddHours(7)));
            Assert.Contains("Нарушения: ", ex.Message);
            Assert.Equal(2, Directory.GetFiles(f_dir).Length);
        }

        /// <summary>
        /// The attached files' names (UTF-8, base64-encoded words) of a received message.
        /// </summary>
        static string[] Attachments(string mail)
        {
            // Matches only names written as one base64 encoded word in a quoted filename; the
            // captured text is decoded and read as UTF-8, and names written another way are not
            // returned.
            return System.Text.RegularExpressions.Regex.Matches(mail, "filename=\"=\\?utf-8\\?B\\?([^?]*)\\?=\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                .Cast<System.Text.RegularExpressions.Match>().Select(i => Encoding.UTF8.GetString(Convert.FromBase64String(i.Groups[1].Value))).ToArray();
        }

        static List<string> WaitFor(List<string> mails, int count)
        {
            return WaitFor(mails, i => i.Count >= count);
        }

        static List<string> WaitFor(List<string> mails, Func<List<string>, bool> done)
        {
            // Polls every 50 ms for up to ten seconds; on timeout it returns whatever arrived, so
            // the caller's own assertion reports the shortfall.
            var until = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < until)
            {
                // The check and the copy happen under the receiver's lock; the copy lets callers
                // read afterwards without it.
                lock (mails)
                    if (done(mails))
                        return mails.ToList();
                System.Threading.Thread.Sleep(50);
            }
            lock (mails)
                return mails.ToList();
        }
    }
}
