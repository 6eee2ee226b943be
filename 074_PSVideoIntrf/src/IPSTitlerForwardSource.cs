/*
 * Titler source that can also return events for a given position through NextEvents.
 */
using PS3Intrf;
using System;

namespace PSVideoIntrf
{
  public interface IPSTitlerForwardSource : IPSTitlerSource
  {
    IPSDBEvent[] NextEvents(DateTime position);
  }
}
