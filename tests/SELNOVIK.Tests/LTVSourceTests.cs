using System;
using System.Linq;
using System.Threading;
using PSVideoIntrf;
using StandInDevice;
using VideoDriverTesting;
using Xunit;

namespace SELNOVIK.Tests
{
    public class LTVSourceTests : IDisposable
    {
        static readonly LTVDriver s_driver = new LTVDriver();
        static readonly DateTime s_record_from = DateTime.Today.AddHours(-4);
        readonly Recorder f_recorder = Recorder.Start("127.0.0.1", 8021, "admin", "1111", 2, s_record_from, s_record_from.AddHours(2));

        static LTVSourceTests()
        {
            // Under Mono the native libraries it preloads are not there; the SDK itself is the stand-in.
            s_driver.Initialize();
        }

        public void Dispose()
        {
            f_recorder.Stop();
        }

        [Fact]
        public void Live_frames_arrive_and_decode_to_the_camera_size()
        {
            using (var run = new DriverRun(s_driver, "ltv://admin:1111@127.0.0.1:8021/?chID=1", 10))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateLive(s)), "no pictures in time");
                Assert.Equal(PSMediaSourceState.Connected, run.Source.State);
                Assert.All(run.Decoded, d => Assert.Equal(Tuple.Create(320, 240), Tuple.Create(d.Item1, d.Item2)));
            }
        }

        [Fact]
        public void Archive_position_follows_the_recorded_frame_times()
        {
            DateTime asked = s_record_from.AddMinutes(45).AddSeconds(20);
            using (var run = new DriverRun(s_driver, "ltv://admin:1111@127.0.0.1:8021/?chID=2", 6))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateArchive(s, asked, 4)), "no pictures in time");
                Assert.InRange(run.LastFrame.Task.Position, asked.AddSeconds(-1), asked.AddSeconds(2));
                Assert.All(run.Decoded, d => Assert.Equal(320, d.Item1));
            }
        }

        [Fact]
        public void A_disconnect_while_connecting_stops_the_run()
        {
            using (var run = new DriverRun(s_driver, "ltv://admin:1111@127.0.0.1:8021/?chID=1", 1))
            {
                PSMediaTask task = PSMediaTask.CreateLive(run.Source);
                run.Source.SendTask(task);
                run.Source.Disconnect();
                Thread.Sleep(1000);
                int frames = run.Frames.Length;
                Thread.Sleep(500);
                Assert.Equal(frames, run.Frames.Length);
                Assert.Equal(PSMediaSourceState.Disconnected, run.Source.State);
                Assert.Equal(PSMediaTaskStatus.Completed, task.Status);
            }
        }

        [Theory]
        [InlineData("ltv://admin:1111@127.0.0.1:8999/?chID=1", "Login failed: NET_SDK_NETWORK_FAIL_CONNECT")]
        [InlineData("ltv://admin:bad@127.0.0.1:8021/?chID=1", "Login failed: NET_SDK_PASSWORD_ERROR")]
        public void Refused_logins_end_in_error(string ident, string message)
        {
            using (var run = new DriverRun(s_driver, ident, 1))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateLive(s), 10));
                Assert.Equal(message, run.Source.Error.Message);
                Assert.Empty(run.Frames);
            }
        }

        [Fact]
        public void An_archive_without_recording_is_not_found()
        {
            DateTime asked = s_record_from.AddHours(-3);
            using (var run = new DriverRun(s_driver, "ltv://admin:1111@127.0.0.1:8021/?chID=1", 1))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateArchive(s, asked), 10));
                Assert.Equal(string.Format("Видео [{0}] не найдено", asked), run.Source.Error.Message);
            }
        }
    }
}
