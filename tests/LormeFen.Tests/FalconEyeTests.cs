using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LormeFen.SDK;
using PSBase;
using PSVideoIntrf;
using StandInDevice;
using Xunit;

namespace LormeFen.Tests
{
    /// <summary>
    /// FalconEye shows its video in the window of the task (CurrentPlayHandle) and raises no frames: what the driver hands
    /// on is its state and, in the archive, the position the device's on-screen time gives.
    /// </summary>
    public class FalconEyeTests : IDisposable
    {
        static readonly FalconEyeDriver s_driver = new FalconEyeDriver();
        static readonly DateTime s_record_from = DateTime.Today.AddHours(-6);
        readonly Recorder f_recorder = Recorder.Start("127.0.0.1", 37011, "admin", "admin1", 4, s_record_from, s_record_from.AddHours(4));

        static FalconEyeTests()
        {
            s_driver.Initialize();
            s_driver.SetAllocators(PSAllocator.Managed, PSAllocator.Unmanaged);
        }

        public void Dispose()
        {
            f_recorder.Stop();
        }

        static FalconEyeSource Open(string ident, List<PSMediaSourceState> states, ManualResetEvent done, PSMediaSourceState until)
        {
            var source = (FalconEyeSource)((IPSMediaChannel)s_driver.CreateDeviceFromIdent(ident)).CreateSource();
            source.StateChanged += (s, e) =>
            {
                lock (states) states.Add(e.NewState);
                if (e.NewState == until || e.NewState == PSMediaSourceState.Error)
                    done.Set();
            };
            source.Received += (s, e) => throw new InvalidOperationException("FalconEye raises no frames");
            return source;
        }

        [Fact]
        public void Live_connects_once_the_device_streams()
        {
            var states = new List<PSMediaSourceState>();
            var done = new ManualResetEvent(false);
            FalconEyeSource source = Open("falconeye://admin:admin1@127.0.0.1:37011/?channelId=0", states, done, PSMediaSourceState.Connected);
            source.SendTask(PSMediaTask.CreateLive(source));
            Assert.True(done.WaitOne(10000));
            source.Disconnect();
            Assert.Equal(new[] { PSMediaSourceState.Connecting, PSMediaSourceState.Connected, PSMediaSourceState.Disconnected }, states.ToArray());
        }

        [Fact]
        public void Archive_positions_follow_the_recording_from_the_asked_time()
        {
            DateTime asked = s_record_from.AddHours(2).AddMinutes(3);
            var positions = new List<DateTime>();
            var states = new List<PSMediaSourceState>();
            var done = new ManualResetEvent(false);
            FalconEyeSource source = Open("falconeye://admin:admin1@127.0.0.1:37011/?channelId=2", states, done, PSMediaSourceState.Error);
            source.PositionChanged += (s, e) => { lock (positions) { positions.Add(e.Position); if (positions.Count == 30) done.Set(); } };
            source.SendTask(PSMediaTask.CreateArchive(source, asked));
            Assert.True(done.WaitOne(15000));
            source.Disconnect();
            lock (positions) positions = new List<DateTime>(positions);
            Assert.InRange(positions[0], asked, asked.AddSeconds(1));
            Assert.InRange(positions[29], asked.AddSeconds(1), asked.AddSeconds(2));
        }

        [Theory]
        [InlineData("falconeye://admin:admin1@127.0.0.1:37999/?channelId=0", "Network error")]
        [InlineData("falconeye://admin:nope@127.0.0.1:37011/?channelId=0", "Wrong password")]
        public void Refused_logins_end_in_error(string ident, string message)
        {
            var states = new List<PSMediaSourceState>();
            var done = new ManualResetEvent(false);
            FalconEyeSource source = Open(ident, states, done, PSMediaSourceState.Error);
            source.SendTask(PSMediaTask.CreateLive(source));
            Assert.True(done.WaitOne(10000));
            Assert.Equal(message, source.Error.Message);
        }

        [Fact]
        public void Download_writes_the_asked_span_to_the_file()
        {
            string file = Path.Combine(Path.GetTempPath(), "falconeye-" + Guid.NewGuid() + ".dav");
            var finished = new ManualResetEvent(false);
            fTimeDownLoadPosCallBack progress = (h, total, done, index, info, user) => { if (done == uint.MaxValue) finished.Set(); };
            NETClient.Init(null, IntPtr.Zero);
            var falcon_eye = new FalconEye();
            falcon_eye.Login("127.0.0.1", 37011, "admin", "admin1");
            DateTime start = s_record_from.AddMinutes(10);
            falcon_eye.DownloadByTime(1, start, start.AddSeconds(4), file, progress, null);
            try
            {
                Assert.True(finished.WaitOne(20000));
                byte[] data = File.ReadAllBytes(file);
                Assert.Equal(new[] { 320, 240, 25 }, PictureStream.ReadHeader(data));
                var rest = new MemoryStream();
                rest.Write(data, PictureStream.HeaderSize, data.Length - PictureStream.HeaderSize);
                Assert.Equal(100, PictureStream.ReadPackets(rest).Count);
            }
            finally
            {
                falcon_eye.Dispose();
                File.Delete(file);
            }
        }
    }
}
