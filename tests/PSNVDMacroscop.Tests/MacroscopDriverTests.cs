using System;
using System.Drawing;
using System.Linq;
using PSVideoIntrf;
using VideoDriver.Tests;
using Xunit;

namespace PSNVDMacroscop.Tests
{
    public class MacroscopDriverTests
    {
        static readonly int s_port = DriverHarness.FreePort();
        static readonly MacroscopServer.MacroscopServer s_server = new MacroscopServer.MacroscopServer(s_port, "admin", "secret");

        static DriverHarness Open(string user = "admin:secret", int port = 0)
        {
            return new DriverHarness("PSNVDMacroscop.dll", String.Format("http://{0}@127.0.0.1:{1}/?channel=2", user, port == 0 ? s_port : port));
        }

        [Fact]
        public void Live_FramesArriveDecoded()
        {
            var h = Open().Run(s => PSMediaTask.CreateLive(s), 10);
            h.Source.Disconnect();
            Assert.True(h.Count >= 10);
            Assert.All(h.Sizes, s => Assert.Equal(new Size(320, 240), s));
            Assert.Equal(PSMediaSourceState.Connected, h.States[1]);
        }

        [Fact]
        public void Archive_FramesForAskedTime_ThenCompletes()
        {
            var now = DateTime.Now;
            var asked = now.AddTicks(-now.Ticks % TimeSpan.TicksPerSecond).AddSeconds(-3);
            var h = Open().Run(s => PSMediaTask.CreateArchive(s, asked, 4), 1000);
            Assert.True(h.Count >= 20);
            Assert.Equal(asked, h.Positions[0]);
            Assert.InRange(h.Positions.Last().Value, asked.AddSeconds(2.5), DateTime.Now);
            Assert.Equal(PSMediaTaskStatus.Completed, h.Task.Status);
            Assert.Equal(PSMediaSourceState.Disconnected, h.Source.State);
        }

        [Theory]
        [InlineData("admin:wrong", 0)]
        [InlineData("admin:secret", 1)]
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
