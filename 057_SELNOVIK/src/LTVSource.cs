/*
 * Connects one camera of a DVR driver through the DVR_NET_SDK native library and turns its live or
 * archive video into frames for the host. SendTask starts a background thread in Run. Run logs in
 * through the driver and opens live play, or it finds a recording in the hour from the task's
 * position and opens time-based playback. It then idles until f_work is cleared, while the SDK
 * calls LiveDataReceived or ArchiveDataRecieved. Only frames of type 1 are copied into buffers
 * from the driver's allocator and raised through Received. Disconnect stops the open play handles
 * and reports Disconnected, and every state change goes through SetSourceState.
 */
using System;
using System.Threading;
using PS3Intrf;
using PSVideoIntrf;

namespace SELNOVIK
{
    #region источник LTV

    public sealed class LTVSource : IPSMediaSource, IPSMediaFrameSource
    {

        #region поля
        /// <summary>
        /// The task of the current run: Run stores it, and both SDK callbacks and Disconnect use it
        /// to tag frames and state events.
        /// </summary>
        private PSMediaTask f_task;
        private Exception f_error;

        private Thread f_thread;
        /// <summary>
        /// Keeps Run's wait loop going; SendTask sets it and Disconnect clears it.
        /// </summary>
        private bool f_work;
        private bool f_res;

        /// <summary>
        /// The delegates handed to the native SDK are held in fields so the garbage collector keeps
        /// them alive while the SDK may still call them.
        /// </summary>
        private DVR_NET_SDK.LIVE_DATA_CALLBACK LiveCallbackDelegate;
        private DVR_NET_SDK.PLAY_DATA_CALLBACK PlayCallbackDelegate;

        public LTVDriver Driver { get; private set; }
        public LTVCamera Camera { get; private set; }

        internal int f_unprocessed_frames = 0;

        object f_lock = new object();
        PSMediaSourceState f_state = PSMediaSourceState.Disconnected;

        /// <summary>
        /// SDK handles, where -1 means none; Disconnect only stops a handle above zero and then
        /// resets it to -1.
        /// </summary>
        int f_user_id = -1;
        int f_live_id = -1;
        int f_play_id = -1;

        static DVR_NET_SDK.YUV_DATA_CALLBACK yuvldc;

        /// <summary>
        /// Result codes of NET_SDK_FindNextTime: the file searches succeed on NEXT_TIME_OK and give
        /// up on NEXT_TIME_END.
        /// </summary>
        const int NEXT_TIME_END = 86;
        const int NEXT_TIME_OK = 87;

        #endregion
        #region конструктор

        public event PSMediaSourceStateChangedHandler StateChanged;
        private PSMediaFrameReceivedArgs received_args;
        public event PSMediaFrameReceivedHandler Received;

        /// <summary>
        /// Run waits on this with a 100 ms timeout on each pass, so a cleared f_work is noticed
        /// within about that time.
        /// </summary>
        private AutoResetEvent evtFrameReceive = new AutoResetEvent(false);


        public LTVSource(LTVDriver driver, LTVCamera camera)
        {
            if (driver == null)
                throw new ArgumentNullException("driver");

            if (camera == null)
                throw new ArgumentNullException("camera");

            Driver = driver;
            Camera = camera;
        }

        #endregion
        #region IPSMediaSource implementation

        /// <summary>
        /// Working values of the live callback; the archive callback declares its own locals with
        /// the same names, but shares f_buffer and dt.
        /// </summary>
        int size_buffer = 0;
        uint width = 0;
        uint height = 0;
        PS3Intrf.IPSManagedAllocator s_allocator;
        PS3Intrf.IPSManagedBuffer s_ibuffer;
        byte[] f_buffer;

        DateTime dt;

        public IPSMediaChannel Channel
        {
            get
            {
                return Camera;
            }
        }

        public Exception Error
        {
            get
            {
                return f_error;
            }
        }

        public object Lock
        {
            get
            {
                return f_lock;
            }
        }

        public PSMediaSourceState State
        {
            get
            {
                return f_state;
            }
        }

