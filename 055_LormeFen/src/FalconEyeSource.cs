/*
 * Media source that connects to one camera through FalconEye and serves either live video or
 * archive playback for a task. SendTask starts a background thread running Run. Under f_lock, Run
 * records the task, moves to Connecting, enables auto-reconnect, logs in and starts live or
 * playback streaming, then polls until the state becomes Disconnected. The first data callback
 * moves the source to Connected, the playback callback turns the on-screen time into the task
 * position and raises PositionChanged, and the reconnect callback marks an error. Disconnect, also
 * under f_lock, sets Disconnected and disposes the connection, which ends the polling loop.
 */
using System;
using System.Windows;
using System.Threading;
using PSVideoIntrf;
using LormeFen.SDK;
using PS3Intrf;
using System.Runtime.InteropServices;

namespace LormeFen
{
    public sealed class FalconEyeSource : IPSMediaSource, IPSMediaFrameSource
    {
        [DllImport("dhnetsdk.dll")]
        private static extern void CLIENT_GetFramePlayBack(IntPtr lPlayHandle, Int32 fileframerate, Int32 playframerate);

        [DllImport("dhnetsdk.dll")]
        private static extern void CLIENT_SetFramePlayBack(IntPtr lPlayHandle, Int32 framerate);

        FalconEye falconEye = new FalconEye();

        PSMediaSourceState state = PSMediaSourceState.Disconnected;

        object locker = new object();

        public IPSMediaChannel Channel
        {
            get 
            { 
                return this.camera; 
            }
        }

        /// <summary>
        /// Count of frames created for this source and not yet marked processed; FalconEyeFrame
        /// changes it only through Interlocked operations.
        /// </summary>
        internal int UnprocessedFrames;

        public PSMediaSourceState State
        {
            get 
            { 
                return this.state; 
            }
        }

        /// <summary>
        /// Объект, используемый для синхронизации обращения к источнику из
        /// различных потоков.
        /// </summary>
        public object Lock
        {
            get 
            { 
                return this.locker; 
            }
        }

        /// <summary>
        /// Возвращает формат, в котором источник отдает кадры.
        /// </summary>
        public PSFrameFormat Format
        {
            get 
            { 
                return PSFrameFormat.Unknown; 
            }
        }

        /// <summary>
        /// Событие, сигнализирующее об изменении состояния источника.
        /// </summary>
        public event PSMediaSourceStateChangedHandler StateChanged;

        /// <summary>
        /// Событие, сигнализирующее о получении очередного кадра.
        /// </summary>
        public event PSMediaFrameReceivedHandler Received;

        /// <summary>
        /// Run waits on this for up to 10 ms per pass, so it serves as the loop's pause between
        /// state checks.
        /// </summary>
        AutoResetEvent evtFrameReceive = new AutoResetEvent(false);

        /// <summary>
        /// Callback delegates are held in fields so they stay referenced while the native client
        /// can still call them.
        /// </summary>
        fDataCallBack playBackCallBack;

        fRealDataCallBackEx realDataCallBack;
        fHaveReConnectCallBack reсonnectCallBack;
        fRealPlayDisConnectCallBack realPlayDisconnectCallBack;

        FalconEyeDriver driver;
        FalconEyeCamera camera;

        Exception error;

        public Exception Error
        {
            get 
            { 
                return this.error; 
            }
        }

        Thread thread;

        PSMediaTask task;

        /// <summary>
        /// Set true once streaming has started; the loop also exits when the state turns
        /// Disconnected.
        /// </summary>
        bool work;

        DateTime startedTimePlayBack = DateTime.MinValue;

        /// <summary>
        /// Serialises Run's setup with Disconnect, so a disconnect cannot dispose the connection
        /// partway through login and stream start.
        /// </summary>
        object f_lock = new object();

        /// <summary>
        /// Filled by GetPlayBackOsdTime on each playback callback. currentPlayBackSecond and
        /// currentPlayBackMilisecond hold the last second seen and a per-second callback counter.
        /// </summary>
        NET_TIME osdTime;
        NET_TIME osdStartTime;
        NET_TIME osdEndTime;
        uint currentPlayBackSecond;
        uint currentPlayBackMilisecond;

        public event PSMediaPositionChangedHandler PositionChanged;

        /// <summary>
        /// Both arguments are required; a null for either throws ArgumentNullException.
        /// </summary>
        public FalconEyeSource(FalconEyeDriver driver, FalconEyeCamera camera)
        {
            if (driver == null)
            {
                throw new ArgumentNullException("driver");
            }
            if (camera == null)
            {
                throw new ArgumentNullException("camera");
            }
            this.driver = driver;
            this.camera = camera;
        }

