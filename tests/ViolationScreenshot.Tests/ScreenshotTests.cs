using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DataProviders.PostgreSQL;
using PSBase;
using PSServerBase;
using PSSDB;
using Xunit;
using Shared.Tests;

namespace ViolationScreenshot.Tests
{
    /// <summary>
    /// The screenshot job from its job config (063's default as the settings program saves it), run by the server's
    /// dispatcher or at a given time over violations of a database of its own; the cameras are channels of the
    /// Macroscop server stand-in read through the Macroscop driver.
    /// </summary>
    public sealed class ScreenshotTests : IDisposable
    {
        static readonly int s_port = Ports.Free();
        static readonly MacroscopServer.MacroscopServer s_video = new MacroscopServer.MacroscopServer(s_port, "admin", "secret");

        readonly PGSQLProvider f_provider;
        readonly SELRABEXDatabase f_db;
        readonly string f_dir;
        readonly DateTime f_now = DateTime.Now;

        public ScreenshotTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            f_provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_scr_" + Guid.NewGuid().ToString("N") };
            PSStatic.SetDefaultDataProvider(f_provider);
            f_db = PSStatic.GetDatabase(false);
            f_db.CreateDatabase(true);

            SystemUser.Add(f_db);
            var type = f_db.ViolationTypes.GetByKey(1);
            type.IsScreen = true;
            type.Update();
            var other = (PSDBViolationType)type.CreateCopy();
            other.Code = 2;
            other.Name = "Без скриншота";
            other.IsScreen = false;
            other.Insert();

            f_dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scr_" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            f_provider.DropDatabase();
            if (Directory.Exists(f_dir))
                Directory.Delete(f_dir, true);
        }

        /// <summary>
        /// A cash with its camera: the driver's file and the camera's connection string.
        /// </summary>
        PSDBCash AddCash(int code, string driver, string ident)
        {
            var camera = f_db.Cameras.CreateEntityRecord();
            camera.Code = code;
            camera.Name = "Камера " + code;
            camera.POSObject.TypedKey = 1;
            camera.Driver = driver;
            camera.Ident = ident;
            camera.Insert();
            var cash = f_db.Cashes.CreateEntityRecord();
            cash.Code = code;
            cash.Name = "Касса " + code;
            cash.POSObject.TypedKey = 1;
            cash.Camera.TypedKey = camera.ID;
            cash.Insert();
            return cash;
        }

        PSDBViolation AddViolation(PSDBCash cash, DateTime date, int type)
        {
            var violation = f_db.Violations.CreateEntityRecord();
            violation.Date = date;
            violation.Name = "Нарушение";
            violation.Cash.SetRecord(cash);
            violation.ViolationType.TypedKey = type;
            violation.Insert();
            return violation;
        }

        /// <summary>
        /// The job config as the settings program saves it (a copy of 063's default PSDBScreenshot.xml with its values,
        /// active), and the job as the server's dispatcher builds it from that.
        /// </summary>
        PSDBScreenshot CreateJob(string time = "03:00:00")
        {
            var config = (PSDBJobConfig)f_db.JobConfigs.Select(i => i.Shema == "PSDBScreenshot.xml" && i.IsDefault == true).Single().CreateCopy();
            config.ID = Guid.NewGuid();
            config.IsDefault = false;
            config.IsActive = true;
            config.SetConfigProperty("PathSave", f_dir);
            config.SetConfigProperty("Time", time);
            config.SetConfigProperty("Count", "2");
            config.SetConfigProperty("Interval", "3");
            config.SetConfigProperty("PreTime", "2");
            config.Insert();
            return (PSDBScreenshot)PSObject.CreateFromConfig(config.XMLSource.Root);
        }

        string Ident(int port)
        {
            return string.Format("http://admin:secret@127.0.0.1:{0}/?channel=1", port);
        }

        /// <summary>
        /// Started by the server's job dispatcher from its job config, at its time the job saves Count frames of the
        /// camera's archive for each violation of the last day whose type is marked for screenshots; another run leaves
        /// the saved ones alone.
        /// </summary>
        [Fact]
        public void TheDispatcherRunsItAtItsTime_FramesOfTheMarkedViolationsAreSaved()
        {
            var cash = AddCash(2, "PSNVDMacroscop.dll", Ident(s_port));
            var violation = AddViolation(cash, f_now.AddMinutes(-10), 1);
            AddViolation(cash, f_now.AddDays(-2), 1);
            AddViolation(cash, f_now.AddMinutes(-5), 2);
            var job = CreateJob(DateTime.Now.AddSeconds(2).ToString("HH:mm:ss"));
            var dispatcher = new PSServer3.PSJobDispatcher();
            dispatcher.LoadJobs(f_db);
            dispatcher.Start();
            var dir = Path.Combine(f_dir, violation.Date.ToString("yyyy-MM-dd"));
            string[] files = new string[0];
            for (int i = 0; i < 300 && files.Length < 2; i++)
            {
                System.Threading.Thread.Sleep(100);
                if (Directory.Exists(f_dir))
                    files = Directory.GetFiles(f_dir, "*.jpg", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            }
            dispatcher.Stop();

            Assert.Equal(new[] { violation.ID + "_1.jpg", violation.ID + "_2.jpg" }, files);
            foreach (var file in files)
                using (var image = Image.FromFile(Path.Combine(dir, file)))
                    Assert.Equal(new Size(320, 240), image.Size);

            var written = File.GetLastWriteTimeUtc(Path.Combine(dir, files[0]));
            job.Run(DateTime.Now);
            Assert.Equal(written, File.GetLastWriteTimeUtc(Path.Combine(dir, files[0])));
        }

        /// <summary>
        /// A camera that does not answer and a camera whose driver file is not there: each violation is named in the
        /// run's error, the others still get their screenshots.
        /// </summary>
        [Fact]
        public void CamerasThatGiveNoFrameEndTheRunWithTheirErrors()
        {
            var good = AddViolation(AddCash(2, "PSNVDMacroscop.dll", Ident(s_port)), f_now.AddMinutes(-10), 1);
            var unreachable = AddViolation(AddCash(3, "PSNVDMacroscop.dll", Ident(Ports.Free())), f_now.AddMinutes(-9), 1);
            var no_driver = AddViolation(AddCash(4, "PSVDEmulator.dll", Ident(s_port)), f_now.AddMinutes(-8), 1);

            var ex = Assert.Throws<PSException>(() => CreateJob().Run(f_now));

            Assert.Contains(unreachable.ID.ToString(), ex.Message);
            Assert.Contains(no_driver.ID.ToString(), ex.Message);
            Assert.DoesNotContain(good.ID.ToString(), ex.Message);
            Assert.Equal(2, Directory.GetFiles(f_dir, good.ID + "_*.jpg", SearchOption.AllDirectories).Length);
        }
    }
}