        /// <summary>
        /// Creates a new worker thread on every call, under f_lock, and passes it the task. The
        /// task starts as NotCompleted and Run later marks it Completed or Error.
        /// </summary>
        public void SendTask(PSMediaTask task)
        {
            if (null == task)
                throw new ArgumentNullException("task");

            task.Status = PSMediaTaskStatus.NotCompleted;

            lock (f_lock)
            {
                f_thread = new Thread(Run);
                f_thread.Name = "LTV.LTVSource";
                f_thread.IsBackground = true;
                // Set before the thread starts, so a Disconnect that comes while Run connects ends
                // the run.
                f_work = true;
                SetSourceState(task, PSMediaSourceState.Connecting);
                f_thread.Start(task);
            }

        }

        private DVR_NET_SDK.NET_SDK_ERROR error;

        void Run(object state)
        {
            Thread.VolatileWrite(ref f_unprocessed_frames, 0);
            PSMediaTask o = (PSMediaTask)state;
            f_task = o;

            try
            {
                SetSourceState(f_task, PSMediaSourceState.Connecting);
                // The driver returns a negative id when login fails; the SDK's last error then
                // gives the cause.
                f_user_id = Driver.GetUserId(Camera);

                int val;
                if (f_user_id < 0)
                    throw new Exception(string.Format("Login failed: {0}", GetError(out val)));

                switch (f_task.Type)
                {
                    case PSMediaTaskType.Live:
                        DVR_NET_SDK.NET_SDK_CLIENTINFO clientInfo = new DVR_NET_SDK.NET_SDK_CLIENTINFO();
                        // Camera.Channel counts from one and the SDK counts from zero, so channel
                        // 1 is sent as 0.
                        clientInfo.lChannel = Camera.Channel - 1;
                        // Stream 1 is requested when the task asks for low quality, otherwise
                        // stream 0.
                        int streamType = (f_task.UseLowQuality ? 1 : 0);
                        clientInfo.streamType = streamType;
                        clientInfo.hPlayWnd = IntPtr.Zero;
                        LiveCallbackDelegate = new DVR_NET_SDK.LIVE_DATA_CALLBACK(LiveDataReceived);

                        // No window is given, so frames reach the host only through
                        // LiveDataReceived; a result of -1 means failure.
                        f_live_id = DVR_NET_SDK.NET_SDK_LivePlay(f_user_id, ref clientInfo, LiveCallbackDelegate, IntPtr.Zero);
                        if (f_live_id == -1)
                        {
                            throw new Exception(string.Format("LivePlay failed: {0}", GetError(out val)));
                        }
                        break;
                    case PSMediaTaskType.Archive:
                        // When the task switches over from live, the start moves back by
                        // LiveToArchiveDelta; for example, a position of 12:00:30 with a 30 s
                        // delta starts at 12:00:00.
                        if (f_task.IsFromLive)
                        {
                            f_task.Position = f_task.Position.Add(-f_task.LiveToArchiveDelta);
                        }
                        DVR_NET_SDK.DD_TIME ddArchiveStartTime = DateTimeToDDTime(f_task.Position);
                        // Both the search and the playback cover one hour from the position, for
                        // example 12:00:00 to 13:00:00.
                        DVR_NET_SDK.DD_TIME ddArchiveEndTime = DateTimeToDDTime(f_task.Position.AddHours(1));

                        bool file_find = false;
                        // The 32-bit process calls a separate SDK binding whose search handle is
                        // an int.
                        if (LTVDriver.x86)
                            file_find = FindFile32(ddArchiveStartTime, ddArchiveEndTime);
                        else
                            file_find = FindFile(ddArchiveStartTime, ddArchiveEndTime);
                        if (!file_find)
                        {
                            throw new Exception(string.Format("Видео [{0}] не найдено",
                                        f_task.Position.ToString()));
                        }

                        uint[] channel = { (uint)(Camera.Channel - 1) };
                        IntPtr[] sponder = { IntPtr.Zero };

                        // Playback is asked for the single channel in the array, so the count is
                        // 1.
                        f_play_id = DVR_NET_SDK.NET_SDK_PlayBackByTimeEx(f_user_id, channel, 1,
                                            ref ddArchiveStartTime, ref ddArchiveEndTime, sponder, true);
                        if (f_play_id == -1)
                        {
                            throw new Exception(string.Format("ArchivePlay failed: {0}", GetError(out val)));
                        }
                        PlayCallbackDelegate = new DVR_NET_SDK.PLAY_DATA_CALLBACK(ArchiveDataRecieved);
                        // Speeds 2 and 4 send control codes 7 and 8; any other speed sends no
                        // control call.
                        if (f_task.Speed == 2.0f)
                            DVR_NET_SDK.NET_SDK_PlayBackControl(f_play_id, 1, 7, null);
                        else if (f_task.Speed == 4.0f)
                            DVR_NET_SDK.NET_SDK_PlayBackControl(f_play_id, 1, 8, null);

                        // The data callback is registered only after playback has opened, so
                        // archive frames reach ArchiveDataRecieved from this point on.
                        DVR_NET_SDK.NET_SDK_SetPlayDataCallBack(f_play_id, PlayCallbackDelegate, IntPtr.Zero);
                        break;
                    default:
                        throw new Exception("Неверный тип запроса.");
                }

                // A Disconnect that came while connecting found no handles yet: stop them now.
                if (!f_work)
                    Disconnect();

                // Holds the worker thread here until Disconnect clears f_work, while frames arrive
                // through the SDK callbacks.
                while (f_work)
                {
                    evtFrameReceive.WaitOne(100);
                }

            }
            catch (Exception ex)
            {
                // On any failure the task is marked Error and the exception is stored in Error.
                // Disconnect then stops whatever handles were opened, so listeners see Error
                // followed by Disconnected.
                f_task.Status = PSMediaTaskStatus.Error;
                SetSourceError(f_task, ex);
                Disconnect();
                return;
            }

            // A normal end comes after Disconnect has already set Disconnected, so this second
            // report raises no event.
            f_task.Status = PSMediaTaskStatus.Completed;
            SetSourceState(o, PSMediaSourceState.Disconnected);
        }



