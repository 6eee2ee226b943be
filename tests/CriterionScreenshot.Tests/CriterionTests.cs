using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CriterionScreenshot;
using DataProviders.PostgreSQL;
using PSBase;
using PSServerBase;
using Xunit;

namespace CriterionScreenshot.Tests
{
    public class CriterionTests
    {
        /// <summary>
        /// The criteria list of the main window through CriterionWrapper: Criterions.xml in the working folder
        /// is written on each change, read back with the camera name of the channel from the database (none for
        /// a channel without a camera), and a removed criterion leaves the file.
        /// </summary>
        [Fact]
        public void CriteriaAreKeptInTheFileWithTheirCameraNames()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_crit_" + Guid.NewGuid().ToString("N") };
            var cwd = Environment.CurrentDirectory;
            try
            {
                PSStatic.SetDefaultDataProvider(provider);
                PSStatic.GetDatabase(false).CreateDatabase(true);
                var camera = PSStatic.GetDatabase(false).Cameras.Select().First();
                Environment.CurrentDirectory = folder;

                var wrapper = new CriterionWrapper();
                wrapper.AddOrUpdateCriterion(new Criterion { Code = 1, Name = "Возврат", IsActive = true, ChannelNum = camera.Code });
                wrapper.AddOrUpdateCriterion(new Criterion { Code = 2, ChannelNum = 99 });

                var loaded = new CriterionWrapper().Criterions;
                Assert.Equal(new[] { 1, 2 }, loaded.Select(i => i.Code));
                Assert.Equal(camera.Name, loaded[0].ChannelName);
                Assert.True(loaded[0].IsActive);
                Assert.Equal("Criterion", loaded[1].Name);
                Assert.Equal("", loaded[1].ChannelName);

                wrapper.AddOrUpdateCriterion(new Criterion { Code = 1, Name = "Возврат", ChannelNum = 99 });
                Assert.Equal("", wrapper.Criterions[0].ChannelName);
                wrapper.RemoveCriterion(wrapper.Criterions[1]);
                Assert.Equal(new[] { "1" }, XDocument.Load("Criterions.xml").Root.Elements().Select(i => (string)i.Attribute("Code")));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                provider.DropDatabase();
                Directory.Delete(folder, true);
            }
        }
    }
}
