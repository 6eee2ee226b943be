/*
 * Holds the parameters of one media request (live, archive or snapshot) that a source works on.
 * These include position, speed, quality, export and test flags, two time deltas, the server time
 * zone, the output size and a native window handle. Outside subclasses, the protected constructor
 * means tasks come only from CreateLive, CreateArchive, CreateSnapshot or CreateCopy, and each
 * starts with status NotCompleted. Position and the two deltas are read and written under f_lock,
 * while the remaining properties are plain auto-properties with no locking.
 */
using PSDeviceIntrf;
using System;

namespace PSVideoIntrf
{
  public class PSMediaTask
  {
    /// <summary>
    /// Guards f_position, f_FragmentEndDelta and f_LiveToArchiveDelta; it is protected so
    /// subclasses can synchronize on the same object.
    /// </summary>
    protected object f_lock = new object();

    DateTime f_position;

    TimeSpan f_FragmentEndDelta;

    TimeSpan f_LiveToArchiveDelta;

    public IPSMediaSource Source { get; set; }

    public PSMediaTaskType Type { get; set; }

    public PSMediaTaskStatus Status { get; set; }

    public DateTime Position
    {
      get
      {
        lock (f_lock)
          return f_position;
      }
      set
      {
        lock (f_lock)
          f_position = value;
      }
    }

    public float Speed { get; set; }

    public bool UseLowQuality { get; set; }

    public bool IsExportMode { get; set; }

    public bool IsTestMode { get; set; }

    public TimeSpan FragmentEndDelta
    {
      get
      {
        lock (f_lock)
          return f_FragmentEndDelta;
      }
      set
      {
        lock (f_lock)
          f_FragmentEndDelta = value;
      }
    }

    public TimeSpan LiveToArchiveDelta
    {
      get
      {
        lock (f_lock)
          return f_LiveToArchiveDelta;
      }
      set
      {
        lock (f_lock)
          f_LiveToArchiveDelta = value;
      }
    }

    public TimeSpan ServerTimeZone { get; set; }

    public bool IsFromLive { get; private set; }

    /// <summary>
    /// Width and Height default to 640x480, and none of the factories or CreateCopy set them.
    /// </summary>
    public int Width { get; set; } = 640;

    public int Height { get; set; } = 480;

    /// <summary>
    /// Native window that drivers rendering by themselves draw the video into.
    /// </summary>
    public IntPtr CurrentPlayHandle { get; set; }

    protected PSMediaTask(PSMediaTaskType type, IPSMediaSource source)
    {
      Status = PSMediaTaskStatus.NotCompleted;
      Type = type;
      Source = source;
    }

    /// <summary>
    /// Builds a task of the same type bound to another source, reading this task's values under
    /// f_lock so the position and deltas form one consistent snapshot. Monitor locks are reentrant,
    /// so the nested property getters that take f_lock again do not deadlock. Status is reset to
    /// NotCompleted. Width, Height, IsTestMode, IsFromLive and CurrentPlayHandle are not carried
    /// over, so the copy falls back to 640x480, false, false and zero.
    /// </summary>
    public virtual PSMediaTask CreateCopy(IPSMediaSource source)
    {
      lock (f_lock)
      {
        return new PSMediaTask(Type, source)
        {
          Speed = Speed,
          Position = f_position,
          Status = PSMediaTaskStatus.NotCompleted,
          UseLowQuality = UseLowQuality,
          IsExportMode = IsExportMode,
          FragmentEndDelta = FragmentEndDelta,
          LiveToArchiveDelta = LiveToArchiveDelta,
          ServerTimeZone = ServerTimeZone
        };
      }
    }

    /// <summary>
    /// A live task uses DateTime.MaxValue as its position, and its Speed stays 0 because the
    /// initializer never sets it.
    /// </summary>
    public static PSMediaTask CreateLive(IPSMediaSource source, bool use_low_quality = false, bool is_test_mode = false)
    {
      return new PSMediaTask(PSMediaTaskType.Live, source)
      {
        Position = DateTime.MaxValue,
        UseLowQuality = use_low_quality,
        IsTestMode = is_test_mode
      };
    }

    /// <summary>
    /// Example: CreateArchive(src, t) yields speed 1, no low quality, no export, IsFromLive false,
    /// a zero time zone and zero deltas.
    /// </summary>
    public static PSMediaTask CreateArchive(IPSMediaSource source, DateTime position, float speed = 1, bool use_low_quality = false, bool is_export_mode = false,
      bool is_from_live = false, TimeSpan time_zone = default(TimeSpan))
    {
      return new PSMediaTask(PSMediaTaskType.Archive, source)
      {
        Position = position,
        UseLowQuality = use_low_quality,
        IsExportMode = is_export_mode,
        Speed = speed,
        IsFromLive = is_from_live,
        ServerTimeZone = time_zone
      };
    }

    /// <summary>
    /// Built like an archive task except that it has no export flag and is typed Snapshot.
    /// </summary>
    public static PSMediaTask CreateSnapshot(IPSMediaSource source, DateTime position, float speed = 1, bool use_low_quality = false, bool is_from_live = false, TimeSpan time_zone = default(TimeSpan))
    {
      return new PSMediaTask(PSMediaTaskType.Snapshot, source) 
      {
        Position = position,
        UseLowQuality = use_low_quality,
        IsFromLive = is_from_live,
        Speed = speed,
        ServerTimeZone = time_zone
      };
    }
  }
}
