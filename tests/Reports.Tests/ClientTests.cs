/*
 * Tests the client's static entry points against the shared PostgreSQL fixture. The areas covered
 * are login and logout, the per-user parameter manager that needs a logged-in user, and the
 * content cache of cashes, cameras, violation types and operations. The last test covers the
 * titler, which hands out a camera's events as playback moves forward. Both tests change
 * process-wide static state, which the constructor prepares again for each test.
 */
using System;
using System.IO;
using System.Linq;
using PSBase;
using PSClientBase;
using PSSDB;
using SOLLERO;
using Xunit;

namespace Reports.Tests
{
    /// <summary>
    /// The client's statics over the database: login state, the user's parameters, the reference cache and the
    /// titler's events of a camera.
    /// </summary>
    [Collection("PostgreSQL")]
    public class ClientTests
    {
        readonly ReportDatabase f_db;

        public ClientTests(ReportDatabase db)
        {
            f_db = db;
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The client config is initialised only once per process, while the data provider is
            // set for every test so the statics point at the fixture's database.
            if (PSClientConfig.Current == null)
                PSClientConfig.InitConfig();
            PSStatic.SetDefaultDataProvider(f_db.Provider);
        }

        [Fact]
        public void LoginBindsTheUsersParametersAndTheContentCachesTheReferences()
        {
            // Before login the parameters have no user: a user's parameter cannot be read.
            PSClientStatic.Logout();
            Assert.Throws<InvalidOperationException>(() => PSClientStatic.DBParamManager.ServerReportsTimeStart);

            var user = new PSACUser(PSDBUser.SYSTEM_UUID, new PSACRole(1, "Администратор"), "Система");
            PSClientStatic.Login(user, new byte[16]);
            Assert.Equal(PSDBUser.SYSTEM_UUID, PSClientStatic.User.ID);
            PSClientStatic.DBParamManager.ServerReportsTimeStart = TimeSpan.FromHours(9);
            // A new parameter manager for the same user reads the value back from the database,
            // showing the setter stored it for that user.
            Assert.Equal(TimeSpan.FromHours(9), PSClientStatic.Database.CreateParamManager(user.ID).ServerReportsTimeStart);

            var content = PSClientStatic.ClientContent;
            // The fixture holds exactly one cash, else Single throws; lookup by its ID must return
            // the very same instance.
            var cash = content.Cashes.Single();
            Assert.Same(cash, content.GetCash(cash.ID));
            Assert.Equal(cash.Camera.TypedKey, content.GetCamera(cash.Camera.TypedKey).ID);
            Assert.NotNull(content.GetViolationType(1));
            Assert.NotNull(content.GetOper((int)OperType.АннулированиеДокумента));
            content.Remove(cash);
            Assert.Null(content.GetCash(cash.ID));

            PSClientStatic.Logout();
            Assert.Null(PSClientStatic.User);
        }

        [Fact]
        public void TitlerGivesTheCamerasEventsInTimeOrderAsPlaybackAdvances()
        {
            var db = PSStatic.GetDatabase(false);
            var camera = db.Cameras.Select(i => i.Code == 1).Single();
            var titler = new PSTitlerSource(camera, ReportDatabase.Day, ReportDatabase.Day.AddDays(1));
            Assert.Equal(1, titler.Cashes.Single().Code);

            // Nothing falls before 08:00 on the fixture day; asking for 10:05 then yields
            // everything up to that point in date order.
            Assert.Empty(titler.NextEvents(ReportDatabase.Day.AddHours(8)));
            var events = titler.NextEvents(ReportDatabase.Day.AddHours(10).AddMinutes(5));
            // The shift's login, five operations and the violation after them.
            Assert.Equal(7, events.Length);
            Assert.IsType<PSDBViolation>(events.Last());
            Assert.Equal(events.Select(i => i.Date).OrderBy(i => i), events.Select(i => i.Date));
            // After the 10:05 request the position is expected to have moved on to 13:00.
            Assert.Equal(ReportDatabase.Day.AddHours(13), titler.Position);
            // Playback cannot start after an event still to come.
            Assert.Throws<ArgumentOutOfRangeException>(() => titler.Start(ReportDatabase.Day.AddHours(14)));
        }
    }
}
