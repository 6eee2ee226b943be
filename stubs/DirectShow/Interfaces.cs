// Stands in for the rest of DirectShowLib and the base-classes library that 013's push source names: HRESULT, DsLong,
// the stream-control, property-set, push-source and stream-config types. The interfaces are named by the pin as COM
// faces; nothing here calls through them, so they carry no members.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectShow
{
    /// <summary>A COM result code.</summary>
    public struct HRESULT
    {
        readonly int f_value;

        public HRESULT(int value)
        {
            f_value = value;
        }

        public bool Failed { get { return f_value < 0; } }
        public bool Succeeded { get { return f_value >= 0; } }

        public static explicit operator HRESULT(int value) { return new HRESULT(value); }
        public static explicit operator HRESULT(uint value) { return new HRESULT(unchecked((int)value)); }
        public static implicit operator int(HRESULT hr) { return hr.f_value; }

        public override string ToString()
        {
            return string.Format("0x{0:X8}", f_value);
        }
    }

    /// <summary>A reference time (100 ns units) that may be absent (null).</summary>
    public class DsLong
    {
        readonly long f_value;

        public DsLong(long value)
        {
            f_value = value;
        }

        public static explicit operator long(DsLong value) { return value.f_value; }
    }

    /// <summary>
    /// Only AvgTimePerFrame is kept in this stub, while DirectShowLib's VideoInfoHeader2 also
    /// carries the source and target rectangles, bit rates, flags, aspect ratio and the BmiHeader.
    /// </summary>
    public class VideoInfoHeader2
    {
        public long AvgTimePerFrame;
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("FB6C4281-0353-11D1-905F-0000C0CC16BA");
    }

    public static class PropSetID
    {
        public static readonly Guid Pin = new Guid("9B00F101-1567-11D1-B3F1-00AA003761C5");
    }

    /// <summary>
    /// Only the stream-control notice is defined in this stub, while DirectShowLib's EventCode
    /// names the other graph events too, with their DirectShow values.
    /// </summary>
    public enum EventCode
    {
        StreamControlStopped = 0x1A
    }

    /// <summary>
    /// Only None is defined in this stub, unlike DirectShowLib, whose enum names the actual analog
    /// video standards.
    /// </summary>
    public enum AnalogVideoStandard
    {
        None = 0
    }

    [Flags]
    public enum AMPushSourceFlags
    {
        None = 0
    }

    [Flags]
    public enum KSPropertySupport
    {
        Get = 1,
        Set = 2
    }

    [Flags]
    public enum AMFilterMiscFlags
    {
        IsRenderer = 1,
        IsSource = 2
    }

    [Flags]
    public enum AMStreamInfoFlags
    {
        StartDefined = 1,
        StopDefined = 2,
        Discarding = 4,
        SendExtra = 0x10
    }

    public class AMStreamInfo
    {
        public long tStart;
        public long tStop;
        public int dwStartCookie;
        public int dwStopCookie;
        public AMStreamInfoFlags dwFlags;
    }

    /// <summary>What sizes and frame intervals a capture pin offers.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class VideoStreamConfigCaps
    {
        public Guid guid;
        public AnalogVideoStandard VideoStandard;
        public Size InputSize;
        public Size MinCroppingSize;
        public Size MaxCroppingSize;
        public int CropGranularityX;
        public int CropGranularityY;
        public int CropAlignX;
        public int CropAlignY;
        public Size MinOutputSize;
        public Size MaxOutputSize;
        public int OutputGranularityX;
        public int OutputGranularityY;
        public int StretchTapsX;
        public int StretchTapsY;
        public int ShrinkTapsX;
        public int ShrinkTapsY;
        public long MinFrameInterval;
        public long MaxFrameInterval;
        public int MinBitsPerSecond;
        public int MaxBitsPerSecond;
    }

    public interface IAMFilterMiscFlags { }
    public interface IAMStreamControl { }
    public interface IKsPropertySet { }
    public interface IAMLatency { }
    public interface IAMPushSource : IAMLatency { }
    public interface IAMStreamConfig { }
    public interface IAMBufferNegotiation { }
}
