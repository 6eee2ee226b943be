/*
 * Lifecycle states of a media task; the constructor starts every task at NotCompleted.
 */
namespace PSVideoIntrf
{
  public enum PSMediaTaskStatus
  {
    NotCompleted,
    InProgress,
    Completed,
    Error
  }
}
