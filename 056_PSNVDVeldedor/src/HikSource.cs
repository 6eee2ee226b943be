/*
 * Streams live or recorded video from a DVR through its network SDK and a PlayM4 decoder, and
 * hands each decoded picture to subscribers as a 32-bit bitmap frame. SendTask creates a fresh
 * SDKHandles and runs Login on a worker task, which opens the session and starts a live stream or
 * an archive playback. The SDK calls static SDKHandles methods with a call id, and those methods
 * route each call through a shared id map to the owning HikSource. A header packet opens a decoder
 * port and moves the source to Connected; stream packets are fed into that port, and its display
 * callback raises Received. Shared state is guarded by f_lock and then the handles' own lock,
 * always in that order. Stale work is detected by comparing captured handles with f_sdk_handles,
 * and teardown runs through StartCleanup on the thread pool.
 */
namespace PSNVDVeldedor {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using PS3Intrf;
    using RALSAVIK;
    using PSUtils;
    using PSVideoIntrf;

    /// <summary>
    /// Represents video source from Veldedor DVR.
    /// </summary>
    public sealed class HikSource :
        IPSMediaSource,
        IPSMediaFrameSource {

        static HikSource() {
        }

        /// <summary>
        /// Global call ID generator.
        /// </summary>
        private static int
            f_call_id_gen;
        /// Timer for task health check.
        private Timer
            f_timer;
        /// Error occured during last task execution.
        private Exception
            f_error;
        /// SDK handles.
        private SDKHandles
            f_sdk_handles;
        /// Current task.
        private PSMediaTask
            f_task;

        /// <summary>
        /// Counter of frames available for processing in Received event handler.
        /// </summary>
        internal int
            f_unprocessed_frames;
        /// <summary>
        /// Maximal queue size for f_unprocessed_frames.
        /// </summary>
        private const int MAX_UNPROCESSED_FRAMES
            = 60;

        /// <summary>
        /// We should not call SDK functions concurently.
        /// </summary>
        private int
            f_real_data_call_count;

        /// <summary>
        /// Wraps a handler value, used here for the decoder's display delegate, and converts
        /// implicitly to and from it. Every non-null value assigned through Handler is also put in
        /// a queue that is static per closed generic type and shared by all instances, so the most
        /// recent handlers stay referenced after the struct holding them has been overwritten.
        /// </summary>
        public struct UnmanagedHandler<THandler> {

            public THandler Handler {
                get {
                    return this.f_handler;
                }
                // Before enqueuing, the queue is trimmed while it holds more than QUEUE_SIZE
                // entries, so it peaks at QUEUE_SIZE + 1. With 513 queued, one entry is dropped to
                // reach 512 and the new one brings the count back to 513. The oldest handler
                // leaves first. Assigning null only updates the field.
                set {
                    this.f_handler = value;
                    if (value != null) {
                        lock (f_lock) {
                            while (f_queue.Count > QUEUE_SIZE) {
                                f_queue.Dequeue();
                            }
                            f_queue.Enqueue(value);
                        }
                    }
                }
            }

            /// <summary>
            /// The : this() call zero-initializes every field before the Handler setter runs, which
            /// a struct constructor needs before it can use a property. Routing through the setter
            /// also puts src in the shared queue.
            /// </summary>
            public UnmanagedHandler(THandler src) 
                : this() {
                this.Handler = src;
            }

            /// <summary>
            /// Lets the wrapper be passed wherever the delegate type is expected, as with
            /// PlayM4_SetDisplayCallBack.
            /// </summary>
            public static implicit operator THandler(
                UnmanagedHandler<THandler> src) {
                return src.Handler;
            }

            /// <summary>
            /// Lets a bare delegate be assigned to an UnmanagedHandler field, as f_display_func_cb
            /// is. The conversion goes through the constructor, so it also enqueues the delegate.
            /// </summary>
            public static implicit operator UnmanagedHandler<THandler>(
                THandler src) {
                return new UnmanagedHandler<THandler>(src);
            }

            private THandler
                f_handler;

            /// <summary>
            /// Guards the shared queue. Because it is static in a generic struct, there is one lock
            /// and one queue for each handler type.
            /// </summary>
            private static object
                f_lock
                    = new object();
            private static Queue<THandler>
                f_queue
                    = new Queue<THandler>(QUEUE_SIZE);
            public const int
                QUEUE_SIZE
                    = 512;
        }

        /// <summary>
        /// Holds the SDK and decoder handles of one task, from login to cleanup. SendTask creates a
        /// new instance for each task, and HikSource compares its current instance with the one a
        /// worker or callback captured to tell stale work from current work. Locking the instance
        /// serializes setup, callbacks and Cleanup. An f_user_id of -1 tells callbacks that cleanup
        /// has run.
        /// </summary>
        public class SDKHandles {

            /// <summary>
            /// Driver is taken from camera.Driver with an as-cast, so it is null when that driver
            /// is of another type.
            /// </summary>
            public SDKHandles(HikCamera camera, HikSource source, PSMediaTask task) {
                this.Camera = camera;
                this.Driver = camera.Driver as HikDriver;
                this.Source = source;
                this.Task = task;
            }

            public HikCamera Camera {
                get;
                private set;
            }
            public HikDriver Driver {
                get;
                private set;
            }
            public HikSource Source {
                get;
                private set;
            }
            public PSMediaTask Task {
                get;
                private set;
            }

            /// <summary>
            /// Synchronization role for CallID.
            /// </summary>
            private object
                f_call_id_lock
                    = new object();
            /// <summary>
            /// Id for SDK callbacks.
            /// </summary>
            private int
                f_call_id
                    = -1;
            /// <summary>
            /// Map for async callbacks call ids.
            /// </summary>
            private static Dictionary<int,SDKHandles>
                f_call_map
                    = new Dictionary<int,SDKHandles>();

            /// <summary>
            /// Login session handle. It is -1 until Login stores the result and again after
            /// Cleanup, and RealDataCallBack, PlayDataCallback and RemoteDisplayCBFun return early
            /// when they see -1.
            /// </summary>
            public int
                f_user_id
                    = -1;
            /// <summary>
            /// Live stream handle from NET_DVR_RealPlay_V30. It is -1 outside live mode or when
            /// that call failed, and Login treats the failure as an error.
            /// </summary>
            public int
                f_real_handle
                    = -1;
            /// <summary>
            /// Archive playback handle from NET_DVR_PlayBackByTime. It is -1 outside archive or
            /// snapshot mode or when that call failed.
            /// </summary>
            public int
                f_play_handle
                    = -1;
            /// <summary>
            /// Decoder port from PlayM4_GetPort, taken when the stream header arrives. It is -1
            /// before that and after Cleanup frees it. RemoteDisplayCBFun matches display calls to
            /// the source by this value.
            /// </summary>
            public int
                f_play_port
                    = -1;
            /// <summary>
            /// Frame count recorded at the previous OnTimer tick. It is compared with f_frame_count
            /// to detect a stalled stream.
            /// </summary>
            public int
                f_last_check_frame_count;
            /// <summary>
            /// RemoteDisplayCBFun increments it once per delivered frame, and OnTimer and ToString
            /// read it atomically. A value of 0 also marks the first archive frame, which is when
            /// playback speed is applied.
            /// </summary>
            public int
                f_frame_count;
            /// <summary>
            /// Time origin for frame stamps. For live it is the wall-clock time RealPlay started;
            /// for archive or snapshot it is the corrected requested position, and the decoder's
            /// millisecond stamp is added to it.
            /// </summary>
            public DateTime
                f_start_pos
                    = DateTime.MinValue;
            /// <summary>
            /// Display delegate passed to the decoder. It is kept in this field, and in
            /// UnmanagedHandler's queue, so it stays referenced while the decoder may still call
            /// it.
            /// </summary>
            public UnmanagedHandler<PlayCtrl.DISPLAYCBFUN>
                f_display_func_cb;

            /// <summary>
            /// Setting a new value moves this instance in the static f_call_map from the old id to
            /// the new one, so the static SDK entry points can find it by the id given to the SDK.
            /// Locks are taken in the order f_call_id_lock, then f_call_map, the same order Cleanup
            /// uses. Assigning the current value changes nothing. Removing the initial -1 has no
            /// effect when no entry has that key.
            /// </summary>
            public int CallID {
                get {
                    lock (f_call_id_lock) {
                        return this.f_call_id;
                    }
                }
                set {
                    lock (f_call_id_lock) {
                        if (this.f_call_id != value) {
                            lock (f_call_map) {
                                f_call_map.Remove(this.f_call_id);
                                this.f_call_id = value;
                                f_call_map[this.f_call_id] = this;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Static entry point for live-stream data. It finds the instance by call_id under the
            /// map lock, then calls HikSource.RealDataCallBack outside that lock, so a slow decoder
            /// feed does not hold up lookups for other sources. Exceptions are traced and swallowed
            /// so none escape into the SDK's callback thread. An unknown id, such as one Cleanup
            /// has removed, is only traced.
            /// </summary>
            public static void RealCallBack(
                int lRealHandle,
                uint dwDataType,
                byte[] buffer,
                int call_id) {
                SDKHandles
                    source_handles;
                lock (f_call_map) {
                    f_call_map.TryGetValue(call_id, out source_handles);
                }
                if (source_handles != null) {
                    try {
                        source_handles.Source.RealDataCallBack(
                            lRealHandle,
                            dwDataType,
                            buffer,
                            call_id);
                    } catch (Exception e) {
                        Trace.WriteLine(String.Format(
                            "HikSource.SDKHandles: RealDataCallBack failed: {0}: {1}",
                            e.GetType(),
                            e.Message));
                    }
                } else {
                    Trace.WriteLine(String.Format(
                        "HikSource.SDKHandles: Instance not found for call_id={0}",
                        call_id));
                }
            }

            /// <summary>
            /// Returns the remaining source-buffer size that the decoder reports for the port of
            /// the source registered under call_id. When the id is unknown or the query throws, it
            /// traces and returns UInt32.MaxValue.
            /// </summary>
            public static uint
                GetReaminBufferSize(
                int play_handle,
                int call_id) {
                SDKHandles
                    source_handles;
                lock (f_call_map) {
                    f_call_map.TryGetValue(call_id, out source_handles);
                }
                if (source_handles != null) {
                    try {
                        return PlayCtrl.PlayM4_GetSourceBufferRemain(source_handles.f_play_port);
                    } catch (Exception e) {
                        Trace.WriteLine(String.Format(
                            "HikSource.SDKHandles: PlayDataCallBack failed: {0}: {1}",
                            e.GetType(),
                            e.Message));
                    }
                } else {
                    Trace.WriteLine(String.Format(
                        "HikSource.SDKHandles: Instance not found for call_id={0}",
                        call_id));
                }
                return UInt32.MaxValue;
            }

            /// <summary>
            /// Static entry point for archive playback data, routed the same way as RealCallBack.
            /// It returns whatever PlayDataCallback returns, and returns true for an unknown id or
            /// an exception.
            /// </summary>
            public static bool
                PlayDataCallBack(
                int lPlayHandle,
                uint dwDataType,
                byte[] buffer,
                int call_id) {
                SDKHandles
                    source_handles;
                lock (f_call_map) {
                    f_call_map.TryGetValue(call_id, out source_handles);
                }
                if (source_handles != null) {
                    try {
                        return source_handles.Source.PlayDataCallback(
                            lPlayHandle,
                            dwDataType,
                            buffer,
                            call_id);
                    } catch (Exception e) {
                        Trace.WriteLine(String.Format(
                            "HikSource.SDKHandles: PlayDataCallBack failed: {0}: {1}",
                            e.GetType(),
                            e.Message));
                    }
                } else {
                    Trace.WriteLine(String.Format(
                        "HikSource.SDKHandles: Instance not found for call_id={0}",
                        call_id));
                }
                return true;
            }

            /// <summary>
            /// Releases this instance's SDK resources in reverse of setup: decoder port, live
            /// stream, playback, then logout. The server-wide f_clean_count and f_clean_event track
            /// cleanups in progress: the first concurrent cleanup resets the event and the last to
            /// finish sets it, so the event is signalled only when no cleanup is running. The outer
            /// finally keeps the count balanced even if a teardown call throws.
            /// </summary>
            public void Cleanup() {
                if (Interlocked.Increment(ref Camera.Server.f_clean_count) == 1) {
                    Camera.Server.f_clean_event.Reset();
                }
                try {
                    // Locking the instance makes cleanup wait for any callback or Login section
                    // that holds it, and makes later callbacks see f_user_id = -1.
                    lock (this) {
                        try {
                            Trace.WriteLine(String.Format(
                                "Cleanup enter: f_real_handle={0}, f_play_handle={1}",
                                f_real_handle,
                                f_play_handle));
                            if (f_play_port != -1) {
                                // Do this first.Otherwise we get deadlock with 
                                // Display_CBFUN when stop PlayBak stage.
                                PlayCtrl.PlayM4_FreePort(f_play_port);
                            }
                            if (f_real_handle != -1) {
                                Driver.NET_DVR_StopRealPlay(f_real_handle);
                            }
                            if (f_play_handle != -1) {
                                Driver.NET_DVR_StopPlayBack(f_play_handle);
                            }
                            if (f_user_id != -1) {
                                // NET_DVR_Logout is called on the camera's server object without
                                // passing the user id. It runs only when a login was recorded in
                                // these handles.
                                bool result
                                    = Camera.Server.NET_DVR_Logout();
                                Trace.WriteLine(
                                    "NET_DVR_Logout_V30: " + result.ToString());
                            }
                        } finally {
                            // Every handle returns to -1 even when an SDK call threw. A repeated
                            // Cleanup then skips all the calls, and callbacks see the cleared
                            // state.
                            f_play_port = -1;
                            f_real_handle = -1;
                            f_play_handle = -1;
                            f_user_id = -1;
                            lock (f_call_id_lock) {
                                // Clear call_id cache in last step, because some
                                // handlers may arrive concurently and use any of the
                                // f_*_handle sources from f_call_map.
                                lock (f_call_map) {
                                    f_call_map.Remove(f_call_id);
                                }
                                f_call_id = -1;
                            }
                        }
                        Trace.WriteLine("Cleanup exit");
                    } //lock (this)
                } finally {
                    if (Interlocked.Decrement(ref Camera.Server.f_clean_count) == 0) {
                        Camera.Server.f_clean_event.Set();
                    }
                }
            }

            /// <summary>
            /// Runs Cleanup on a thread-pool task and returns the task already started. HikSource
            /// calls this while holding f_lock and never waits on the task, so it does not block on
            /// the SDK stop and logout calls.
            /// </summary>
            public Task StartCleanup() {
                Task result
                    = new Task(InternalCleanup, this);
                result.Start();
                return result;
            }

            /// <summary>
            /// Internal cleanup routine.
            /// </summary>
            /// <param name="state">Tag.</param>
            private void InternalCleanup(object state) {
                SDKHandles handles
                    = state as SDKHandles;
                handles.Cleanup();
            }

            public override string ToString() {
                // Snapshot for trace output. f_frame_count is read with CompareExchange(…, 0, 0),
                // which reads the value atomically and leaves it unchanged.
                return String.Format("user_id={0};real_handle={1};play_handle={2};play_port={3};call_id={4};frame_count={5}", this.f_user_id, this.f_real_handle, this.f_play_handle, this.f_play_port, this.f_call_id, Interlocked.CompareExchange(ref this.f_frame_count, 0, 0));
            }
        }

        public HikSource(
            HikDriver driver,
            HikCamera camera) {
            // Both arguments are required. The source starts Disconnected with no handles, and
            // nothing touches the SDK until SendTask.
            if (driver == null) {
                throw new ArgumentNullException("driver");
            }
            if (camera == null) {
                throw new ArgumentNullException("camera");
            }

            this.Driver = driver;
            this.Camera = camera;
        }

        /// <summary>
        /// Reaction on IPC connection dropped event.
        /// </summary>
        void
            HikSource_ConnectionBroken(
            object sender,
            EventArgs e) {
            try {
                // Turns a dropped IPC connection into the Error state through GenerateError. Any
                // exception thrown there is discarded, because this runs inside the client's
                // event.
                this.GenerateError(
                    new Exception("Потеряно соединение с сервером"));
            } catch {
            }
        }

        public IPSMediaChannel
            Channel {
            get {
                // The camera also serves as the media channel.
                return this.Camera;
            }
        }
        public HikDriver
            Driver {
            get;
            private set;
        }
        public HikCamera
            Camera {
            get;
            private set;
        }

        /// <summary>
        /// Volatile so that State can be read without f_lock. Every write goes through
        /// SetSourceState.
        /// </summary>
        private volatile PSMediaSourceState
            f_state
                = PSMediaSourceState.Disconnected;
        /// <summary>
        /// Every call site of SetSourceState holds f_lock, so handlers run inside that lock and
        /// should not block on work that needs it.
        /// </summary>
        public event PSMediaSourceStateChangedHandler
            StateChanged;
        public PSMediaSourceState
            State {
            get {
                return this.f_state;
            }
        }

        /// <summary>
        /// Syncronization for state changed event.
        /// </summary>
        private object
            f_lock
                = new object();
        /// <summary>
        /// Exposes f_lock, which guards f_state, f_task, f_sdk_handles and f_timer, so outside code
        /// can act atomically with respect to state changes and SDK callbacks.
        /// </summary>
        public object
            Lock {
            get {
                return this.f_lock;
            }
        }

        /// <summary>
        /// Last error stored by Login or GenerateError. Disconnect resets it to null.
        /// </summary>
        public Exception
            Error {
            get {
                return this.f_error;
            }
        }

        public static CHCNetSDK.NET_DVR_TIME
            DateTimeToNET_DVR_TIME(
            DateTime value) {
            // Copies the calendar fields one to one. Milliseconds and DateTimeKind are dropped, so
            // 10:15:30.750 becomes 10:15:30.
            return new CHCNetSDK.NET_DVR_TIME {
                dwDay = (UInt32)value.Day,
                dwHour = (UInt32)value.Hour,
                dwMinute = (UInt32)value.Minute,
                dwMonth = (UInt32)value.Month,
                dwSecond = (UInt32)value.Second,
                dwYear = (UInt32)value.Year,
            };
        }

        public static DateTime
            NET_DVR_TIMEToDateTime(
            CHCNetSDK.NET_DVR_TIME value) {
            // Reverse of DateTimeToNET_DVR_TIME, returning a DateTime of unspecified kind. The
            // DateTime constructor throws ArgumentOutOfRangeException for out-of-range fields, for
            // example a month or day of zero.
            int
                day = (int)value.dwDay,
                hour = (int)value.dwHour,
                minute = (int)value.dwMinute,
                month = (int)value.dwMonth,
                second = (int)value.dwSecond;
            return new DateTime(
                (int)value.dwYear,
                month,
                day,
                hour,
                minute,
                second);
        }

        public void
            SendTask(PSMediaTask task) {
            // Starts a new media task. Under f_lock it disconnects any current task, builds fresh
            // SDKHandles, sets f_task, switches to Connecting and starts Login on a worker task.
            // It then subscribes to the IPC connection-broken event. An unsupported task type
            // throws NotSupportedException, but only after the previous task has already been
            // disconnected.
            if (task == null) {
                throw new ArgumentNullException("task");
            }
            lock (this.f_lock) {
                if (f_state != PSMediaSourceState.Disconnected) {
                    this.Disconnect();
                }

                switch (task.Type) {
                    case PSMediaTaskType.Live:
                    case PSMediaTaskType.Archive:
                    case PSMediaTaskType.Snapshot: {
                            // INIT.

                            f_sdk_handles
                                = new SDKHandles(this.Camera, this, task);

                            // The task is created before the state change and started after it.
                            // Login's first check takes f_lock, so it runs only after SendTask
                            // releases the lock, and it then finds these handles current.
                            Task login_task
                                = new Task(
                                    Login,
                                    new LoginParams() {
                                        Task = task,
                                        Handles = f_sdk_handles,
                                    });

                            this.f_task = task;
                            this.SetSourceState(
                                task,
                                PSMediaSourceState.Connecting);
                            login_task.Start();
                        }
                        break;
                    default:
                        throw new NotSupportedException("Данный тип видеозапроса не поддерживается.");
                }

                // Subscribed on each SendTask. Disconnect, which SendTask calls first whenever the
                // state is not Disconnected, removes the subscription, so each source holds at
                // most one.
                if (Driver.f_client is IPCRemoteClient) {
                    (Driver.f_client as IPCRemoteClient).ConnectionBroken
                        += HikSource_ConnectionBroken;
                }
            }
        }

        /// <summary>
        /// Helper for SendTask (uses asynchronously).
        /// </summary>
        private class LoginParams {
            /// <summary>
            /// Media task to perform.
            /// </summary>
            public PSMediaTask Task;
            /// <summary>
            /// You should abort if SDKHandles are different.
            /// </summary>
            public SDKHandles Handles;
        }

        /// <summary>
        /// Runs on a worker task. f_lock is not held around the SDK login, because the login
        /// calls block. After each blocking call the handles are compared with f_sdk_handles again.
        /// If Disconnect or an error replaced them meanwhile, the new SDK resources are cleaned up
        /// here and nothing is published.
        /// </summary>
        private void
            Login(object state) {
            LoginParams login_params
                = state as LoginParams;
            // Async close handler.
            lock (f_lock) {
                // If another SendTask, a Disconnect or an error replaced f_sdk_handles before this
                // worker ran, nothing has been acquired yet, so it simply exits.
                if (login_params.Handles != f_sdk_handles) {
                    Trace.WriteLine("HikSource: exiting login due to invalid sdk_handles.");
                    return;
                }
            }

            // Blocking login outside f_lock. A result of -1 means failure, with the SDK error
            // returned in error.
            int user_id
                = this.Camera.Server.NET_DVR_Login(
                out var error);
            // One synchronous access to this object here.
            if (user_id == -1) {
                lock (f_lock) {
                    // The error is recorded only while these handles are still current, so a stale
                    // login failure cannot overwrite the state of a newer task.
                    if (login_params.Handles == f_sdk_handles) {
                        f_error = error;
                        SetSourceState(
                            login_params.Task,
                            PSMediaSourceState.Error);
                    }
                }
                Trace.WriteLine("HikSource: Login failed: " + error.ToString());
                return;
            }

            // Step 3c. start task in driver thread aspect. Synchronous.
            lock (f_lock) {
                // Async close handler.
                if (login_params.Handles != f_sdk_handles) {
                    Trace.WriteLine("HikSource: Cleanup via invalid task.");
                    // The session just opened belongs to abandoned handles. Storing user_id lets
                    // their Cleanup log out, and StartCleanup runs that cleanup off this thread.
                    lock (login_params.Handles) {
                        login_params.Handles.f_user_id = user_id;
                    }
                    login_params.Handles.StartCleanup();
                    return;
                }
            }

            // Step 3d: finish in this aspect. Multiple synchronous access.
            SDKHandles handles
                = login_params.Handles;
            // The handles are locked for the whole setup so that callbacks arriving during setup
            // wait until the handles and call id are complete.
            // f_lock is taken first, in the order the callbacks take both, so that a callback waits at f_lock
            // instead of holding it while it waits for the handles (a deadlock with the f_lock sections below).
            lock (f_lock)
            lock (handles) {
                handles.f_user_id = user_id;

                PSMediaTask task = login_params.Task;
                switch (task.Type) {
                    case PSMediaTaskType.Live: {
                            // The call id is registered in f_call_map before RealPlay starts with
                            // it, so live data that arrives at once can be routed. That data then
                            // waits at f_lock until setup ends.
                            handles.CallID
                                = Interlocked.Increment(ref f_call_id_gen);

                            // Low-quality avaliable from fragment reviewer only.
                            bool
                                low_quality
                                    = task.UseLowQuality;
                            // The global proxy setting can only force low quality on. It never
                            // turns a low-quality request back to full quality.
                            if (PSMediaConfig.UseProxy && PSMediaConfig.UseProxyLowQuality) {
                                // Proxy low quality enforced globaly.
                                low_quality = true;
                            }

                            handles.f_real_handle
                                = Driver.NET_DVR_RealPlay_V30(
                                    handles.f_user_id,
                                    Camera.Channel,
                                    handles.CallID,
                                    low_quality,
                                    out error);
                            // Live frame stamps use DateTime.Now directly, so here f_start_pos
                            // only records when the live stream was started.
                            handles.f_start_pos = DateTime.Now;

                            //Async close handler compatible. Multiple synchronous access.
                            lock (f_lock) {
                                // Monitor locks are reentrant, so this nested lock on f_lock,
                                // already held by the outer statement, does not block.
                                if (login_params.Handles != f_sdk_handles) {
                                    Trace.WriteLine("HikSource: Cleanup via invalid task 1.");
                                    login_params.Handles.StartCleanup();
                                    return;
                                }

                                // When RealPlay fails, the task is dropped and the handles are
                                // released. The state goes to Error until Disconnect or a new
                                // SendTask changes it.
                                if (login_params.Handles.f_real_handle == -1) {
                                    f_error = error;
                                    SetSourceState(
                                        task,
                                        PSMediaSourceState.Error);
                                    Trace.WriteLine("HikSource: Cleanup via RealPlay fail: " + f_error.ToString());
                                    f_task = null;
                                    login_params.Handles.StartCleanup();
                                } else {
                                    f_sdk_handles = login_params.Handles;
                                }
                            }
                            break;
                        }
                    case PSMediaTaskType.Snapshot:
                    case PSMediaTaskType.Archive: {
                            // Searches recordings in a two-hour window centred on the requested
                            // position. For example, a position of 14:30 searches from 13:30 to
                            // 15:30.
                            var files
                                = Driver.SearchFiles(
                                    handles.f_user_id,
                                    handles.Camera.Channel,
                                    task.Position - TimeSpan.FromHours(1),
                                    task.Position + TimeSpan.FromHours(1));
                            if (files != null && files.Length > 0) {
                                // Picks the recording nearest the position. If the position falls
                                // outside that recording, the block below moves it inside.
                                var file
                                    = SelectFile(
                                        files,
                                        task.Position);
                                if (!FileContainsPosition(file, task.Position)) {
                                    // Fragment spread changed.
                                    // Need correction.
                                    DateTime
                                        pos_corr = task.Position;
                                    DateTime
                                        file_start = HikSource.NET_DVR_TIMEToDateTime(file.struStartTime),
                                        file_end = HikSource.NET_DVR_TIMEToDateTime(file.struStopTime);
                                    Trace.WriteLine(String.Format("HikSource: File miss detected (pos={2},start={0},end={1}).",
                                        file_start.TimeOfDay,
                                        file_end.TimeOfDay,
                                        pos_corr.TimeOfDay));
                                    // Example with a 10:00–10:30 recording and a 5 s
                                    // FragmentEndDelta: position 10:45 becomes 10:29:55, and
                                    // position 09:50 becomes 10:00. If the delta is longer than
                                    // the recording, the first branch falls back to the
                                    // recording's start.
                                    if (pos_corr >= file_end) {
                                        pos_corr
                                            = file_end - task.FragmentEndDelta;
                                        if (pos_corr < file_start) {
                                            pos_corr
                                                = file_start;
                                        }
                                    } else {
                                        pos_corr
                                            = file_start;
                                    }
                                    // Final guard that keeps the position within [start, end). Any
                                    // corrected value outside that range, including one exactly at
                                    // end, is reset to start.
                                    if (pos_corr < file_start || pos_corr >= file_end) {
                                        pos_corr = file_start;
                                    }
                                    Trace.WriteLine(String.Format("HikSource: Decided pos={0}.",
                                        pos_corr.TimeOfDay));
                                    task.Position = pos_corr;
                                }
                            } else {
                                Trace.WriteLine(String.Format("HikSource.Login: SearchFiles failed (IsFromLive={0}, FragmentFailedFromLiveAdvanceS={1}).",
                                    task.IsFromLive, this.Camera.FragmentFailedFromLiveAdvanceS));
                                // Maybe video seam on archive server.
                                var advance
                                    = TimeSpan.FromSeconds(
                                        this.Camera.FragmentFailedFromLiveAdvanceS);
                                var now
                                    = DateTime.Now;
                                // When no recording was found and the task came from live, a
                                // position nearer to now than FragmentFailedFromLiveAdvanceS is
                                // pulled back to that distance. With 30 s and a position 10 s ago,
                                // the position becomes 30 s before now. Older positions are left
                                // unchanged.
                                if (task.IsFromLive && (now - task.Position)
                                        < advance) {
                                    task.Position = now - advance;
                                }
                            }

                            DateTime
                                ndvr_start
                                    = task.Position;
                            // The playback end time is one day past the start position.
                            DateTime
                                ndvr_end
                                    = task.Position + TimeSpan.FromDays(1);
                            // Archive frame stamps are f_start_pos plus the decoder's millisecond
                            // stamp, so this must be the position after correction.
                            handles.f_start_pos = task.Position;
                            handles.f_play_handle
                                = Driver.NET_DVR_PlayBackByTime(
                                    handles.f_user_id,
                                    Camera.Channel,
                                    ndvr_start,
                                    ndvr_end,
                                    out error);
                            //Async close handler compatible. Multiple synchronous access.
                            lock (f_lock) {
                                if (login_params.Handles != f_sdk_handles) {
                                    Trace.WriteLine("HikSource: Archive cleanup via invalid handles.");
                                    login_params.Handles.StartCleanup();
                                    return;
                                }

                                if (login_params.Handles.f_play_handle == -1) {
                                    f_error = error;
                                    Trace.WriteLine("HikSource: Archive cleanup: " + f_error.ToString());
                                    SetSourceState(
                                        task,
                                        PSMediaSourceState.Error);
                                    f_task = null;
                                    login_params.Handles.StartCleanup();
                                } else {
                                    // For archive, the call id is assigned only after playback has
                                    // opened. The data callback is then attached to that id and
                                    // playback is started. A failure at either SDK step sets Error
                                    // and releases the handles, as a failed open does.
                                    handles.CallID
                                        = Interlocked.Increment(ref f_call_id_gen);
                                    if (!Driver.NET_DVR_SetPlayDataCallBack(
                                            login_params.Handles.f_play_handle,
                                            handles.CallID,
                                            out error)) {
                                        f_error = error;
                                        Trace.WriteLine("HikSource: Archive cleanup: " + f_error.ToString());
                                        SetSourceState(
                                            task,
                                            PSMediaSourceState.Error);
                                        f_task = null;
                                        login_params.Handles.StartCleanup();
                                    } else if (!Driver.NET_DVR_PlayBackControl(
                                            login_params.Handles.f_play_handle,
                                            (uint)CHCNetSDK.NET_DVR_PLAYSTART,
                                            1,
                                            out error)) {
                                        f_error = error;
                                        Trace.WriteLine("HikSource: Archive cleanup: " + f_error.ToString());
                                        SetSourceState(
                                            task,
                                            PSMediaSourceState.Error);
                                        f_task = null;
                                        login_params.Handles.StartCleanup();
                                    } else {
                                        f_sdk_handles = login_params.Handles;
                                    }
                                }
                            }
                            break;
                        }
                }

                // Apply max streaming timer.
                lock (f_lock) {
                    // The stall timer is created only while these handles are still f_sdk_handles,
                    // and any earlier timer is disposed first. It carries the handles as state so
                    // OnTimer can ignore ticks from a replaced task. Both the first tick and the
                    // period are 60 s.
                    if (f_sdk_handles == login_params.Handles) {
                        if (f_timer != null) {
                            f_timer.Dispose();
                            f_timer = null;
                        }

                        f_timer
                            = new Timer(
                                OnTimer,
                                f_sdk_handles,
                                60000,
                                60000);
                    }
                }
            }
        }

        /// <summary>
        /// Is <paramref name="file"/> contains time point <paramref name="pos"/>?
        /// </summary>
        private static bool
            FileContainsPosition(
                CHCNetSDK.NET_DVR_FIND_DATA file,
                DateTime pos) {
            // Both ends are inclusive, unlike the [start, end) guard Login applies after a
            // correction.
            DateTime
                start = NET_DVR_TIMEToDateTime(file.struStartTime),
                end = NET_DVR_TIMEToDateTime(file.struStopTime);
            return pos >= start && pos <= end;
        }

        /// <summary>
        /// Walks the list keeping the latest file whose distance does not exceed the best so far,
        /// and stops at the first increase, so the choice depends on list order. Example: distances
        /// of 30 min, 0, 0 and 10 min select the third file, because ties move the choice forward.
        /// An empty array would make result.Value throw; Login calls this only with at least one
        /// file.
        /// </summary>
        private static CHCNetSDK.NET_DVR_FIND_DATA
            SelectFile(
                CHCNetSDK.NET_DVR_FIND_DATA[] files,
                DateTime pos) {
            // First suitable fragment must have min distance.
            CHCNetSDK.NET_DVR_FIND_DATA? result
                = null;
            TimeSpan? min_distance = null;
            foreach (var file in files) {
                var distance = GetDistance(file, pos);
                if (min_distance != null && distance > min_distance) {
                    break;
                }
                result = file;
                min_distance = distance;
            }
            return result.Value;
        }

        private static TimeSpan
            GetDistance(
                CHCNetSDK.NET_DVR_FIND_DATA file,
                DateTime pos) {
            // Returns zero when pos lies within the recording, inclusive at both ends, and
            // otherwise the gap to the nearer edge. For example, 09:50 against a 10:00–10:30
            // recording gives 10 min.
            DateTime
                start = NET_DVR_TIMEToDateTime(file.struStartTime),
                end = NET_DVR_TIMEToDateTime(file.struStopTime);
            if (pos < start) {
                return start - pos;
            }
            if (pos > end) {
                return pos - end;
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Lists the recordings on a channel between start and stop, using an SDK find handle. It
        /// returns null, after tracing the SDK error, when the search cannot be opened. Otherwise
        /// it returns an array, possibly empty, and closes the find handle after fetching.
        /// </summary>
        internal static CHCNetSDK.NET_DVR_FIND_DATA[]
            SearchFiles(
                int user_id,
                int channel,
                DateTime start,
                DateTime stop) {
            // CONVERT INTO NDVR STRUCTURE
            CHCNetSDK.NET_DVR_TIME
                nd_start = DateTimeToNET_DVR_TIME(start),
                nd_stop = DateTimeToNET_DVR_TIME(stop);

            // SEARCH SinFILE LIST
            int
                nd_find_handle
                    = CHCNetSDK.NET_DVR_FindFile(
                        user_id,
                        channel,
                        0xFF,
                        ref nd_start,
                        ref nd_stop);
            if (nd_find_handle == -1) {
                Trace.WriteLine(String.Format("HikSource.SearchFiles: user_id={0},channel={1},nd_start={2},nd_stop={3}: {4}",
                    user_id,
                    channel,
                    nd_start,
                    nd_stop,
                    HikException.GetLastError(true).ToString()));
                return null;
            }

            // FETCH SearchFiles
            List<CHCNetSDK.NET_DVR_FIND_DATA>
                result
                    = new List<CHCNetSDK.NET_DVR_FIND_DATA>();
            CHCNetSDK.NET_DVR_FIND_DATA
                nd_find_file_data
                    = default(CHCNetSDK.NET_DVR_FIND_DATA);
            bool
                done = false;
            // Polls NET_DVR_FindNextFile. A found file is added to the list; because the struct is
            // a value, each Add stores a copy. The still-searching status waits 50 ms and retries.
            // Any other status, including the end of the list and errors, ends the loop.
            while (!done) {
                var nd_file_state
                    = CHCNetSDK.NET_DVR_FindNextFile(
                        nd_find_handle,
                        ref nd_find_file_data);
                switch (nd_file_state) {
                    case CHCNetSDK.NET_DVR_FILE_SUCCESS: {
                            result.Add(nd_find_file_data);
                        }
                        break;
                    case CHCNetSDK.NET_DVR_ISFINDING:
                        Thread.Sleep(50);
                        break;
                    default:
                        done = true;
                        break;
                }
            }
            CHCNetSDK.NET_DVR_FindClose(nd_find_handle);

            return result.ToArray();
        }

        /// <summary>
        /// Answer for task timeout problem.
        /// </summary>
        /// <param name="state">SDKHandles</param>
        private void
            OnTimer(object state) {
            // Stall check every 60 s. A tick for handles other than the current ones, or after the
            // timer was cleared, does nothing. If no frame arrived since the previous tick, the
            // source fails with a TimeoutException; otherwise the current count is stored.
            // Example: a count of 250 at one tick is stored, and still 250 at the next tick raises
            // the error, roughly 60 to 120 s after the last frame.
            SDKHandles
                local_sdk_handles
                    = state as SDKHandles;
            lock (f_lock) {
                if (f_timer == null
                        || f_sdk_handles != local_sdk_handles) {
                    // Stale timer.
                    return;
                }
                if (f_sdk_handles.f_frame_count == f_sdk_handles.f_last_check_frame_count) {
                    GenerateError(
                        new TimeoutException("Нет видео"));
                } else {
                    Interlocked.Exchange(
                        ref f_sdk_handles.f_last_check_frame_count,
                        Interlocked.CompareExchange(
                            ref f_sdk_handles.f_frame_count,
                            0, 0));
                }
            }
        }

        /// <summary>
        /// Handles one archive playback packet, under f_lock and then the handles' lock. A packet
        /// is accepted only if a task is set and both the play handle and the call id match the
        /// current handles. The header packet opens the decoder port while Connecting and switches
        /// to Connected. Stream packets are fed into that port only once Connected. The return
        /// value goes back to the SDK through SDKHandles.PlayDataCallBack.
        /// </summary>
        private bool
            PlayDataCallback(
                int lPlayHandle,
                uint dwDataType,
                byte[] buffer,
                int User) {

            bool
                do_callbacks
                    = true;
            Stopwatch watch
                = new Stopwatch();
            watch.Start();

            // Step 1: context checking. Synchronous sections.
            lock (this.f_lock) {
                if (this.f_task == null
                        || f_sdk_handles == null
                        || f_sdk_handles.f_play_handle != lPlayHandle
                        || f_sdk_handles.CallID != User) {

                    // Stale callback.
                    return do_callbacks;
                }

                // Multiple sync invocations.
                lock (f_sdk_handles) {
                    // An f_user_id of -1 means Cleanup has already run on these handles, even
                    // though they still look current, so the packet is skipped.
                    if (f_sdk_handles.f_user_id == -1) {
                        Trace.WriteLine("HikSource: playDataCallback exit due to handles cleanup.");
                        return do_callbacks;
                    }

                    switch (dwDataType) {
                        case (uint)CHCNetSDK.NET_DVR_SYSHEAD: {
                                // The header is handled only while Connecting. A repeated header
                                // after Connected is ignored.
                                if (f_state != PSMediaSourceState.Connecting) {
                                    // Paranoid.
                                    return do_callbacks;
                                }

                                // Init decoder.
                                if (!PlayCtrl.PlayM4_GetPort(ref f_sdk_handles.f_play_port)) {
                                    // Each decoder setup failure goes through GenerateError, which
                                    // releases the handles and sets Error. The callback still
                                    // returns true in that case.
                                    GenerateError(
                                        new HikPlayException("PLAYM4: Ошибка получения порта."));
                                    return do_callbacks;
                                }

                                unsafe {
                                    if (buffer != null && buffer.Length != 0) {
                                        var
                                            open_mode =
                                                f_sdk_handles.Task.IsExportMode
                                                    ? PlayCtrl.STREAME_FILE
                                                    : PlayCtrl.STREAME_FILE;
                                        // Setup runs in this order: stream mode, open with the
                                        // header bytes and a 6 MiB (6,291,456-byte) buffer,
                                        // display callback, then play. Connected is set only after
                                        // all four succeed. An empty header leaves the port taken
                                        // but the state at Connecting.
                                        if (!PlayCtrl.PlayM4_SetStreamOpenMode(
                                                f_sdk_handles.f_play_port,
                                                open_mode)) {
                                            GenerateError(
                                                HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                            return do_callbacks;
                                        }

                                        // Open AVI stream.
                                        if (!PlayCtrl.PlayM4_OpenStream(
                                                f_sdk_handles.f_play_port,
                                                ref buffer[0],
                                                (UInt32)buffer.Length,
                                                6 * 1024 * 1024)) {
                                            GenerateError(
                                                HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                            return do_callbacks;
                                        }

                                        // Set display callback.
                                        f_sdk_handles.f_display_func_cb
                                            = new PlayCtrl.DISPLAYCBFUN(
                                                this.RemoteDisplayCBFun);
                                        if (!PlayCtrl.PlayM4_SetDisplayCallBack(
                                                f_sdk_handles.f_play_port,
                                                f_sdk_handles.f_display_func_cb)) {
                                            GenerateError(
                                                HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                            return do_callbacks;
                                        }

                                        // Start playing.
                                        if (!PlayCtrl.PlayM4_Play(
                                                f_sdk_handles.f_play_port,
                                                IntPtr.Zero)) {
                                            GenerateError(
                                                HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                            return do_callbacks;
                                        }

                                        // We are ready.
                                        this.SetSourceState(
                                            this.f_task,
                                            PSMediaSourceState.Connected);
                                    }
                                }
                            }
                            break;
                        case (uint)CHCNetSDK.NET_DVR_STREAMDATA: {
                                if (f_state != PSMediaSourceState.Connected) {
                                    // Paranoid.
                                    return do_callbacks;
                                }

                                unsafe {
                                    // Data is fed only once a port exists. Packets that are empty
                                    // or arrive with no port are dropped, and true is returned.
                                    if (buffer != null && buffer.Length != 0 && f_sdk_handles.f_play_port != -1) {
                                        int
                                            sleep_count
                                                = 0;
                                        // Retries the feed while the decoder reports error code
                                        // 11, sleeping 2 ms and adding 2 to sleep_count each time.
                                        // Values 0, 2, … 48 give 25 sleeps, about 50 ms, before it
                                        // gives up at 50. Any other error code ends the attempt at
                                        // once. The whole loop runs with f_lock held, so other
                                        // callbacks and Disconnect wait for it.
                                        while (true) {
                                            if (PlayCtrl.PlayM4_InputData(
                                                    f_sdk_handles.f_play_port,
                                                    ref buffer[0],
                                                    (UInt32)buffer.Length)) {
                                                // Successful feeds slower than 10 ms are traced. The
                                                // watch started at entry, so time spent waiting for
                                                // locks is included.
                                                watch.Stop();
                                                if (watch.ElapsedMilliseconds > 10) {
                                                    Trace.WriteLine(String.Format("PlayDataCallback finished in {0}.",
                                                        watch.ElapsedMilliseconds));
                                                }
                                                return true;
                                            } else {
                                                uint
                                                    pm4_error = PlayCtrl.PlayM4_GetLastError(f_sdk_handles.f_play_port);
                                                if (pm4_error != 11) {
                                                    Trace.WriteLine(String.Format("PlayM4_InputData failed with {0}.",
                                                        pm4_error));
                                                    return do_callbacks;
                                                }
                                                if (sleep_count >= 50) {
                                                    Trace.WriteLine(String.Format("PlayDataCallback: Stream broken (i={0})", sleep_count));
                                                    return do_callbacks;
                                                }
                                                // Once a retry happens this value becomes false, for
                                                // the case where the buffer stays full. A later
                                                // successful retry returns true directly and does
                                                // not use this value.
                                                do_callbacks = false;
                                                if (sleep_count == 0) {
                                                    Trace.WriteLine("PlayDataCallback: Failed to input data.");
                                                }
                                                Thread.Sleep(2);
                                                sleep_count += 2;
                                            }
                                        } //while (true)
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            } //lock(f_lock)

            // Step 2a: finish in call-stack aspect. Don't block anything.
            // Step 2b: top-half finish in driver aspect. Must follow one rule:
            //          Don't block before finish.
            // Step 3:  bottom-half finish in driver aspect.
            return do_callbacks;
        }

        /// <summary>
        /// Live-stream counterpart of PlayDataCallback, with the same current-handles check and
        /// locking. f_real_data_call_count counts calls in progress so that concurrent entry can be
        /// traced, and the finally keeps it balanced on every return path. Unlike the archive path,
        /// a packet in the wrong state raises an error, and a stream the decoder keeps rejecting
        /// for about a second fails the source.
        /// </summary>
        private void
            RealDataCallBack(
                int lRealHandle,
                uint dwDataType,
                byte[] buffer,
                int call_id) {
            int
                call_count
                    = Interlocked.Increment(
                        ref this.f_real_data_call_count);
            try {
                // Concurrent entries above 1 are traced, with a further message above 8. No call
                // is refused; each one goes on to the checks below.
                if (call_count > 1) {
                    Trace.WriteLine(String.Format("HikSource.RealDataCallBack[{0}]: Concurent count {1}.",
                        call_id,
                        call_count));
                }
                if (call_count > 8) {
                    Trace.WriteLine(String.Format("HikSource.RealDataCallBack[{0}]: Concurent limit {1}.",
                        call_id,
                        call_count));
                }
                // Step 1: context checking. Two nested synchronous sections.
                lock (this.f_lock) {
                    // A mismatched handle or call id means the callback belongs to handles that
                    // were replaced or cleaned up, so it is traced and dropped.
                    if (this.f_task == null
                            || f_sdk_handles == null
                            || f_sdk_handles.f_real_handle != lRealHandle
                            || f_sdk_handles.CallID != call_id) {
                        // Stale callback.
                        Trace.WriteLine("HikSource: RealDataCallBack due to invalid context: nRealHandle=" + lRealHandle);
                        return;
                    }

                    // Multiple sync invocations.
                    lock (f_sdk_handles) {
                        if (f_sdk_handles.f_user_id == -1) {
                            Trace.WriteLine("HikSource: RealDataCallback exit due to handles cleanup.");
                            return;
                        }

                        unsafe {
                            switch (dwDataType) {
                                case CHCNetSDK.NET_DVR_SYSHEAD: {
                                        // A header after Connected is ignored. In any other state
                                        // besides Connecting it is an error, raised only once
                                        // because the Error state is left alone.
                                        if (f_state != PSMediaSourceState.Connecting) {
                                            if (f_state == PSMediaSourceState.Connected) {
                                                Trace.WriteLine("Here");
                                                return;
                                            }
                                            string
                                                message = String.Format("HikSource: NET_DVR_SYSHEAD invalid state: {0}.", f_state);
                                            Trace.WriteLine(message);
                                            if (f_state != PSMediaSourceState.Error) {
                                                this.GenerateError(
                                                    new HikException(message));
                                            }
                                            // Paranoid.
                                            return;
                                        }

                                        // Init decoder.
                                        if (!PlayCtrl.PlayM4_GetPort(ref f_sdk_handles.f_play_port)) {
                                            this.GenerateError(
                                                new HikPlayException("PLAYM4: Ошибка получения порта."));
                                            return;
                                        }

                                        // Live uses real-time stream mode and a 2 MiB
                                        // (2,097,152-byte) source buffer, against 6 MiB for
                                        // archive. An empty header leaves the port taken and the
                                        // state at Connecting.
                                        if (buffer != null && buffer.Length != 0) {
                                            if (!PlayCtrl.PlayM4_SetStreamOpenMode(
                                                    f_sdk_handles.f_play_port,
                                                    PlayCtrl.STREAME_REALTIME)) {
                                                Trace.WriteLine("RealDataCallBack: PlayM4_SetStreamOpenMode failed.");
                                                this.GenerateError(
                                                    HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                                return;
                                            }
                                            if (!PlayCtrl.PlayM4_OpenStream(
                                                    f_sdk_handles.f_play_port,
                                                    ref buffer[0],
                                                    (UInt32)buffer.Length,
                                                    2 * 1024 * 1024)) {
                                                Trace.WriteLine("RealDataCallBack: PlayM4_OpenStream failed.");
                                                this.GenerateError(
                                                    HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                                return;
                                            }

                                            // Set display callback.
                                            f_sdk_handles.f_display_func_cb
                                                = new PlayCtrl.DISPLAYCBFUN(this.RemoteDisplayCBFun);
                                            if (!PlayCtrl.PlayM4_SetDisplayCallBack(
                                                    f_sdk_handles.f_play_port,
                                                    f_sdk_handles.f_display_func_cb)) {
                                                Trace.WriteLine("RealDataCallBack: PlayM4_SetDisplayCallBack failed.");
                                                this.GenerateError(
                                                    HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                                return;
                                            }

                                            // Start playing.
                                            if (!PlayCtrl.PlayM4_Play(
                                                    f_sdk_handles.f_play_port,
                                                    IntPtr.Zero)) {
                                                Trace.WriteLine("RealDataCallBack: PlayM4_Play failed.");
                                                this.GenerateError(
                                                    HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                                return;
                                            }

                                            // We are ready.
                                            this.SetSourceState(
                                                this.f_task,
                                                PSMediaSourceState.Connected);
                                            Trace.WriteLine("HikSource: NET_DVR_SYSHEAD OK: " + f_sdk_handles.ToString());
                                        } else {
                                            Trace.WriteLine("HikSource: NET_DVR_SYSHEAD: dwBufSize = null.");
                                        }
                                    }
                                    break;
                                case CHCNetSDK.NET_DVR_STREAMDATA: {
                                        if (f_state != PSMediaSourceState.Connected) {
                                            // Paranoid.
                                            string
                                                message = String.Format("HikSource: NET_DVR_STREAMDATA invalid state {0}.", f_state);
                                            Trace.WriteLine(message);
                                            if (f_state != PSMediaSourceState.Error) {
                                                this.GenerateError(
                                                    new HikException(message));
                                            }
                                            return;
                                        }

                                        if (buffer != null && buffer.Length != 0 && f_sdk_handles.f_play_port != -1) {
                                            // Up to 100 attempts with 10 ms sleeps, about one
                                            // second in all, before the stream is declared timed
                                            // out and the decoder's last error is raised. The loop
                                            // holds f_lock the whole time.
                                            for (int i = 0; i < 100; ++i) {
                                                if (PlayCtrl.PlayM4_InputData(
                                                        f_sdk_handles.f_play_port,
                                                        ref buffer[0],
                                                        (UInt32)buffer.Length)) {
                                                    return;
                                                } else {
                                                    Trace.WriteLine("HikSource: PlayM4_InputData sleep.");
                                                    Thread.Sleep(10);
                                                }
                                            }
                                            Trace.WriteLine("HikSource: NET_DVR_STREAMDATA time out.");
                                            this.GenerateError(
                                                HikPlayException.GetLastError(f_sdk_handles.f_play_port, true));
                                        }
                                    }
                                    break;
                                default:
                                    // Unsupported callback.
                                    break;
                            }
                        }
                    }
                }

                // Step 2a: finish in call-stack aspect. Don't block anything.
                // Step 2b: top-half finish in driver aspect. Must follow one rule:
                //          Don't block before finish.
                // Step 3:  bottom-half finish in driver aspect.
            } finally {
                Interlocked.Decrement(ref this.f_real_data_call_count);
            }
        }

        /// <summary>
        /// Decoder display callback: it converts the decoded picture into a 32-bit bitmap, wraps it
        /// as a HikFrame and raises Received. Checks and frame building happen under f_lock and the
        /// handles' lock, and the event is raised after both are released, so handlers may call
        /// back into the source. Exceptions anywhere are traced and swallowed so they do not reach
        /// the decoder's thread.
        /// </summary>
        private void
            RemoteDisplayCBFun(
                int nPort,
                IntPtr pBuf,
                int nSize,
                int nWidth,
                int nHeight,
                int nStamp,
                int nType,
                int nReserved) {
            try {
                // Step 1: context checking. Two nested synchronous sections.
                PSMediaFrameReceivedArgs
                    frame_args
                        = null;
                lock (this.f_lock) {
                    // Frames count only while Connected and only when they come from the current
                    // port. A display call from a port that was freed or replaced is dropped.
                    if (f_state != PSMediaSourceState.Connected
                            || this.f_task == null
                            || f_sdk_handles == null
                            || f_sdk_handles.f_play_port != nPort) {
                        Trace.WriteLine("HikSource: RemoteDisplayCBFun: exit due to invalid context.");
                        return;
                    }

                    // Ugly broken Hik ActiveX part.
                    if (Interlocked.CompareExchange(ref this.f_unprocessed_frames, 0, 0) >= MAX_UNPROCESSED_FRAMES) {
                        Trace.WriteLine("HikSource: Обработчик не успевает обработать входной поток.");
                        this.GenerateError(
                            new Exception("Обработчик не успевает обработать входной поток."));
                        return;
                    }

                    // Multiple sync invocations.
                    lock (f_sdk_handles) {
                        if (f_sdk_handles.f_user_id == -1) {
                            Trace.WriteLine("HikSource: playDataCallback exit due to handles cleanup.");
                            return;
                        }

                        // Important: process in synchronous section for play_port.
                        if (this.Received != null) {
                            uint
                                bmp_sizeof;
                            {
                                // The bitmap size is 54 header bytes plus one row per line, with
                                // 4-byte pixels and each row rounded up to a multiple of 4 bytes.
                                // Example: 640×480 gives rows of 2,560 bytes and 480 × 2,560 + 54
                                // = 1,228,854 bytes.
                                int
                                    row_bytes
                                        = 4 * (
                                            (nWidth * 4 + 3) / 4);
                                bmp_sizeof
                                    = (uint)(nHeight * row_bytes)
                                        + 54;
                            }

                            // The buffer comes from the driver's unmanaged allocator and is passed
                            // to HikFrame together with the row stride.
                            var buffer
                                = Driver.UnmanagedAllocator.Alloc((int)bmp_sizeof);
                            unsafe {
                                if (PlayCtrl.PlayM4_GetBMP(f_sdk_handles.f_play_port, buffer.Pointer, bmp_sizeof, ref bmp_sizeof)) {
                                    // In a 32-bit process, the pixel rows after the 54-byte header
                                    // are reversed in place, top to bottom.
                                    if (!Environment.Is64BitProcess) {
                                        // Kostyl! In x86 architecture images are flipped.
                                        InvertRows((IntPtr)buffer.Pointer + 54, nHeight, 4 * ((nWidth * 4 + 3) / 4));
                                    }
                                    DateTime
                                        frame_stamp; ;
                                    // Live frames are stamped with the wall clock. Archive and
                                    // snapshot frames get f_start_pos plus nStamp milliseconds;
                                    // for example, 10:00:00 plus 1500 gives 10:00:01.5. The stamp
                                    // is also written back to f_task.Position.
                                    switch (f_task.Type) {
                                        case PSMediaTaskType.Live: {
                                                frame_stamp
                                                    = DateTime.Now;
                                            }
                                            break;
                                        default: {
                                                frame_stamp
                                                    = f_sdk_handles.f_start_pos
                                                        + TimeSpan.FromMilliseconds(nStamp);
                                            }
                                            break;
                                    }
                                    f_task.Position
                                        = frame_stamp;
                                    HikFrame
                                        frame
                                            = new HikFrame(this, f_task, buffer, frame_stamp, nWidth, nHeight, 4 * ((nWidth * 4 + 3) / 4));

                                    // Testmode check should be before job processing.
                                    if (f_task.IsTestMode) {
                                        // A mostly black frame in test mode disconnects the source
                                        // and returns before frame_args is set, so no Received
                                        // event is raised for it.
                                        if (this.CheckNoVideo(frame)) {
                                            this.Disconnect();
                                            return;
                                        }
                                    }

                                    frame_args = new PSMediaFrameReceivedArgs(this, f_task, frame);

                                    // For a snapshot, Disconnect runs after frame_args is built,
                                    // so the single frame is still delivered once the locks are
                                    // released. Disconnect clears f_sdk_handles, which is why the
                                    // counter update below checks for null.
                                    if (f_task.Type == PSMediaTaskType.Snapshot) {
                                        // Single frame task should disconnect from SDK
                                        // cause we have no way to repone SINGLE FRAME
                                        // mode from SDK components.
                                        this.Disconnect();
                                    } else if (f_task.Type == PSMediaTaskType.Archive) {
                                        // Speed is applied once, on the first archive frame, by
                                        // stepping the decoder: ×2, ×4 and ×8 give 1, 2 and 3
                                        // steps, and 16 or more gives 4. Other magnitudes, such as
                                        // 3 or 0, keep normal speed. Positive speeds call
                                        // PlayM4_Fast and zero or negative ones PlayM4_Slow, so −4
                                        // gives two PlayM4_Slow calls. Step failures are only
                                        // traced.
                                        if (f_sdk_handles.f_frame_count == 0) {
                                            // Switch to appropriate speed mode.
                                            int
                                                speed = (int)f_task.Speed;
                                            bool
                                                forward = speed > 0;
                                            speed = Math.Abs(speed);
                                            int
                                                fast_count = 0;
                                            switch (speed) {
                                                case 1: /*x1*/ {
                                                        // Do nothing. Player setting - default.
                                                    }
                                                    break;
                                                case 2: /*x2*/ {
                                                        fast_count = 1;
                                                    }
                                                    break;
                                                case 4: /*x4*/ {
                                                        fast_count = 2;
                                                    }
                                                    break;
                                                case 8: /*x8*/ {
                                                        fast_count = 3;
                                                    }
                                                    break;
                                                default: /*x16*/
                                                    if (speed >= 16) {
                                                        fast_count = 4;
                                                    }
                                                    break;
                                            }

                                            for (int fc = 0; fc < fast_count; fc += 1) {
                                                if (forward) {
                                                    if (!PlayCtrl.PlayM4_Fast(
                                                            f_sdk_handles.f_play_port)) {
                                                        Trace.WriteLine(HikPlayException.GetLastError(f_sdk_handles.f_play_port, true).ToString());
                                                    }
                                                } else {
                                                    if (!PlayCtrl.PlayM4_Slow(
                                                            f_sdk_handles.f_play_port)) {
                                                        Trace.WriteLine(HikPlayException.GetLastError(f_sdk_handles.f_play_port, true).ToString());
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (f_sdk_handles != null) {
                                        Interlocked.Increment(
                                            ref f_sdk_handles.f_frame_count);
                                    }
                                } else {
                                    Trace.WriteLine("HikSource: PlayM4_GetBMP failed: " + PlayCtrl.PlayM4_GetLastError(f_sdk_handles.f_play_port));
                                }
                            }
                        }
                    }
                }

                // Important: fire outside all the sync sections.
                if (frame_args != null
                        && this.Received != null) {
                    this.Received(this, frame_args);
                }
            } catch (Exception e) {
                Trace.WriteLine(String.Format("HikSource.RemoteDisplayCBFun: {0}: {1}",
                    e.GetType(), e.Message));
                Trace.WriteLine(String.Format("HikSource.RemoteDisplayCBFun: {0}",
                    e.StackTrace));
            }
        }

        /// <summary>
        /// Counts pixels whose red, green and blue are all zero, and reports no video when more
        /// than 80% of pixels are such. Example: 640×480 = 307,200 pixels with 250,000 black is
        /// about 81.4%, so the result is true. Any exception, including division by zero for an
        /// image with no pixels, also returns true, which disconnects a test-mode source.
        /// </summary>
        private bool
            CheckNoVideo(HikFrame frame) {
            try {
                int
                    count = 0,
                    black_count = 0;
                using (var image = new ImageWrapper(frame)) {
                    foreach (var p in image) {
                        ++count;
                        var px = image[p];
                        if (px.R == 0 && px.G == 0 && px.B == 0) {
                            ++black_count;
                        }
                    }
                }
                return ((decimal)black_count / (decimal)count) * 100
                    > 80;
            } catch (Exception e) {
                Trace.WriteLine(String.Format("HikSource.CheckNoVideo: {0}: {1}",
                    e.GetType(), e.Message));
                return true;
            }
        }

        /// <summary>
        /// Raised from RemoteDisplayCBFun on the decoder's display-callback thread, outside the
        /// source's locks.
        /// </summary>
        public event PSMediaFrameReceivedHandler
            Received;

        /// <summary>
        /// Raises StateChanged only when the state actually changes, passing the old and new state.
        /// The field is written before the handlers run, so State already returns the new value
        /// inside them.
        /// </summary>
        private void
            SetSourceState(
                PSMediaTask task,
                PSMediaSourceState state) {
            if (state != this.f_state) {
                PSMediaSourceState
                    old_state = this.f_state;
                this.f_state = state;
                if (this.StateChanged != null) {
                    this.StateChanged(this, new PSMediaSourceStateChangedArgs(this, task != null ? task : null, old_state, state));
                }
            }
        }

        /// <summary>
        /// Puts the source into Error: it records the exception, starts cleanup of the current
        /// handles, drops the handles, task and timer, and raises StateChanged. It takes f_lock
        /// itself, which is reentrant for callers that already hold it. Because f_task is cleared
        /// first, the event carries a null task.
        /// </summary>
        private void
            GenerateError(
            Exception e) {
            lock (this.f_lock) {
                f_error = e;
                Trace.WriteLine("HikSource: Cleanup via generate error: " + e.ToString());
                f_sdk_handles.StartCleanup();
                f_sdk_handles = null;
                f_task = null;
                if (f_timer != null) {
                    f_timer.Dispose();
                    f_timer = null;
                }
                SetSourceState(
                    this.f_task,
                    PSMediaSourceState.Error);
            }
        }

        private void
            EmulateError() {
            GenerateError(
                new Exception("Emulated error."));
        }

        /// <summary>
        /// Stops the current task from any state other than Disconnected, including Error. It
        /// unsubscribes from connection loss, clears the task, error and timer, starts cleanup of
        /// any handles and raises StateChanged with a null task. When the source is already
        /// Disconnected, it only writes a trace.
        /// </summary>
        public void
            Disconnect() {
            lock (this.f_lock) {
                if (this.f_state != PSMediaSourceState.Disconnected) {
                    if (Driver.f_client is IPCRemoteClient) {
                        (Driver.f_client as IPCRemoteClient).ConnectionBroken
                            -= HikSource_ConnectionBroken;
                    }
                    f_task = null;
                    f_error = null;

                    if (f_timer != null) {
                        f_timer.Dispose();
                        f_timer = null;
                    }

                    if (f_sdk_handles != null) {
                        Trace.WriteLine("HikSource: Cleanup via disconnect.");
                        f_sdk_handles.StartCleanup();
                        f_sdk_handles = null;
                    }
                    this.SetSourceState(
                        null,
                        PSMediaSourceState.Disconnected);
                } else {
                    Trace.WriteLine("HikSource: Diconnecting disconnected.");
                }
            }
        }

        /// <summary>
        /// Тип получаемых данных, ожидаемый драйвером.
        /// </summary>
        public PSFrameFormat
            Format {
            // RGB32 matches the 4-byte pixels that RemoteDisplayCBFun requests from the decoder.
            get {
                return PSFrameFormat.RGB32;
            }
        }

        /// <summary>
        /// Flips an image vertically in place by swapping row y with row rowCount − 1 − y through
        /// two managed buffers. With 5 rows it swaps 0↔4 and 1↔3 and leaves row 2 alone; the middle
        /// row of an odd count never moves.
        /// </summary>
        private static void
            InvertRows(
                IntPtr imageData,
                int rowCount,
                int bytesPerRow) {
            byte[]
                row1 = new byte[bytesPerRow],
                row2 = new byte[bytesPerRow];
            for (int y1 = 0; y1 < rowCount / 2; ++y1) {
                int
                    offset1 = y1 * bytesPerRow,
                    offset2 = (rowCount - y1 - 1) * bytesPerRow;
                Marshal.Copy(imageData + offset1, row1, 0, bytesPerRow);
                Marshal.Copy(imageData + offset2, row2, 0, bytesPerRow);
                Marshal.Copy(row1, 0, imageData + offset2, bytesPerRow);
                Marshal.Copy(row2, 0, imageData + offset1, bytesPerRow);
            }
        }
    }
}
