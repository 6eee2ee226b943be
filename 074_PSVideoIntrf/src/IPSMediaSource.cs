/*
 * Defines a media source that moves between the Error, Disconnected, Connecting and Connected
 * states and reports changes through StateChanged. It accepts work through SendTask and can be
 * disconnected.
 */
using System;

namespace PSVideoIntrf
{
  public enum PSMediaSourceState
  {
    Error,
    Disconnected,
    Connecting,
    Connected
  }

  public delegate void PSMediaSourceStateChangedHandler(object sender, PSMediaSourceStateChangedArgs args);

  public interface IPSMediaSource
  {
    IPSMediaChannel Channel { get; }

    PSMediaSourceState State { get; }

    object Lock { get; }

    Exception Error { get; }

    event PSMediaSourceStateChangedHandler StateChanged;

    void SendTask(PSMediaTask task);
    void Disconnect();
  }
}
