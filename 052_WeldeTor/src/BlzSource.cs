/*
 * Plays one camera's live or recorded video through a native SDK on a background thread, and
 * reports state, errors and playback position through events. SendTask starts a thread in Run,
 * which logs in to the server when needed and checks the global lock and login-error flags.
 * StartPlay then picks a URL and opens the stream with CallbackVideoStream as the data callback.
 * For live tasks the URL comes from a live query; for archive tasks it is the earliest recorded
 * segment near the task position. The callback sets up a PlayM4 decoding port on the header packet
 * and feeds later packets into it; for archive tasks RemoteDisplayCBFun turns frame timestamps
 * into positions. Disconnect and StopPlay release the stream handle and the port, and
 * f_thread_stop lets a Disconnect made during connecting end the run.
 */
namespace WeldeTor
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using PSClientBase;
    using PSVideoIntrf;
    using iVMS5200;
    using iVMS5200.Data;
    using iVMS5200.Delegate;
    using iVMS5200.Enum;
    using iVMS5200.RecordData;
    using iVMS5200.Extension;

    public sealed class BlzSource : IPSMediaSource, IPSMediaFrameSource
    {
        public BlzDriver Driver { get; private set; }

        public BlzCamera Camera { get; private set; }

        public bool Connected { get; private set; }

        public IPSMediaChannel Channel
        {
            get { return this.Camera; }
        }

        public Exception Error
        {
            get { return this.f_error; }
        }

        public PSFrameFormat Format
        {
            get { return PSFrameFormat.Unknown; }
        }

        public Object Lock
        {
            get { return this.f_lock; }
        }

        public PSMediaSourceState State
        {
            get { return this.f_state; }
        }

        private Exception f_error;
        /// <summary>
        /// Changed only through SetSourceState, so StateChanged is raised on each real change.
        /// </summary>
        private PSMediaSourceState f_state = PSMediaSourceState.Disconnected;
        /// <summary>
        /// Set by Run from the thread argument; StartPlay, the callbacks, StopPlay and SetSpeed
        /// read it, so they depend on a task having been sent first.
        /// </summary>
        private PSMediaTask f_task;
        private Object f_lock = new Object();
        /// <summary>
        /// Volatile so the worker thread sees a stop request written by the thread that calls
        /// Disconnect.
        /// </summary>
        private volatile bool f_thread_stop;
        private volatile Thread f_thread;
        /// <summary>
        /// MinValue means not yet set; archive positions are computed as this value plus the frame
        /// timestamp in milliseconds.
        /// </summary>
        private DateTime f_start_position = DateTime.MinValue;
        private Object lock_task = new Object();

        public BlzSource(BlzDriver driver, BlzCamera camera)
        {
            if (driver == null) throw new ArgumentNullException("driver");
            if (camera == null) throw new ArgumentNullException("camera");
            this.Driver = driver;
            this.Camera = camera;
        }

        public event PSMediaFrameReceivedHandler Received;
        public event PSMediaSourceStateChangedHandler StateChanged;
        public event PSMediaPositionChangedHandler PositionChanged;

        /// <summary>
        /// Raises StateChanged synchronously on the calling thread, which may be the worker thread
        /// or an SDK callback thread, and does nothing when the state is unchanged.
        /// </summary>
        private void SetSourceState(PSMediaTask task, PSMediaSourceState state)
        {
            if (state != this.f_state)
            {
                var prev = this.f_state;
                this.f_state = state;
                if (this.StateChanged != null)
                    this.StateChanged(this, new PSMediaSourceStateChangedArgs(this, task, prev, state));
            }
        }

        /// <summary>
        /// Stores the exception returned by Error and moves the state to Error, raising
        /// StateChanged if the state was different.
        /// </summary>
        private void SetSourceError(PSMediaTask task, Exception e, bool reconnect = true)
        {
            this.f_error = e;

            if (reconnect)
            {
                SetSourceState(task, PSMediaSourceState.Error);
            }
            else
            {             
                SetSourceState(task, PSMediaSourceState.Error);
            }
        }

        public void Disconnect()
        {
            // A thread that is still running only gets the stop flag. It is read before StartPlay and
            // again once StartPlay has opened the stream, which it then stops.
            if(f_thread != null && f_thread.IsAlive)
            {
                this.f_thread_stop = true;
            }

            // The stream is stopped unless the state is already Disconnected; Connected is cleared
            // in every case.
            System.Diagnostics.Trace.WriteLine("BlzDriver: Start disconnect '" + Thread.CurrentThread.ManagedThreadId + "' " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " login=" + Camera.Server.Userhandle + " ");
            if (f_state != PSMediaSourceState.Disconnected) StopPlay();
            this.Connected = false;
        }

        
        /// <summary>
        /// First resets the SDK stream to normal speed, then steps the PlayM4 port: one slow or
        /// fast step for 2 and one or two fast steps for 4. Other values only reset. Example: with
        /// f_task.Speed 1 and speed 4, PlayM4_Fast is called twice. f_task.Speed is not updated
        /// here.
        /// </summary>
        public void SetSpeed(int speed)
        {
            CShapeSDK.PlayControlSpeed(m_StreamHander, enumPlaySpeedParamType.Normal);
            
            if (speed == 2)
            {
                if(speed < f_task.Speed)
                {
                    PlayCtrl.PlayM4_Slow(m_Port);
                }
                else
                {
                    PlayCtrl.PlayM4_Fast(m_Port);
                }
            }
            else if (speed == 4)
            {
                if (f_task.Speed == 1)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        PlayCtrl.PlayM4_Fast(m_Port);
                    }
                }
                else
                {
                    PlayCtrl.PlayM4_Fast(m_Port);
                }
            }
        }

        public void SendTask(PSMediaTask task)
        {
            if (task == null) throw new ArgumentNullException("task");

            // Each call creates a new thread and replaces the reference to the previous one.
            this.f_thread = new Thread(new ParameterizedThreadStart(Run));
            this.f_thread.Name = "BlzSource";
            this.f_thread.IsBackground = true;
            // Cleared before the thread starts, so a Disconnect that comes while Run connects ends
            // the run.
            this.f_thread_stop = false;
            this.f_thread.Start(task);
        }

        private void Run(object task)
        {
            // The as-cast yields null for an argument that is not a PSMediaTask; the reads of
            // f_task that follow would then throw on this thread.
            this.f_task = task as PSMediaTask;
            System.Diagnostics.Trace.WriteLine("BlzDriver: Start thread '" + Thread.CurrentThread.ManagedThreadId + "' " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " login=" + Camera.Server.Userhandle + " ");
            SetSourceState(this.f_task, PSMediaSourceState.Connecting);
            // A login is tried only when no global lock or login error is set and the server has
            // no handle yet (0 or below).
            if (BlzGlobal.ServerLocked == false && Camera.Server.Userhandle <= 0 && BlzGlobal.ServerLoginError == false)
            {
                int errorcode = 0;
                int result = Camera.Server.LoginBlazer(this.Camera, out errorcode);
                // A result of 0 or below is a failure. Error is raised first, then Disconnected,
                // so listeners see two state changes.
                if (result <= 0)
                {
                    // Code 1086 gets the connection-limit message.
                    if(errorcode == 1086)
                    {
                        this.SetSourceError(f_task, new Exception("Max connection limit \r\n Need restart CPMServer"), false);
                    }
                    else
                    {                        
                        this.SetSourceError(f_task, new Exception(string.Format("Login SDK error '{0}'", errorcode)), true);
                    }
                    SetSourceState(f_task, PSMediaSourceState.Disconnected);
                    return;
                }
            }
            // These flags are checked whether or not this run tried a login.
            if (BlzGlobal.ServerLocked)
            {
                this.SetSourceError(f_task, new Exception("Введен неверный пароль \r\n Введите проверочный код в настройке канала (вкладка Администрирование)"), false);
                SetSourceState(f_task, PSMediaSourceState.Disconnected);
                return;
            }
            if (BlzGlobal.ServerLoginError)
            {
                this.SetSourceError(f_task, new Exception("Введен неверный пароль \r\n Введите проверочный код в настройке канала (вкладка Администрирование)"), false);
                SetSourceState(f_task, PSMediaSourceState.Disconnected);
                return;
            }
            // First check of the stop flag, before any stream is opened.
            if(f_thread_stop)
            {
                System.Diagnostics.Trace.WriteLine("BlzDriver: Stop thread over f_thread_stop '" + Thread.CurrentThread.ManagedThreadId + "'  " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " login=" + Camera.Server.Userhandle);
                return;
            }
            // The stream is opened on this thread; after that Run logs and ends, and data keep
            // arriving through CallbackVideoStream.
            StartPlay();            
        

            System.Diagnostics.Trace.WriteLine("BlzDriver: Stop thread '" + Thread.CurrentThread.ManagedThreadId + "' " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " login=" + Camera.Server.Userhandle + " ");
        }

        private void StartPlay()
        {
            lock (this.f_lock)
            {
                try
                {
                    // Both URLs are cleared so a URL left over from an earlier task cannot be
                    // reused.
                    this.m_PlayUrl = string.Empty;
                    this.m_PlayArchUrl = string.Empty;
                    if(f_task.Type == PSMediaTaskType.Archive)
                    {
                        // GetSegments also moves f_task.Position, and the comparison below uses
                        // the moved value.
                        SegmentList segments = this.GetSegments();
                        if(segments != null && segments.Segments.Count() > 0)
                        {
                            RecordSegment lastSegments = null;
                            DateTime lastFound = DateTime.MinValue;

                            foreach(var seg in segments.Segments)
                            {
                                // BeginTime is parsed with the current culture; text that cannot
                                // be parsed throws and is handled by the catch below.
                                DateTime cur = DateTime.Parse(seg.BeginTime);
                                if(lastFound == DateTime.MinValue)
                                {
                                    lastFound = cur;
                                    lastSegments = seg;
                                }
                                else if(cur < lastFound)
                                {
                                    lastSegments = seg;
                                    lastFound = cur;
                                }                               
                            }
                            // Allowed gap between the task position and the earliest segment
                            // start, 30 s when FragmentEndDelta is zero. Example: position
                            // 10:00:00, earliest segment at 10:00:20 gives 20 s, which is
                            // accepted; a segment at 10:01:00 gives 60 s, which ends with "Video
                            // not found".
                            var delta = this.f_task.FragmentEndDelta.TotalSeconds;
                            if(delta == 0)
                            {
                                delta = 30;
                            }
                            if (Math.Abs((this.f_task.Position - lastFound).TotalSeconds) <= delta)
                            {
                                this.m_PlayArchUrl = lastSegments.Url;
                            }
                            else
                            {
                                string error = string.Format("Video not found \r\n Current date {0}", lastSegments.BeginTime);
                                this.SetSourceError(this.f_task, new Exception(error), false);
                                System.Diagnostics.Trace.WriteLine(string.Format("BlzDriver: GetSegments failed {0}'", error));
                                return;
                            }
                        }
                        else
                        {
                            System.Diagnostics.Trace.WriteLine("BlzDriver: GetSegments Video no found'");
                            this.SetSourceError(this.f_task, new Exception("Video no found"), false);
                            return;
                        }
                        System.Diagnostics.Trace.WriteLine("BlzDriver: GetSegments success'");
                        // The task is passed as sender here, not this source.
                        if (this.PositionChanged != null)
                        {
                            this.PositionChanged(this.f_task, new PSMediaPositionChangedArgs(this, this.f_task, this.f_task.Position));
                        }
                    }

                    // The callback delegate is kept in a field so it stays reachable for as long
                    // as the SDK may call it.
                    this.m_PlayUserData = CShapeSDK.NewUserData();
                    this.m_fStreamCallback = new fStreamCallback(this.CallbackVideoStream);

                    // Если тип задачи - текущее время 
                    if (this.f_task.Type == PSMediaTaskType.Live)
                    {
                        // The camera's channel number is sent as its key ID.
                        int channel = this.Camera.Channel;
                        
                        string cameraKeyID =  Convert.ToString(channel);
                        QueryRealStreamUrlInfo RealStreamUrlInfo = new QueryRealStreamUrlInfo
                        {
                            sCameraKeyID = cameraKeyID,
                            dwPlatformType = enumPlatformType.VSM

                        };
                        // Low quality selects the sub stream; otherwise the main stream is
                        // requested.
                        if(this.f_task.UseLowQuality)
                        {
                            RealStreamUrlInfo.dwStreamType = enumStreamType.SUB_STREAM;
                        }
                        else
                        {
                            RealStreamUrlInfo.dwStreamType = enumStreamType.MAIM_STREAM;
                        }
                        
                        int state = CShapeSDK.QueryRealStreamURL_V20(this.Camera.Server.Userhandle, ref RealStreamUrlInfo);
                        this.m_PlayUrl = RealStreamUrlInfo.sUrl;
                        BlzException.GetError(true, "QueryRealStreamURL_V20");
                        m_StreamHander = CShapeSDK.PlayVideo(m_PlayUrl, Camera.Server.Userhandle, this.m_fStreamCallback, this.m_PlayUserData);
                    }
                    else
                    {
                        // Archive playback uses CShapeSDK.UserHander rather than the camera
                        // server's login handle.
                        m_StreamHander = CShapeSDK.PlayVideo(m_PlayArchUrl, CShapeSDK.UserHander, this.m_fStreamCallback, this.m_PlayUserData);
                    } 
                    BlzException.GetError(true, "PlayVideo");
                    // A Disconnect that came while the stream was being opened found no handle
                    // to stop.
                    if (f_thread_stop)
                    {
                        StopPlay();
                        return;
                    }

                    this.SetSourceState(this.f_task, PSMediaSourceState.Connected);

                    // The start position is the task position after the GetSegments adjustment,
                    // which RemoteDisplayCBFun adds frame timestamps to.
                    if (this.f_task.Type == PSMediaTaskType.Archive)
                    {
                        this.f_start_position = this.f_task.Position;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while opening is logged, stored as the error, and followed by
                    // Disconnect. Because the state is then Error, StopPlay runs. Taking f_lock
                    // again on the same thread does not block.
                    System.Diagnostics.Trace.WriteLine(string.Format("BlzDriver: StartPlay() Error \r\n{0}\r\n{1}", e.Message, e.StackTrace));
                    this.SetSourceError(this.f_task, e);
                    this.Disconnect();
                }
            }
        }

        /// <summary>
        /// Moves the task position before querying. A task started from live is moved to the
        /// current time minus LiveToArchiveDeltaS, and any other task is moved back 2 s. Device
        /// records are then searched from that point to 24 hours later. Example: position 12:00:00
        /// queries from 11:59:58 to 11:59:58 the next day.
        /// </summary>
        SegmentList GetSegments()
        {
            // Если задача - текущее время
            if(this.f_task.IsFromLive)
            {
                this.f_task.Position = DateTime.Now - TimeSpan.FromSeconds(PSClientStatic.DBParamManager.LiveToArchiveDeltaS);
            }
            else
            {
                this.f_task.Position = this.f_task.Position.AddSeconds(-2);
            }

            DateTime dt_utc = f_task.Position;
            Int64 start_time = dt_utc.ToTimetUtc();

            DateTime end_tutc = dt_utc.AddHours(24);
            Int64 end_time = end_tutc.ToTimetUtc();

            enumRecordStorageType RecordStorageType = enumRecordStorageType.Device;
            RecordResult recordResult;

            QueryRecordFileInfo info = new QueryRecordFileInfo
            {
                sCameraKeyID = this.Camera.Channel.ToString(),
                dwPlatformType = enumPlatformType.VSM,
                lStartTime = start_time,
                lEndtime = end_time,                
                sQueryuuid = "",
                dwRecordStorageType = RecordStorageType
            };

            // A non-negative state with a result returns its segment list; otherwise the SDK error
            // is checked and null is returned, which StartPlay reports as "Video no found".
            int state = CShapeSDK.QueryRecordFile_V20(this.Camera.Server.Userhandle, ref info);
            recordResult = info.recordResult;
            if (state > -1 && recordResult != null)
            {
                return recordResult.SegmentList;
            }
            BlzException.GetError(true, "GetSegments()");

            return null;
        }


        /// <summary>
        /// -1 means no stream is open; StopPlay and the trace lines rely on this.
        /// </summary>
        private Int32 m_StreamHander = -1;
        private string m_PlayUrl = string.Empty;
        private string m_PlayArchUrl = string.Empty;
        /// <summary>
        /// -1 means no PlayM4 port is held. It is set by the header packet in CallbackVideoStream
        /// and reset by StopPlay.
        /// </summary>
        private Int32 m_Port = -1;
        private IntPtr m_PlayUserData;
        private fStreamCallback m_fStreamCallback;
        private IntPtr m_PlayHander;
        /// <summary>
        /// Kept in a field for the same reason as the stream callback, because the port holds it
        /// after PlayM4_SetDisplayCallBack.
        /// </summary>
        PlayCtrl.DISPLAYCBFUN mDispalyCallback;

        /// <summary>
        /// A type 1 packet with data acts as the header. It gets a port, opens it with the packet
        /// and starts playback on f_task.CurrentPlayHandle. Live opens with a 0x200000-byte buffer
        /// in mode 0; archive opens with 1 MiB, switches to mode 1 and installs the display
        /// callback. Type 2 packets are fed to the port once one exists. The method returns 0 in
        /// every case.
        /// </summary>
        public int CallbackVideoStream(int iHandle, int iStreamType, ref byte pBuff, int iSize, IntPtr pUserData)
        {
            #region MyRegion
            if ((iStreamType == 1) && (iSize > 0))
            {
                PlayCtrl.PlayM4_GetPort(ref this.m_Port);
                PlayCtrl.PlayM4_SetTimerType(this.m_Port, Convert.ToUInt32(2), 0);
                // если задание - трансляция            
                if (f_task.Type == PSMediaTaskType.Live)
                {
                    PlayCtrl.PlayM4_SetStreamOpenMode(this.m_Port, 0);
                    PlayCtrl.PlayM4_SetDisplayBuf(this.m_Port, 1);
                    if (!PlayCtrl.PlayM4_OpenStream(this.m_Port, ref pBuff, Convert.ToUInt32(iSize), 0x200000))
                    {
                        System.Diagnostics.Trace.WriteLine("BlzDriver: PlayM4_OpenStream false '" + Thread.CurrentThread.ManagedThreadId + "' " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " login=" + Camera.Server.Userhandle + " ");   
                    }
                }
                else  // если архив
                { 
                    PlayCtrl.PlayM4_OpenStream(this.m_Port, ref pBuff, Convert.ToUInt32(iSize), 1024 * 1024);
                    PlayCtrl.PlayM4_SetStreamOpenMode(this.m_Port, 1);
                    mDispalyCallback = new PlayCtrl.DISPLAYCBFUN(RemoteDisplayCBFun);
                    PlayCtrl.PlayM4_SetDisplayCallBack(this.m_Port, mDispalyCallback);                    
                }

                //设置B帧丢帧数

                PlayCtrl.PlayM4_ThrowBFrameNum(this.m_Port, 2);
                System.Diagnostics.Trace.WriteLine("BlzDriver: PlayM4_Play start '" + Thread.CurrentThread.ManagedThreadId + "' " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " handle=" + f_task.CurrentPlayHandle + " ");
                if (!PlayCtrl.PlayM4_Play(this.m_Port, f_task.CurrentPlayHandle))
                {
                    System.Diagnostics.Trace.WriteLine("BlzDriver: PlayM4_Play false '" + Thread.CurrentThread.ManagedThreadId + "' " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " login=" + Camera.Server.Userhandle + " ");
                }

            } //是码流数据 PlayM4库解码准备
            #endregion

            
            	// When the decoder rejects input, the packet is retried up to 999 times with a 2
            	// ms sleep, so one packet can wait about 2 s before it is dropped.
            	if((iStreamType == 2) && (iSize > 0) && this.m_Port!= -1)
                {
                    for (int i = 0; i < 999; i++)
                    {
                        if (PlayCtrl.PlayM4_InputData(this.m_Port, ref pBuff, Convert.ToUInt32(iSize)))
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(2);
                        }
                    }
                }	
            

            return 0;
        }
        /// <summary>
        /// Runs for archive playback and sets the position to the start position plus nStamp
        /// milliseconds. Example: a start of 10:00:00 and nStamp 1500 give 10:00:01.5. With no
        /// PositionChanged subscriber, playback is stopped. Exceptions are only logged, so none
        /// reach the native caller.
        /// </summary>
        private void RemoteDisplayCBFun(Int32 nPort, IntPtr pBuf, Int32 nSize, Int32 nWidth, Int32 nHeight, Int32 nStamp, Int32 nType, Int32 nReserved)
        {
            lock (f_lock)
            {
                try
                {
                    // если тип задачи - Текущее видео
                    if (f_task.Type == PSMediaTaskType.Live)
                    {
                        return;
                    }
                    // Nested lock on the same object by the same thread; it is reentrant and adds
                    // no waiting.
                    lock (f_lock)
                    {
                        if (this.f_start_position == DateTime.MinValue)
                        {
                            this.f_start_position = this.f_task.Position;
                        }
                        this.f_task.Position = this.f_start_position.AddMilliseconds(nStamp);

                        if (this.PositionChanged != null)
                        {
                            this.PositionChanged(this.f_task, new PSMediaPositionChangedArgs(this, this.f_task, this.f_task.Position));
                        }
                        else
                        {
                            this.StopPlay();
                        }
                    }
                   
                }

                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("BlzDriver: RemoteDisplayCBFun " + Thread.CurrentThread.ManagedThreadId + "' : " + e.GetType() + ": " + e.Message);
                }
               
            }            
        }

        /// <summary>
        /// On a successful SDK stop the handle and URL are reset and the state goes to
        /// Disconnected; on failure the handle is kept and the SDK error is checked without
        /// rethrowing. The port is stopped, closed and freed regardless of the stream result.
        /// </summary>
        private void StopPlay()
        {
            System.Diagnostics.Trace.WriteLine("BlzDriver: StopVideo run " + "'" + Thread.CurrentThread.ManagedThreadId + "' " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " login=" + Camera.Server.Userhandle + " " + " ");
            if (m_StreamHander != -1)
            {
                if (CShapeSDK.StopVideo(m_StreamHander) != -1)
                {
                    m_StreamHander = -1;
                    m_PlayUrl = string.Empty;
                    System.Diagnostics.Trace.WriteLine("BlzDriver: StopVideo success " + "'" + Thread.CurrentThread.ManagedThreadId + "'  " + "m_stream=" + m_StreamHander + " " + "state=" + f_state.ToString() + " login=" + Camera.Server.Userhandle + " ");
                    this.SetSourceState(this.f_task, PSMediaSourceState.Disconnected);
                }
                else
                    BlzException.GetError(false, "StopPlay");

            }
            if (m_Port != -1)
            {
                PlayCtrl.PlayM4_Stop(m_Port);
                PlayCtrl.PlayM4_CloseStream(m_Port);
                PlayCtrl.PlayM4_FreePort(m_Port);
                m_Port = -1;
            }
        }
    }
}
