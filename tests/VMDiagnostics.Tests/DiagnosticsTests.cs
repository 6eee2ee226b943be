using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using DataProviders.PostgreSQL;
using DiagnosticUtils;
using PSBase;
using PSServerBase;
using Xunit;

namespace VMDiagnostics.Tests
{
    public class DiagnosticsTests
    {
        /// <summary>
        /// The checks of "/console" on a server-and-workplace installation whose server settings point at a
        /// PostgreSQL database of this run: install type, settings, database (version, size, cashes, the IP map
        /// as the server builds it, video channels) and the archive of the collected files.
        /// </summary>
        [Fact]
        public void ConsoleChecksOfAServerInstallation()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var install = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_diag_" + Guid.NewGuid().ToString("N") };
            var cwd = Environment.CurrentDirectory;
            try
            {
                PSStatic.SetDefaultDataProvider(provider);
                var db = PSStatic.GetDatabase(false);
                db.CreateDatabase(true);
                var cash = db.Cashes.Select().First();
                cash.IP = "127.0.0.1";
                cash.Update();
                var other = db.Cashes.CreateEntityRecord();
                other.Code = 2;
                other.Name = "Касса 2";
                other.IP = "10.0.0.300";
                other.POSObject.TypedKey = cash.POSObject.TypedKey;
                other.Insert();
                var camera = db.Cameras.Select().First();
                camera.Driver = "Missing.dll";
                camera.Update();

                foreach (var exe in new[] { "PSServer3.exe", "PSClient2.exe" })
                    File.Copy(typeof(DiagnosticsTests).Assembly.Location, Path.Combine(install, exe));
                var config = new PSServerConfig { ProviderObject = provider };
                var xml = config.SaveConfig();
                // The provider assembly is named by the path it is loaded from.
                xml.Descendants("PSObject").Last().SetAttributeValue("assembly", Path.Combine(bin, "DataProvider.PostgreSQL.dll"));
                xml.Save(Path.Combine(install, "PSServerConfig.xml"));
                new XElement("PSObject", new XElement("ServerHost", new XAttribute("is_null", "false"), "10.1.1.5"),
                    new XElement("MaxCamsInViewHighQuality", new XAttribute("is_null", "false"), "6")).Save(Path.Combine(install, "PSClientConfig.xml"));
                Environment.CurrentDirectory = install;

                Assert.Null(DiagnosticVM.TypeInstall().Error);
                Assert.Equal(VMType.Server, DiagnosticVM.VMTypeInstall);
                Assert.Contains("PSServer3.exe", DiagnosticVM.VersionVM().Information);
                Utility.ITContextDirCheck();

                Configurator.LoadServerConfig();
                Assert.True(Configurator.SrvConfActivate, Configurator.SrvError);
                Assert.Equal("NoCorrection", Configurator.SrvTimeCorMode);
                Assert.Null(DiagnosticApp.TestConnection().Error);
                Assert.True(DiagnosticApp.DBConnectAccess);
                Assert.Equal(PSStatic.DB_VERSION.ToString(), DiagnosticVM.VersionDB().Information);
                Assert.Null(DiagnosticApp.DBSize().Error);
                Assert.Contains("Касса 2", DiagnosticVM.CashInSystem().Information);
                var map = DiagnosticVM.IPCashMap();
                Assert.Contains("127.0.0.1 - касса " + cash.Code, map.Information);
                Assert.Contains("10.0.0.300", map.Error);
                Assert.Contains("Missing.dll", DiagnosticTests.VideoTest().Error);

                Configurator.LoadClientConfig();
                Assert.True(Configurator.ClientConfActivate, Configurator.ClientError);
                Assert.Equal("10.1.1.5", Configurator.ClientSrvHost);
                Assert.Equal(6, Configurator.ClientMaxCamHigh);

                File.WriteAllText(Path.Combine(install, "ITContext", "DgnResult.txt"), "report");
                Assert.Null(DiagnosticVM.SaveConfiguration().Error);
                using (var zip = ZipFile.OpenRead(DiagnosticVM.ITContextFile))
                {
                    var names = zip.Entries.Select(i => i.FullName).ToArray();
                    Assert.Contains("PSServerConfig.xml", names);
                    Assert.Contains("ITContext/DgnResult.txt", names);
                }
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                provider.DropDatabase();
                Directory.Delete(install, true);
            }
        }
    }
}
