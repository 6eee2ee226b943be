using System;
using System.IO;
using System.Threading;
using UpdateLibrary;
using Xunit;

namespace UpdateLibrary.Tests
{
    // The updater works in the process's current directory and one temp folder: its tests run one at a time.
    [Collection("Updater")]
    public class UpdaterTests
    {
        [Fact]
        public void Update_CopiesNewerVersionFolderIntoInstallation()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var install = Directory.CreateDirectory(Path.Combine(root, "install")).FullName;
            var release = Directory.CreateDirectory(Path.Combine(root, "updates", "99_1_0_7", "Plugins")).Parent.FullName;
            var cwd = Directory.GetCurrentDirectory();
            try
            {
                // The installed client carries a file version (any managed assembly has one), the
                // release folder name carries the newer version.
                File.Copy(typeof(Updater).Assembly.Location, Path.Combine(install, "PSClient2.exe"));
                File.WriteAllText(Path.Combine(release, "PSClient2.exe"), "new client");
                File.WriteAllText(Path.Combine(release, "Plugins", "Driver.dll"), "driver");
                Directory.SetCurrentDirectory(install);
                Settings.SetRemoteDirectoryWithUpdates(Path.Combine(root, "updates"));
                Directories.DeleteAllTempDirectories();

                var updater = new Updater();
                var done = new AutoResetEvent(false);
                Exception error = null;
                updater.ErrorCached += (s, e) => { error = e.Exception; done.Set(); };
                updater.DownloadUpdateEnded += (s, e) => done.Set();
                updater.UpdateFilesInInstallitionEnded += (s, e) => done.Set();

                Assert.Equal(new Version(99, 1, 0, 7), updater.GetActualVersionOnRemote());
                updater.DownloadUpdateAsync();
                Assert.True(done.WaitOne(30000));
                Assert.Null(error);
                updater.UpdateFilesInInstallationAsync();
                Assert.True(done.WaitOne(30000));
                Assert.Null(error);

                Assert.Equal("new client", File.ReadAllText(Path.Combine(install, "PSClient2.exe")));
                Assert.Equal("driver", File.ReadAllText(Path.Combine(install, "Plugins", "Driver.dll")));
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