        /// <summary>
        /// Clears f_work first, then stops the SDK handles, but only while both this source's login
        /// id and the driver's current id for the camera are positive.
        /// </summary>
        public void Disconnect()
        {
            f_work = false;

            if (f_user_id > 0 && Driver.UserID(Camera) > 0)
            {
                if (f_live_id > 0)
                {
                    DVR_NET_SDK.NET_SDK_StopLivePlay(f_live_id);
                    f_live_id = -1;
                }

                if (f_play_id > 0)
                {
                    DVR_NET_SDK.NET_SDK_StopPlayBack(f_play_id);
                    f_play_id = -1;
                }

            }

            SetSourceState(f_task, PSMediaSourceState.Disconnected);

        }

        private void LiveDataReceived(
            int lLiveHandle,
            DVR_NET_SDK.NET_SDK_FRAME_INFO frameInfo,
            IntPtr pBuffer,
            IntPtr pUser)
        {
            DVR_NET_SDK.SDK_FRAME_INFO frameInfo2 = new DVR_NET_SDK.SDK_FRAME_INFO();

            LTVFrame f_frame;

            if (frameInfo.frameType == 5)
            {
                if ((Int64)frameInfo.length == System.Runtime.InteropServices.Marshal.SizeOf(typeof(DVR_NET_SDK.BITMAPINFOHEADER)))
                {
                    DVR_NET_SDK.BITMAPINFOHEADER BmpHead = (DVR_NET_SDK.BITMAPINFOHEADER)System.Runtime.InteropServices.Marshal.PtrToStructure(pBuffer, typeof(DVR_NET_SDK.BITMAPINFOHEADER));
                    uint Compression = DVR_NET_SDK.GetbiCompression(BmpHead.biCompression);
                }

                frameInfo2.keyFrame = frameInfo.keyFrame;
                frameInfo2.nLength = frameInfo.length;
                frameInfo2.nHeight = frameInfo.height;
                frameInfo2.nWidth = frameInfo.width;
                frameInfo2.nStamp = frameInfo.time;
                frameInfo2.frameType = frameInfo.frameType;

            }

            // Every other frame type ends here, so only frames of type 1 reach the host.
            if (frameInfo.frameType != 1)
                return;

            // A live frame carries no position of its own, so the task's position is set to the
            // local clock when the frame arrives.
            f_task.Position = DateTime.Now;

            // The first frame delivered moves the source from Connecting to Connected.
            if (f_state != PSMediaSourceState.Connected)
            {
                SetSourceState(f_task, PSMediaSourceState.Connected);
            }


            size_buffer = (int)frameInfo.length;
            width = frameInfo.width;
            height = frameInfo.height;
            // The native data is first copied into a new managed array and then into a buffer of
            // the same length from the driver's allocator. This copy is made before the callback
            // returns.
            f_buffer = new byte[size_buffer];

            System.Runtime.InteropServices.Marshal.Copy(pBuffer, f_buffer, 0, size_buffer);

            s_allocator = Camera.mDriver.ManagedAllocator;
            s_ibuffer = s_allocator.Alloc(size_buffer);
            s_ibuffer.CopyFrom(0, f_buffer, 0, size_buffer);
            f_frame = new LTVFrame(this, f_task, s_ibuffer);
            f_frame.Width = (int)width;
            f_frame.Height = (int)height;

            // Received is raised synchronously, so its handlers run inside the SDK callback.
            if (Received != null)
            {
                received_args = new PSMediaFrameReceivedArgs(this, f_task, f_frame);
                Received(this, received_args);
            }

        }

