using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using PSBase;
using PSDrivers.Tests;
using PSSDB;
using Xunit;

namespace Notifications.Tests
{
    /// <summary>
    /// 025: the records come as an object server sends them with PSServerStatic.SendRecord (a BinaryFormatter record
    /// in one UDP datagram) to the UDP source of the part's graph element.
    /// </summary>
    [Collection("Notifications")]
    public class GlobalQueueWriterTests
    {
        static void SendRecord(int port, PSDBRecord record)
        {
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, record);
                Sink.SendUdp(port, ms.ToArray());
            }
        }

        [Fact]
        public void Records_AreStored_QueueFileWrittenAndUploaded()
        {
            int port = Sink.FreePort(), web_port = Sink.FreePort();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "venues.xml");
            string upload = null;
            var web = new HttpListener();
            web.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", web_port));
            web.Start();
            web.BeginGetContext(ar =>
            {
                var context = web.EndGetContext(ar);
                using (var reader = new StreamReader(context.Request.InputStream))
                    upload = context.Request.HttpMethod + " " + context.Request.Headers["Authorization"] + " " + reader.ReadToEnd();
                context.Response.Close();
            }, null);
            using (new Element("025", "Port", port.ToString(), "SaveXmlPath", file, "UpdateXmlInterval", "0",
                "UploadXmlURL", string.Format("http://127.0.0.1:{0}/queue + desk + secret", web_port)))
            {
                var db = PSStatic.GetDatabase(false);
                var alarm = db.QueueAlarms.CreateEntityRecord();
                alarm.Date = DateTime.Now;
                alarm.IDObject = "S1";
                alarm.CashNo = 3;
                alarm.MaxCount = 5;
                var status = db.QueueStatus.CreateEntityRecord();
                status.Date = DateTime.Now;
                status.IDObject = "S1";
                status.QueueCount = 4;

                Sink.SendUdp(port, Encoding.ASCII.GetBytes("no record"));
                SendRecord(port, alarm);
                Assert.True(Wait.Until(() => db.QueueAlarms.SelectWithAutoSort().Any()), DriverDatabase.Text);
                alarm.IsResolved = true;
                SendRecord(port, alarm);
                SendRecord(port, status);

                Assert.True(Wait.Until(() => db.QueueStatus.SelectWithAutoSort().Any() && upload != null), DriverDatabase.Text);
                var stored = db.QueueAlarms.SelectWithAutoSort().Single();
                Assert.Equal(new object[] { alarm.ID, "S1", 3, 5, true }, new object[] { stored.ID, stored.IDObject, stored.CashNo, stored.MaxCount, stored.IsResolved });
                Assert.Equal(4, db.QueueStatus.SelectWithAutoSort().Single().QueueCount);
                Assert.True(DriverDatabase.Logged("SerializationException"));

                var venue = XDocument.Load(file).Root.Element("venue");
                Assert.Equal("S1", venue.Attribute("id").Value);
                Assert.Equal(4.0, double.Parse(venue.Element("queue").Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));
                Assert.StartsWith("PUT Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("desk:secret")), upload);
                Assert.Contains("filename=\"venues.xml\"", upload);
                Assert.Contains("<venue id=\"S1\">", upload);
            }
            web.Close();
        }
    }
}
