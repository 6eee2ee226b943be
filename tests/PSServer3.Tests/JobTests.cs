/*
 * JobSetup prepares the running server's settings before it starts: Configure writes a free API
 * port into the config, and AddJobs stores the active job configs and two violations. Its static
 * fields carry the API address, the report time and the report folder to the tests that run later.
 * Those tests wait for the report file and check which violations it lists, call the HTTP API, and
 * run a job dispatcher on its own to see a failed job restarted and then aborted.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using Xunit;

namespace PSServer3.Tests
{
    /// <summary>
    /// What the server's jobs need before it starts (RunningServer calls these): the HTTP API on a free local port, and
    /// in job_config the daily violation report set up as the client does it (a copy of its default, due a few seconds
    /// after the start) beside an active copy of the diagnostic job, whose class is not in this build.
    /// </summary>
    public static class JobSetup
    {
        /// <summary>
        /// Null until Configure has run.
        /// </summary>
        public static string ApiUrl;
        /// <summary>
        /// Set by AddJobs; the report test checks the report file's write time against it.
        /// </summary>
        public static DateTime ReportTime;
        /// <summary>
        /// A separate temp folder for each run; the report test deletes it when done.
        /// </summary>
        public static readonly string ReportFolder = Path.Combine(Path.GetTempPath(), "pss_reports_" + Guid.NewGuid().ToString("N"));

        public static void Configure(XDocument config)
        {
            // Port 0 makes the OS pick a free port, which is released again before the server
            // binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ApiUrl = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            // Element returns null when APIHostPrefix is absent, and setting Value then throws
            // NullReferenceException.
            config.Root.Element("APIHostPrefix").Value = ApiUrl;
        }

        public static void AddJobs(SELRABEXDatabase db)
        {
            // The job is due three seconds from now, at a time of day only, so close to midnight
            // it wraps: 23:59:58 gives "00:00:01".
            ReportTime = DateTime.Now.AddSeconds(3);
            Activate(db, "ViolationReport.xml", i =>
            {
                i.SetConfigProperty("Time", ReportTime.ToString("HH:mm:ss"));
                i.SetConfigProperty("PathSave", ReportFolder);
            });
            Activate(db, "PSDiagnostic.xml", i => { });

            // First throws if there are no cashes; each violation is linked to the first cash in
            // sorted order.
            var cash = db.Cashes.SelectWithAutoSort().First();
            // Today minus 10 hours is yesterday at 14:00 and today plus one minute is 00:01 today,
            // so only the first falls on yesterday, the day the report covers.
            foreach (var date in new[] { DateTime.Today.AddHours(-10), DateTime.Today.AddMinutes(1) })
            {
                var violation = db.Violations.CreateEntityRecord();
                violation.Date = date;
                // Day and time in the name let the test find each violation in the report text.
                violation.Name = "Нарушение " + date.ToString("dd HH:mm");
                violation.Cash.SetRecord(cash);
                violation.Insert();
            }
        }

        private static void Activate(SELRABEXDatabase db, string shema, Action<PSDBJobConfig> set)
        {
            // Single throws unless exactly one default config has this schema; the copy is then
            // turned into a new, active, non-default row.
            var config = (PSDBJobConfig)db.JobConfigs.Select(i => i.Shema == shema && i.IsDefault == true).Single().CreateCopy();
            // A new ID makes Insert add a second row instead of colliding with the default's key.
            config.ID = Guid.NewGuid();
            config.IsDefault = false;
            config.IsActive = true;
            set(config);
            config.Insert();
        }
    }

    public partial class ServerTests
    {
        [Fact]
        public void ViolationReportJob_FromJobConfig_SavesYesterdaysViolationsAtItsTime()
        {
            string[] files = new string[0];
            // Polls for up to 30 s (300 × 100 ms) until the folder holds any file.
            for (int i = 0; i < 300 && files.Length == 0; i++)
            {
                Thread.Sleep(100);
                if (Directory.Exists(JobSetup.ReportFolder))
                    files = Directory.GetFiles(JobSetup.ReportFolder);
            }
            // Half a second more lets the job finish writing the file before it is read.
            Thread.Sleep(500);
            try
            {
                var file = Assert.Single(files);
                Assert.Equal(".xls", Path.GetExtension(file));
                // The file must be written between one second before the due time and one minute
                // after it.
                Assert.InRange(File.GetLastWriteTime(file), JobSetup.ReportTime.AddSeconds(-1), JobSetup.ReportTime.AddMinutes(1));
                var text = File.ReadAllText(file);
                Assert.Contains(DateTime.Today.AddDays(-1).ToLongDateString(), text);
                Assert.Contains("Нарушение " + DateTime.Today.AddHours(-10).ToString("dd HH:mm"), text);
                Assert.DoesNotContain("Нарушение " + DateTime.Today.AddMinutes(1).ToString("dd HH:mm"), text);
            }
            finally
            {
                // The folder is removed whatever the assertions found.
                Directory.Delete(JobSetup.ReportFolder, true);
            }
        }

        [Fact]
        public void HttpApi_AnswersThroughTheServersHttpJob()
        {
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                // The ping answer is XML whose root echoes the query in its query attribute.
                Assert.Equal("ping", (string)XElement.Parse(client.DownloadString(JobSetup.ApiUrl + "ping")).Attribute("query"));
                var cashes = XElement.Parse(client.DownloadString(JobSetup.ApiUrl + "cashes"));
                // Both sides are sorted, so only the set of codes is compared, not their order.
                Assert.Equal(PSStatic.GetDatabase(false).Cashes.SelectWithAutoSort().Select(i => i.Code).OrderBy(i => i),
                    cashes.Descendants("cash").Select(i => (int)i.Attribute("id")).OrderBy(i => i));
            }
        }

        /// <summary>
        /// Fails on its first run; asked to abort, it ends.
        /// </summary>
        private sealed class FailingJob : PSJob
        {
            public int Runs;
            public readonly ManualResetEvent Aborted = new ManualResetEvent(false);

            /// <summary>
            /// The flags let the dispatcher restart the job after a failure and abort it when it
            /// stops.
            /// </summary>
            public FailingJob() : base("FailingJob", null, PSJobFlags.PSJ_STARTED | PSJobFlags.RestartOnFail | PSJobFlags.CanAbort)
            {
                // A failed run is restarted after one second.
                RestartTimeSpan = TimeSpan.FromSeconds(1);
            }

            public override void Run()
            {
                // Interlocked makes the count exact across threads: run 1 throws, and any later
                // run blocks until Abort.
                if (Interlocked.Increment(ref Runs) == 1)
                    throw new InvalidOperationException("first run");
                Aborted.WaitOne();
            }

            public override void Abort()
            {
                Aborted.Set();
            }
        }

        [Fact]
        public void JobDispatcher_RunsAFailedJobAgainAndAbortsItAtStop()
        {
            var job = new FailingJob();
            var dispatcher = new PSJobDispatcher();
            dispatcher.Add(job);
            dispatcher.Start();
            // Waits up to 10 s for the restart after the first failure.
            for (int i = 0; i < 100 && job.Runs < 2; i++)
                Thread.Sleep(100);
            dispatcher.Stop();

            Assert.Equal(2, job.Runs);
            // WaitOne(0) only reads the state: it is true when Stop has called Abort.
            Assert.True(job.Aborted.WaitOne(0));
        }
    }
}