        private void ArchiveDataRecieved(
            int lPlayHandle,
            DVR_NET_SDK.NET_SDK_FRAME_INFO frameInfo,
            IntPtr pBuffer,
            IntPtr pUser)
        {
            if (frameInfo.frameType != 1)
                return;

            if (f_state != PSMediaSourceState.Connected)
            {
                SetSourceState(f_task, PSMediaSourceState.Connected);
            }

            // Only frames of type 1 get this far, as in the live callback.
            int size_buffer = (int)frameInfo.length;
            uint width = frameInfo.width;
            uint height = frameInfo.height;
            Int64 itime = frameInfo.time;
            // The frame time is cut to its first 13 decimal digits, read as milliseconds since
            // 1970 in UTC, and converted to local time. For example, 1700000000000123 is read as
            // 1700000000000 ms. A time with fewer than 13 digits makes Substring throw.
            dt = new DateTime(1970, 1, 1).AddMilliseconds(Double.Parse(itime.ToString().Substring(0, 13))).ToLocalTime();

            f_buffer = new byte[size_buffer];

            System.Runtime.InteropServices.Marshal.Copy(pBuffer, f_buffer, 0, size_buffer);

            PS3Intrf.IPSManagedBuffer s_ibuffer = Camera.mDriver.ManagedAllocator.Alloc(size_buffer);
            s_ibuffer.CopyFrom(0, f_buffer, 0, size_buffer);
            LTVFrame f_frame = new LTVFrame(this, f_task, s_ibuffer);
            f_frame.Width = (int)width;
            f_frame.Height = (int)height;

            if (null != Received)
            {
                received_args = new PSMediaFrameReceivedArgs(this, f_task, f_frame);
                Received(this, received_args);

                // The archive position moves to the frame's time only after the handlers have run,
                // and only when a handler is attached.
                f_task.Position = dt;
            }

        }

