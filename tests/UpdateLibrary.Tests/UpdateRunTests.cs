using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using SELRABEX;
using UpdateLibrary;
using Xunit;

namespace UpdateLibrary.Tests
{
    [Collection("Updater")]
    public class UpdateRunTests
    {
        /// <summary>VMInstallationUpdate's ArgsObject, which is internal to the program.</summary>
        static Type ArgsObject
        {
            get { return Assembly.Load("VMInstallationUpdate").GetType("VMInstallationUpdate.ArgsObject", true); }
        }

        static void Parse(params string[] args)
        {
            ArgsObject.GetMethod("Parse", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(ArgsObject, true), new object[] { args });
        }

        static T Arg<T>(string name)
        {
            var p = ArgsObject.GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic);
            return (T)(p != null ? p.GetValue(null) : ArgsObject.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        }

        static string Flag(Enums.UpdateArgs arg)
        {
            return EnumUtils.GetDescription(arg);
        }

        /// <summary>
        /// Runs one asynchronous step of the updater and waits for its end or its error.
        /// </summary>
        static void Step(Updater updater, Action<EventHandler<UpdaterEventArgs>> subscribe, Action run)
        {
            var done = new ManualResetEvent(false);
            Exception error = null;
            subscribe((s, e) => done.Set());
            updater.ErrorCached += (s, e) => { error = e.Exception; done.Set(); };
            run();
            Assert.True(done.WaitOne(30000));
            Assert.Null(error);
        }

        /// <summary>
        /// An update of a client installation from a local folder, the way the update window runs it: the
        /// client's flags start the first run (stop server, download), which relaunches the updater with the
        /// flags of the install run (check, backup, copy, settings merge on xid, Users.data kept, backup and
        /// log in the installation).
        /// </summary>
        [Fact]
        public void UpdateFromLocalFolderRunsBothPhases()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var install = Directory.CreateDirectory(Path.Combine(root, "install")).FullName;
            var updates = Path.Combine(root, "updates");
            var release = Directory.CreateDirectory(Path.Combine(updates, "99_1_0_7")).FullName;
            var cwd = Directory.GetCurrentDirectory();
            try
            {
                File.Copy(typeof(Updater).Assembly.Location, Path.Combine(install, "PSClient2.exe"));
                File.WriteAllText(Path.Combine(install, "Users.data"), "users");
                new XElement("Settings", new XElement("Host", new XAttribute("xid", "host"), "10.1.1.1")).Save(Path.Combine(install, "Client.xml"));
                File.WriteAllText(Path.Combine(release, "PSClient2.exe"), "new client");
                File.WriteAllText(Path.Combine(release, "Users.data"), "shipped users");
                new XElement("Settings", new XElement("Host", new XAttribute("xid", "host"), "localhost"),
                    new XElement("Port", new XAttribute("xid", "port"), "8000")).Save(Path.Combine(release, "Client.xml"));
                Directory.SetCurrentDirectory(install);

                // The client's start of the updater (040 GlobalSettingsGeneral): auto mode from a folder.
                Parse("VMInstallationUpdate.exe", Flag(Enums.UpdateArgs.StartUpdate), Flag(Enums.UpdateArgs.UpdatePath), updates, Flag(Enums.UpdateArgs.UpdateVersion), "99.1.0.7");
                Assert.True(Arg<bool>("IsStartUpdate"));
                Settings.SetRemoteDirectoryWithUpdates(Arg<string>("UpdatePath"));
                var updater = new Updater();
                Assert.True(updater.FoundedActualUpdateOnRemote(Arg<Version>("UpdateVersion")));
                updater.CheckCorrectRemoteDiretoryWithUpdates();
                Directories.DeleteAllTempDirectories();
                Step(updater, h => updater.StopServerEnded += h, updater.StopLocalServerAsync);
                Step(updater, h => updater.DownloadUpdateEnded += h, updater.DownloadUpdateAsync);
                Assert.True(File.Exists(Path.Combine(Directories.GetUpdateUtilityInTempDirectory().FullName, "PSClient2.exe")));

                // The relaunched copy, with the flags UpdateWindow.RunNewestUpdateUtility passes.
                Parse("VMInstallationUpdate.exe", Flag(Enums.UpdateArgs.InstallPath), install, Flag(Enums.UpdateArgs.InstallUpdate),
                    Flag(Enums.UpdateArgs.UpdatePath), updates, Flag(Enums.UpdateArgs.UpdateVersion), "99.1.0.7");
                Assert.True(Arg<bool>("IsInstallUpdate"));
                Assert.False(Arg<bool>("IsStartUpdate"));
                Assert.Equal(install, Arg<string>("InstallPath"));
                Settings.SetRemoteDirectoryWithUpdates(Arg<string>("UpdatePath"));
                updater = new Updater();
                Assert.Equal(release, updater.GetActualUpdateDirectoryOnRemote(Arg<Version>("UpdateVersion")).FullName);
                Step(updater, h => updater.CheckOpportunityUpdateEnded += h, updater.CheckOpportunityUpdateAsync);
                Step(updater, h => updater.CreateBackupEnded += h, updater.CreateBackupAsync);
                Step(updater, h => updater.UpdateFilesInInstallitionEnded += h, updater.UpdateFilesInInstallationAsync);
                Step(updater, h => updater.SyncSettingEnded += h, updater.UpdateSettingsAsync);
                updater.CopyBackupFromTempToInstallDirectory();
                updater.RunDBCreator();
                Assert.True(updater.StartLocalServer());
                updater.SaveLog();

                Assert.Equal("new client", File.ReadAllText(Path.Combine(install, "PSClient2.exe")));
                Assert.Equal("users", File.ReadAllText(Path.Combine(install, "Users.data")));
                var settings = XElement.Load(Path.Combine(install, "Client.xml"));
                Assert.Equal("10.1.1.1", (string)settings.Element("Host"));
                Assert.Equal("8000", (string)settings.Element("Port"));
                Assert.True(File.Exists(Path.Combine(install, "Backup", "PSClient2.exe")));
                Assert.Contains("успешно завершено", File.ReadAllText(Path.Combine(install, "Logs", "update.log")));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Settings.SetRemoteDirectoryWithUpdates(null);
                Directories.DeleteAllTempDirectories();
                Directory.Delete(root, true);
            }
        }
    }
}
