/*
 * Extends a media frame with a bitmap header, a raw buffer pointer, and a pair of Lock and Unlock
 * calls.
 */
using DirectShow;
using PS3Intrf;
using System;

namespace PSVideoIntrf
{
  public interface IPSBufferFrame: IPSMediaFrame
  {
    BitmapInfoHeader Header { get; }

    IntPtr Buffer { get; }

    bool Lock();

    void Unlock();
  }
}
