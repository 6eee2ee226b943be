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
        /// <summary>
        /// Run does not return while the server works (a host or a listener).
        /// </summary>
        PSJ_NOEXIT        = 0x0008,
        /// <summary>
        /// Run once when the server starts, without a Sheduler.
        /// </summary>
        PSJ_STARTED       = 0x0010,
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
