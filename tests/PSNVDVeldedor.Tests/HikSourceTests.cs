using System;
using System.Linq;
using PSVideoIntrf;
using StandInDevice;
using VideoDriverTesting;
using Xunit;

namespace PSNVDVeldedor.Tests
{
    public class HikSourceTests : IDisposable
    {
        static readonly HikDriver s_driver = new HikDriver();
        static readonly DateTime s_record_from = DateTime.Today.AddHours(-5);
        readonly Recorder f_recorder = Recorder.Start("127.0.0.1", 8011, "admin", "12345", 4, s_record_from, s_record_from.AddHours(3));

        static HikSourceTests()
        {
            s_driver.Initialize();
        }

        public void Dispose()
        {
            f_recorder.Stop();
        }

        [Fact]
        public void Live_frames_arrive_as_32_bit_bitmaps_of_the_camera_size()
        {
            using (var run = new DriverRun(s_driver, "hik://admin:12345@127.0.0.1:8011/3", 10))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateLive(s)), "no pictures in time");
                Assert.Equal(PSMediaSourceState.Connected, run.Source.State);
                Assert.All(run.Frames, f => Assert.Equal(PSFrameFormat.RGB32, f.Format));
                Assert.All(run.Decoded, d => Assert.Equal(Tuple.Create(320, 240), Tuple.Create(d.Item1, d.Item2)));
            }
        }

        [Fact]
        public void Archive_frames_carry_the_recorded_time_from_the_asked_position()
        {
            DateTime asked = s_record_from.AddHours(1).AddMinutes(20).AddSeconds(7);
            using (var run = new DriverRun(s_driver, "hik://admin:12345@127.0.0.1:8011/1", 8))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateArchive(s, asked)), "no pictures in time");
                DateTime?[] positions = run.Decoded.Select(d => d.Item3).ToArray();
                Assert.Equal(asked, positions[0]);
                Assert.InRange(positions.Last().Value, asked, asked.AddSeconds(2));
            }
        }

        [Fact]
        public void A_position_before_the_recording_moves_to_its_start()
        {
            using (var run = new DriverRun(s_driver, "hik://admin:12345@127.0.0.1:8011/2", 1))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateSnapshot(s, s_record_from.AddMinutes(-30))), "no picture in time");
                Assert.Equal(s_record_from, run.Decoded[0].Item3);
            }
        }

        [Theory]
        [InlineData("hik://admin:12345@127.0.0.1:8999/1", "Ошибка CHCNetSDK: 7.")]
        [InlineData("hik://admin:wrong@127.0.0.1:8011/1", "Ошибка CHCNetSDK: 1.")]
        [InlineData("hik://admin:12345@127.0.0.1:8011/9", "Ошибка CHCNetSDK: 4.")]
        public void Refused_connections_end_in_error(string ident, string message)
        {
            using (var run = new DriverRun(s_driver, ident, 1))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateLive(s), 10));
                Assert.Equal(PSMediaSourceState.Error, run.Source.State);
                Assert.Equal(message, run.Source.Error.Message);
                Assert.Empty(run.Frames);
            }
        }
    }
}
