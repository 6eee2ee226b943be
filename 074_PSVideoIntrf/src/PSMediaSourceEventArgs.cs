/*
 * Base event data shared by the media event args, holding the related source and task. Neither
 * value is checked, so either may be null.
 */
using System;
using System.Threading.Tasks;

namespace PSVideoIntrf
{
  public class PSMediaSourceEventArgs: EventArgs
  {
    public IPSMediaSource Source { get; private set; }

    public PSMediaTask Task { get; private set; }

    public PSMediaSourceEventArgs(IPSMediaSource source, PSMediaTask task)
    {
      Source = source;
      Task = task;	  
    }
  }
}
