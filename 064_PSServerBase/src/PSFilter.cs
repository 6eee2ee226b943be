using System;
using System.Threading;

using PSBase;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of every filter of the graph. Start, AskStop and Stop change the state under the writer
	/// lock; data is pushed under the reader lock, so a state change waits for the data in work.
	/// A filter starts the filters after it (its children) before itself and stops them after
	/// itself; starting a running filter does nothing, so a chain can be shared by many sources.
	/// </summary>
	public abstract class PSFilter : PSObject, IPSFilter
	{
		#region Reader lock holder

		private sealed class ReaderLockHolder : IDisposable
		{
			private ReaderWriterLock f_lock;

			public ReaderLockHolder(ReaderWriterLock state_lock)
			{
				state_lock.AcquireReaderLock(Consts.DefaultReaderTimeOut);
				f_lock = state_lock;
			}

			public void Dispose()
			{
				if (f_lock == null)
					return;
				f_lock.ReleaseReaderLock();
				f_lock = null;
			}
		}

		#endregion
		#region Fields

		/// <summary>
		/// Writer: state changes. Reader: work that must not overlap a state change.
		/// </summary>
		protected readonly ReaderWriterLock f_state_lock;
		/// <summary>
		/// Keeps Start, AskStop and Stop of this filter one at a time.
		/// </summary>
		private readonly object f_control_lock;
		private volatile PSFilterState f_state;

		#endregion
		#region Constructor

		protected PSFilter(string name)
			: base(name)
		{
			f_state_lock = new ReaderWriterLock();
			f_control_lock = new object();
			f_state = PSFilterState.Stopped;
		}

		#endregion
		#region IPSFilter

		public abstract PSFilterDirection Direction { get; }

		public PSFilterState State
		{
			get { return f_state; }
		}

		public void Start()
		{
			lock (f_control_lock)
			{
				if (f_state == PSFilterState.Running || f_state == PSFilterState.Stopping)
					return;

				StartChildren();

				f_state_lock.AcquireWriterLock(Consts.DefaultWriterTimeOut);
				try
				{
					FilterStart();
					f_state = PSFilterState.Running;
				}
				catch
				{
					f_state = PSFilterState.Error;
					throw;
				}
				finally
				{
					f_state_lock.ReleaseWriterLock();
				}
				Log("Запущен.");
			}
		}

		/// <summary>
		/// Running becomes Stopping once the data in work is through; then the filter and its children
		/// are asked to stop.
		/// </summary>
		public void AskStop()
		{
			lock (f_control_lock)
			{
				if (f_state != PSFilterState.Running)
					return;

				SetState(PSFilterState.Stopping);
				FilterAskStop();
				AskStopChildren();
			}
		}

		public void Stop()
		{
			lock (f_control_lock)
			{
				if (f_state == PSFilterState.Stopped)
					return;

				AskStop();
				try
				{
					// A filter that failed to start has nothing of its own to stop.
					if (f_state == PSFilterState.Stopping)
						FilterStop();
				}
				finally
				{
					SetState(PSFilterState.Stopped);
					Log("Остановлен.");
					StopChildren();
				}
			}
		}

		#endregion
		#region Connection

		/// <summary>
		/// Joins the filters into a chain in the given order: each one becomes the Destination of the
		/// one before it.
		/// </summary>
		public static void Connect(params IPSFilter[] filters)
		{
			if (filters == null)
				throw new ArgumentNullException("filters");

			for (int i = 0; i + 1 < filters.Length; i++)
				((IPSSourceFilter)filters[i]).Destination = (IPSDestinationFilter)filters[i + 1];
		}

		#endregion
		#region Inner interface

		/// <summary>
		/// Holds the reader lock until disposed; use it with "using".
		/// </summary>
		protected IDisposable GetReaderStateLock()
		{
			return new ReaderLockHolder(f_state_lock);
		}

		private void SetState(PSFilterState state)
		{
			f_state_lock.AcquireWriterLock(Consts.DefaultWriterTimeOut);
			try
			{
				f_state = state;
			}
			finally
			{
				f_state_lock.ReleaseWriterLock();
			}
		}

		protected abstract void FilterStart();
		protected abstract void FilterAskStop();
		protected abstract void FilterStop();

		protected abstract void StartChildren();
		protected abstract void AskStopChildren();
		protected abstract void StopChildren();

		#endregion
	}
}
