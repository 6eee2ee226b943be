/*
 * Runs the HTTP API host against a newly created PostgreSQL database and checks its routes. The
 * APIServer fixture creates the database and turns on video, cash and Orion monitoring. It seeds
 * element statuses, a Bolid config, the POS object's ID and region, a diagnostic job and a manual
 * ticket. It then starts the host on a background thread at a free loopback port and polls "ping"
 * until it answers. Get returns the raw status and body, Parse runs the body through
 * ResponseParser, and Dispose drops the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using APIResponseParser;
using DataProviders.PostgreSQL;
using PSAPIServer;
using PSBase;
using PSSDB;
using Xunit;

namespace PSAPIServer.Tests
{
    /// <summary>
    /// A database of its own on the local PostgreSQL (role pss) with monitoring data, and the API
    /// host on it as the server's HTTP job makes it, on a free local port.
    /// </summary>
    public sealed class APIServer : IDisposable
    {
        public readonly PGSQLProvider Provider;
        public readonly string Url;
        public readonly Guid TicketID;

        public APIServer()
        {
            // Setting the current directory to the test output folder makes relative paths resolve
            // there.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The Guid suffix gives each run a database name of its own: pss_api_ followed by 32
            // hex digits.
            Provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_api_" + Guid.NewGuid().ToString("N") };
            // The default provider is process-wide, so every GetDatabase call from here on,
            // including those in the tests, reaches this database.
            PSStatic.SetDefaultDataProvider(Provider);
            var db = PSStatic.GetDatabase(false);
            db.CreateDatabase(true);

            var pm = db.CreateParamManager();
            pm.VideoIsActive = pm.CashIsActive = pm.OrionIsActive = true;
            // The arguments are test ID, type, code, name, owner code and extra info. Camera C1
            // names D1 as its owner, and the videostatus route nests it under the recorder, as the
            // first test checks.
            Status(db, 2, ElementType.VideoDecoder, "D1", "DVR", null, null);
            Status(db, 2, ElementType.VideoCh, "C1", "Cam", "D1", null);
            Status(db, 1, ElementType.Cash, "K1", "Till", "1", null);
            // The extra info "Main (COM1)" lines up with the config inserted below (name Main,
            // source COM1). The bolidstatus test finds this device's "no link" error under that
            // config.
            var bolid = Status(db, 4, ElementType.BolidDevice, "B1", "S2000", null, "Main (COM1)");
            bolid.Error = "no link";
            bolid.Update();
            var config = db.BolidConfigs.CreateEntityRecord();
            config.Name = "Main";
            config.Source = "COM1";
            config.IsActive = true;
            config.Insert();

            // Single requires the newly created database to hold exactly one POS object. Its ID
            // "17" matches the ticket's ServerID below.
            var pos = db.POSObjects.SelectWithAutoSort().Single();
            pos.ID = "17";
            pos.Region = "North";
            pos.Update();
            var job = db.JobConfigs.CreateEntityRecord();
            job.Shema = "PSDiagnostic.xml";
            job.Name = "Диагностика";
            job.XMLSource = new XDocument(new XElement("PSObject"));
            job.IsActive = true;
            job.Insert();

            var ticket = db.Tickets.CreateEntityRecord();
            ticket.Date = DateTime.Now;
            ticket.ServerID = "17";
            ticket.ServerName = "Shop";
            ticket.Name = "Cam";
            // The ticket's ID can be read before Insert, so the element code and later TicketID
            // use it.
            ticket.ElementCode = ticket.ID.ToString();
            ticket.TicketTypeNum = (int)TicketType.Manual;
            ticket.SetExternalID();
            ticket.Insert();
            TicketID = ticket.ID;

            // Port 0 lets the system choose a free port. The listener is stopped at once so the
            // host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();
            var host = new APIHttpAsyncHost(new APIHttpAsyncHandler(db), 10);
            new Thread(() => host.Run(Url)) { IsBackground = true }.Start();
            // The loop waits at most 100 × 50 ms = 5 seconds. While the host is not yet listening,
            // Get returns status 0, so the loop keeps polling.
            for (int i = 0; i < 100 && Get("ping").Key != HttpStatusCode.OK; i++)
                Thread.Sleep(50);
        }

        static PSDBElementStatus Status(PSSDB.SELRABEXDatabase db, int test, ElementType type, string code, string name, string owner, string extra)
        {
            var status = db.ElementStatus.CreateEntityRecord();
            status.Date = DateTime.Now;
            status.TestID = test;
            status.Type = type;
            status.Code = code;
            status.Name = name;
            status.OwnerCode = owner;
            status.ExtraInfo = extra;
            // Every seeded element gets status 1. With these values the alarmflag route answers
            // false.
            status.Status = 1;
            status.Insert();
            return status;
        }

        /// <summary>
        /// The reply's status and text; a refused connection gives status 0.
        /// </summary>
        public KeyValuePair<HttpStatusCode, string> Get(string path)
        {
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)WebRequest.Create(Url + path).GetResponse();
            }
            catch (WebException e)
            {
                // Error statuses such as 404 throw, but the exception carries the response, whose
                // body is then read like a successful one.
                response = (HttpWebResponse)e.Response;
                if (response == null)
                    return new KeyValuePair<HttpStatusCode, string>(0, null);
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return new KeyValuePair<HttpStatusCode, string>(response.StatusCode, reader.ReadToEnd());
        }

        public APIResponse Parse(string path, bool ok = true)
        {
            var response = new APIResponse();
            // Parse reports whether the body parsed as a success. The assert compares that result
            // with ok and shows response.Error when they differ.
            Assert.True(ok == new ResponseParser().Parse(Get(path).Value, ref response), response.Error);
            return response;
        }

        public void Dispose()
        {
            Provider.DropDatabase();
        }
    }

    public class APIServerTests : IClassFixture<APIServer>
    {
        readonly APIServer f_api;

        public APIServerTests(APIServer api)
        {
            f_api = api;
        }

        [Fact]
        public void EachRoute_AnswersWithDatabaseData()
        {
            // Data's runtime type depends on the route: status element lists, Bolid config lists,
            // an object record, a bool, an XElement array or a string, as the casts below show.
            var video = (List<APIStatusElement>)f_api.Parse("videostatus").Data;
            Assert.Equal("DVR [D1]", video.Single().Name);
            Assert.Equal("[C1] Cam", video[0].Elements.Single().Name);

            var cash = (List<APIStatusElement>)f_api.Parse("cashstatus").Data;
            Assert.Equal("Till [1]", cash.Single().Name);
            Assert.Equal("K1", cash[0].ID);

            var bolid = (List<APIBolidConfigStatus>)f_api.Parse("bolidstatus").Data;
            Assert.Equal("COM1", bolid.Single().Source);
            Assert.Equal("no link", bolid[0].Elements.Single().Error);

            var obj = (APIObjInfo)f_api.Parse("objinfo").Data;
            Assert.Equal("17", obj.ID);
            Assert.Equal("North", obj.Region);

            // No element is in a bad state; a reply without a flag would read as raised.
            Assert.False((bool)f_api.Parse("alarmflag").Data);

            var info = (XElement[])f_api.Parse("info").Data;
            // vm_params must hold a positive db_size, and ram must be two integers joined by a
            // colon.
            Assert.True(long.Parse(info.Single(i => i.Name == "vm_params").Element("db_size").Value) > 0);
            Assert.Matches(@"^\d+:\d+$", info.Single(i => i.Name == "ram").Value);

            Assert.Contains("<db_size>", (string)f_api.Parse("dbsize").Data);
            Assert.Contains("<cash id=\"1\"", (string)f_api.Parse("cashes").Data);
        }

        [Fact]
        public void TicketState_IsSetByNameAndRead()
        {
            // The state is given by name ("inwork"), then read straight from the database to check
            // the stored value.
            f_api.Parse("set_ticket_state?id=" + f_api.TicketID + "&state=inwork");
            var ticket = PSStatic.GetDatabase(false).Tickets.Select(i => i.ID == f_api.TicketID).Single();
            Assert.Equal(TicketState.InWork, ticket.StateType);
            Assert.Contains("<state>В работе</state>", f_api.Get("get_ticket_state/" + f_api.TicketID).Value);

            // An unknown state number (42) and a random Guid both answer inside the body with
            // error="true".
            Assert.Contains("error=\"true\">Неверное состояние заявки", f_api.Get("set_ticket_state?id=" + f_api.TicketID + "&state=42").Value);
            Assert.Contains("error=\"true\">Заявка не найдена", f_api.Get("get_ticket_state/" + Guid.NewGuid()).Value);
        }

        [Fact]
        public void Errors_AnswerInTheResult()
        {
            // An unknown route gets 404 together with a result element naming the query.
            var unknown = f_api.Get("reboot");
            Assert.Equal(HttpStatusCode.NotFound, unknown.Key);
            Assert.Equal("<result query=\"reboot\" error=\"true\">Неизвестный запрос</result>", unknown.Value);

            // Cash monitoring is switched off through the shared database, and the finally block
            // turns it back on. The fixture is shared, so the other test's cashstatus check
            // depends on that restore.
            var pm = PSStatic.GetDatabase(false).CreateParamManager();
            pm.CashIsActive = false;
            try
            {
                Assert.Equal("Мониторинг не активирован", f_api.Parse("cashstatus", false).Error);
            }
            finally
            {
                pm.CashIsActive = true;
            }
        }
    }
}
