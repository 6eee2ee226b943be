using System;
using System.Linq;
using System.Threading;
using PSVideoIntrf;
using StandInDevice;
using VideoDriverTesting;
using Xunit;

namespace PSNVDDomination.Tests
{
    public class DomSourceTests : IDisposable
    {
        static readonly DomDriver s_driver = new DomDriver();
        static readonly DateTime s_record_from = DateTime.Today.AddHours(-3);
        readonly Recorder f_recorder = Recorder.Start("127.0.0.1", 7011, "operator", "secret", 2, s_record_from, s_record_from.AddHours(2));

        public void Dispose()
        {
            f_recorder.Stop();
        }

        [Fact]
        public void Live_frames_arrive_and_decode_to_the_camera_size()
        {
            using (var run = new DriverRun(s_driver, "dom://operator:secret@127.0.0.1:7011/?chID=2", 12))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateLive(s)), "no pictures in time");
                Assert.Equal(PSMediaSourceState.Connected, run.Source.State);
                Assert.All(run.Frames, f => Assert.Equal(PSFrameFormat.H264, f.Format));
                Assert.All(run.Decoded, d => Assert.Equal(Tuple.Create(320, 240), Tuple.Create(d.Item1, d.Item2)));
            }
        }

        [Fact]
        public void Archive_plays_from_the_key_frame_before_the_asked_time()
        {
            DateTime asked = s_record_from.AddMinutes(30).AddSeconds(13.5);
            using (var run = new DriverRun(s_driver, "dom://operator:secret@127.0.0.1:7011/?chID=1", 6))
            {
                DateTime? first = null;
                run.Source.StateChanged += (s, e) => { };
                ((IPSMediaFrameSource)run.Source).Received += (s, e) => { if (first == null) first = e.Frame.Position; };
                Assert.True(run.Run(s => PSMediaTask.CreateArchive(s, asked)), "no pictures in time");
                Assert.InRange(first.Value, asked.AddSeconds(-1), asked);
                Assert.All(run.Decoded, d => Assert.Equal(320, d.Item1));
            }
        }

        [Fact]
        public void A_disconnect_while_connecting_stops_the_run()
        {
            using (var run = new DriverRun(s_driver, "dom://operator:secret@127.0.0.1:7011/?chID=1", 1))
            {
                run.Source.SendTask(PSMediaTask.CreateLive(run.Source));
                run.Source.Disconnect();
                Thread.Sleep(1000);
                int frames = run.Frames.Length;
                Thread.Sleep(500);
                Assert.Equal(frames, run.Frames.Length);
                Assert.Equal(PSMediaSourceState.Disconnected, run.Source.State);
                Assert.Equal(0, f_recorder.Sessions);
            }
        }

        [Theory]
        [InlineData("dom://operator:secret@127.0.0.1:7999/?chID=1", "Couldn't connect to specified server")]
        [InlineData("dom://operator:wrong@127.0.0.1:7011/?chID=1", "Wrong login or password!")]
        [InlineData("dom://operator:secret@127.0.0.1:7011/?chID=3", "неверный номер канала '3'")]
        public void Refused_connections_end_in_error(string ident, string message)
        {
            using (var run = new DriverRun(s_driver, ident, 1))
            {
                Assert.True(run.Run(s => PSMediaTask.CreateLive(s), 10));
                Assert.Contains(PSMediaSourceState.Error, run.States);
                Assert.Equal(message, run.Source.Error.Message);
                Assert.Empty(run.Frames);
            }
        }
    }
}