        /// <summary>
        /// Converts to the SDK's date layout, where the year counts from 1900 and the month from 0:
        /// year 2000 becomes 100 and March (3) becomes 2. wday holds the DayOfWeek number, with
        /// Sunday as 0, and milliseconds are dropped.
        /// </summary>
        private DVR_NET_SDK.DD_TIME DateTimeToDDTime(DateTime dt)
        {
            DVR_NET_SDK.DD_TIME ddTime = new DVR_NET_SDK.DD_TIME();
            ddTime.year = Convert.ToUInt16(dt.Year - 1900);
            ddTime.month = Convert.ToByte((dt.Month - 1));
            ddTime.mday = Convert.ToByte(dt.Day);
            ddTime.wday = Convert.ToByte(dt.DayOfWeek);
            ddTime.hour = Convert.ToByte(dt.Hour);
            ddTime.minute = Convert.ToByte(dt.Minute);
            ddTime.second = Convert.ToByte(dt.Second);
            return ddTime;
        }

        #endregion

        #region служебные методы

        /// <summary>
        /// Stores the exception before the state event, so handlers reacting to the Error state can
        /// already read Error.
        /// </summary>
        private void SetSourceError(PSMediaTask task, Exception e)
        {
            f_error = e;
            SetSourceState(task, PSMediaSourceState.Error);
        }

        /// <summary>
        /// Fires StateChanged only when the state actually changes, and passes both the previous
        /// and the new state.
        /// </summary>
        private void SetSourceState(PSMediaTask task, PSMediaSourceState state)
        {
            if (state != f_state)
            {
                PSMediaSourceState old_state = f_state;
                f_state = state;
                if (null != StateChanged)
                    StateChanged(this, new PSMediaSourceStateChangedArgs(this, task, old_state, state));
            }
        }
        /// <summary>
        /// Reads the SDK's last error and keeps it in the error field. It returns the enum name as
        /// text and the number through val.
        /// </summary>
        private String GetError(out int val)
        {
            error = (DVR_NET_SDK.NET_SDK_ERROR)DVR_NET_SDK.NET_SDK_GetLastError();
            val = (int)error;
            return error.ToString();
        }

        /// <summary>
        /// Opens a search for recordings on the camera's channel in the given window, where a
        /// handle above zero means the search started. It then pulls results until one is
        /// NEXT_TIME_OK, which returns true, or the search reports NEXT_TIME_END, which returns
        /// false; any other code just repeats the call.
        /// </summary>
        private Boolean FindFile(DVR_NET_SDK.DD_TIME dd_start, DVR_NET_SDK.DD_TIME dd_end)
        {
            Int64 iR = DVR_NET_SDK.NET_SDK_FindTime(f_user_id, Camera.Channel - 1, ref dd_start, ref dd_end);
            if (iR > 0)
            {
                DVR_NET_SDK.NET_SDK_REC_TIME tr;
                int iRes;
                do
                {
                    tr = new DVR_NET_SDK.NET_SDK_REC_TIME();
                    iRes = DVR_NET_SDK.NET_SDK_FindNextTime(iR, ref tr);
                    if (iRes == NEXT_TIME_OK)
                    {
                        return true;
                    }
                }
                while (iRes != NEXT_TIME_END);

                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Runs the same search through the 32-bit binding, whose search handle is an int.
        /// </summary>
        private Boolean FindFile32(DVR_NET_SDK.DD_TIME dd_start, DVR_NET_SDK.DD_TIME dd_end)
        {
            int iR = DVR_NET_SDK32.NET_SDK_FindTime(f_user_id, Camera.Channel - 1, ref dd_start, ref dd_end);
            if (iR > 0)
            {
                DVR_NET_SDK.NET_SDK_REC_TIME tr;
                int iRes;
                do
                {
                    tr = new DVR_NET_SDK.NET_SDK_REC_TIME();
                    iRes = DVR_NET_SDK32.NET_SDK_FindNextTime(iR, ref tr);
                    if (iRes == NEXT_TIME_OK)
                    {
                        return true;
                    }
                }
                while (iRes != NEXT_TIME_END);

                return false;
            }
            else
                return false;
        }

        #endregion

        public PSFrameFormat Format
        {
            // Frames from this source are always reported to the host as H.264 (the SDK's frame type 1).
            get { return PSFrameFormat.H264; }
        }
    }

    #endregion

}
