/*
 * Checks whether a job is due from given times; another interface exposes a settable clock.
 */
using System;

namespace PSServerIntrf
{
    public interface IPSSheduler
    {
        bool CheckInTime(DateTime dt, DateTime last_job_start, DateTime last_job_finished);                  
    }

    public interface IPSRealTimeSupport
    {
        bool IsRealTime { get; set; }
        DateTime Now { get; set; }
    }
}
