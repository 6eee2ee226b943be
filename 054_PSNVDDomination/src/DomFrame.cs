/*
 * Wraps one H.264 buffer produced by DomSource as a media frame, together with the task it belongs
 * to. Each frame adds itself to the source's unprocessed-frame counter when built, and takes
 * itself out once, on the first SetProcessed call. ReleaseData likewise releases the buffer only
 * on its first call and clears Data afterwards. Position is read from the shared task at the time
 * of the call, and DomSource updates that task before it builds each frame.
 */
using PS3Intrf;
using PSVideoIntrf;
using System;
using System.Threading;

namespace PSNVDDomination
{
  public sealed class DomFrame : IPSMediaFrame
  {
    public DomSource Source { get; private set; }

    public IPSMediaFrame SourceFrame { get { return null; } }

    public PSVideoIntrf.PSMediaTask Task { get; private set; }

    public PS3Intrf.IPSManagedBuffer Data { get; private set; }

    /// <summary>
    /// Width and Height are not set here and stay 0 unless a consumer assigns them.
    /// </summary>
    public int Width { get; set; }
    public int Height { get; set; }
    public int Stride { get { return 0; } }

    public PSVideoIntrf.PSFrameMajorType MajorType { get; private set; }
    public PSVideoIntrf.PSFrameFormat Format { get { return PSVideoIntrf.PSFrameFormat.H264; } }
    public PSVideoIntrf.PSFrameType Type { get; private set; }

    public bool NeedRotate { get { return false; } }

    public DomFrame(DomSource source, PSVideoIntrf.PSMediaTask task, PS3Intrf.IPSManagedBuffer data)
    {
      this.Source = source;
      this.Task = task;
      this.MajorType = PSVideoIntrf.PSFrameMajorType.Video;
      this.Type = PSVideoIntrf.PSFrameType.Unknown;
      this.Data = data;
      System.Threading.Interlocked.Increment(ref Source.f_unprocessed_frames);
    }

    #region IPSMediaFrame Members

    PSVideoIntrf.IPSMediaFrameSource IPSMediaFrame.Source
    {
      get { return this.Source; }
    }

    PS3Intrf.IPSBuffer IPSMediaFrame.Data
    {
      get { return this.Data; }
    }

    public int HeadSize
    {
      get { return 0; }
    }

    public bool IsHeadIncluded
    {
      get { return false; }
    }

    public bool IsProcessed
    {
      get { return this.f_processed > 0; }
    }

    public DateTime? Position
    {
      get { return this.Task.Position; }
    }

    /// <summary>
    /// Each flag moves from 0 to 1 once through Interlocked.CompareExchange, so repeated or
    /// concurrent calls act only the first time.
    /// </summary>
    int f_processed, f_released;

    public void ReleaseData()
    {
      if (Interlocked.CompareExchange(ref this.f_released, 1, 0) == 0)
      {
        Data.Release();
        Data = null;
      }
    }

    public void SetProcessed()
    {
      if (Interlocked.CompareExchange(ref this.f_processed, 1, 0) == 0)
        Interlocked.Decrement(ref Source.f_unprocessed_frames);
    }

    #endregion

  }
}