        /// <summary>
        /// Rejects a null task, then starts a new background thread running Run and returns at
        /// once; connection results arrive later through StateChanged. Each call starts another
        /// thread.
        /// </summary>
        public void SendTask(PSMediaTask incoming_task)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
            if(incoming_task == null)
            {
                throw new ArgumentNullException("incoming_task");
            }
            this.thread = new System.Threading.Thread(this.Run);
            this.thread.Name = "FalconeEye.FalconEyeSource";
            this.thread.IsBackground = true;
            this.thread.Start(incoming_task);
            System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
        }

        /// <summary>
        /// Under f_lock, switches to Disconnected, which makes Run's loop return, and disposes the
        /// connection. An exception is traced and recorded through SetSourceError, which moves the
        /// state to Error.
        /// </summary>
        public void Disconnect()
        {
            lock (this.f_lock)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
                try
                {
                    this.SetSourceState(this.task, PSMediaSourceState.Disconnected);
                    this.falconEye.Dispose();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("Exception: {0}", e.Message));
                    System.Diagnostics.Trace.WriteLine(string.Format("Class: {0}", e.TargetSite.DeclaringType));
                    System.Diagnostics.Trace.WriteLine(string.Format("Method: {0}", e.TargetSite));
                    System.Diagnostics.Trace.WriteLine(string.Format("StackTrace: {0}", e.StackTrace));
                    this.SetSourceError(this.task, e);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
            }
        }

        /// <summary>
        /// Thread body for SendTask. Any exception from setup or from the loop is traced, stored as
        /// Error and followed by Disconnect, so observers see Error and then Disconnected.
        /// </summary>
        private void Run(object incoming_task)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
            if (incoming_task == null)
            {
                throw new ArgumentNullException("task");
            }
            try
            {
                lock (f_lock)
                {
                    this.task = (PSMediaTask)incoming_task;
                    SetSourceState(this.task, PSMediaSourceState.Connecting);

                    // Registered before login; ReconnectCallBack turns any reconnect notice into
                    // the Error state.
                    reсonnectCallBack = ReconnectCallBack;

                    NETClient.SetAutoReconnect(reсonnectCallBack, IntPtr.Zero);                    

                    falconEye.Login(camera.Host, Convert.ToUInt16(camera.Port), camera.UserName, camera.Password);                    

                    switch (task.Type)
                    {
                        case PSMediaTaskType.Live:

                            realDataCallBack = RealDataCallBack;
                            realPlayDisconnectCallBack = RealPlayDisconnectCallBack;

                            // Any UseLowQuality value other than true selects Realplay_0.
                            EM_RealPlayType playType;
                            if (task.UseLowQuality == true)
                            {
                                playType = EM_RealPlayType.Realplay_1;
                            }
                            else
                            {
                                playType = EM_RealPlayType.Realplay_0;
                            }
                            falconEye.PlayLiveVideo(camera.ChannelNumber, task.CurrentPlayHandle, playType, realDataCallBack, realPlayDisconnectCallBack);
                            break;
                        // Snapshot tasks take the same playback path as archive tasks, starting at
                        // task.Position with task.Speed.
                        case PSMediaTaskType.Archive:
                        case PSMediaTaskType.Snapshot:
                            playBackCallBack = PlayBackCallBack;
                            falconEye.PlayPlayBackVideo(task.Position, task.Speed, camera.ChannelNumber, task.CurrentPlayHandle, playBackCallBack);                                                        
                            break;
                        // An unknown task type throws, and the catch below turns that into Error
                        // followed by Disconnect.
                        default:
                            throw new ApplicationException("Неверный тип запроса.");
                    }
                }
                
                this.work = true;
                while (this.work == true)
                {
                    if (this.State == PSMediaSourceState.Disconnected)
                    {
                        return;
                    }
                    this.evtFrameReceive.WaitOne(10);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Exception: {0}", e.Message));
                System.Diagnostics.Trace.WriteLine(string.Format("Class: {0}", e.TargetSite.DeclaringType));
                System.Diagnostics.Trace.WriteLine(string.Format("Method: {0}", e.TargetSite));
                System.Diagnostics.Trace.WriteLine(string.Format("StackTrace: {0}", e.StackTrace));
                SetSourceError(task, e);
                Disconnect();
            }
            System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
        }

        /// <summary>
        /// Passes the speed to the connection; a failure is traced and recorded as the source error
        /// instead of being thrown.
        /// </summary>
        public void SetSpeed(int speed)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
            try
            {                
                falconEye.SetSpeed(speed);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Exception: {0}", e.Message));
                System.Diagnostics.Trace.WriteLine(string.Format("Class: {0}", e.TargetSite.DeclaringType));
                System.Diagnostics.Trace.WriteLine(string.Format("Method: {0}", e.TargetSite));
                System.Diagnostics.Trace.WriteLine(string.Format("StackTrace: {0}", e.StackTrace));
                SetSourceError(task, e);
            }
            System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
        }

        #region Callbacks
        /// <summary>
        /// Live data is not turned into frames here; the first call while Connecting only moves the
        /// source to Connected.
        /// </summary>
        private void RealDataCallBack(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, int param, IntPtr dwUser)
        {            
            if (this.State == PSMediaSourceState.Connecting)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0} start {1}", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
                SetSourceState(task, PSMediaSourceState.Connected);
            }            
        }

        /// <summary>
        /// Playback data handler. The first call while Connecting moves the source to Connected,
        /// and calls in any state other than Connected return at once. Otherwise it reads the
        /// on-screen time, sets task.Position and raises PositionChanged; every path returns 1.
        /// </summary>
        private int PlayBackCallBack(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser)
        {
            if (this.State == PSMediaSourceState.Connecting)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} start", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
                SetSourceState(task, PSMediaSourceState.Connected);                
            }
            if (this.State != PSMediaSourceState.Connected)
            {
                return 1;
            }
            try
            {
                NETClient.GetPlayBackOsdTime(lRealHandle, ref osdTime, ref osdStartTime, ref osdEndTime);
                // A year of zero means no on-screen time was filled in, and the position is left
                // unchanged.
                if (osdTime.dwYear != 0)
                {
                    // The on-screen time has whole seconds only, so callbacks within one second
                    // use a counter as milliseconds, capped at 999. Example: callbacks at seconds
                    // 12, 12, 12 and 13 give 0, 1, 2 and 0 ms.
                    if (this.currentPlayBackSecond == osdTime.dwSecond)
                    {
                        this.currentPlayBackMilisecond += 1;
                        if (this.currentPlayBackMilisecond > 999) this.currentPlayBackMilisecond = 999;
                    }
                    else
                    {
                        this.currentPlayBackSecond = osdTime.dwSecond;
                        this.currentPlayBackMilisecond = 0;
                    }
                    this.task.Position = new DateTime((int)osdTime.dwYear, (int)osdTime.dwMonth, (int)osdTime.dwDay,
                                              (int)osdTime.dwHour, (int)osdTime.dwMinute, (int)osdTime.dwSecond, (int)this.currentPlayBackMilisecond);
                }
            }
            catch
            {                
                // If reading the time or building the DateTime fails, for example on out-of-range
                // fields, this call is skipped.
                return 1;
            }
            try
            {
                PositionChanged?.Invoke(this.task, new PSMediaPositionChangedArgs(this, this.task, this.task.Position));
            }
            catch
            {
                // A handler exception disconnects the source instead of reaching the native
                // caller.
                Disconnect();
                return 1;
            }
            return 1;
        }

        private void ReconnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} start {1}", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
            // Any reconnect notice moves the source to Error without disconnecting it.
            SetSourceState(task, PSMediaSourceState.Error);
        }

        private void RealPlayDisconnectCallBack(IntPtr lOperateHandle, EM_REALPLAY_DISCONNECT_EVENT_TYPE dwEventType, IntPtr param, IntPtr dwUser)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} start {1}", DateTime.Now, new System.Diagnostics.StackTrace().GetFrame(0).GetMethod()));
        }
        #endregion

        /// <summary>
        /// Updates the state and raises StateChanged with the previous and new state only when the
        /// state actually changes, so repeated calls with the same state are silent.
        /// </summary>
        private void SetSourceState(PSMediaTask task, PSMediaSourceState state)
        {
            if (state != this.state)
            {
                PSMediaSourceState prevstate = this.state;
                this.state = state;

                if (this.StateChanged != null)
                {
                    this.StateChanged(this, new PSMediaSourceStateChangedArgs(this, task != null ? task : null, prevstate, state));
                }                                    
            }        
        }

        private void SetSourceError(PSMediaTask task, Exception ex)
        {
            // The exception is stored before the state switches, so StateChanged handlers can
            // already read it through Error.
            this.error = ex;
            this.SetSourceState(task, PSMediaSourceState.Error);
        }
    }
}
