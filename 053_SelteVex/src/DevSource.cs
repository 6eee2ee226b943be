/*
 * Runs one camera fetch task at a time on a background thread, reading live packets or archive
 * packs, wrapping each in a DevFrame and raising Received. SendTask starts a new thread and stores
 * it in f_fetcher_thread, and Disconnect clears that field. The running thread checks the field
 * before each step and exits once it is no longer the owner. State moves to Connecting, then to
 * Connected on the first usable frame, and ends in Disconnected or Error. State changes and frame
 * events are raised while holding f_source_state_lock, the object also exposed as Lock.
 */
namespace SelteVex
{
	using System;
	using System.Diagnostics;
	using System.Net;
	using System.Threading;
	using MHttp;
	using PSVideoIntrf;

	internal sealed class DevSource : IPSMediaSource, IPSMediaFrameSource
	{
		/// <summary>
		/// Upper bound for f_unprocessed_frames during live streaming; once the counter reaches it,
		/// the live run throws and ends in the Error state.
		/// </summary>
		public const int MAX_UNPROCESSED_COUNT = 90;
		/// <summary>
		/// Accessed with volatile reads and writes; Run resets it to 0 at the start of every task,
		/// and live frames are forwarded only while it stays below MAX_UNPROCESSED_COUNT.
		/// </summary>
		internal int f_unprocessed_frames;

		public DevSource(DevCamera camera)
		{
			Camera = camera;
		}

		/// <summary>
		/// Only an actual change is traced and raised, so setting the same state twice produces no
		/// event; every call in this class holds f_source_state_lock, so handlers run inside that
		/// lock.
		/// </summary>
		private void SetSourceState(PSMediaTask task, PSMediaSourceState state)
		{
			if (state != f_source_state)
			{
				Trace.WriteLine(string.Format("{0} StateSource = {1}", DateTime.Now.ToString("[ddMMyyyy HH:mm:ss.fff]"), state.ToString()));
				var old_state = f_source_state;
				f_source_state = state;
				if (f_source_state_changed != null)
				{
					f_source_state_changed(this, new PSMediaSourceStateChangedArgs(this, task ?? null, old_state, state));
				}
			}
		}

		/// <summary>
		/// The exception is stored before the state change so StateChanged handlers can already
		/// read it through IPSMediaSource.Error.
		/// </summary>
		private void SetSourceError(PSMediaTask task, Exception e)
		{
			f_error = e; SetSourceState(task, PSMediaSourceState.Error);
		}

		private Exception f_error;
		private volatile Thread f_fetcher_thread;
		private PSMediaSourceState f_source_state = PSMediaSourceState.Disconnected;
		public DevCamera Camera { get; private set; }
		private object f_source_state_lock = new object();
		private object f_video_caps_lock = new object();
		private PSVideoCaps? f_video_caps;

