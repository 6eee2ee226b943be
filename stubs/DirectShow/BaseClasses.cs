// Stands in for the DirectShow base-classes library (namespace DirectShow.BaseClasses): source and renderer filter
// bases, their pins, samples and allocator, as the parts derive from them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace DirectShow
{
    public static class COMHelper
    {
        public const int NOERROR = 0;
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_POINTER = unchecked((int)0x80004003);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
        public const int VFW_E_TYPE_NOT_ACCEPTED = unchecked((int)0x8004022A);
        public const int VFW_E_NO_ACCEPTABLE_TYPES = unchecked((int)0x80040207);

        public static bool SUCCEEDED(int hr) { return hr >= 0; }
        public static bool FAILED(int hr) { return hr < 0; }

        public static int MAKEFOURCC(char a, char b, char c, char d)
        {
            return (byte)a | ((byte)b << 8) | ((byte)c << 16) | ((byte)d << 24);
        }
    }

    public class AllocatorProperties
    {
        public int cBuffers;
        public int cbBuffer;
        public int cbAlign = 1;
        public int cbPrefix;
    }

    /// <summary>One sample over unmanaged memory of a fixed size.</summary>
    public class IMediaSampleImpl : IDisposable
    {
        IntPtr f_buffer;
        readonly int f_size;
        int f_length;

        public IMediaSampleImpl(int size)
        {
            f_size = size;
            f_buffer = Marshal.AllocHGlobal(Math.Max(size, 1));
        }

        public IMediaSampleImpl(IntPtr buffer, int size)
        {
            f_buffer = buffer;
            f_size = size;
            f_length = size;
        }

        public int GetSize() { return f_size; }
        public int GetPointer(out IntPtr buffer) { buffer = f_buffer; return f_buffer == IntPtr.Zero ? COMHelper.E_POINTER : COMHelper.NOERROR; }
        public int GetActualDataLength() { return f_length; }
        public int SetActualDataLength(int length) { if (length > f_size) return COMHelper.E_INVALIDARG; f_length = length; return COMHelper.NOERROR; }
        public bool IsSyncPoint { get; private set; }
        public int SetSyncPoint(bool sync) { IsSyncPoint = sync; return COMHelper.NOERROR; }
        public int SetTime(long? start, long? end) { return COMHelper.NOERROR; }

        internal void Free()
        {
            if (f_buffer != IntPtr.Zero)
                Marshal.FreeHGlobal(f_buffer);
            f_buffer = IntPtr.Zero;
        }

        public void Dispose() { }
    }

    /// <summary>Hands out the one sample its properties ask for.</summary>
    public class IMemAllocatorImpl
    {
        internal IMediaSampleImpl Sample { get; private set; }

        public int SetProperties(AllocatorProperties request, AllocatorProperties actual)
        {
            if (request.cbBuffer <= 0)
                return COMHelper.E_INVALIDARG;
            Sample?.Free();
            Sample = new IMediaSampleImpl(request.cbBuffer);
            actual.cBuffers = 1;
            actual.cbBuffer = request.cbBuffer;
            return COMHelper.NOERROR;
        }

        internal void Decommit()
        {
            Sample?.Free();
            Sample = null;
        }
    }
}

