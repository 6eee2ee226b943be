using System;
using System.Collections.Generic;
using System.Threading;
using PSBase;
using PSSDB;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// The run of a stream scenario on one cash. Run is a sequential routine that takes the
	/// transactions of its cash one by one with Wait(); it is called again and again on the same
	/// object, so its fields keep their state between runs. The context runs Run on a thread of its
	/// own; the scenario hands it each transaction and waits until the context asks for the next
	/// one, so the transactions of a cash are taken in order and a violation returned by Run comes
	/// back with the transaction that produced it.
	/// </summary>
	public abstract class PSSCNStreamContext
	{
		#region Abandon of a run

		/// <summary>
		/// Thrown by a conditional Wait whose condition failed: the run starts again with the
		/// transaction that broke it.
		/// </summary>
		private sealed class RunAbandonedException : Exception
		{
		}

		#endregion
		#region Fields

		/// <summary>
		/// How long Finish waits for a run busy outside Wait before it aborts it.
		/// </summary>
		private const int STOP_TIMEOUT_MS = 10000;

		private readonly object f_sync = new object();
		private Thread f_thread;
		/// <summary>
		/// The transaction handed over and not yet taken by Wait.
		/// </summary>
		private PSDBTransaction f_next;
		/// <summary>
		/// The context is blocked until a transaction comes (or it has ended).
		/// </summary>
		private bool f_waiting;
		private bool f_stopping;
		private bool f_ended;
		/// <summary>
		/// Transactions taken by the current call of Run.
		/// </summary>
		private int f_taken;
		private readonly List<PSDBViolation> f_found = new List<PSDBViolation>();
		private IPSViolationSender f_sender;

		#endregion
		#region Constructor

		protected PSSCNStreamContext(PSSCNStream owner, PSDBCash cash)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");

			Owner = owner;
			Cash = cash;
		}

		#endregion
		#region Properties

		public PSSCNStream Owner { get; private set; }

		public PSDBCash Cash { get; private set; }

		/// <summary>
		/// The last transaction taken by Wait.
		/// </summary>
		public PSDBTransaction Transaction { get; private set; }

		/// <summary>
		/// The violation type the scenario runs for (the one given with the last transaction).
		/// </summary>
		public PSDBViolationType ViolationType { get; private set; }

		/// <summary>
		/// The time of the feeder: the clock, or the time of the transactions when it replays them.
		/// </summary>
		public DateTime Now
		{
			get
			{
				IPSRealTimeSupport rt = f_sender as IPSRealTimeSupport;
				return rt != null ? rt.Now : DateTime.Now;
			}
		}

		#endregion
		#region Run

		/// <summary>
		/// One pass of the routine; a violation it returns goes out with the transaction it has just
		/// taken.
		/// </summary>
		protected abstract PSDBViolation Run();

		public PSDBViolation CreateViolation(PSDBViolationType vtype, PSDBTransaction transaction)
		{
			return Owner.CreateViolation(vtype, transaction);
		}

		/// <summary>
		/// Blocks until the next transaction of the cash and makes it the Transaction.
		/// </summary>
		protected void Wait()
		{
			lock (f_sync)
			{
				if (f_next == null)
				{
					f_waiting = true;
					Monitor.PulseAll(f_sync);
					while (f_next == null && !f_stopping)
						Monitor.Wait(f_sync);
				}

				if (f_stopping)
				{
					// The scenario stops: the run ends however its loops catch exceptions.
					Thread.CurrentThread.Abort();
				}

				Transaction = f_next;
				f_next = null;
				f_taken++;
			}
		}

		/// <summary>
		/// Takes transactions until one meets until; a transaction between that fails while_cond
		/// abandons the run. A null condition is always met.
		/// </summary>
		protected void Wait(Func<PSDBTransaction, bool> until, Func<PSDBTransaction, bool> while_cond)
		{
			// No transaction is later than TimeSpan.MaxValue after the call.
			Wait(TimeSpan.MaxValue, until, while_cond);
		}

		/// <summary>
		/// As Wait(until, while_cond); a transaction later than the timeout after the call (in the
		/// time of Now) abandons the run as well.
		/// </summary>
		protected void Wait(TimeSpan timeout, Func<PSDBTransaction, bool> until, Func<PSDBTransaction, bool> while_cond)
		{
			DateTime from = Now;
			while (true)
			{
				Wait();
				if (Now - from > timeout)
					Abandon();
				if (until == null || until(Transaction))
					return;
				if (while_cond != null && !while_cond(Transaction))
					Abandon();
			}
		}

		/// <summary>
		/// Takes transactions until one opens a document of the type.
		/// </summary>
		protected void WaitDocumentStart(PSDBDocumentType type)
		{
			Wait(i => i.OperType == OperType.НачалоДокумента && i.DocumentType == type, null);
		}

		private void Abandon()
		{
			lock (f_sync)
			{
				// The transaction that broke the run is the first one of the next run, unless it
				// was the first one of this run too.
				if (f_taken > 1)
					f_next = Transaction;
			}
			throw new RunAbandonedException();
		}

		#endregion
		#region Log

		protected void Log(string format, params object[] args)
		{
			Owner.ContextLog(string.Format(format, args), PSObject.LOG_LEVEL_MESSAGE);
		}

		protected void LogWarning(string format, params object[] args)
		{
			Owner.ContextLog(string.Format(format, args), PSObject.LOG_LEVEL_WARNING);
		}

		protected void LogError(string format, params object[] args)
		{
			Owner.ContextLog(string.Format(format, args), PSObject.LOG_LEVEL_ERROR);
		}

		#endregion
		#region Feeding (PSSCNStream)

		/// <summary>
		/// Hands the transaction to the run and waits until the run asks for the next one; returns
		/// the violations the run made meanwhile.
		/// </summary>
		internal List<PSDBViolation> Push(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
		{
			lock (f_sync)
			{
				if (f_thread == null)
				{
					f_thread = new Thread(ThreadProc);
					f_thread.IsBackground = true;
					f_thread.Name = Owner.Name;
					f_thread.Start();
				}

				while (!f_waiting && !f_ended)
					Monitor.Wait(f_sync);
				if (f_ended)
					return new List<PSDBViolation>();

				ViolationType = vtype;
				f_sender = sender;
				f_next = transaction;
				f_waiting = false;
				Monitor.PulseAll(f_sync);

				while (!f_waiting && !f_ended)
					Monitor.Wait(f_sync);

				List<PSDBViolation> found = new List<PSDBViolation>(f_found);
				f_found.Clear();
				return found;
			}
		}

		/// <summary>
		/// Ends the run: a Wait in progress returns no more.
		/// </summary>
		internal void Finish()
		{
			Thread thread;
			lock (f_sync)
			{
				f_stopping = true;
				Monitor.PulseAll(f_sync);
				thread = f_thread;
			}

			if (thread != null && !thread.Join(STOP_TIMEOUT_MS))
				thread.Abort();
		}

		private void ThreadProc()
		{
			try
			{
				while (true)
				{
					lock (f_sync)
						f_taken = 0;

					PSDBViolation violation = null;
					try
					{
						violation = Run();
					}
					catch (RunAbandonedException)
					{
					}
					catch (ThreadAbortException)
					{
						throw;
					}
					catch (Exception x)
					{
						LogError("Касса {0}: {1}", Transaction != null ? Transaction.CashNo : 0, x);
					}

					lock (f_sync)
					{
						if (violation != null)
							f_found.Add(violation);

						if (f_taken == 0)
						{
							// A run that took nothing would run again at once: it costs the
							// transaction handed over instead, and waits for the next one.
							f_next = null;
							f_waiting = true;
							Monitor.PulseAll(f_sync);
							while (f_next == null && !f_stopping)
								Monitor.Wait(f_sync);
						}

						if (f_stopping)
							return;
					}
				}
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
			}
			finally
			{
				lock (f_sync)
				{
					f_ended = true;
					Monitor.PulseAll(f_sync);
				}
			}
		}

		#endregion
	}
}
