// Stands in for the DirectShow runtime (quartz: the filter graph, the capture graph builder, the media types, the
// CLSID registry of filters) and for DirectShowLib's DsError: just what the parts call, running managed filters.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShow.BaseClasses;

namespace DirectShow
{
    /// <summary>
    /// This interface declares no members here, while DirectShow's IBaseFilter carries the methods
    /// for pins, filter info and joining a graph, plus those it inherits from IMediaFilter.
    /// </summary>
    public interface IBaseFilter
    {
    }

    public interface IMediaFilter
    {
        int SetSyncSource(IntPtr clock);
    }

    public interface IMediaControl
    {
        int Run();
        int Stop();
    }

    public interface IFilterGraph
    {
        int AddFilter(IBaseFilter filter, string name);
        int RemoveFilter(IBaseFilter filter);
    }

    public interface IGraphBuilder : IFilterGraph
    {
    }

    public interface IFilterGraph2 : IGraphBuilder
    {
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder graph);
        int RenderStream(Guid? category, Guid? type, object source, IBaseFilter compressor, IBaseFilter renderer);
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
    }

    public static class MediaSubType
    {
        public static readonly Guid H264 = new Guid("34363248-0000-0010-8000-00AA00389B71");
        public static readonly Guid MJPG = new Guid("47504A4D-0000-0010-8000-00AA00389B71");
        public static readonly Guid RGB32 = new Guid("E436EB7E-524F-11CE-9F53-0020AF0BA770");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DsRect
    {
        public int left, top, right, bottom;
    }

    public class VideoInfoHeader
    {
        public DsRect SrcRect;
        public DsRect TargetRect;
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader = new BitmapInfoHeader();
    }

    /// <summary>A media type; its format block is kept as the VideoInfoHeader it was set from.</summary>
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public bool fixedSizeSamples;
        public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr formatPtr;
        public int formatSize;
        internal VideoInfoHeader format;

        public AMMediaType()
        {
        }

        public AMMediaType(AMMediaType type)
        {
            Set(type);
        }

        /// <summary>Takes the other type's fields and format (a copy of the type).</summary>
        public void Set(AMMediaType type)
        {
            majorType = type.majorType;
            subType = type.subType;
            fixedSizeSamples = type.fixedSizeSamples;
            temporalCompression = type.temporalCompression;
            sampleSize = type.sampleSize;
            formatType = type.formatType;
            formatPtr = type.formatPtr;
            formatSize = type.formatSize;
            format = type.format;
        }

        /// <summary>Frees the format block.</summary>
        public void Free()
        {
            format = null;
            formatPtr = IntPtr.Zero;
            formatSize = 0;
        }

        public bool IsValid()
        {
            return majorType != Guid.Empty && formatType != Guid.Empty;
        }

        public static void SetFormat(ref AMMediaType type, ref VideoInfoHeader format)
        {
            type.format = format;
            type.formatSize = Marshal.SizeOf(typeof(BitmapInfoHeader)) + 48;
            // Nothing is allocated here: formatPtr gets a non-null value that points at no memory,
            // and the header is kept as the managed format object. In DirectShow, a media type's
            // pbFormat holds the VIDEOINFOHEADER bytes themselves.
            type.formatPtr = new IntPtr(1);
        }

        public static explicit operator BitmapInfoHeader(AMMediaType type)
        {
            return type?.format?.BmiHeader;
        }

        public static explicit operator VideoInfoHeader(AMMediaType type)
        {
            return type?.format;
        }

        /// <summary>Types here carry their format as a VideoInfoHeader (SetFormat), never as a VideoInfoHeader2.</summary>
        public static explicit operator VideoInfoHeader2(AMMediaType type)
        {
            return null;
        }
    }

    /// <summary>Filters made by CLSID, as COM creates them on Windows: each stand-in filter registers its class here.</summary>
    public static class DsFilters
    {
        static readonly Dictionary<Guid, Func<IBaseFilter>> f_classes = new Dictionary<Guid, Func<IBaseFilter>>
        {
            { FfmpegVideoDecoder.CLSID, () => new FfmpegVideoDecoder() }
        };

        /// <summary>COMException REGDB_E_CLASSNOTREG for a class nobody registered.</summary>
        public static IBaseFilter Create(Guid clsid)
        {
            lock (f_classes)
            {
                if (!f_classes.TryGetValue(clsid, out Func<IBaseFilter> factory))
                    throw new COMException("Class not registered " + clsid.ToString("B"), unchecked((int)0x80040154));
                return factory();
            }
        }
    }

    /// <summary>
    /// A graph of one source, an optional transform and one renderer. Run starts the renderer and the transform, then the
    /// source's stream thread; Stop ends them in the opposite order.
    /// </summary>
    public class FilterGraph : IFilterGraph2, IMediaControl, IMediaFilter
    {
        readonly List<IBaseFilter> f_filters = new List<IBaseFilter>();

        public int AddFilter(IBaseFilter filter, string name)
        {
            // The name is ignored here, while the DirectShow graph keeps it as the filter's name
            // within the graph.
            if (filter == null)
                return COMHelper.E_POINTER;
            lock (f_filters)
                f_filters.Add(filter);
            return COMHelper.NOERROR;
        }

        public int RemoveFilter(IBaseFilter filter)
        {
            lock (f_filters)
                return f_filters.Remove(filter) ? COMHelper.NOERROR : COMHelper.E_FAIL;
        }

        /// <summary>
        /// The clock is ignored here and no filter is given one, while the DirectShow graph hands
        /// its reference clock to every filter.
        /// </summary>
        public int SetSyncSource(IntPtr clock)
        {
            return COMHelper.NOERROR;
        }

        IEnumerable<T> Filters<T>()
        {
            lock (f_filters)
                return f_filters.FindAll(i => i is T).ConvertAll(i => (T)(object)i);
        }

        public int Run()
        {
            foreach (var renderer in Filters<BaseRendererFilter>())
            {
                int hr = renderer.StartStreaming();
                if (hr < 0) return hr;
            }
            foreach (var transform in Filters<TransformFilter>())
            {
                int hr = transform.Start();
                if (hr < 0) return hr;
            }
            foreach (var source in Filters<BaseSourceFilter>())
            {
                int hr = source.Run();
                if (hr < 0) return hr;
            }
            return COMHelper.NOERROR;
        }

        public int Stop()
        {
            foreach (var source in Filters<BaseSourceFilter>())
                source.Stop();
            foreach (var transform in Filters<TransformFilter>())
                transform.Stop();
            foreach (var renderer in Filters<BaseRendererFilter>())
                renderer.StopStreaming();
            return COMHelper.NOERROR;
        }
    }

    /// <summary>Connects source → transform → renderer, agreeing each connection's media type.</summary>
    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        IGraphBuilder f_graph;

        public int SetFiltergraph(IGraphBuilder graph)
        {
            f_graph = graph;
            return COMHelper.NOERROR;
        }

        public int RenderStream(Guid? category, Guid? type, object source, IBaseFilter compressor, IBaseFilter renderer)
        {
            // Here category and type are ignored, and only the source's first pin and its first
            // media type are tried. The DirectShow capture graph builder finds the pin by category
            // and type and can add intermediate filters to complete the connection.
            var source_filter = source as BaseSourceFilter;
            var renderer_filter = renderer as BaseRendererFilter;
            var transform = compressor as TransformFilter;
            if (f_graph == null || source_filter == null || renderer_filter == null || (compressor != null && transform == null))
                return COMHelper.E_INVALIDARG;

            SourceStream output = source_filter.Pins[0];
            var media_type = new AMMediaType();
            int hr = output.GetMediaType(0, ref media_type);
            if (hr != COMHelper.NOERROR)
                return COMHelper.VFW_E_NO_ACCEPTABLE_TYPES;
            if (transform != null)
            {
                hr = transform.CheckInputType(media_type);
                if (hr != COMHelper.NOERROR)
                    return hr;
                transform.InputType = media_type;
                media_type = transform.GetOutputType(media_type);
            }
            hr = renderer_filter.CheckMediaType(media_type);
            if (hr != COMHelper.NOERROR)
                return hr;

            hr = output.Connect(transform != null ? (ISampleReceiver)transform : renderer_filter.InputPin, transform != null ? transform.InputType : media_type);
            if (hr != COMHelper.NOERROR)
                return hr;
            renderer_filter.InputPin.CurrentMediaType = media_type;
            if (transform != null)
                transform.Output = renderer_filter.InputPin;
            return COMHelper.NOERROR;
        }
    }
}

namespace DirectShowLib
{
    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
        }
    }
}

namespace Sonic
{
    /// <summary>Namespace of the base-classes library's helpers; the parts name it in a using only.</summary>
    internal static class SonicNamespace
    {
    }
}
