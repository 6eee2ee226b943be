/*
 * Streams one camera's video on a background thread and hands each frame to subscribers. SendTask
 * builds a new fetcher thread for the task, and Run opens a multipart HTTP reader on the camera's
 * live or archive URL. Run waits for a key frame before reporting Connected, then raises Received
 * for each frame. Under CPU load it drops live P-frames, and it restarts with an error once too
 * many frames pile up unprocessed. Several pieces share f_source_state_lock: the state changes,
 * the handover between threads and the event delivery. A thread that finds it is no longer
 * f_fetcher_thread stops on its own. This lets SendTask or Disconnect replace it without waiting
 * for it to end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using MHttp;
using PSDeviceIntrf;
using PSVideoIntrf;

namespace PSNVDMacroscop
{
    sealed class MCSource : IPSMediaSource, IPSMediaFrameSource
    {
        public MCCamera Camera { get; private set; }

        private Exception f_error;
        /// <summary>
        /// Volatile because Run reads it outside the lock on every packet to find out whether it
        /// has been replaced.
        /// </summary>
        private volatile Thread f_fetcher_thread;
        private PSMediaSourceState f_source_state = PSMediaSourceState.Disconnected;
        private object f_source_state_lock = new object();
        private PSVideoCaps? f_video_caps;
        private object f_video_caps_lock = new object();
		
		/// <summary>
		/// Count of frames handed out but not yet processed. Run sets it to zero when it starts and
		/// reads it with VolatileRead; reaching MAX_UNPROCESSED_COUNT ends the stream with an
		/// error.
		/// </summary>
		internal int f_unprocessed_frames;

        public const int MAX_UNPROCESSED_COUNT = 90; // 3 sec

        public MCSource(MCCamera camera)
        {
            Camera = camera;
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

        /// <summary>
        /// Raises StateChanged only when the state actually changes. Every caller here holds
        /// f_source_state_lock, so handlers run inside that lock.
        /// </summary>
        private void SetSourceState(PSMediaTask task, PSMediaSourceState state)
        {
            if (state != f_source_state)
            {
                var old_state = f_source_state;
                f_source_state = state;

                if (f_source_state_changed != null)
                {
                    f_source_state_changed(this, new PSMediaSourceStateChangedArgs(this, task, old_state, state));
                }
            }
        }

        /// <summary>
        /// The error is stored before the state change, so StateChanged handlers that read Error
        /// already see the new exception.
        /// </summary>
        private void SetSourceError(PSMediaTask task, Exception e)
        {
            f_error = e;
            SetSourceState(task, PSMediaSourceState.Error);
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
        /// Clearing f_fetcher_thread does not stop the running thread directly. It exits at its
        /// next ownership check and then leaves the state alone.
        /// </summary>
        void IPSMediaSource.Disconnect()
        {
            lock (f_source_state_lock)
            {
                f_fetcher_thread = null;
                SetSourceState(null, PSMediaSourceState.Disconnected);
            }
        }

        object IPSMediaSource.Lock
        {
            get { return f_source_state_lock; }
        }

        private static string GetProcessInstance(int pid)
        {
            var pcc = new PerformanceCounterCategory("Process");
            foreach (var name in pcc.GetInstanceNames())
            {
                var pc = new PerformanceCounter("Process", "ID Process", name, true);
                if ((int)pc.RawValue == pid)
                {
                    return name;
                }
            }

            throw new KeyNotFoundException();
        }

        private void Run(object state)
        {
			// Starts each run with an empty backlog, so frames left over from an earlier stream do
			// not count against this one.
			Thread.VolatileWrite(ref f_unprocessed_frames, 0);
			
            var task = (PSMediaTask)state;

            try
            {
                Uri url;
                PSMediaTaskType task_type = task.Type;
                switch (task_type)
                {
                    case PSMediaTaskType.Live:
                        url = Camera.CreateLiveUrl(true, task.UseLowQuality);
                        break;
                    case PSMediaTaskType.Archive:
                    case PSMediaTaskType.Snapshot:
                        url = Camera.CreateArchiveUrl(task.Position, task.Speed, true, task.ServerTimeZone);
                        break;
                    default:
                        throw new InvalidOperationException("Неверный тип запроса.");
                }

                using (var reader = new MHttpMultiReader(url))
                {
                    reader.Open();

                    bool i_frame = false, cpu_limited = false;
                    long i_frame_count = 0, packet_count = 0;
                    int p_frame_count = 0;

                    while (true)
                    {
                        // Checked before each blocking read, so a replaced thread stops quietly
                        // and does not touch the state.
                        if (f_fetcher_thread != Thread.CurrentThread)
                        {
                            return;
                        }

                        // Fetch new packet
                        MHttpPacket packet = reader.NextPacket(Camera.Driver.ManagedAllocator);

                        // A missing packet is an error for live video. Archive and snapshot
                        // streams treat it as normal completion.
                        if (packet == null)
                        {
                            if (task.Type == PSMediaTaskType.Live)
                            {
                                throw new Exception("Поток живого видео был прерван.");
                            }
                            else
                            {
                                break;
                            }
                        }

                        MCFrame frame = new MCFrame(this, task, packet);

                        // Waiting I-frame
                        if (!i_frame)
                        {
                            // Wait for Key Frame
                            if (frame.Format != PSFrameFormat.H264 || frame.Type == PSFrameType.I)
                            {
                                Trace.WriteLine("MCSource: Обнаружен I-Frame.");
                                // Only the first usable frame passes this gate. Non-H264 formats
                                // have no key frames to wait for, so their first frame opens the
                                // stream.
                                i_frame = true;

                                lock (f_source_state_lock)
                                {
                                    if (f_fetcher_thread != Thread.CurrentThread)
                                    {
                                        return;
                                    }

                                    // The ownership check inside the lock keeps a replaced thread
                                    // from reporting Connected after a newer task has started.
                                    SetSourceState(task, PSMediaSourceState.Connected);
                                }
                            }
                            else
                            {
                                // Skip P-frame
                                frame.SetProcessed();
                                frame.ReleaseData();

                                // The waiting message is logged only once, for the first skipped
                                // packet; packet_count also counts these skipped packets.
                                if (packet_count == 0)
                                {
                                    Trace.WriteLine("MCSource: Ожидаем I-Frame.");
                                }
                                ++packet_count;
                                continue;
                            }
                        }

                        // Update timestamp
                        task.Position = frame.Date;
						
						// Backpressure check: with 90 or more frames still unprocessed the stream
						// is torn down and reported as an error, and no more frames are queued.
						if (Thread.VolatileRead(ref f_unprocessed_frames) < MAX_UNPROCESSED_COUNT)
						{
                            if (frame.Type == PSFrameType.I)
                            {
                                ++i_frame_count;
                                var cpu = PSPerformance.GetCPU(1000);

                                Trace.WriteLine(string.Format("I-Frame: p_frame_count={0}, cpu={1}", p_frame_count, cpu ));
                                p_frame_count = 0;

                                // Re-evaluated only on I-frames. For example, 120 packets at 80%
                                // CPU sets the limit, but 50 packets at 95% does not, since
                                // start-up packets are exempt.
                                cpu_limited = packet_count > 90 && cpu > 75F;
                            }
                            else
                            {
                                ++p_frame_count;
                            }

                            // Frames are delivered while holding the source lock. Disconnect and
                            // SendTask therefore cannot replace the thread halfway through a
                            // delivery.
                            lock (f_source_state_lock)
                            {
                                if (f_fetcher_thread != Thread.CurrentThread)
                                {
                                    // A break rather than a return, so the replaced thread still
                                    // marks its task Completed. The ownership check after the loop
                                    // then stops it from changing the source state.
                                    break;
                                }

                                // Producing event to process
                                if (task.Type != PSMediaTaskType.Live || !cpu_limited || frame.Type == PSFrameType.I)
                                {
                                    // Archive and snapshot frames and every I-frame are always
                                    // delivered. Live P-frames are delivered only while
                                    // cpu_limited is false.
                                    if (f_frame_received_handler != null)
                                    {
                                        f_frame_received_handler(this, new PSMediaFrameReceivedArgs(this, task, frame));
                                    }
                                }
                                else
                                {
                                    // Skip P-frame
                                    frame.SetProcessed();
                                    // A dropped frame is marked processed and its data released,
                                    // the same way as frames skipped while waiting for the first
                                    // key frame.
                                    frame.ReleaseData();
                                }
                            }
						}
						else
						{
							Trace.WriteLine("MCSource: Restarting due to frames not processed.");
                            throw new Exception("Переподключение");
						}

                        ++packet_count;
                    }
                }
            }
            catch (Exception e)
            {
                // The task is marked failed even if this thread has been replaced. Only the
                // current thread moves the source into the Error state.
                task.Status = PSMediaTaskStatus.Error;
                lock (f_source_state_lock)
                {
                    if (f_fetcher_thread == Thread.CurrentThread)
                    {
                        SetSourceError(task, e);
                    }
                }
                return;
            }

            // Normal completion: the archive ran out, or the thread left the loop after being
            // replaced.
            task.Status = PSMediaTaskStatus.Completed;
            lock (f_source_state_lock)
            {
                if (f_fetcher_thread == Thread.CurrentThread)
                {
                    SetSourceState(task, PSMediaSourceState.Disconnected);
                }
            }
        }

        void IPSMediaSource.SendTask(PSMediaTask task)
        {
            lock (f_source_state_lock)
            {
                // Dropping the old reference first makes any running fetcher see it has been
                // replaced and exit on its own.
                f_fetcher_thread = null;
                f_fetcher_thread = new Thread(new ParameterizedThreadStart(Run));
                f_fetcher_thread.Name = "PSNVDMacroscop.MCSource";
                f_fetcher_thread.IsBackground = true;

                // Connecting is set before Start while the lock is still held. The new thread
                // cannot report Connected until SendTask releases the lock.
                SetSourceState(task, PSMediaSourceState.Connecting);
                f_fetcher_thread.Start(task);
            }
        }

        #endregion

        #region IPSMediaFrameSource

        /// <summary>
        /// Caps are fetched from the camera once and cached. The nullable field marks "not loaded
        /// yet", and a separate lock keeps this off the source lock.
        /// </summary>
        public PSVideoCaps VideoCaps
        {
            get
            {
                lock (f_video_caps_lock)
                {
                    if (f_video_caps == null)
                    {
                        PSVideoCaps video_caps;
                        Camera.GetVideoCaps(out video_caps);
                        f_video_caps = video_caps;
                    }
                    return f_video_caps.Value;
                }
            }
        }

        public PSFrameFormat Format
        {
            get
            {
                return VideoCaps.Format;
            }
        }

        private event PSMediaFrameReceivedHandler f_frame_received_handler;
        event PSMediaFrameReceivedHandler IPSMediaFrameSource.Received
        {
            add { f_frame_received_handler += value; }
            remove { f_frame_received_handler -= value; }
        }

        #endregion
    }
}
