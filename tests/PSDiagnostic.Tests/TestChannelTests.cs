using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PSSDB;
using TORDENO.DataModel;
using Xunit;

namespace PSDiagnostic.Tests
{
    public class TestChannelTests
    {
        static PSDBCamera Camera(string driver, string ident)
        {
            // The record is only made, never written: the provider is not reached.
            var db = new SELRABEXDatabase(new EntityDatabaseDef(typeof(SELRABEXDatabase)), new DataProviders.PostgreSQL.PGSQLProvider());
            var camera = db.Cameras.CreateEntityRecord();
            camera.Driver = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driver);
            camera.Ident = ident;
            return camera;
        }

        [Fact]
        public void Start_SeesAFrameOfTheCamera_AndAgainAfterStop()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (new MacroscopServer.MacroscopServer(port, "admin", "secret"))
            {
                var channel = new TestChannel(Camera("PSNVDMacroscop.dll", string.Format("http://admin:secret@127.0.0.1:{0}/?channel=2", port)));
                for (int probe = 0; probe < 2; probe++)
                {
                    channel.Start();
                    for (int i = 0; i < 300 && !channel.HasStream; i++)
                        Thread.Sleep(50);
                    channel.Stop();
                    Assert.True(channel.HasStream);
                }
            }
        }

        [Fact]
        public void Start_WithoutItsDriver_HasNoStream()
        {
            var channel = new TestChannel(Camera("NoSuchDriver.dll", ""));
            channel.Start();
            Assert.False(channel.HasStream);
        }
    }
}
