/*
 * Wraps a byte array as event data, fixed at construction.
 */
using System;

namespace RALSAVIK
{
    public class IPCUserDataEventArgs : EventArgs
    {
        public byte[] Data { get; private set; }

        public IPCUserDataEventArgs(byte[] data)
        {
            // Keeps the caller's array without copying.
            Data = data;
        }
    }
}
