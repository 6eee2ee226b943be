using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using PS3Intrf;
using PSDeviceIntrf;
using PSVideoIntrf;
using Xunit;

namespace VideoDriver.Tests
{
    /// <summary>
    /// Loads a driver DLL the way the client does and records what one source delivers: frames decoded
    /// with System.Drawing, and the states it passes through.
    /// </summary>
    sealed class DriverHarness
    {
        public readonly List<Size> Sizes = new List<Size>();
        public readonly List<DateTime?> Positions = new List<DateTime?>();
        public readonly List<PSMediaSourceState> States = new List<PSMediaSourceState>();
        public IPSMediaSource Source;
        public PSMediaTask Task;
        readonly object f_lock = new object();

        public static int FreePort()
        {
            return Shared.Tests.Ports.Free();
        }

        public DriverHarness(string dll, string ident)
        {
            IPSDeviceDriver driver = DeviceDriverManager.Get(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll));
            driver.SetAllocators(new Allocator(), null);
            IPSDevice device = driver.CreateDeviceFromIdent(ident);
            Assert.True(device.PossiblySupportsType(PSVideoType.ID));
            Source = ((IPSMediaChannel)device).CreateSource();
            Source.StateChanged += (s, a) => { lock (f_lock) States.Add(a.NewState); };
            ((IPSMediaFrameSource)Source).Received += (s, a) =>
            {
                var data = (IPSManagedBuffer)a.Frame.Data;
                using (var image = Image.FromStream(new MemoryStream(data.Data, 0, data.DataSize)))
                    lock (f_lock) { Sizes.Add(image.Size); Positions.Add(a.Frame.Position); }
                a.Frame.SetProcessed();
                a.Frame.ReleaseData();
            };
        }

        /// <summary>
        /// Sends the task and waits until the given number of frames came or the source stopped.
        /// </summary>
        public DriverHarness Run(Func<IPSMediaSource, PSMediaTask> make_task, int frames, int timeout_ms = 15000)
        {
            Task = make_task(Source);
            Source.SendTask(Task);
            var until = DateTime.Now.AddMilliseconds(timeout_ms);
            while (DateTime.Now < until && !Stopped && Count < frames)
                Thread.Sleep(20);
            return this;
        }

        public int Count { get { lock (f_lock) return Sizes.Count; } }

        public bool Stopped
        {
            get
            {
                lock (f_lock)
                    return States.Count > 1 && (Source.State == PSMediaSourceState.Error || Source.State == PSMediaSourceState.Disconnected);
            }
        }

        sealed class Allocator : IPSManagedAllocator
        {
            public IPSManagedBuffer Alloc(int size) { return new Buffer(this, size); }
            public void Close() { }
            public void Dispose() { }
        }

        sealed class Buffer : IPSManagedBuffer
        {
            public Buffer(IPSAllocator allocator, int size) { Allocator = allocator; Data = new byte[size]; }
            public byte[] Data { get; private set; }
            public IPSAllocator Allocator { get; private set; }
            public bool IsReleased { get; private set; }
            public int DataSize { get { return Data.Length; } }
            public int FullSize { get { return Data.Length; } }
            public void CopyTo(byte[] dest, int dest_offset, int src_offset, int size) { Array.Copy(Data, src_offset, dest, dest_offset, size); }
            public void CopyTo(IntPtr dest, int dest_offset, int src_offset, int size) { Marshal.Copy(Data, src_offset, dest + dest_offset, size); }
            public void CopyFrom(int dest_offset, byte[] src, int src_offset, int size) { Array.Copy(src, src_offset, Data, dest_offset, size); }
            public void CopyFrom(int dest_offset, IntPtr src, int src_offset, int size) { Marshal.Copy(src + src_offset, Data, dest_offset, size); }
            public void Release() { IsReleased = true; }
            public void Dispose() { Release(); }
        }
    }
}
