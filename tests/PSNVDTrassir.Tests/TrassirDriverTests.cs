using System;
using System.Drawing;
using System.Linq;
using PSVideoIntrf;
using VideoDriver.Tests;
using Xunit;

namespace PSNVDTrassir.Tests
{
    public class TrassirDriverTests
    {
        static readonly int s_port = DriverHarness.FreePort();
        static readonly global::TrassirServer.TrassirServer s_server = new global::TrassirServer.TrassirServer(s_port, "operator", "secret");

        static DriverHarness Open(string user = "operator:secret", int port = 0)
        {
            return new DriverHarness("PSNVDTrassir.dll", String.Format("http://{0}@127.0.0.1:{1}/?channel=3", user, port == 0 ? s_port : port));
        }

        [Fact]
        public void Live_FramesArriveDecoded()
        {
            var h = Open().Run(s => PSMediaTask.CreateLive(s, use_low_quality: true), 10);
            h.Source.Disconnect();
            Assert.True(h.Count >= 10);
            Assert.All(h.Sizes, s => Assert.Equal(new Size(160, 120), s));
            Assert.Equal(PSMediaSourceState.Connected, h.States[1]);
        }

        [Fact]
        public void Archive_PlaysFromAskedTime_ThenCompletes()
        {
            var asked = DateTime.Now.AddSeconds(-3);
            var h = Open().Run(s => PSMediaTask.CreateArchive(s, asked, 4), 1000);
            Assert.InRange(h.Count, 3, 20);
            Assert.InRange(h.Positions[0].Value, asked, asked.AddSeconds(1));
            Assert.Equal(PSMediaTaskStatus.Completed, h.Task.Status);
            Assert.Equal(PSMediaSourceState.Disconnected, h.Source.State);
        }

        [Fact]
        public void FuturePosition_IsRefused()
        {
            var h = Open().Run(s => PSMediaTask.CreateArchive(s, DateTime.Now.AddMinutes(1)), 1);
            Assert.Equal(PSMediaSourceState.Error, h.Source.State);
        }

        [Theory]
        [InlineData("operator:wrong", 0)]
        [InlineData("operator:secret", 1)]
        public void WrongLoginOrAddress_EndsInError(string user, int port)
        {
            var h = Open(user, port == 1 ? DriverHarness.FreePort() : 0).Run(s => PSMediaTask.CreateLive(s), 1);
            Assert.Equal(0, h.Count);
            Assert.Equal(PSMediaSourceState.Error, h.Source.State);
            Assert.Equal(PSMediaTaskStatus.Error, h.Task.Status);
            Assert.NotNull(h.Source.Error);
        }
    }
}
