/*
 * Event data for StateChanged that records the state a source left and the state it entered, along
 * with its source and task. The constructor does not check that the two states differ.
 */
namespace PSVideoIntrf
{
  public class PSMediaSourceStateChangedArgs: PSMediaSourceEventArgs
  {
    public PSMediaSourceState OldState { get; private set; }

    public PSMediaSourceState NewState { get; private set; }

    public PSMediaSourceStateChangedArgs(IPSMediaSource source, PSMediaTask task, PSMediaSourceState old_state, PSMediaSourceState new_state)
      : base(source, task)
    {
      OldState = old_state;
      NewState = new_state;
    }
  }
}
