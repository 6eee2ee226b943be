using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using DirectShow;
using DirectShow.BaseClasses;
using DShowExporter;
using PSBase;
using PSDeviceIntrf;
using PSVideoIntrf;
using Xunit;

namespace DShowExporter.Tests
{
    /// <summary>
    /// The export push source over a Macroscop channel (the server stand-in on 127.0.0.1): archive frames fetched,
    /// decoded, titled and pushed as bottom-up RGB32 samples through a graph.
    /// </summary>
    public class DSFilterTests
    {
        static IPSMediaChannel OpenChannel(out MacroscopServer.MacroscopServer server)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = new MacroscopServer.MacroscopServer(port, "admin", "secret");
            IPSDeviceDriver driver = DeviceDriverManager.Get(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSNVDMacroscop.dll"));
            driver.SetAllocators(PSAllocator.Managed, PSAllocator.Unmanaged);
            return (IPSMediaChannel)driver.CreateDeviceFromIdent(string.Format("http://admin:secret@127.0.0.1:{0}/?channel=1", port));
        }

        [Fact]
        public void ArchiveIsPushedAsFlippedRGB32SamplesWithTheTitlerDrawnUntilItsEnd()
        {
            MacroscopServer.MacroscopServer server;
            var channel = OpenChannel(out server);
            using (server)
            {
                var now = DateTime.Now;
                var asked = now.AddTicks(-now.Ticks % TimeSpan.TicksPerSecond).AddSeconds(-2);
                var filter = new DSFilter("export", channel, asked, TimeSpan.Zero);
                Assert.Equal(320, filter.Width);
                Assert.Equal(240, filter.Height);

                var positions = new List<DateTime>();
                filter.OnProcessBitmap += (s, a) =>
                {
                    positions.Add(a.Position);
                    using (var g = Graphics.FromImage(a.Bitmap))
                        g.FillRectangle(Brushes.Red, 0, 0, 4, 4);
                };
                var ended = new ManualResetEvent(false);
                filter.EndStream += (s, a) => ended.Set();

                var renderer = new SampleRenderer();
                var graph = new FilterGraph();
                graph.AddFilter(filter, "export");
                graph.AddFilter(renderer, "renderer");
                var builder = new CaptureGraphBuilder2();
                builder.SetFiltergraph(graph);
                Assert.Equal(0, builder.RenderStream(null, null, filter, null, renderer));
                Assert.Equal(0, graph.Run());
                Assert.True(ended.WaitOne(TimeSpan.FromSeconds(30)));
                graph.Stop();

                // At least the 2 s asked for at 10 frames a second (the archive runs up to its request), each titled.
                Assert.True(renderer.Count >= 20);
                Assert.Equal(renderer.Count, positions.Count);
                Assert.Equal(asked, positions[0]);
                for (int i = 1; i < positions.Count; i++)
                    Assert.True(positions[i] > positions[i - 1]);
                Assert.Equal(320 * 240 * 4, renderer.Length);
                // The titler's top-left square is at the start of the last row of the bottom-up sample.
                Assert.Equal(Color.Red.ToArgb(), renderer.Pixel(0, 239) | unchecked((int)0xFF000000));
                Assert.NotEqual(Color.Red.ToArgb(), renderer.Pixel(0, 0) | unchecked((int)0xFF000000));
            }
        }

        /// <summary>Takes RGB32 samples and keeps the last one.</summary>
        sealed class SampleRenderer : BaseRendererFilter
        {
            byte[] f_last;
            public int Count;

            public SampleRenderer() : base("renderer") { }

            public int Length { get { lock (this) return f_last.Length; } }

            public int Pixel(int x, int row)
            {
                lock (this)
                    return BitConverter.ToInt32(f_last, (row * 320 + x) * 4);
            }

            public override int CheckMediaType(AMMediaType media_type)
            {
                return media_type.subType == MediaSubType.RGB32 ? COMHelper.NOERROR : COMHelper.VFW_E_TYPE_NOT_ACCEPTED;
            }

            public override int DoRenderSample(ref IMediaSampleImpl sample)
            {
                IntPtr buffer;
                sample.GetPointer(out buffer);
                var data = new byte[sample.GetActualDataLength()];
                Marshal.Copy(buffer, data, 0, data.Length);
                lock (this)
                {
                    f_last = data;
                    Count++;
                }
                return COMHelper.NOERROR;
            }
        }
    }
}
