/*
 * Kinds of media task, matching the three PSMediaTask factory methods.
 */
namespace PSVideoIntrf
{
  public enum PSMediaTaskType
  {
    Live,
    Archive,
    Snapshot
  }
}
