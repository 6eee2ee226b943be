using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PSBase;
using PSDecoding;
using PSDeviceIntrf;
using PSVideoIntrf;

namespace VideoDriverTesting
{
    /// <summary>
    /// Opens a channel the way the client does (driver Initialize, allocators, ident, CreateSource, SendTask), decodes
    /// what arrives through PSDecoders when it is not RGB32, and keeps what it saw. Drivers whose assembly holds a WPF
    /// editor are made directly: under Mono, DeviceDriverManager's GetTypes cannot load the editor's WPF base types.
    /// </summary>
    public sealed class DriverRun : IDisposable
    {
        readonly List<IPSMediaFrame> f_frames = new List<IPSMediaFrame>();
        readonly List<Tuple<int, int, DateTime?>> f_decoded = new List<Tuple<int, int, DateTime?>>();
        /// <summary>What arrived so far (the source goes on delivering while a test reads).</summary>
        public IPSMediaFrame[] Frames { get { lock (f_frames) return f_frames.ToArray(); } }
        /// <summary>Width, height and position of each picture decoded so far.</summary>
        public Tuple<int, int, DateTime?>[] Decoded { get { lock (f_decoded) return f_decoded.ToArray(); } }
        readonly List<PSMediaSourceState> f_states = new List<PSMediaSourceState>();
        public PSMediaSourceState[] States { get { lock (f_states) return f_states.ToArray(); } }
        public IPSMediaSource Source { get; private set; }
        public IPSMediaFrame LastFrame { get { lock (f_frames) return f_frames[f_frames.Count - 1]; } }
        IPSMediaDecoder f_decoder;
        readonly int f_wanted;
        readonly ManualResetEvent f_done = new ManualResetEvent(false);

        public DriverRun(string driver_file, string ident, int wanted)
            : this(DeviceDriverManager.Get(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driver_file)), ident, wanted)
        {
        }

        public DriverRun(IPSDeviceDriver driver, string ident, int wanted)
        {
            f_wanted = wanted;
            driver.SetAllocators(PSAllocator.Managed, PSAllocator.Unmanaged);
            IPSDevice device = driver.CreateDeviceFromIdent(ident);
            if (!device.PossiblySupportsType(PSVideoType.ID))
                throw new InvalidOperationException("not a video device");
            Source = ((IPSMediaChannel)device).CreateSource();
            Source.StateChanged += (s, e) =>
            {
                lock (f_states) f_states.Add(e.NewState);
                if (e.NewState == PSMediaSourceState.Error)
                    f_done.Set();
            };
            ((IPSMediaFrameSource)Source).Received += OnFrame;
        }

        void OnFrame(object sender, PSMediaFrameReceivedArgs e)
        {
            IPSMediaFrame frame = e.Frame;
            lock (f_frames) f_frames.Add(frame);
            if (frame.Format == PSFrameFormat.RGB32)
            {
                Keep(frame);
                return;
            }
            if (f_decoder == null)
            {
                f_decoder = PSDecoders.GetDecoder(frame.Format);
                f_decoder.Received += (s, d) => Keep(d.Frame);
            }
            f_decoder.PushInputFrame(frame);
        }

        void Keep(IPSMediaFrame frame)
        {
            lock (f_decoded)
            {
                f_decoded.Add(Tuple.Create(frame.Width, frame.Height, frame.Position));
                if (f_decoded.Count >= f_wanted)
                    f_done.Set();
            }
            frame.SetProcessed();
            frame.ReleaseData();
        }

        /// <summary>Sends the task and waits for the wanted count of pictures or an error.</summary>
        public bool Run(Func<IPSMediaSource, PSMediaTask> task, int seconds = 30)
        {
            Source.SendTask(task(Source));
            return f_done.WaitOne(TimeSpan.FromSeconds(seconds));
        }

        public void Dispose()
        {
            Source.Disconnect();
            f_decoder?.Dispose();
        }
    }
}
