/*
 * Streams frames for one camera on a background thread and reports the source's connection state
 * to subscribers. SendTask starts a fresh fetcher thread for a live, archive or snapshot task. The
 * thread opens a multipart HTTP reader, drops leading H.264 frames until a key frame arrives, and
 * then passes each frame to the Received handlers. Whichever thread is stored in f_fetcher_thread
 * is the current one, and SendTask or Disconnect replace or clear it to cancel. Any older thread
 * sees the mismatch and exits without changing state.
 */
namespace PSNVDTrassir
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    using PSVideoIntrf;

    internal sealed class TrassirSource : IPSMediaSource, IPSMediaFrameSource
    {
        /// <summary>
        /// Limit for f_unprocessed_frames: once this many frames are outstanding, the fetcher
        /// throws and the source goes to Error.
        /// </summary>
        public const int MAX_UNPROCESSED_COUNT = 90;

        private event PSMediaSourceStateChangedHandler f_source_state_changed;
        private event PSMediaFrameReceivedHandler f_frame_received_handler;

        private Exception f_error;
        /// <summary>
        /// Identity of the one fetcher thread allowed to publish frames and state; volatile so the
        /// loop sees a replacement or null without taking the lock.
        /// </summary>
        private volatile Thread f_fetcher_thread;
        private PSMediaSourceState f_source_state = PSMediaSourceState.Disconnected;
        /// <summary>
        /// Guards state changes, frame delivery and thread replacement, and is exposed through
        /// IPSMediaSource.Lock so callers can synchronise with them.
        /// </summary>
        private object f_source_state_lock = new object();
        /// <summary>
        /// Null until VideoCaps first queries the camera; after that the cached value is returned.
        /// </summary>
        private PSVideoCaps? f_video_caps;
        private object f_video_caps_lock = new object();

        internal int f_unprocessed_frames = 0;

        public TrassirSource(TrassirCamera camera)
        {
            Camera = camera;
        }

        #region    IPSMediaFrameSource Members

        event PSMediaFrameReceivedHandler IPSMediaFrameSource.Received
        {
            add { f_frame_received_handler += value; }
            remove { f_frame_received_handler -= value; }
        }

        #endregion IPSMediaFrameSource Members

        #region    IPSMediaSource Members

        IPSMediaChannel IPSMediaSource.Channel
        {
            get { return Camera; }
        }

        Exception IPSMediaSource.Error
        {
            get { return f_error; }
        }

        event PSMediaSourceStateChangedHandler IPSMediaSource.StateChanged
        {
            add { f_source_state_changed += value; }
            remove { f_source_state_changed -= value; }
        }

        PSMediaSourceState IPSMediaSource.State
        {
            get { return f_source_state; }
        }

        object IPSMediaSource.Lock
        {
            get { return f_source_state_lock; }
        }

        void IPSMediaSource.SendTask(PSMediaTask task)
        {
            lock (f_source_state_lock)
            {
                // Replacing the field, not stopping the old thread, is what cancels a running
                // fetcher: its next identity check fails and it leaves.
                f_fetcher_thread = null;
                f_fetcher_thread = new Thread(Run);
                f_fetcher_thread.Name = "PSNVDTrassir.TrassirSource";
                f_fetcher_thread.IsBackground = true;

                // State becomes Connecting under the lock before the thread starts, so the thread
                // cannot report Connected or Error ahead of it.
                SetSourceState(task, PSMediaSourceState.Connecting);
                f_fetcher_thread.Start(task);
            }
        }

        public PSFrameFormat Format
        {
            get { return VideoCaps.Format; }
        }

        public TrassirCamera Camera { get; private set; }

        public PSVideoCaps VideoCaps
        {
            get
            {
                lock (f_video_caps_lock)
                {
                    // Only the first call asks the camera; later calls return the stored caps.
                    if (f_video_caps == null)
                    {
                        PSVideoCaps c;
                        Camera.GetVideoCaps(out c);
                        f_video_caps = c;
                    }
                    return f_video_caps.Value;
                }
            }
        }

        #endregion IPSMediaSource Members

        #region    Source Runner

        private void Run(object state)
        {
            // Counter restarts at zero for each task so backlog from an earlier thread does not
            // cause an immediate reconnect.
            Thread.VolatileWrite(ref f_unprocessed_frames, 0);
            PSMediaTask task = (PSMediaTask)state;

            var task_position_base = DateTime.Now;
            var task_start = DateTime.Now;

            try
            {
                Uri url;
                switch (task.Type)
                {
                    case PSMediaTaskType.Live:
                        url = Camera.CreateLiveUrl(task.UseLowQuality);
                        break;
                    case PSMediaTaskType.Archive:
                    case PSMediaTaskType.Snapshot:
                        // Asking for an archive or snapshot position later than now throws, which
                        // ends in the Error state via the catch below.
                        if (task.Position > DateTime.Now) { throw new Exception("Превышен допустимый диапазон"); }
                        url = Camera.CreateArchiveUrl(task.UseLowQuality);
                        break;
                    default:
                        throw new InvalidOperationException("Неверный тип запроса.");
                }

                using (MHttp.MHttpMultiReader reader = new MHttp.MHttpMultiReader(url, null))
                {
                    reader.Open();

                    var pi_frame_found = false; // Был ли найден I-Frame после запуска трансляции
                    var skip_next_i_frame = false;
                    var keep_pframe_count = 0L;
                    var p_frame_count = 0; // Число собраных P-Frame, после последнего I-Frame
                    var total_frame_count = 0L; // Общее число фреймов

                    while (true)
                    {
                        // Cheap check outside the lock; the locked checks further down repeat it
                        // before anything is published.
                        if (f_fetcher_thread != Thread.CurrentThread) { return; }

                        var packet = reader.NextPacket(Camera.Driver.ManagedAllocator);
                        if (packet == null)
                        {
                            // Для прямой трансляции - поключение было прервано
                            if (task.Type == PSMediaTaskType.Live) { throw new Exception("Поток живого видео был прерван."); }
                            // For archive and snapshot, the end of the stream is a normal finish
                            // and leads to Completed and Disconnected.
                            break;
                        }

                        var frame = new TrassirFrame(this, task, packet);

                        // Until the first key frame, H.264 non-I frames cannot be decoded and are
                        // released here; a non-H.264 frame ends the wait at once.
                        if (!pi_frame_found)
                        {
                            // Спускаем фреймы дополнительно, пока не наткнемся на I-Frame
                            if (frame.Format == PSFrameFormat.H264 && frame.Type != PSFrameType.I)
                            {
                                // Frame is P-Frame (or packet was broken) >> Skip this frame.
                                frame.SetProcessed();
                                frame.ReleaseData();
                                if (total_frame_count == 0) { Trace.WriteLine("TrassirSource: Ожидаем I-Frame."); }
                                ++total_frame_count;
                                continue;
                            }

                            // Frame is I-Frame or non-h264-frame >> Send it and switch to video streaming.
                            Trace.WriteLine("TrassirSource: Обнаружен I-Frame.");
                            pi_frame_found = true;
                            lock (f_source_state_lock)
                            {
                                if (f_fetcher_thread != Thread.CurrentThread) { return; }
                                if (task.Type != PSMediaTaskType.Live)
                                {
                                    // Archive playback is started on the server only after the
                                    // first key frame is found, and the position clock is rebased
                                    // to that moment.
                                    Camera.Driver.GetServer(Camera).ArchivePlay(Camera.Token, task.Position, task.Speed);
                                    task_position_base = task.Position;
                                    task_start = DateTime.Now;
                                    SetSourceState(task, PSMediaSourceState.Connected);
                                }
                                else
                                {
                                    SetSourceState(task, PSMediaSourceState.Connected);
                                }
                            }
                        }

                        // calculating position
                        if (task.Type == PSMediaTaskType.Live) { task.Position = DateTime.Now; }
                        else
                        {
                            // Offset scales with speed: at speed 4 and 2 s elapsed it is 8 s; at
                            // speed -2 and 2 s elapsed it is 1 s. Speeds from 0 to 1 leave the
                            // offset at elapsed wall time.
                            double task_offset_sec = (DateTime.Now - task_start).TotalSeconds;
                            if (task.Speed > 1) { task_offset_sec *= task.Speed; }
                            else if (task.Speed < 0) { task_offset_sec /= -task.Speed; }
                            task.Position = task_position_base + TimeSpan.FromSeconds(task_offset_sec);
                        }

                        // The consumer is expected to decrement f_unprocessed_frames as it handles
                        // frames. When 90 frames are outstanding, throwing sends the source to
                        // Error, and the consumer can then reconnect.
                        if (Thread.VolatileRead(ref f_unprocessed_frames) >= MAX_UNPROCESSED_COUNT)
                        {
                            Trace.WriteLine("TrassirSource: Restarting due to frames not processed.");
                            throw new Exception("Переподключение");
                        }

                        // Every key frame ends a group, so the skip decision is re-evaluated once
                        // per group.
                        if (frame.Type == PSFrameType.I)
                        {
                            ++keep_pframe_count;
                            // Получен I-Frame
                            float cpu_percent = PSPerformance.GetCPU(1000);
                            Trace.WriteLine($"I-Frame: p_frame_count={p_frame_count}, cpu={cpu_percent}");
                            p_frame_count = 0;
                            skip_next_i_frame = total_frame_count > 90 && cpu_percent > 75f;
                        }
                        else
                        {
                            ++p_frame_count;
                        }

                        lock (f_source_state_lock)
                        {
                            // Here break leaves the loop, so the task is still marked Completed
                            // below, but the identity check there stops any state change.
                            if (f_fetcher_thread != Thread.CurrentThread) { break; } // либо нет подписчиков, либо пользователь отменил поток
                            // Archive and snapshot tasks always forward every frame; only live
                            // tasks are thinned under load.
                            if (task.Type != PSMediaTaskType.Live ||
                                !skip_next_i_frame ||
                                frame.Type == PSFrameType.I)
                            {
                                if (f_frame_received_handler != null)
                                {
                                    f_frame_received_handler(this, new PSMediaFrameReceivedArgs(this, task, frame));
                                }
                            }
                            else
                            {
                                // Пропускаем кадр при высокой загрузке CPU
                                frame.SetProcessed();
                                frame.ReleaseData();
                            }
                        }
                        // Counted after delivery, so the first frame sent is at total 0 only if no
                        // frames were dropped while waiting for a key frame.
                        ++total_frame_count;
                    }
                }
            }
            catch (Exception error)
            {
                // Task status is set even for a cancelled thread, but only the current thread may
                // move the source to Error.
                task.Status = PSMediaTaskStatus.Error;
                lock (f_source_state_lock)
                {
                    if (f_fetcher_thread == Thread.CurrentThread)
                    {
                        SetSourceError(task, error);
                    }
                }
                return;
            }

            task.Status = PSMediaTaskStatus.Completed;
            // A superseded thread leaves the source state alone so it cannot overwrite the state
            // of its replacement.
            lock (f_source_state_lock)
            {
                if (f_fetcher_thread == Thread.CurrentThread)
                {
                    SetSourceState(task, PSMediaSourceState.Disconnected);
                }
            }
        }

        /// <summary>
        /// Callers shown hold f_source_state_lock, so handlers run under that lock. Nothing is
        /// raised when the state is unchanged.
        /// </summary>
        private void SetSourceState(PSMediaTask task, PSMediaSourceState state)
        {
            if (state != f_source_state)
            {
                var old_state = f_source_state;
                f_source_state = state;
                if (f_source_state_changed != null)
                {
                    f_source_state_changed(this, new PSMediaSourceStateChangedArgs(
                                    this, task != null ? task : null, old_state, state));
                }
            }
        }

        private void SetSourceError(PSMediaTask task, Exception e)
        {
            // Error is stored before the state changes, so a StateChanged handler reading Error
            // sees this exception.
            f_error = e;
            SetSourceState(task, PSMediaSourceState.Error);
        }

        public void Disconnect()
        {
            lock (f_source_state_lock)
            {
                // Clearing the thread makes a running fetcher exit at its next check; the
                // Disconnected event carries no task.
                f_fetcher_thread = null;
                SetSourceState(null, PSMediaSourceState.Disconnected);
            }
        }

        #endregion Source Runner
    }
}
