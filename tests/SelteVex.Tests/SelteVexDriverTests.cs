using System;
using System.Drawing;
using System.Linq;
using PSVideoIntrf;
using VideoDriver.Tests;
using Xunit;

namespace SelteVex.Tests
{
    public class SelteVexDriverTests
    {
        static readonly int s_port = DriverHarness.FreePort();
        static readonly SelteVexRecorder.SelteVexRecorder s_recorder = new SelteVexRecorder.SelteVexRecorder(s_port, "admin", "secret");

        static DriverHarness Open(string user = "admin:secret", int port = 0)
        {
            return new DriverHarness("SelteVex.dll", String.Format("http://{0}@127.0.0.1:{1}/?channel=1", user, port == 0 ? s_port : port));
        }

        [Fact]
        public void Live_FramesArriveDecoded()
        {
            var h = Open().Run(s => PSMediaTask.CreateLive(s), 10);
            h.Source.Disconnect();
            Assert.True(h.Count >= 10);
            Assert.All(h.Sizes, s => Assert.Equal(new Size(320, 240), s));
            Assert.Equal(PSMediaSourceState.Connecting, h.States[0]);
            Assert.Equal(PSMediaSourceState.Connected, h.States[1]);
        }

        [Fact]
        public void Archive_FramesForAskedTime_ThenCompletes()
        {
            var now = DateTime.Now;
            var asked = now.AddTicks(-now.Ticks % TimeSpan.TicksPerSecond).AddSeconds(-2);
            var h = Open().Run(s => PSMediaTask.CreateArchive(s, asked), 1000);
            Assert.True(h.Count >= 15);
            Assert.Equal(asked, h.Positions[0]);
            Assert.InRange(h.Positions.Last().Value, asked.AddSeconds(1.5), DateTime.Now);
            Assert.Equal(PSMediaTaskStatus.Completed, h.Task.Status);
            Assert.Equal(PSMediaSourceState.Disconnected, h.Source.State);
        }

        [Fact]
        public void Snapshot_ReadsFiveSeconds()
        {
            var now = DateTime.Now;
            var asked = now.AddTicks(-now.Ticks % TimeSpan.TicksPerSecond).AddSeconds(-60);
            var h = Open().Run(s => PSMediaTask.CreateSnapshot(s, asked), 1000);
            Assert.Equal(50, h.Count);
            Assert.Equal(asked.AddSeconds(4.9), h.Positions.Last());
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

namespace SelteVex.Tests
{
    public class MsgPackWrapperTests
    {
        [Fact]
        public void ParseMsgPack_ReadsStringsUpTo31Bytes()
        {
            // {"format": "video/h264; profile", "n": 500}
            var bytes = new byte[] { 0x82, 0xA6 }.Concat(System.Text.Encoding.ASCII.GetBytes("format"))
                .Concat(new byte[] { 0xB3 }).Concat(System.Text.Encoding.ASCII.GetBytes("video/h264; profile"))
                .Concat(new byte[] { 0xA1, (byte)'n', 0xCD, 0x01, 0xF4 }).ToArray();
            var map = MsgPackWrapper.ParseMsgPack(bytes);
            Assert.Equal("video/h264; profile", map["format"]);
            Assert.Equal(500, map["n"]);
        }
    }
}
