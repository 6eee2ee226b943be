/*
 * Describes a single media frame. It carries a major type, a codec format, an I/P/B frame type,
 * width, height and stride, an optional position, a data buffer with header details, and the
 * source and task the frame belongs to. ReleaseData lets a consumer free the payload, and
 * SetProcessed sets the flag that IsProcessed reads back.
 */
using PS3Intrf;
using PSDeviceIntrf;
using System;

namespace PSVideoIntrf
{
  public enum PSFrameMajorType
  {
    Unknown,
    Video,
    Audio
  }

  public enum PSFrameFormat
  {
    Unknown,
    RGB32,
    MJPEG,
    H264,
    PCM,
    MP3,
    G711
  }

  public enum PSFrameType
  {
    Unknown,
    I,
    P,
    B
  }

  public interface IPSMediaFrame
  {
    IPSMediaFrameSource Source { get; }

    IPSMediaFrame SourceFrame { get; }

    PSMediaTask Task { get; }

    PSFrameMajorType MajorType { get; }

    PSFrameFormat Format { get; }

    PSFrameType Type { get; }

    bool NeedRotate { get; }

    DateTime? Position { get; }

    IPSBuffer Data { get; }

    int Width { get; }

    int Height { get; }

    int Stride { get; }

    bool IsHeadIncluded { get; }

    int HeadSize { get; }

    bool IsProcessed { get; }

    void ReleaseData();

    void SetProcessed();
  }
}
