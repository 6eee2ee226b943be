/*
 * Runs an FTP server over a temporary folder of three scan logs and checks what the FTPSource of
 * GraphElement.xml reads from it. The source's open end is joined to the server's date corrector
 * and then to the sink. The test writes the files, starts python3 pyftpdlib on a free port and
 * waits until it accepts connections. It then starts the source and waits for transactions and for
 * the folder to empty. It stops the source and only then asserts. The finally kills the server and
 * removes the folder even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using FTPScanner;
using PSSDB;
using Xunit;

namespace PSDrivers.Tests
{
    public class FTPScannerTests : IClassFixture<DriverDatabase>
    {
        /// <summary>
        /// A scan log on an FTP server (Debian's python3-pyftpdlib on 127.0.0.1): its events become transactions of
        /// the post that pass the server's date corrector with their own time, and the file is deleted; a post without a
        /// number is refused. The server ends each listed name with CRLF: all the logs are read in one poll.
        /// </summary>
        [Fact]
        public void ScanLogOnFtpBecomesTransactions()
        {
            // A folder of its own for each run, so no files are left over from another run.
            var folder = Path.Combine(Path.GetTempPath(), "ftp_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Post 3 holds three events; the second point has no PointNo and must be refused.
            File.WriteAllText(Path.Combine(folder, "scan1.xml"),
@"<PointsScanLog><EntryPoints>
  <Point PointNo=""3"" PointType=""0""><Events>
    <Event ID=""1"" EmpID=""77"" DTime=""2024-01-15T10:30:00"" Action=""Ctrl+1"" />
    <Event ID=""2"" EmpID=""77"" DTime=""2024-01-15T10:31:00"" Action=""Scan"" Input=""4600000000001"" EAN=""4600000000001"" Box=""B1"" Descr=""Item"" />
    <Event ID=""3"" EmpID=""77"" DTime=""2024-01-15T10:32:00"" Severity=""High"" Descr=""DNF"" />
  </Events></Point>
  <Point PointType=""0""><Events>
    <Event ID=""4"" EmpID=""77"" DTime=""2024-01-15T10:33:00"" Action=""Ctrl+1"" />
  </Events></Point>
</EntryPoints></PointsScanLog>");
            // One Ctrl+1 event each for posts 4 and 5, at minutes 34 and 35 through "10:3{0}".
            foreach (var n in new[] { 4, 5 })
                File.WriteAllText(Path.Combine(folder, "scan" + n + ".xml"), string.Format(
@"<PointsScanLog><EntryPoints><Point PointNo=""{0}"" PointType=""0""><Events>
  <Event ID=""1"" EmpID=""77"" DTime=""2024-01-15T10:3{0}:00"" Action=""Ctrl+1"" />
</Events></Point></EntryPoints></PointsScanLog>", n));
            int port = Sink.FreePort();
            // -w gives write access, which the source needs to delete the files; -d is the served
            // folder, and -u and -P are the login.
            var ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d {1} -u scan -P scan", port, folder)) { UseShellExecute = false });
            try
            {
                // The process is started asynchronously, so the source must not connect before the
                // port answers.
                WaitForPort(port);
                var sink = new Sink();
                var source = (FTPSource)sink.Load("GraphElement.xml");
                // The open end joins the head of the server's shipped chain, its date corrector (TimeCorrectionMode MachineFully).
                PSServerBase.PSFilter.Connect((PSServerIntrf.IPSFilter)source.Destination, new PSServer3.PSDateCorrector(), sink);
                source.Host = "127.0.0.1:" + port;
                source.Start();
                try
                {
                    // Post 3's three events and one each for posts 4 and 5 make five transactions;
                    // the failure message shows DriverDatabase.Text.
                    Assert.True(sink.WaitFor(5), DriverDatabase.Text);
                    // The files are deleted after reading; this waits up to 100 × 100 ms, about 10
                    // s, for that.
                    for (int i = 0; i < 100 && Directory.GetFiles(folder).Length > 0; i++)
                        Thread.Sleep(100);
                }
                finally
                {
                    // Stopped in finally so the source never outlives the test, even when the wait
                    // fails.
                    source.Stop();
                }

                // Posts 4 and 5 give one transaction each; they are sorted since their order
                // across files is not fixed.
                Assert.Equal(new[] { 4, 5 }, sink.Transactions.Where(i => i.CashNo != 3).Select(i => i.CashNo).OrderBy(i => i).ToArray());
                var t = sink.Transactions.Where(i => i.CashNo == 3).ToArray();
                Assert.Equal(new[] { OperType.КонецДокумента, OperType.ОперацияНаВнешнемУстройстве, OperType.ПодозрительноеДействие },
                    t.Select(i => i.OperType).ToArray());
                // Minutes 30, 31 and 32 show each event kept its own DTime through the corrector.
                Assert.Equal(new[] { 30, 31, 32 }, t.Select(i => i.Date.Minute).ToArray());
                Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
                Assert.Equal("77", t[0].Cashier.TypedKey);
                Assert.Equal("4600000000001", t[1].DeviceData);
                Assert.Equal("4600000000001", t[1].EAN);
                Assert.Equal("Item", t[1].Text);
                Assert.Equal(2, t[1].Number);

                // The point without PointNo is logged, and it gives no transaction, as only cash
                // 3, 4 and 5 appear above.
                Assert.True(DriverDatabase.Logged("Не определен номер поста в файле scan1.xml"));
                // scan1.xml is deleted too, although one of its points was refused.
                Assert.Empty(Directory.GetFiles(folder));
            }
            finally
            {
                ftp.Kill();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Tries to connect every 100 ms and closes each connection at once; the 101st failed
        /// attempt (i == 100) rethrows, after about 10 s.
        /// </summary>
        static void WaitForPort(int port)
        {
            for (int i = 0; ; i++)
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    if (i == 100)
                        throw;
                    Thread.Sleep(100);
                }
        }
    }
}
