using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PSBase;
using PSDeviceIntrf;
using PSVideoIntrf;
using StandInDevice;
using Xunit;

namespace WeldeTor.Tests
{
    /// <summary>
    /// BlzSource plays into the task's window through PlayM4 and raises no frames: what it hands on is its state and, in
    /// the archive, the position of each picture shown.
    /// </summary>
    public class BlzSourceTests : IDisposable
    {
        // WeldeTor has no WPF editor, so under Mono it loads as the client loads drivers (Initialize included).
        static readonly BlzDriver s_driver = (BlzDriver)DeviceDriverManager.Get(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WeldeTor.dll"));
        static readonly DateTime s_record_from = DateTime.Today.AddHours(-5);
        readonly Recorder f_recorder = Recorder.Start("127.0.0.1", 9011, "admin", "Cms12345", 8, s_record_from, s_record_from.AddHours(3));

        static BlzSourceTests()
        {
            s_driver.SetAllocators(PSAllocator.Managed, PSAllocator.Unmanaged);
        }

        public void Dispose()
        {
            f_recorder.Stop();
            BlzGlobal.ServerLoginError = false;
        }

        sealed class Run
        {
            public readonly BlzSource Source;
            public readonly List<PSMediaSourceState> States = new List<PSMediaSourceState>();
            public readonly List<DateTime> Positions = new List<DateTime>();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);

            public Run(string ident, PSMediaSourceState until, int positions = 0)
            {
                Source = (BlzSource)((IPSMediaChannel)s_driver.CreateDeviceFromIdent(ident)).CreateSource();
                Source.StateChanged += (s, e) =>
                {
                    lock (States) States.Add(e.NewState);
                    if (e.NewState == until || e.NewState == PSMediaSourceState.Error)
                        Done.Set();
                };
                Source.PositionChanged += (s, e) => { lock (Positions) { Positions.Add(e.Position); if (Positions.Count == positions) Done.Set(); } };
                Source.Received += (s, e) => throw new InvalidOperationException("BlzSource raises no frames");
            }
        }

        [Fact]
        public void Live_plays_once_the_stream_starts()
        {
            var run = new Run("blz://admin:Cms12345@127.0.0.1:9011/?chID=5", PSMediaSourceState.Connected);
            run.Source.SendTask(PSMediaTask.CreateLive(run.Source));
            Assert.True(run.Done.WaitOne(10000));
            run.Source.Disconnect();
            lock (run.States) Assert.Equal(new[] { PSMediaSourceState.Connecting, PSMediaSourceState.Connected, PSMediaSourceState.Disconnected }, run.States.ToArray());
        }

        [Fact]
        public void Archive_positions_start_two_seconds_before_the_asked_time()
        {
            DateTime asked = s_record_from.AddHours(1).AddMinutes(40);
            var run = new Run("blz://admin:Cms12345@127.0.0.1:9011/?chID=2", PSMediaSourceState.Error, 30);
            run.Source.SendTask(PSMediaTask.CreateArchive(run.Source, asked));
            Assert.True(run.Done.WaitOne(15000));
            run.Source.Disconnect();
            DateTime[] positions;
            lock (run.Positions) positions = run.Positions.ToArray();
            Assert.Equal(asked.AddSeconds(-2), positions[0]);
            Assert.InRange(positions[29], asked.AddSeconds(-1), asked);
        }

        [Fact]
        public void A_disconnect_while_the_archive_is_looked_up_leaves_no_stream_playing()
        {
            var run = new Run("blz://admin:Cms12345@127.0.0.1:9011/?chID=2", PSMediaSourceState.Disconnected);
            // The position is reported once the segments are found, before the stream is opened.
            run.Source.PositionChanged += (s, e) => run.Source.Disconnect();
            run.Source.SendTask(PSMediaTask.CreateArchive(run.Source, s_record_from.AddHours(1)));
            Assert.True(run.Done.WaitOne(10000));
            lock (run.States) Assert.Equal(new[] { PSMediaSourceState.Connecting, PSMediaSourceState.Disconnected }, run.States.ToArray());
        }

        [Fact]
        public void An_archive_recorded_too_late_is_reported_with_its_start()
        {
            var run = new Run("blz://admin:Cms12345@127.0.0.1:9011/?chID=2", PSMediaSourceState.Error);
            run.Source.SendTask(PSMediaTask.CreateArchive(run.Source, s_record_from.AddMinutes(-10)));
            Assert.True(run.Done.WaitOne(10000));
            Assert.Equal(string.Format("Video not found \r\n Current date {0:yyyy-MM-ddTHH:mm:ss}", s_record_from), run.Source.Error.Message);
        }

        [Fact]
        public void A_refused_password_stops_every_later_login()
        {
            var first = new Run("blz://admin:wrong@127.0.0.1:9011/?chID=1", PSMediaSourceState.Disconnected);
            first.Source.SendTask(PSMediaTask.CreateLive(first.Source));
            Assert.True(first.Done.WaitOne(10000));
            Assert.Equal("Login SDK error '2'", first.Source.Error.Message);

            var second = new Run("blz://admin:wrong@127.0.0.1:9011/?chID=1", PSMediaSourceState.Disconnected);
            second.Source.SendTask(PSMediaTask.CreateLive(second.Source));
            Assert.True(second.Done.WaitOne(10000));
            Assert.StartsWith("Введен неверный пароль", second.Source.Error.Message);
        }

        [Fact]
        public void Login_failures_end_in_error()
        {
            var nowhere = new Run("blz://admin:Cms12345@127.0.0.1:9099/?chID=1", PSMediaSourceState.Disconnected);
            nowhere.Source.SendTask(PSMediaTask.CreateLive(nowhere.Source));
            Assert.True(nowhere.Done.WaitOne(10000));
            Assert.Equal("Login SDK error '71'", nowhere.Source.Error.Message);

            Recorder.Start("127.0.0.1", 9012, "admin", "Cms12345", 1, s_record_from, s_record_from.AddHours(1)).MaxSessions = 0;
            var full = new Run("blz://admin:Cms12345@127.0.0.1:9012/?chID=1", PSMediaSourceState.Disconnected);
            full.Source.SendTask(PSMediaTask.CreateLive(full.Source));
            Assert.True(full.Done.WaitOne(10000));
            Assert.StartsWith("Max connection limit", full.Source.Error.Message);
        }
    }
}
