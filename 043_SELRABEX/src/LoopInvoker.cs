/*
 * Runs queued delegates on one lazily started background thread, marshalling each onto the UI
 * thread of its target Control.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;

namespace SELRABEX
{
	public static class LoopInvoker
	{
		static Queue<Delegate> f_dq = new Queue<Delegate>();
		static AutoResetEvent f_event = new AutoResetEvent(false);
		static Thread f_thread = new Thread(Proc) { IsBackground = true };

		public static void Invoke(Delegate d)
		{
			lock (f_dq)
			{
				// Started on the first call, under the lock so it starts only once.
				if (f_thread.ThreadState == System.Threading.ThreadState.Unstarted)
					f_thread.Start();

				f_dq.Enqueue(d);
			}

			f_event.Set();
		}

		static void Proc()
		{

			try
			{
				while (true)
				{
					f_event.WaitOne();

					Delegate[] d = null;

					lock (f_dq)
					{
						// Takes the whole batch, so several Sets before one wake lose nothing.
						d = f_dq.ToArray();
						f_dq.Clear();
					}


					foreach (var v in d)
					{
						try
						{
							if (v.Target == null || !(v.Target is Control))
								throw new Exception("Делегат должен иметь Target Control");

							var ctrl = (Control)v.Target;

							// Control.Invoke blocks until the UI thread runs the delegate, which
							// keeps queue order.
							if (!ctrl.IsDisposed)
								ctrl.Invoke(v);
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
		}
	}
}
