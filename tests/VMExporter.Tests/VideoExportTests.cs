using System;
using System.Drawing;
using System.IO;
using PS3Intrf;
using PSClient2;
using PSVideoIntrf;
using Xunit;

namespace VMExporter.Tests
{
    /// <summary>
    /// The exporter's start page without its window: the camera's channel and exporters from its driver, one exporter
    /// set up and started for a span and a file, its progress.
    /// </summary>
    public class VideoExportTests
    {
        static VideoExport Open()
        {
            return new VideoExport(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSNVDMacroscop.dll"), "http://admin:secret@127.0.0.1:1/?channel=1");
        }

        [Fact]
        public void TheCamerasChannelOpensThroughItsDriverWhichOffersNoExporter()
        {
            var export = Open();
            Assert.True(export.Channel.PossiblySupportsType(PSVideoType.ID));
            // No driver of this tree exports by itself: the page says so and offers nothing to start.
            Assert.Empty(export.Exporters);
        }

        [Fact]
        public void StartSetsTheExporterUpForTheSpanAndFileAndProgressFollowsThePosition()
        {
            var export = Open();
            var exporter = new RecordingExporter();
            var from = new DateTime(2024, 3, 1, 10, 0, 0);
            var titler = new Titler();

            export.Start(exporter, null, from, from.AddMinutes(2), TimeSpan.FromHours(3), "/tmp/a.avi", titler);
            Assert.True(exporter.Started);
            Assert.Same(export.Channel, exporter.VideoChannel);
            Assert.Equal(from, exporter.From);
            Assert.Equal(from.AddMinutes(2), exporter.Till);
            Assert.Equal(TimeSpan.FromHours(3), exporter.TimeOffset);
            Assert.Equal("/tmp/a.avi", exporter.ExportFile);
            // This exporter cannot title: the titler is left out.
            Assert.Null(exporter.TitlerSource);
            exporter.IsTitlingAvailable = true;
            export.Start(exporter, null, from, from.AddMinutes(2), TimeSpan.Zero, "/tmp/a.avi", titler);
            Assert.Same(titler, exporter.TitlerSource);

            Assert.Equal(0, VideoExport.Progress(exporter, from.AddMinutes(-1)));
            Assert.Equal(25, VideoExport.Progress(exporter, from.AddSeconds(30)));
            Assert.Equal(100, VideoExport.Progress(exporter, from.AddMinutes(3)));
        }

        [Fact]
        public void AnEmptySpanOrNoFileIsRefusedAndNothingStarts()
        {
            var export = Open();
            var exporter = new RecordingExporter();
            var from = new DateTime(2024, 3, 1, 10, 0, 0);
            Assert.Throws<ArgumentException>(() => export.Start(exporter, null, from, from, TimeSpan.Zero, "/tmp/a.avi", null));
            Assert.Throws<ArgumentException>(() => export.Start(exporter, null, from, from.AddMinutes(1), TimeSpan.Zero, " ", null));
            Assert.False(exporter.Started);
        }

        sealed class Titler : IPSTitlerForwardSource
        {
            public DateTime Position { get { return DateTime.MinValue; } }
            public System.Collections.Generic.IReadOnlyList<IPSDBCash> Cashes { get { return new IPSDBCash[0]; } }
            public bool IsActive { get { return true; } }
            public void Start(DateTime position) { }
            public void Stop() { }
            public IPSDBEvent[] NextEvents(DateTime position) { return new IPSDBEvent[0]; }
        }

        /// <summary>An exporter that keeps what it was given.</summary>
        sealed class RecordingExporter : IPSMediaExport
        {
            public bool Started;
            public bool IsTitlingAvailable { get; set; }
            public string Name { get { return "test"; } }
            public PSFrameFormat[] AvailableFormats { get { return new[] { PSFrameFormat.H264 }; } }
            public PSVideoContainer[] AvailableContainers { get { return new[] { PSVideoContainer.AVI }; } }
            public PSFrameFormat Format { get; set; }
            public PSVideoContainer Container { get; set; }
            public object Lock { get; } = new object();
            public PSVideoExportState State { get { return Started ? PSVideoExportState.Running : PSVideoExportState.Stopped; } }
            public DateTime Position { get { return From; } }
            public Exception Error { get { return null; } }
            public IPSMediaChannel VideoChannel { get; set; }
            public IPSDBCamera Camera { get; set; }
            public IPSTitlerForwardSource TitlerSource { get; set; }
            public DateTime From { get; set; }
            public DateTime Till { get; set; }
            public TimeSpan TimeOffset { get; set; }
            public string ExportFile { get; set; }
            public Brush TitlerForeground { get; set; }
            public Font TitlerFont { get; set; }
            public Brush CamForeground { get; set; }
            public Font CamFont { get; set; }
            public event PSVideoExportEventHandler ExportEvent { add { } remove { } }
            public void Start() { Started = true; }
            public void Stop() { Started = false; }
            public void Dispose() { }
        }
    }
}
