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
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        public const int VFW_E_INVALIDMEDIATYPE = unchecked((int)0x80040200);
        public const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
        public const int VFW_E_WRONG_STATE = unchecked((int)0x80040227);
        public const int VFW_S_NO_MORE_ITEMS = 0x00040103;

        public static bool SUCCEEDED(int hr) { return hr >= 0; }
        public static bool FAILED(int hr) { return hr < 0; }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void ASSERT(bool condition) { System.Diagnostics.Debug.Assert(condition); }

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
        public int SetTime(DsLong start, DsLong end) { return COMHelper.NOERROR; }

        AMMediaType f_media_type;

        /// <summary>S_OK with the type the sample was given to carry (a change of format), else S_FALSE and null.</summary>
        public int GetMediaType(out AMMediaType media_type)
        {
            media_type = f_media_type == null ? null : new AMMediaType(f_media_type);
            return media_type == null ? COMHelper.S_FALSE : COMHelper.S_OK;
        }

        public int SetMediaType(AMMediaType media_type)
        {
            f_media_type = media_type == null ? null : new AMMediaType(media_type);
            return COMHelper.NOERROR;
        }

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

        /// <summary>What SetProperties gave: one buffer of its size, none before.</summary>
        public int GetProperties(AllocatorProperties properties)
        {
            if (properties == null)
                return COMHelper.E_POINTER;
            properties.cBuffers = Sample == null ? 0 : 1;
            properties.cbBuffer = Sample == null ? 0 : Sample.GetSize();
            properties.cbAlign = 1;
            properties.cbPrefix = 0;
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
        protected const int NOERROR = COMHelper.NOERROR;
        protected const int S_OK = COMHelper.S_OK;
        protected const int S_FALSE = COMHelper.S_FALSE;
        protected const int E_FAIL = COMHelper.E_FAIL;
        protected const int E_POINTER = COMHelper.E_POINTER;
        protected const int E_INVALIDARG = COMHelper.E_INVALIDARG;
        protected const int E_UNEXPECTED = COMHelper.E_UNEXPECTED;
        protected const int VFW_E_INVALIDMEDIATYPE = COMHelper.VFW_E_INVALIDMEDIATYPE;
        protected const int VFW_E_TYPE_NOT_ACCEPTED = COMHelper.VFW_E_TYPE_NOT_ACCEPTED;
        protected const int VFW_S_NO_MORE_ITEMS = COMHelper.VFW_S_NO_MORE_ITEMS;
        /// <summary>Uncompressed RGB (BITMAPINFOHEADER.biCompression).</summary>
        protected const int BI_RGB = 0;

        readonly List<SourceStream> f_pins = new List<SourceStream>();
        protected readonly object m_Lock = new object();

        public string Name { get; private set; }
        public IList<SourceStream> Pins { get { if (f_pins.Count == 0) OnInitializePins(); return f_pins; } }
        /// <summary>Between the graph's Run and Stop.</summary>
        public bool IsActive { get; private set; }

        protected BaseSourceFilter(string name)
        {
            Name = name;
        }

        protected abstract int OnInitializePins();

        protected void AddPin(SourceStream pin)
        {
            f_pins.Add(pin);
        }

        /// <summary>Rounds up to a multiple of 16.</summary>
        protected static int ALIGN16(int value)
        {
            return (value + 15) & ~15;
        }

        public virtual int Pause() { return COMHelper.NOERROR; }

        internal int Run()
        {
            IsActive = true;
            foreach (var pin in Pins)
            {
                int hr = pin.Active();
                if (hr < 0) return hr;
            }
            return COMHelper.NOERROR;
        }

        public virtual int Stop()
        {
            IsActive = false;
            foreach (var pin in Pins)
                pin.Inactive();
            return COMHelper.NOERROR;
        }

        /// <summary>
        /// A notice to the graph's owner. No part here waits on the graph's events, so the notice is traced and the
        /// pin reference that comes with a stream-control notice is released, as the graph does once it has passed it on.
        /// </summary>
        public int NotifyEvent(EventCode code, IntPtr param1, IntPtr param2)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: event {1}", Name, code));
            if (code == EventCode.StreamControlStopped && param1 != IntPtr.Zero)
                Marshal.Release(param1);
            return COMHelper.NOERROR;
        }

        /// <summary>Connects the pin again with the given type (the filter must be stopped).</summary>
        public int ReconnectPin(SourceStream pin, AMMediaType media_type)
        {
            if (IsActive)
                return COMHelper.VFW_E_WRONG_STATE;
            return pin.Reconnect(media_type);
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
        /// <summary>The pin's preferred type.</summary>
        protected AMMediaType m_mt = new AMMediaType();
        public string Name { get; private set; }
        public BaseSourceFilter Filter { get { return m_Filter; } }
        public bool IsConnected { get { return f_receiver != null; } }
        /// <summary>The pin this one is connected to.</summary>
        public IPin Connected { get { return f_receiver as IPin; } }
        public IMemAllocatorImpl Allocator { get { return f_allocator; } }
        public AMMediaType CurrentMediaType { get; private set; } = new AMMediaType();

        protected SourceStream(string name, BaseSourceFilter filter)
        {
            Name = name;
            m_Filter = filter;
        }

        // A pin gives its types through one of the two GetMediaType forms: the one it overrides.
        public virtual int GetMediaType(ref AMMediaType media_type)
        {
            return GetMediaType(0, ref media_type);
        }

        public virtual int GetMediaType(int position, ref AMMediaType media_type)
        {
            if (position < 0)
                return COMHelper.E_INVALIDARG;
            return position == 0 ? GetMediaType(ref media_type) : COMHelper.VFW_S_NO_MORE_ITEMS;
        }

        public virtual int CheckMediaType(AMMediaType media_type)
        {
            return media_type == null ? COMHelper.E_POINTER : COMHelper.NOERROR;
        }

        /// <summary>Takes a copy of the type as the connection's.</summary>
        public virtual int SetMediaType(AMMediaType media_type)
        {
            if (media_type == null)
                return COMHelper.E_POINTER;
            CurrentMediaType = new AMMediaType(media_type);
            return COMHelper.NOERROR;
        }

        public abstract int DecideBufferSize(ref IMemAllocatorImpl allocator, ref AllocatorProperties properties);
        public abstract int FillBuffer(ref IMediaSampleImpl sample);
        protected virtual int OnThreadCreate() { return COMHelper.NOERROR; }
        protected virtual int OnThreadDestroy() { return COMHelper.NOERROR; }

        /// <summary>The pin checks and takes the type, then delivers to the receiver.</summary>
        internal int Connect(ISampleReceiver receiver, AMMediaType media_type)
        {
            int hr = CheckMediaType(media_type);
            if (hr != COMHelper.NOERROR)
                return hr < 0 ? hr : COMHelper.VFW_E_TYPE_NOT_ACCEPTED;
            hr = SetMediaType(media_type);
            if (hr < 0)
                return hr;
            f_receiver = receiver;
            return COMHelper.NOERROR;
        }

        internal int Reconnect(AMMediaType media_type)
        {
            var receiver = f_receiver;
            if (receiver == null)
                return COMHelper.VFW_E_NOT_CONNECTED;
            int hr = Connected != null ? Connected.QueryAccept(media_type) : COMHelper.NOERROR;
            if (hr != COMHelper.NOERROR)
                return COMHelper.VFW_E_TYPE_NOT_ACCEPTED;
            hr = Connect(receiver, media_type);
            if (hr == COMHelper.NOERROR && receiver is RendererInputPin)
                ((RendererInputPin)receiver).CurrentMediaType = new AMMediaType(media_type);
            return hr;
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

    /// <summary>An input pin as an output pin sees it: asked whether it would take a type.</summary>
    public interface IPin
    {
        int QueryAccept(AMMediaType media_type);
    }

    /// <summary>The input pin of a renderer: each sample goes to the filter's DoRenderSample.</summary>
    public sealed class RendererInputPin : ISampleReceiver, IPin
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

        public int QueryAccept(AMMediaType media_type)
        {
            return f_filter.CheckMediaType(media_type);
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
    public abstract class TransformFilter : IBaseFilter, ISampleReceiver, IPin
    {
        public AMMediaType InputType { get; internal set; }
        public ISampleReceiver Output { get; internal set; }

        public abstract int CheckInputType(AMMediaType media_type);
        public abstract AMMediaType GetOutputType(AMMediaType input_type);
        public abstract int Receive(IMediaSampleImpl sample);
        public abstract void EndOfStream();
        public virtual int Start() { return COMHelper.NOERROR; }
        public virtual void Stop() { }

        public int QueryAccept(AMMediaType media_type)
        {
            return CheckInputType(media_type);
        }
    }
}