		/// <summary>
		/// A replaced thread returns without touching the state, so only the current owner reports
		/// Completed, Disconnected or Error.
		/// </summary>
		private void Run(object state)
		{
			Thread.VolatileWrite(ref f_unprocessed_frames, 0);
			var task = (PSMediaTask)state;

			try
			{
				var login = new NetworkCredential(Camera.Login, Camera.Password);
				switch (task.Type)
				{
					case PSMediaTaskType.Live:
						{
							var url = Camera.CreateLiveUrl(task.UseLowQuality);
							using (var reader = new MHttpMultiReader(url, login))
							{
								reader.Open();
								bool started = false;
								bool error_on_unproc_frames = false;
								long i_frame_count = 0;
								int p_frame_count = 0;
								long frame_up_count = 0;

								while (true)
								{
									// Checked once per packet: after Disconnect or a newer
									// SendTask this thread leaves at once, and the using block
									// disposes the reader.
									if (f_fetcher_thread != Thread.CurrentThread)
										return;

									var packet = reader.NextPacket(Camera.Driver.ManagedAllocator);

									// A live stream has no natural end, so a null packet means it
									// stopped and is treated as an error.
									if (packet == null)
									{
										if (task.Type != PSMediaTaskType.Live)
											break;

										throw new Exception("Поток живого видео был прерван.");
									}

									var fr = new DevFrame(this, task, packet);

									// H264 is joined only at an I-frame; other formats start on
									// their first frame. Frames skipped before that are marked
									// processed, released and counted in frame_up_count.
									if (!started)
									{
										if ((fr.Format != PSFrameFormat.H264) || (fr.Type == PSFrameType.I))
										{
											Trace.WriteLine("DevSource: Обнаружен I-Frame.");
											started = true;
											lock (f_source_state_lock)
											{
												// Re-checked inside the lock because Disconnect may
												// have run while this thread waited for it, and
												// Connected must not overwrite its Disconnected.
												if (f_fetcher_thread != Thread.CurrentThread)
													return;

												SetSourceState(task, PSMediaSourceState.Connected);
											}
										}
										else
										{
											fr.SetProcessed();
											fr.ReleaseData();
											if (frame_up_count == 0)
												Trace.WriteLine("DevSource: Ожидаем I-Frame.");

											frame_up_count++;
											continue;
										}
									}

									task.Position = fr.Date;

									if (Thread.VolatileRead(ref f_unprocessed_frames) < MAX_UNPROCESSED_COUNT)
									{
										if (fr.Type == PSFrameType.I)
										{
											i_frame_count++;
											// At each I-frame the P-frame run restarts and drop
											// mode is decided anew: frame_up_count 120 with CPU 80
											// turns it on, while 50 frames or CPU 70 leaves it
											// off.
											var cpu = PSPerformance.GetCPU(1000);
											p_frame_count = 0;
											error_on_unproc_frames = frame_up_count > 90 && cpu > 75;
										}
										else
											p_frame_count++;

										lock (f_source_state_lock)
										{
											if (f_fetcher_thread != Thread.CurrentThread)
												break;
											// While drop mode is on, only I-frames reach handlers;
											// P-frames are released here until the next I-frame
											// re-evaluates.
											if (task.Type != PSMediaTaskType.Live || !error_on_unproc_frames || fr.Type == PSFrameType.I)
											{
												if (f_frame_received_handler != null)
													f_frame_received_handler(this, new PSMediaFrameReceivedArgs(this, task, fr));
											}
											else
											{
												fr.SetProcessed();
												fr.ReleaseData();
											}
										}
										frame_up_count++;
										continue;
									}
									// Too many frames are left unprocessed; the exception goes to
									// the catch below, which sets Error for this task.
									Trace.WriteLine("DevSource: Restarting due to frames not processed.");
									throw new Exception("Переподключение");
								}
							}
							break;
						}

					case PSMediaTaskType.Archive:
					case PSMediaTaskType.Snapshot:
						{
							// sprev_date holds the previous frame's timestamp and sprev_time the
							// wall-clock moment it was delivered; MinValue means no frame has been
							// paced yet.
							var sprev_date = DateTime.MinValue;
							var sprev_time = DateTime.MinValue;
							var url = Camera.CreateArchiveUrl();

							using (var reader = new ArchiveFrameReader(Camera.ChannelNum, url, login))
							{
								int reserve = 0;
								if (task.IsFromLive)
								{
									// A task started from live view begins 10 seconds earlier in
									// the archive.
									task.Position = task.Position - TimeSpan.FromSeconds(10);
									reserve = 10;
								}
								// A snapshot always gets a reserve of 5, overriding the 10
								// set above; forward non-export gets 600, export keeps 0 or 10.
								if (task.Type == PSMediaTaskType.Snapshot)
									reserve = 5;
								else
								{
									if (!task.IsExportMode)
									{
										reserve = 600;
									}
								}

								reader.Open(task.Position, reserve);
								bool started = false;

								while (true)
								{
									if (f_fetcher_thread != Thread.CurrentThread)
										return;

									ArchivePack nextPack = reader.NextPack();

									// The end of archive data is a normal finish, which leads to
									// Completed and Disconnected below.
									if (nextPack == null)
									{
										Trace.WriteLine(string.Format("{0} aPack = null Прерывание", DateTime.Now.ToString("[ddMMyyyy HH:mm:ss.fff]")));
										break;
									}

									if (!started)
									{
										started = true;
										lock (f_source_state_lock)
										{
											// As in live: a thread replaced while it read the
											// first pack does not set Connected over the new state.
											if (f_fetcher_thread != Thread.CurrentThread)
												return;

											SetSourceState(task, PSMediaSourceState.Connected);
										}
									}

									task.Position = nextPack.Timestamp;
									var frame = new DevFrame(this, task, nextPack, Camera.Driver.ManagedAllocator);

									// Outside export mode each frame is held until the wall-clock
									// time since the previous delivery covers the gap between
									// their timestamps. Example: previous frame at t and this one
									// at t+40 ms, so the loop spins until 40 ms have passed since
									// sprev_time. Export mode delivers frames as fast as packs
									// arrive.
									if (!task.IsExportMode)
									{
										if (sprev_date != DateTime.MinValue)
										{
											DateTime sdate;
											do
											{
												// Checked inside the wait so that a long gap between
												// timestamps does not delay a disconnect.
												if (f_fetcher_thread != Thread.CurrentThread)
													return;

												var shDiff = (DateTime.Now - sprev_time).TotalMilliseconds;
												sdate = sprev_date + TimeSpan.FromMilliseconds(shDiff);
											}
											while (sdate < frame.Date);
										}

										sprev_date = frame.Date;
										sprev_time = DateTime.Now;
									}

									lock (f_source_state_lock)
									{
										if (f_fetcher_thread != Thread.CurrentThread)
											break;
										if (f_frame_received_handler != null)
											f_frame_received_handler(this, new PSMediaFrameReceivedArgs(this, task, frame));
									}
								}
							}

							break;
						}

					default:
						throw new InvalidOperationException("Неверный тип запроса.");
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("Ошибка DevSource {0} ", e.Message + e.StackTrace + e.TargetSite));
				// The task is always marked failed, but the source enters Error only if this
				// thread still owns it, so a superseded run cannot overwrite the newer run's
				// state.
				task.Status = PSMediaTaskStatus.Error;

				lock (f_source_state_lock)
				{
					if (f_fetcher_thread == Thread.CurrentThread)
						SetSourceError(task, e);
				}

				return;
			}
			Trace.WriteLine("DevSource Comleted!");
			task.Status = PSMediaTaskStatus.Completed;

			lock (f_source_state_lock)
			{
				if (f_fetcher_thread == Thread.CurrentThread)
					SetSourceState(task, PSMediaSourceState.Disconnected);
			}
		}

