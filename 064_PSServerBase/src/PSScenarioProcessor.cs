using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LORSAVIO;
using PSSDB;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Runs the violation scenarios over the data of the chain. Each violation type that is on and
	/// names a processor (module + type) gets its scenario, with the settings of the type's Data;
	/// every transaction (and document) passes through all of them, and the violations they make
	/// follow the datum down the chain (to the DB writer). The data waits in a queue and is
	/// handled in order on a thread of the filter. Setting NeedUpdate reloads the scenarios before
	/// the next datum.
	/// </summary>
	public sealed class PSScenarioProcessor : PSTransformFilter, IPSViolationSender, IPSRealTimeSupport
	{
		#region Scenario of a violation type

		private sealed class Scenario
		{
			public PSDBViolationType Type;
			public IPSScenario Processor;
		}

		#endregion
		#region Fields

		/// <summary>
		/// The queue holds at most this many data; beyond it they are dropped, or in BlockingMode
		/// the sender waits.
		/// </summary>
		public const int MAX_QUEUE_COUNT = 65535;

		private readonly Queue<PSData> f_queue = new Queue<PSData>();
		private Thread f_thread;
		private bool f_stop;
		/// <summary>
		/// The thread works on a datum taken from the queue.
		/// </summary>
		private bool f_busy;
		private List<Scenario> f_scenarios;
		/// <summary>
		/// Violations of the datum in work, sent after it.
		/// </summary>
		private List<PSDBViolation> f_found;
		private volatile bool f_need_update;
		private DateTime f_now;

		#endregion
		#region Constructor

		public PSScenarioProcessor()
			: base("ScenarioProcessor")
		{
			IsRealTime = true;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Reload the violation types and their scenarios before the next datum.
		/// </summary>
		public bool NeedUpdate
		{
			get { return f_need_update; }
			set { f_need_update = value; }
		}

		/// <summary>
		/// A full queue makes the sender wait instead of losing the data (replays).
		/// </summary>
		public bool BlockingMode { get; set; }

		/// <summary>
		/// The violation types to run instead of those that are on in the database.
		/// </summary>
		public IEnumerable<PSDBViolationType> ManualTypeList { get; set; }

		/// <summary>
		/// true: Now is the clock; false: Now is the time of the last transaction (replays).
		/// </summary>
		public bool IsRealTime { get; set; }

		public DateTime Now
		{
			get { return IsRealTime ? DateTime.Now : f_now; }
			set { f_now = value; }
		}

		#endregion
		#region Queue

		protected override bool ProcessData(PSData input)
		{
			lock (f_queue)
			{
				while (f_queue.Count >= MAX_QUEUE_COUNT)
				{
					if (!BlockingMode || f_stop)
					{
						LogError("Очередь переполнена!");
						return true;
					}
					Monitor.Wait(f_queue);
				}

				f_queue.Enqueue(input);
				Monitor.PulseAll(f_queue);
			}

			return true;
		}

		/// <summary>
		/// Blocks until every datum queued so far is handled.
		/// </summary>
		public void WaitForQueue()
		{
			lock (f_queue)
			{
				while ((f_queue.Count > 0 || f_busy) && f_thread != null && !f_stop)
					Monitor.Wait(f_queue);
			}
		}

		private void Run()
		{
			Log("Поток запущен.");
			while (true)
			{
				PSData data;
				lock (f_queue)
				{
					f_busy = false;
					Monitor.PulseAll(f_queue);
					while (f_queue.Count == 0 && !f_stop)
						Monitor.Wait(f_queue);
					if (f_stop)
						return;

					data = f_queue.Dequeue();
					f_busy = true;
					Monitor.PulseAll(f_queue);
				}

				try
				{
					Process(data);
				}
				catch (Exception x)
				{
					LogError(x);
				}
			}
		}

		#endregion
		#region Scenarios

		private void Process(PSData data)
		{
			List<PSDBViolation> found = new List<PSDBViolation>();
			PSDBTransaction transaction = data.Data as PSDBTransaction;
			PSDBDocument document = data.Data as PSDBDocument;

			if (transaction != null || document != null)
			{
				if (f_scenarios == null || NeedUpdate)
				{
					try
					{
						LoadScenarios(transaction != null ? transaction.Database : document.Database);
					}
					catch (Exception x)
					{
						// The data still goes on; the next datum tries again.
						LogError("Типы нарушений не загружены: {0}", x);
					}
				}

				if (transaction != null)
					f_now = transaction.Date;

				lock (f_queue)
					f_found = found;
				try
				{
					foreach (Scenario scenario in f_scenarios ?? new List<Scenario>())
					{
						try
						{
							PSDBViolation violation = transaction != null ?
								scenario.Processor.ProcessTransaction(scenario.Type, transaction, this) :
								scenario.Processor.ProcessDocument(scenario.Type, document, this);
							if (violation != null)
								SendViolation(violation);
						}
						catch (Exception x)
						{
							LogError("{0}: {1}", scenario.Type.Name, x);
						}
					}
				}
				finally
				{
					lock (f_queue)
						f_found = null;
				}
			}

			SendData(data);
			foreach (PSDBViolation violation in found)
			{
				LogDebug("Нарушение {0}: касса {1}, {2}.", violation.ViolationType.Key, violation.CashNo, violation.Date);
				SendData(new PSData(violation, data.ChannelIdent));
			}
		}

		/// <summary>
		/// A violation of the datum in work follows it; one made at any other time goes at once.
		/// </summary>
		public void SendViolation(PSDBViolation violation)
		{
			lock (f_queue)
			{
				if (f_found != null)
				{
					f_found.Add(violation);
					return;
				}
			}
			SendData(new PSData(violation, null));
		}

		private void LoadScenarios(SELRABEXDatabase db)
		{
			NeedUpdate = false;
			StopScenarios();

			IEnumerable<PSDBViolationType> types = ManualTypeList ?? db.ViolationTypes.Select().Where(i => i.IsOn);
			List<Scenario> scenarios = new List<Scenario>();
			foreach (PSDBViolationType type in types.Where(i => i.HasProcessorType))
			{
				try
				{
					IPSScenario processor = type.CreateProcessor();
					if (type.Data != null && type.Data.Length > 0)
						PSBinaryConfig.Load(type.Data, processor);
					processor.Start();
					scenarios.Add(new Scenario() { Type = type, Processor = processor });
				}
				catch (Exception x)
				{
					LogError("Сценарий \"{0}\" ({1}, {2}) не загружен: {3}", type.Name, type.Assembly, type.Type, x);
				}
			}

			f_scenarios = scenarios;
			Log("Загружено сценариев: {0}.", scenarios.Count);
		}

		private void StopScenarios()
		{
			if (f_scenarios == null)
				return;

			foreach (Scenario scenario in f_scenarios)
			{
				try
				{
					scenario.Processor.Stop();
				}
				catch (Exception x)
				{
					LogError("{0}: {1}", scenario.Type.Name, x);
				}
			}
			f_scenarios = null;
		}

		#endregion
		#region Filter

		protected override void FilterStart()
		{
			f_stop = false;
			f_busy = false;
			f_queue.Clear();
			NeedUpdate = true;

			f_thread = new Thread(Run);
			f_thread.IsBackground = true;
			f_thread.Name = Name;
			f_thread.Start();
		}

		protected override void FilterAskStop()
		{
			lock (f_queue)
			{
				f_stop = true;
				Monitor.PulseAll(f_queue);
			}
		}

		protected override void FilterStop()
		{
			FilterAskStop();
			f_thread.Join();
			f_thread = null;
			StopScenarios();
			lock (f_queue)
				f_queue.Clear();
		}

		#endregion
	}
}
