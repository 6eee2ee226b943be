/*
 * Wraps one received HTTP packet as a media frame, choosing its kind and format from the
 * Content-Type header and its timestamp from a header value shifted by the task's server time
 * zone. The constructor increments the source's shared unprocessed-frame counter and SetProcessed
 * decrements it once, so the counter tracks frames built but not yet processed. ReleaseData frees
 * the packet buffer at most once.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using MHttp;
using PS3Intrf;
using PSVideoIntrf;

namespace PSNVDMacroscop {
  internal sealed class MCFrame: IPSMediaFrame {
    /// <summary>
    /// Set to 1 only by the first SetProcessed call; the compare-exchange keeps concurrent callers
    /// from decrementing the source counter twice.
    /// </summary>
    int f_processed;
    /// <summary>
    /// Guards ReleaseData the same way, so the buffer is released once.
    /// </summary>
    int f_released;

    [DllImport("kernel32.dll")]
    static extern void CopyMemory(IntPtr dest, IntPtr src, int count);

    public MCSource Source { get; private set; }
    public IPSMediaFrame SourceFrame { get { return null; } }
    public PSMediaTask Task { get; private set; }

    public DateTime Date { get; private set; }
    public IPSManagedBuffer Data { get; private set; }

    public int Width { get { return 0; } }
    public int Height { get { return 0; } }
    public int Stride { get { return 0; } }

    public PSFrameMajorType MajorType { get; private set; }
    public PSFrameFormat Format { get; private set; }
    public PSFrameType Type { get; private set; }

    public bool NeedRotate { get { return false; } }

    public MCFrame(MCSource source, PSMediaTask task, MHttpPacket packet) {
      Source = source;
      Task = task;

      string bintime = packet.Header["BinaryTimestamp"];

      // The header must hold a decimal Int64 in DateTime.ToBinary form; a missing or non-numeric
      // value makes parsing throw before the counter is touched.
      DateTime time = DateTime.FromBinary(Int64.Parse(bintime));
      // The offset is added as a span, e.g. 12:00 plus a 3-hour ServerTimeZone gives 15:00.
      Date = time.Add(task.ServerTimeZone);

      // These are substring tests checked in order, and the first match wins. A type matching none
      // of them throws.
      if (packet.Header.ContentType.Contains("image/jpeg")) {
        MajorType = PSFrameMajorType.Video;
        Format = PSFrameFormat.MJPEG;
        Type = PSFrameType.Unknown;
      }
      else if (packet.Header.ContentType.Contains("h264")) {
        MajorType = PSFrameMajorType.Video;
        Format = PSFrameFormat.H264;

        if (packet.Header.ContentType.Contains("I-frame")) {
          Type = PSFrameType.I;
        }
        else if (packet.Header.ContentType.Contains("P-frame")) {
          Type = PSFrameType.P;
        }
        else if (packet.Header.ContentType.Contains("B-frame")) {
          Type = PSFrameType.B;
        }
        else {
          Type = PSFrameType.Unknown;
        }
      }
      else if (packet.Header.ContentType.Contains("audio")) {
        MajorType = PSFrameMajorType.Audio;
        
        if (packet.Header.ContentType.Contains("PCMU")) {
          Format = PSFrameFormat.G711;
        }
        else {
          Format = PSFrameFormat.Unknown;
        }

        Type = PSFrameType.Unknown;
      }
      else {
        throw new Exception("MCFrame: Невозможно определить тип кадра.");
      }

      Data = packet.Data;
      // The increment comes last, so a constructor that throws leaves the source counter
      // unchanged.
      Interlocked.Increment(ref Source.f_unprocessed_frames);
    }

    IPSMediaFrameSource IPSMediaFrame.Source { get { return Source; } }
    DateTime? IPSMediaFrame.Position { get { return Date; } }
    IPSBuffer IPSMediaFrame.Data { get { return Data; } }

    public bool IsHeadIncluded { get { return false; } }
    public int HeadSize { get { return 0; } }
    public bool IsProcessed { get { return f_processed != 0; } }

    public void ReleaseData() {
      if (Interlocked.CompareExchange(ref f_released, 1, 0) == 0) {
        ((IPSBuffer)Data).Release();
        // After release, Data reads as null.
        Data = null;
      }
    }

    public void SetProcessed() {
      if (Interlocked.CompareExchange(ref f_processed, 1, 0) == 0) {
        Interlocked.Decrement(ref Source.f_unprocessed_frames);
      }
    }
  }
}
