using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using PSBase;
using PSDrivers.Tests;
using PSSDB;
using Xunit;
using Shared.Tests;

namespace Notifications.Tests
{
    /// <summary>
    /// 087 from its graph elements: GlobalSender posts the changed violations as JSON to the consolidated server (a
    /// listener of the test), ViolationWrapper sends the statistics by UDP to ViolationWriter, which stores them.
    /// </summary>
    [Collection("Notifications")]
    public class ViolationSenderTests
    {
        static XElement Graph(string type)
        {
            return Element.Graph("087").Elements().Single(i => i.Attribute("type").Value.EndsWith(type));
        }

        /// <summary>
        /// A violation of the manual type at cash 1, belonging (as each does) to the system user that the server's
        /// start adds.
        /// </summary>
        static PSDBViolation Violation(SELRABEXDatabase db, DateTime date, string cashier, PSDBViolationState state, bool updated)
        {
            if (!db.Users.Select(i => i.ID == PSDBUser.SYSTEM_UUID).Any())
                SystemUser.Add(db);
            var violation = db.Violations.CreateEntityRecord();
            violation.Date = date;
            violation.ViolationType.Key = 1;
            violation.Cash.SetRecord(db.Cashes.Select(i => i.Code == 1).Single());
            violation.CashierName = cashier;
            violation.State = state;
            violation.IsUpdated = updated;
            violation.Insert();
            return violation;
        }

        static void ObjectCard()
        {
            var pos = PSStatic.GetDatabase(true).ActivePOSObject;
            pos.ID = "17";
            pos.Name = "Shop";
            pos.Update();
        }

        [Fact]
        public void GlobalSender_PostsChangedViolationsAsJson()
        {
            ObjectCard();
            var db = PSStatic.GetDatabase(false);
            var violation = Violation(db, DateTime.Now, "Ann", PSDBViolationState.Approved, true);
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            server.Stop();

            // The consolidated server can't be reached: the violation stays to be sent.
            using (new Element(Graph("GlobalSender"), "Host", "127.0.0.1:" + port))
                Assert.True(Wait.Until(() => DriverDatabase.Logged("GlobalSender: Connection refused")), DriverDatabase.Text);
            Assert.True(db.Violations.Select(i => i.ID == violation.ID).Single().IsUpdated);

            server = new TcpListener(IPAddress.Loopback, port);
            server.Start();
            string json = null;
            var receive = new Thread(() =>
            {
                using (var client = server.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var buffer = new byte[65535];
                    json = Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    stream.WriteByte(1);
                }
            });
            receive.Start();
            using (new Element(Graph("GlobalSender"), "Host", "127.0.0.1:" + port))
                Assert.True(Wait.Until(() => !db.Violations.Select(i => i.ID == violation.ID).Single().IsUpdated), DriverDatabase.Text);
            receive.Join();
            server.Stop();

            var posted = JObject.Parse(json);
            Assert.Equal(violation.ID.ToString("D"), (string)posted["ID"]);
            Assert.Equal(0, (int)posted["DataType"]);
            Assert.Equal(1, (int)posted["ViolationType"]);
            Assert.Equal((int)PSDBViolationState.Approved, (int)posted["State"]);
            Assert.Equal("Ann", (string)posted["CashierName"]);
            Assert.Equal("17", (string)posted["ServerInfo"]["ID"]);
            Assert.Equal("Shop", (string)posted["ServerInfo"]["Name"]);
        }

        [Fact]
        public void GlobalSender_KeepsTheMarkWhenTheReceiverClosesWithoutAnAnswer()
        {
            ObjectCard();
            var db = PSStatic.GetDatabase(false);
            var violation = Violation(db, DateTime.Now, "Ann", PSDBViolationState.Approved, true);
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            new Thread(() =>
            {
                while (true)
                    using (var client = server.AcceptTcpClient())
                        client.GetStream().Read(new byte[65535], 0, 65535);
            }) { IsBackground = true }.Start();
            using (new Element(Graph("GlobalSender"), "Host", "127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port))
                Assert.True(Wait.Until(() => DriverDatabase.Logged("Server consolidated: data processing error!")), DriverDatabase.Text);
            server.Stop();
            Assert.True(db.Violations.Select(i => i.ID == violation.ID).Single().IsUpdated);
            violation.IsUpdated = false;
            violation.Update();
        }

        [Fact]
        public void ViolationWrapper_StatisticsReachTheWriter()
        {
            ObjectCard();
            var db = PSStatic.GetDatabase(false);
            var yesterday = DateTime.Now.Date.AddDays(-1).AddHours(10);
            Violation(db, yesterday, "Bob", PSDBViolationState.Approved, false);
            Violation(db, yesterday, "Bob", PSDBViolationState.NonExamined, false);
            Violation(db, yesterday, "Eve", PSDBViolationState.Deflected, false);
            int port = Sink.FreePort();

            using (new Element(Graph("UDP"), "Port", port.ToString()))
            using (new Element(Graph("ViolationWrapper"), "Host", "127.0.0.1:" + port, "ViolationCodes", "1", "DaysCount", "3"))
                Assert.True(Wait.Until(() => db.StatViolationCashier.SelectWithAutoSort().Count() == 2), DriverDatabase.Text);

            var stat = db.StatViolation.SelectWithAutoSort().Single();
            Assert.Equal(new object[] { "17", "Shop", "vm", yesterday.Date, 1, 3, 1 },
                new object[] { stat.ServerID, stat.ServerName, stat.ServerType, stat.Date, stat.ViolationType.TypedKey, stat.Count, stat.ConfirmedCount });
            var bob = db.StatViolationCashier.Select(i => i.CashierName == "Bob").Single();
            Assert.Equal(new[] { 2, 1 }, new[] { bob.Count, bob.ConfirmedCount });
        }
    }
}
