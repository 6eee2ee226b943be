using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;

namespace PSServer3
{
	/// <summary>
	/// Диспетчер задач сервера. Задачи - созданные самим сервером (PSHttpHostJob) и все активные,
	/// не исходные записи job_config, собранные по их XML. Каждый запуск задачи идёт в своём потоке:
	/// с PSJ_STARTED - при старте диспетчера, с Sheduler - когда тот скажет (проверка раз в TICK,
	/// чаще гарантированного периода PSAlarmSheduler.CHECK_PERIOD), с RestartOnFail - снова через
	/// RestartTimeSpan после сбоя. Запуск, длящийся дольше TimeOut, прерывается.
	/// </summary>
	public sealed class PSJobDispatcher : PSObject
	{
		public static readonly TimeSpan TICK = TimeSpan.FromSeconds(1);

		#region JobState

		private sealed class JobState
		{
			public IPSJob Job;
			public Thread Thread;
			public DateTime LastStart = DateTime.MinValue;
			public DateTime LastFinish = DateTime.MinValue;
			public bool Failed;

			public bool IsRunning
			{
				get { return Thread != null && Thread.IsAlive; }
			}
		}

		#endregion

		private readonly List<JobState> f_jobs = new List<JobState>();
		private readonly ManualResetEvent f_stop = new ManualResetEvent(false);
		private Thread f_thread;

		public PSJobDispatcher()
			: base("JobDispatcher")
		{
		}

		public void Add(IPSJob job)
		{
			f_jobs.Add(new JobState { Job = job });
		}

		/// <summary>
		/// Задачи из таблицы job_config; запись, по которой задачу не собрать, пропускается с
		/// записью в журнал.
		/// </summary>
		public void LoadJobs(SELRABEXDatabase db)
		{
			foreach (var config in db.JobConfigs.Select(i => i.IsActive == true && i.IsDefault == false).ToArray())
			{
				try
				{
					Add((IPSJob)PSObject.CreateFromConfig(config.XMLSource.Root));
					Log("Задача \"{0}\" ({1}) загружена.", config.Name, config.Shema);
				}
				catch (Exception ex)
				{
					LogError("Задача \"{0}\" ({1}) не загружена: {2}", config.Name, config.Shema, ex.Message);
				}
			}
		}

		public void Start()
		{
			f_stop.Reset();
			foreach (var state in f_jobs.Where(i => (i.Job.Flags & PSJobFlags.PSJ_STARTED) != 0))
				RunJob(state, DateTime.Now);
			f_thread = new Thread(Work) { Name = Name, IsBackground = true };
			f_thread.Start();
		}

		/// <summary>
		/// Останавливает проверку, прерывает идущие задачи, которые это позволяют (CanAbort - через
		/// Abort, CanAbortThread - прерыванием потока), и ждёт конца остальных, кроме PSJ_NOEXIT.
		/// </summary>
		public void Stop()
		{
			f_stop.Set();
			if (f_thread != null)
				f_thread.Join();
			f_thread = null;
			foreach (var state in f_jobs.Where(i => i.IsRunning))
				AbortJob(state);
			foreach (var state in f_jobs.Where(i => i.IsRunning && (i.Job.Flags & PSJobFlags.PSJ_NOEXIT) == 0))
				state.Thread.Join();
		}

		private void Work()
		{
			while (!f_stop.WaitOne(TICK))
			{
				var now = DateTime.Now;
				foreach (var state in f_jobs)
				{
					if (state.IsRunning)
					{
						if (now - state.LastStart > state.Job.TimeOut)
							AbortJob(state);
					}
					else if (state.Failed && (state.Job.Flags & PSJobFlags.RestartOnFail) != 0)
					{
						if (now >= state.LastFinish + state.Job.RestartTimeSpan)
							RunJob(state, now);
					}
					else if (state.Job.Sheduler != null && state.Job.Sheduler.CheckInTime(now, state.LastStart, state.LastFinish))
						RunJob(state, now);
				}
			}
		}

		private void RunJob(JobState state, DateTime now)
		{
			state.LastStart = now;
			state.Thread = new Thread(() =>
			{
				Log("Задача {0} запущена.", state.Job.Name);
				try
				{
					state.Job.Run();
					state.Failed = false;
					Log("Задача {0} завершена.", state.Job.Name);
				}
				catch (Exception ex)
				{
					state.Failed = true;
					LogError("Задача {0} завершилась с ошибкой: {1}", state.Job.Name, ex.Message);
				}
				finally
				{
					state.LastFinish = DateTime.Now;
				}
			}) { Name = state.Job.Name, IsBackground = true };
			state.Thread.Start();
		}

		private void AbortJob(JobState state)
		{
			if ((state.Job.Flags & PSJobFlags.CanAbort) != 0)
				state.Job.Abort();
			if ((state.Job.Flags & PSJobFlags.CanAbortThread) != 0)
				state.Thread.Abort();
		}
	}
}
