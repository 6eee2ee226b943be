using System;
using System.Threading;

using PSBase;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the server's jobs: a named task the job dispatcher runs when its Sheduler says so
	/// (or at the server's start, with PSJ_STARTED).
	/// </summary>
	public abstract class PSJob : PSObject, IPSJob
	{
		/// <summary>
		/// sheduler may be null for a job that is not run by time (PSJ_STARTED).
		/// </summary>
		protected PSJob(string name, IPSSheduler sheduler, PSJobFlags flags)
			: base(name)
		{
			Sheduler = sheduler;
			Flags = flags;
			RestartTimeSpan = PSAlarmSheduler.CHECK_PERIOD;
			TimeOut = Timeout.InfiniteTimeSpan;
		}

		public IPSSheduler Sheduler { get; private set; }

		public PSJobFlags Flags { get; private set; }

		/// <summary>
		/// The wait before a failed job runs again (with RestartOnFail).
		/// </summary>
		public TimeSpan RestartTimeSpan { get; protected set; }

		public TimeSpan TimeOut { get; protected set; }

		public abstract void Run();

		/// <summary>
		/// Asks a running job to end (with CanAbort); a job that can end early overrides it.
		/// </summary>
		public virtual void Abort()
		{
		}
	}
}