		#region IPSMediaSource

		IPSMediaChannel IPSMediaSource.Channel
		{
			get { return Camera; }
		}

		PSMediaSourceState IPSMediaSource.State
		{
			get { return f_source_state; }
		}

		Exception IPSMediaSource.Error
		{
			get { return f_error; }
		}

		private event PSMediaSourceStateChangedHandler f_source_state_changed;
		event PSMediaSourceStateChangedHandler IPSMediaSource.StateChanged
		{
			add { f_source_state_changed += value; }
			remove { f_source_state_changed -= value; }
		}

		/// <summary>
		/// Clearing the owner under the lock stops the running thread at its next check, and
		/// because frame events are raised under the same lock, no frame is delivered after this
		/// block.
		/// </summary>
		void IPSMediaSource.Disconnect()
		{
			lock (f_source_state_lock)
			{
				f_fetcher_thread = null;
				SetSourceState(null, PSMediaSourceState.Disconnected);
			}
		}

		/// <summary>
		/// The same object guards state changes and frame delivery, so callers can synchronize with
		/// both.
		/// </summary>
		object IPSMediaSource.Lock
		{
			get { return f_source_state_lock; }
		}

		/// <summary>
		/// Dropping the old thread reference makes any previous fetcher exit; state goes to
		/// Connecting before the new thread can set Connected.
		/// </summary>
		void IPSMediaSource.SendTask(PSMediaTask task)
		{
			lock (f_source_state_lock)
			{
				f_fetcher_thread = null;
				f_fetcher_thread = new Thread(Run);
				f_fetcher_thread.Name = "SelteVex.DevSource";
				f_fetcher_thread.IsBackground = true;
				SetSourceState(task, PSMediaSourceState.Connecting);
				f_fetcher_thread.Start(task);
			}
		}

		#endregion

		/// <summary>
		/// Queried from the camera on first use and then cached; the separate lock stops two first
		/// callers from both querying.
		/// </summary>
		public PSVideoCaps VideoCaps
		{
			get
			{
				lock (f_video_caps_lock)
				{
					if (f_video_caps == null)
					{
						PSVideoCaps caps;
						Camera.GetVideoCaps(out caps);
						f_video_caps = caps;
					}
					return f_video_caps.Value;
				}
			}
		}

		public PSFrameFormat Format
		{
			get
			{
				Trace.WriteLine("Получение формата видео");
				return VideoCaps.Format;
			}
		}

		#region IPSMediaFrameSource

		private event PSMediaFrameReceivedHandler f_frame_received_handler;
		event PSMediaFrameReceivedHandler IPSMediaFrameSource.Received
		{
			add { f_frame_received_handler += value; }
			remove { f_frame_received_handler -= value; }
		}

		#endregion
	}

}
