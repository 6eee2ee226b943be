/*
 * Describes a filter's direction and lifecycle state, with calls to start it and to stop it either
 * by request or directly.
 */
using PS3Intrf;
using System;

namespace PSServerIntrf
{
    public enum PSFilterState
    {
        Stopped  ,
        Stopping ,
        Running  ,
        Error    
    }

    [Flags]
    public enum PSFilterDirection : ushort
    {
        Source = 0x0001,
        Destination = 0x0002,
        /// <summary>
        /// Transform sets both bits, so a flag test for Source or for Destination is true for it.
        /// </summary>
        Transform = Source | Destination,
    }

    public interface IPSFilter : IPSObject
    {
        #region Properties

        PSFilterDirection Direction { get; }
        PSFilterState State { get; }

        #endregion



        #region Method

        void Start     ();
        void AskStop();
        void Stop   ();

        #endregion
    }
}
