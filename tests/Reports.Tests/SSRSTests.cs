using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using PSClientBase;
using ReportLib;
using ReportLib.WebReference;
using ReportServer;
using SSRSUtils;
using Xunit;

namespace Reports.Tests
{
    /// <summary>
    /// The report server's configuration against the local stand-in (stubs/ReportServer): the installer's catalog
    /// calls, then the client's settings, connection test, report lookup and rendering to a file.
    /// </summary>
    [Collection("PostgreSQL")]
    public class SSRSTests : IDisposable
    {
        readonly ReportDatabase f_db;
        readonly ReportServerHost f_server;
        readonly string f_url;

        public SSRSTests(ReportDatabase db)
        {
            f_db = db;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            f_url = string.Format("http://127.0.0.1:{0}/ReportServer/", port);
            f_server = new ReportServerHost(f_url);
            f_server.Start();
        }

        public void Dispose()
        {
            f_server.Dispose();
        }

        ReportingService2010 Catalog()
        {
            return new ReportingService2010 { Url = f_url + "ReportService2010.asmx" };
        }

        /// <summary>
        /// Install's steps after it has found the server (the Windows registry and the SQL Server instance it reads
        /// first are not on this machine): the users' rights, the folders and the data source.
        /// </summary>
        [Fact]
        public void InstallerCreatesTheFoldersTheDataSourceAndTheUsersRights()
        {
            var installer = new InstallReports();
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(InstallReports).GetField("rs", flags).SetValue(installer, Catalog());
            typeof(InstallReports).GetField("con_string", flags).SetValue(installer, "Data Source=.;Initial Catalog=PSSDB6;Integrated Security=True;");
            typeof(InstallReports).GetField("def_reports", flags).SetValue(installer, new List<string>());

            typeof(InstallReports).GetMethod("UpdateServerUser", flags).Invoke(installer, null);
            installer.Rep_CreateItemsSSRS();

            bool inherit;
            var policies = Catalog().GetPolicies("/", out inherit);
            Assert.Equal(new[] { @"BUILTIN\Администраторы", @"BUILTIN\Пользователи" }, policies.Select(i => i.GroupUserName));
            Assert.Equal("Content Manager", policies[1].Roles.Single().Name);
            var items = Catalog().ListChildren("/", true);
            Assert.Equal(new[] { "/Nordavo:Folder", "/Nordavo/PSSDB6:Folder", "/Nordavo/PSSDB6/PSSDB6:DataSource" }, items.Select(i => i.Path + ":" + i.TypeName));

            // Run again, the folders exist: the data source is overwritten, nothing else changes.
            installer.Rep_CreateItemsSSRS();
            Assert.Equal(3, Catalog().ListChildren("/", true).Length);
        }

        /// <summary>
        /// The server's report delivery job starts in the service's folder, where no ReportConfig.xml lies.
        /// </summary>
        [Fact]
        public void InitializeNeedsNoReportConfigInTheWorkingFolder()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                var server = new SSRS();
                Assert.True(server.Initialize(f_url, null), server.LastError);
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(dir);
            }
        }

        [Fact]
        public void ClientSettingsFindTheServerAndItsReportsAndRenderOne()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            if (PSClientConfig.Current == null)
                PSClientConfig.InitConfig();
            Warning[] warnings;
            var catalog = Catalog();
            catalog.CreateFolder("Nordavo", "/", null);
            catalog.CreateFolder("PSSDB6", "/Nordavo", null);
            catalog.CreateCatalogItem("Report", "Violations", "/Nordavo/PSSDB6", true, Encoding.UTF8.GetBytes(
                "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\"><Body><ReportItems>" +
                "<Textbox Name=\"start\"><Paragraphs><Paragraph><TextRuns><TextRun><Value>=Parameters!start.Value</Value></TextRun></TextRuns></Paragraph></Paragraphs></Textbox>" +
                "</ReportItems></Body><ReportParameters><ReportParameter Name=\"start\" /><ReportParameter Name=\"end\" /></ReportParameters></Report>"), null, out warnings);
            File.WriteAllText("ReportConfig.xml", "<Reports><Group Name=\"Основные\"><Report SName=\"/Nordavo/PSSDB6/Violations\" Name=\"Нарушения\" Hide=\"false\">" +
                "<Parameter Name=\"start\" type=\"DateTime\" /><Parameter Name=\"end\" type=\"DateTime\" /></Report></Group></Reports>");

            // The address is kept with the database's parameters; the client reads it with its own server's host.
            var config = new ReportsConfigurator(f_db.DB);
            config.UpdateConfiguration(f_url.Replace("127.0.0.1", "reports.invalid"), new NetworkCredential("user", "pass", "DOMAIN"));
            Assert.Equal(f_url, config.ServerURL);
            Assert.Equal("DOMAIN", config.Credentials.Domain);
            var report = config.GetReports().Single();
            Assert.Equal("Violations", report.FileName);

            var server = new SSRS();
            Assert.True(server.Initialize(config.ServerURL, config.Credentials), server.LastError);
            Assert.True(server.CheckReport(report.Path));
            Assert.False(server.CheckReport("/Nordavo/PSSDB6/Cards"));
            Assert.Contains("Cards", server.LastError);

            report.RepExtension = ReportExtension.EXCEL;
            report.SetParamValue("start", ReportDatabase.Day);
            report.SetParamValue("end", ReportDatabase.Day.AddDays(1));
            string file;
            Assert.True(server.RenderReport(report, AppDomain.CurrentDomain.BaseDirectory, out file), server.LastError);
            Assert.Equal("Нарушения[05.03.2024].xls", Path.GetFileName(file));
            Assert.Contains(ReportDatabase.Day.ToString(), File.ReadAllText(file));

            // An address where no report server answers is refused with the reason.
            var none = new SSRS();
            Assert.False(none.Initialize(f_url.Replace("ReportServer", "Nothing"), null));
            Assert.NotEmpty(none.LastError);
        }

        [Fact]
        public void AReportIsLookedUpInItsOwnFolder()
        {
            Warning[] warnings;
            var definition = Encoding.UTF8.GetBytes("<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\"><Body><ReportItems /></Body>" +
                "<ReportParameters><ReportParameter Name=\"start\" /><ReportParameter Name=\"end\" /></ReportParameters></Report>");
            var catalog = Catalog();
            catalog.CreateFolder("Shop", "/", null);
            catalog.CreateCatalogItem("Report", "Sales", "/Shop", true, definition, null, out warnings);
            catalog.CreateFolder("Nordavo", "/", null);
            catalog.CreateFolder("PSSDB6", "/Nordavo", null);
            catalog.CreateCatalogItem("Report", "Cards", "/Nordavo/PSSDB6", true, definition, null, out warnings);

            var server = new SSRS();
            Assert.True(server.Initialize(f_url, null), server.LastError);
            var report = new SSRSReport("/Shop/Sales") { Name = "Продажи", RepExtension = ReportExtension.EXCEL };
            report.AddParameter("start", RepParamType.DateTime, ReportDatabase.Day);
            report.AddParameter("end", RepParamType.DateTime, ReportDatabase.Day.AddDays(1));
            string file;
            Assert.True(server.RenderReport(report, AppDomain.CurrentDomain.BaseDirectory, out file), server.LastError);
            Assert.Equal("Продажи[05.03.2024].xls", Path.GetFileName(file));

            // A report of the same name in the installer's folder does not stand for one missing from its own.
            Assert.False(server.CheckReport("/Shop/Cards"));
            Assert.Equal("Не найден файл 'Cards'", server.LastError);
        }
    }
}
