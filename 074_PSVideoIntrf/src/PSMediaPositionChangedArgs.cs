/*
 * Event data that adds a DateTime position to the source and task held by the base args.
 */
using System;

namespace PSVideoIntrf
{
  public class PSMediaPositionChangedArgs: PSMediaSourceEventArgs
  {
    public DateTime Position { get; private set; }

    public PSMediaPositionChangedArgs(IPSMediaSource source, PSMediaTask task, DateTime position)
      : base(source, task)
    {
      Position = position;	 
    }
  }
}
