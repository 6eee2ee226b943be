/*
 * Exposes a fixed Guid, parsed once at type initialization, as PSVideoType.ID.
 */
using System;

namespace PSVideoIntrf
{
  public static class PSVideoType
  {
    public static readonly Guid ID = Guid.Parse("A78AD6C6-B562-4E21-BEC7-45D18AEF0899");
  }
}
