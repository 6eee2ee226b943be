/*
 * A source with a current position, a read-only list of cashes and an IsActive flag, started at a
 * chosen position and stopped.
 */
using PS3Intrf;
using System;
using System.Collections.Generic;

namespace PSVideoIntrf
{
  public interface IPSTitlerSource
  {
    DateTime Position { get; }

    IReadOnlyList<IPSDBCash> Cashes { get; }

    bool IsActive { get; }

    void Start(DateTime position);
    void Stop();
  }
}
