using PS3Intrf;
using System;

namespace PSServerIntrf
{
    /// <summary>
    /// Flags combine, e.g. CanAbort | RestartOnFail = 0x0005.
    /// </summary>
    [Flags]
    public enum PSJobFlags : ushort
    {
        None              = 0x0000,
        CanAbort          = 0x0001,
        CanAbortThread    = 0x0002,
        /// <summary>
        /// RestartTimeSpan sets the wait before a failed job is run again.
        /// </summary>
        RestartOnFail     = 0x0004,
    }

    public interface IPSJob : IPSObject
    {
        #region Properties

        IPSSheduler Sheduler       { get; }
        PSJobFlags  Flags          { get; }
        TimeSpan    RestartTimeSpan{ get; }
        TimeSpan    TimeOut        { get; }

        #endregion


        #region Interface

        void Run();
        void Abort();

        #endregion
    }
}