namespace DirectShow.BaseClasses
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AMovieSetupAttribute : Attribute
    {
        public AMovieSetupAttribute(bool register) { Register = register; }
        public bool Register { get; private set; }
    }

    /// <summary>Whatever takes samples from an output pin: a transform filter or a renderer's input pin.</summary>
    public interface ISampleReceiver
    {
        int Receive(IMediaSampleImpl sample);
        void EndOfStream();
    }

    public abstract class BaseSourceFilter : IBaseFilter
    {
        readonly List<SourceStream> f_pins = new List<SourceStream>();

        public string Name { get; private set; }
        public IList<SourceStream> Pins { get { if (f_pins.Count == 0) OnInitializePins(); return f_pins; } }

        protected BaseSourceFilter(string name)
        {
            Name = name;
        }

        protected abstract int OnInitializePins();

        protected void AddPin(SourceStream pin)
        {
            f_pins.Add(pin);
        }

        public virtual int Pause() { return COMHelper.NOERROR; }

        internal int Run()
        {
            foreach (var pin in Pins)
            {
                int hr = pin.Active();
                if (hr < 0) return hr;
            }
            return COMHelper.NOERROR;
        }

        internal void Stop()
        {
            foreach (var pin in Pins)
                pin.Inactive();
        }
    }

    /// <summary>
    /// The output pin of a source filter with a thread of its own: it fills the sample with FillBuffer and passes it
    /// downstream until FillBuffer returns anything but NOERROR or the graph stops.
    /// </summary>
    public abstract class SourceStream
    {
        readonly IMemAllocatorImpl f_allocator = new IMemAllocatorImpl();
        ISampleReceiver f_receiver;
        Thread f_thread;
        volatile bool f_stop;

        protected BaseSourceFilter m_Filter;
        public string Name { get; private set; }
        public BaseSourceFilter Filter { get { return m_Filter; } }
        public bool IsConnected { get { return f_receiver != null; } }
        public AMMediaType CurrentMediaType { get; private set; }

        protected SourceStream(string name, BaseSourceFilter filter)
        {
            Name = name;
            m_Filter = filter;
        }

        public abstract int GetMediaType(ref AMMediaType media_type);
        public abstract int DecideBufferSize(ref IMemAllocatorImpl allocator, ref AllocatorProperties properties);
        public abstract int FillBuffer(ref IMediaSampleImpl sample);
        protected virtual int OnThreadCreate() { return COMHelper.NOERROR; }
        protected virtual int OnThreadDestroy() { return COMHelper.NOERROR; }

        internal void Connect(ISampleReceiver receiver)
        {
            var media_type = new AMMediaType();
            GetMediaType(ref media_type);
            CurrentMediaType = media_type;
            f_receiver = receiver;
        }

        internal int Active()
        {
            IMemAllocatorImpl allocator = f_allocator;
            var properties = new AllocatorProperties();
            int hr = DecideBufferSize(ref allocator, ref properties);
            if (hr < 0)
                return hr;
            f_stop = false;
            f_thread = new Thread(ThreadProc) { IsBackground = true, Name = Name };
            f_thread.Start();
            return COMHelper.NOERROR;
        }

        internal void Inactive()
        {
            f_stop = true;
            // FillBuffer may wait for data of its own; the thread is left to end by itself when it does not come back.
            if (f_thread != null && f_thread != Thread.CurrentThread)
                f_thread.Join(2000);
        }

        void ThreadProc()
        {
            OnThreadCreate();
            try
            {
                while (!f_stop)
                {
                    IMediaSampleImpl sample = f_allocator.Sample;
                    if (FillBuffer(ref sample) != COMHelper.NOERROR || f_stop)
                        break;
                    f_receiver.Receive(sample);
                }
                f_receiver.EndOfStream();
            }
            finally
            {
                OnThreadDestroy();
            }
        }
    }

    /// <summary>The input pin of a renderer: each sample goes to the filter's DoRenderSample.</summary>
    public sealed class RendererInputPin : ISampleReceiver
    {
        readonly BaseRendererFilter f_filter;

        internal RendererInputPin(BaseRendererFilter filter)
        {
            f_filter = filter;
        }

        public AMMediaType CurrentMediaType { get; set; }

        public int Receive(IMediaSampleImpl sample)
        {
            if (!f_filter.IsStreaming)
                return COMHelper.S_FALSE;
            return f_filter.DoRenderSample(ref sample);
        }

        public void EndOfStream()
        {
        }
    }

    public abstract class BaseRendererFilter : IBaseFilter
    {
        public string Name { get; private set; }
        public RendererInputPin InputPin { get; private set; }
        internal bool IsStreaming { get; private set; }

        protected BaseRendererFilter(string name)
        {
            Name = name;
            InputPin = new RendererInputPin(this);
        }

        public abstract int CheckMediaType(AMMediaType media_type);
        public abstract int DoRenderSample(ref IMediaSampleImpl sample);

        public virtual int StartStreaming()
        {
            IsStreaming = true;
            return COMHelper.NOERROR;
        }

        public virtual int StopStreaming()
        {
            IsStreaming = false;
            return COMHelper.NOERROR;
        }
    }

    /// <summary>A filter between a source and a renderer: takes samples of InputType, delivers samples to Output.</summary>
    public abstract class TransformFilter : IBaseFilter, ISampleReceiver
    {
        public AMMediaType InputType { get; internal set; }
        public ISampleReceiver Output { get; internal set; }

        public abstract int CheckInputType(AMMediaType media_type);
        public abstract AMMediaType GetOutputType(AMMediaType input_type);
        public abstract int Receive(IMediaSampleImpl sample);
        public abstract void EndOfStream();
        public virtual int Start() { return COMHelper.NOERROR; }
        public virtual void Stop() { }
    }
}
