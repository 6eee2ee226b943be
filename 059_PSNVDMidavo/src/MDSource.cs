/*
 * Presents one DVR channel, reached through an ActiveX RTSP control, as a media source that plays
 * live video or archive footage and reports state and playback position through events.
 * CreateCamControl must run first: it builds the hosting control and subscribes the connection
 * events. SendTask starts a thread that posts Run to the control's thread, where Run stores the
 * task and logs in, in live or search mode. From there the control's events drive the work: live
 * mode starts the stream on Connect_Success, while archive mode chains a day-log request, a
 * log-info request and a search transfer, and PlaybackTime events then check and update the
 * position. The handlers share f_task, timestamp and f_state, and every state change goes through
 * SetSourceState.
 */
using AxSelvaRo;
using PSDeviceIntrf;
using PSVideoIntrf;
using System;
using System.Windows.Forms;
using System.Threading;

namespace PSNVDMidavo
{
    public sealed class MDSource : IPSMediaSource, IPSMediaFrameSource, IPSMediaActiveX
    {
        /// <summary>
        /// Playback commands for rtsp_searchtransfer2; in this class SetSpeed passes
        /// NETWORK_PB_STOP with NETWORK_PB_FF_2 or NETWORK_PB_FF_4.
        /// </summary>
        public enum ArchiveAction
        {
            NETWORK_PB_STOP             = 0,
            NETWORK_PB_PLAY             = 1,
            NETWORK_PB_REW              = 2,
            NETWORK_PB_FF               = 3,
            NETWORK_PB_FRAME_F          = 4,
            NETWORK_PB_FRAME_B          = 5,
            NETWORK_PB_JUMP_F           = 6,
            NETWORK_PB_JUMP_B           = 7,
            NETWORK_PB_REW_2            = 8,
            NETWORK_PB_REW_4            = 9,
            NETWORK_PB_REW_8            = 10,
            NETWORK_PB_FF_2             = 11,
            NETWORK_PB_FF_4             = 12,
            NETWORK_PB_FF_8             = 13,
            NETWORK_PB_REW_16           = 14,
            NETWORK_PB_FF_16            = 15,
            NETWORK_PB_PAUSE            = 16,
            NETWORK_PB_REW_32           = 17,
            NETWORK_PB_FF_32            = 18,
        }
        /// <summary>
        /// Connection mode passed to rtsp_connect_login: Run uses RTSP_LIVE for live tasks and
        /// RTSP_SEARCH for archive tasks.
        /// </summary>
        const int RTSP_SEARCH = 0;
        const int RTSP_LIVE = 1;
        const int RTSP_BACKUP = 2;

        /// <summary>
        /// Passed as the start/stop flag to rtsp_livetransfer, and as flag arguments to the archive
        /// log and search calls.
        /// </summary>
        const int PLAY = 1;
        const int STOP = 0;


        /// <summary>
        /// Stream selector: Run logs in with MAIN_STREAM, and Connect_Success switches live video
        /// to SUB_STREAM when the task asks for low quality.
        /// </summary>
        const int MAIN_STREAM = 1;
        const int SUB_STREAM = 0;

        const int SPLIT_MODE_FULL = 1;
        const int SPLIT_MODE_QUAD = 4;
        const int SPLIT_MODE_NINE = 9;
        const int SPLIT_MODE_TEN = 10;
        const int SPLIT_MODE_SIXTEEN = 16;

        const int PROTOCOL_UDP = 0;
        const int PROTOCOL_TCP = 1;

        /// <summary>
        /// Return code of the latest control call; the checks below treat 0 as success.
        /// </summary>
        int res;

        /// <summary>
        /// Hosts the ActiveX control; null until CreateCamControl succeeds and again after
        /// Disconnect disposes it.
        /// </summary>
        CameraControl cam_ctrl;

        public MDDriver Driver { get; private set; }

        public MDCamera Camera { get; private set; }

        public IPSMediaChannel Channel => Camera;

        public Exception Error => f_error;

        public PSFrameFormat Format => default(PSFrameFormat);

        /// <summary>
        /// Exposes the same object that Run and Connect_Success lock, so callers can keep their own
        /// work out of a connection setup.
        /// </summary>
        public object Lock => f_lock;

        public PSMediaSourceState State => f_state;

        /// <summary>
        /// Returns null if any step throws, so the caller must check the result. Each call builds a
        /// new control and subscribes the connect events on it.
        /// </summary>
        public Control CreateCamControl()
        {
            lock (f_lock)
            {
                try
                {
                    cam_ctrl = new CameraControl();
                    // The control stays disabled, so it only displays video and does not take user
                    // input.
                    cam_ctrl.Enabled = false;
                    cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_Connect_Success += Connect_Success;
                    cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_Connect_Failed += Connect_Failed;
                    cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_Connect_Drop += Connect_Drop;
                    cam_ctrl.axUMS_Ctrl.rtsp_set_accessonly_oem(Camera.ChannelNumber, 12);
                    // The OSD overlays, the title and the resolution check are switched off, so
                    // only the picture of this channel is drawn.
                    cam_ctrl.axUMS_Ctrl.SetOSD_Resolution((short)0);
                    cam_ctrl.axUMS_Ctrl.SetOSD_Alarm((short)0);
                    cam_ctrl.axUMS_Ctrl.SetOSD_Motion((short)0);
                    cam_ctrl.axUMS_Ctrl.SetDrawTitle((short)0);
                    cam_ctrl.axUMS_Ctrl.SetOSD_Sensor((short)0);
                    cam_ctrl.axUMS_Ctrl.SetResolutionCheck((short)0);
                    cam_ctrl.axUMS_Ctrl.SetMaxVideo((short)1);
                    // Selects the camera's channel on the control, and InitScreenPosition then
                    // sets up the drawing area.
                    cam_ctrl.axUMS_Ctrl.SetSelectChannel((short)Camera.ChannelNumber, 1);
                    cam_ctrl.axUMS_Ctrl.InitScreenPosition();
                    return cam_ctrl;
                }
                catch (Exception)
                {
                    return null;
                }
            }

        }
        public event PSMediaPositionChangedHandler PositionChanged;
        public event PSMediaFrameReceivedHandler Received;
        public event PSMediaSourceStateChangedHandler StateChanged;
        /// <summary>
        /// Starts as Disconnected; only SetSourceState changes it.
        /// </summary>
        PSMediaSourceState f_state = PSMediaSourceState.Disconnected;
        object f_lock = new object();
        public MDSource(MDDriver driver, MDCamera camera)
        {
            if (driver == null)
            {
                throw new ArgumentNullException("driver");
            }
            if (camera == null)
            {
                throw new ArgumentNullException("camera");
            }
            Driver = driver;
            Camera = camera;
        }

        public void Disconnect()
        {
            // The state is set first, so StateChanged fires even when no control exists.
            if (f_state != PSMediaSourceState.Disconnected)
            {
                SetSourceState(f_task, PSMediaSourceState.Disconnected);
            }
            // The control is erased and disposed only while the channel still reports a connection
            // (a value above 0); afterwards cam_ctrl is null and CreateCamControl must run again
            // before the next task.
            if (cam_ctrl != null && cam_ctrl.axUMS_Ctrl.rtsp_isconnect(Camera.ChannelNumber) > 0)
            {
                cam_ctrl.axUMS_Ctrl.EreseScreen((short)Camera.ChannelNumber);
                GC.Collect();
                cam_ctrl.axUMS_Ctrl.Dispose();
                cam_ctrl = null;
            }
        }

        /// <summary>
        /// Every task starts its own background thread, which hands Run to the control's thread.
        /// Run takes f_lock, so tasks sent back to back connect one after another, not in parallel.
        /// </summary>
        public void SendTask(PSMediaTask task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }
            // f_thread holds only the thread of the latest task.
            f_thread = new Thread(Run);
            f_thread.Name = "MDSource";
            f_thread.IsBackground = true;
            f_thread.Start(task);
        }
        /// <summary>
        /// Fast-forwards the current archive playback from the stored timestamp; 2 and 4 are the
        /// only speeds handled and any other value does nothing. It uses cam_ctrl without a check,
        /// so a control must exist.
        /// </summary>
        public void SetSpeed(int speed)
        {
            if (speed == 2)
            {
                cam_ctrl.axUMS_Ctrl.rtsp_searchtransfer2((short)Camera.ChannelNumber, timestamp, (int)ArchiveAction.NETWORK_PB_STOP, (int)ArchiveAction.NETWORK_PB_FF_2, 0, Camera.ChannelNumber + 1);
            }
            if (speed == 4)
            {
                cam_ctrl.axUMS_Ctrl.rtsp_searchtransfer2((short)Camera.ChannelNumber, timestamp, (int)ArchiveAction.NETWORK_PB_STOP, (int)ArchiveAction.NETWORK_PB_FF_4, 0, Camera.ChannelNumber + 1);
            }
        }
        void Run(object task)
        {
            // The ActiveX control is driven on the thread that created it, where its events are
            // raised too; a worker thread only posts the task there.
            if (cam_ctrl != null && cam_ctrl.InvokeRequired)
            {
                cam_ctrl.BeginInvoke(new Action<object>(Run), task);
                return;
            }
            // If no control exists, the first access to cam_ctrl below throws, and the catch
            // records the error.
            lock (f_lock)
            {
                // f_task is replaced before anything else, so every later event handler works on
                // this task.
                f_task = task as PSMediaTask;
                SetSourceState(f_task, PSMediaSourceState.Connecting);
                try
                {

                    // All handlers of both modes are removed first, so a task that follows another
                    // does not end up with two subscriptions or with handlers of the other mode.
                    cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_LiveTransfer -= LiveTransfer;
                    cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_PlaybackTime -= PlaybackTime;
                    cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_StorLogDate -= StorLogDate;
                    cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_StorLogInfo -= StorLogInfo;
                    if (f_task.Type == PSMediaTaskType.Live)
                    {

                        cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_LiveTransfer += LiveTransfer;
                        res = cam_ctrl.axUMS_Ctrl.rtsp_connect_login(Camera.UserName, Camera.Password, Camera.Host, Camera.Port, PROTOCOL_TCP, MAIN_STREAM, RTSP_LIVE, (short)Camera.ChannelNumber);
                    }
                    else
                    {
                        cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_PlaybackTime += PlaybackTime;
                        cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_StorLogDate += StorLogDate;
                        cam_ctrl.axUMS_Ctrl.Ctrl_Rtsp_StorLogInfo += StorLogInfo;
                        res = cam_ctrl.axUMS_Ctrl.rtsp_connect_login(Camera.UserName, Camera.Password, Camera.Host, Camera.Port, PROTOCOL_TCP, MAIN_STREAM, RTSP_SEARCH, (short)Camera.ChannelNumber);
                    }
                    // A nonzero login result is reported as an error at once; a zero result means
                    // the outcome arrives later through Connect_Success, Connect_Failed or
                    // Connect_Drop.
                    if (res != 0)
                    {
                        SetSourceError(f_task, new Exception("Login failed"), false);
                    }
                }
                catch (Exception ex)
                {
                    SetSourceError(f_task, ex, true);
                }
            }
        }
        /// <summary>
        /// A dropped or failed connection moves the source to Error with the current task.
        /// </summary>
        private void Connect_Drop(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEvent e)
        {
            SetSourceError(f_task, new Exception("Connect Drop"));
        }

        private void Connect_Failed(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEvent e)
        {
            SetSourceError(f_task, new Exception("Connect failed"));
        }

        /// <summary>
        /// Runs when the login of Run succeeds, and takes f_lock like Run, so the two never
        /// overlap.
        /// </summary>
        private void Connect_Success(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent e)
        {
            lock (f_lock)
            {
                if (f_task.Type == PSMediaTaskType.Live)
                {
                    int stream = MAIN_STREAM;
                    // For example a live task with UseLowQuality set gets SUB_STREAM (0) instead
                    // of MAIN_STREAM (1).
                    if (f_task.UseLowQuality)
                    {
                        stream = SUB_STREAM;
                    }
                    cam_ctrl.axUMS_Ctrl.rtsp_setlivestreamtype((short)Camera.ChannelNumber, stream);
                    res = cam_ctrl.axUMS_Ctrl.rtsp_livetransfer((short)Camera.ChannelNumber, PLAY);
                    if (res == 0)
                    {
                        SetSourceState(f_task, PSMediaSourceState.Connected);
                    }
                    else
                    {
                        SetSourceError(f_task, new Exception("Live video failed"), false);
                    }
                }
                else
                {
                    // The task position is turned into the control's time format; the result stays
                    // in timestamp for StorLogDate, StorLogInfo and SetSpeed.
                    timestamp = cam_ctrl.axUMS_Ctrl.PcTimeToDvrTime(f_task.Position.Year, f_task.Position.Month, f_task.Position.Day, f_task.Position.Hour, f_task.Position.Minute, f_task.Position.Second);
                    // The reply comes as the StorLogDate event.
                    res = cam_ctrl.axUMS_Ctrl.rtsp_storlogdate(STOP, timestamp);
                }
            }
        }

        private void LiveTransfer(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEvent e)
        {
            // Events for other channels are ignored. Code 0 means the stream stopped, 1 means it
            // runs, and any other code is an error.
            if (Camera.ChannelNumber == e.ch)
            {
                if (e.error_code == 0)
                {
                    SetSourceState(f_task, PSMediaSourceState.Disconnected);
                }
                else if (e.error_code == 1)
                {
                    SetSourceState(f_task, PSMediaSourceState.Connected);
                }
                else
                {
                    SetSourceError(f_task, new Exception("LiveTransfer command fail"));
                }
            }
        }

        private void KeepAlive(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEvent e)
        {
        }


        /// <summary>
        /// Second step of the archive chain: it checks that the requested day has recordings before
        /// asking for the log details.
        /// </summary>
        private void StorLogDate(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEvent e)
        {
            // Bit n of the mask stands for day n+1 of the month; -1 skips the check.
            int mask = cam_ctrl.axUMS_Ctrl.rtsp_getdaymask((short)Camera.ChannelNumber);
            if (mask != -1)
            {
                // For example, Position.Day 5 shifts the mask by 4, so bit 0x10 decides; a clear
                // bit ends the chain with a not-found error.
                if (((mask >> (f_task.Position.Day - 1)) & 0x01) == 0)
                {
                    SetSourceError(f_task, new Exception(string.Format("Видеоархив [{0}] не найден", f_task.Position.Date)), false);
                    return;
                }
            }
            res = cam_ctrl.axUMS_Ctrl.rtsp_storloginfo(STOP, timestamp);
        }

        /// <summary>
        /// Last step of the chain: it starts archive playback at timestamp, and the control then
        /// raises PlaybackTime events.
        /// </summary>
        private void StorLogInfo(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEvent e)
        {
            res = cam_ctrl.axUMS_Ctrl.rtsp_searchtransfer2((short)Camera.ChannelNumber, timestamp, STOP, PLAY, 0, Camera.ChannelNumber + 1);
        }

        /// <summary>
        /// cur_time is the latest position reported by playback; timestamp is the requested start
        /// in the control's time format.
        /// </summary>
        DateTime cur_time;
        int timestamp;
        private void PlaybackTime(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEvent e)
        {
            // The first position report completes an archive connection.
            if (State == PSMediaSourceState.Connecting)
            {
                SetSourceState(f_task, PSMediaSourceState.Connected);
            }
            cur_time = new DateTime(cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Year(e.ltime), cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Month(e.ltime), cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Day(e.ltime), cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Hour(e.ltime), cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Min(e.ltime), cam_ctrl.axUMS_Ctrl.DvrTimeToPcTime_Sec(e.ltime));
            // The archive may start at the nearest recording instead of the requested time. For
            // example, a request at 12:00:00 with a report of 12:00:15 is 15 seconds off, above
            // 10, so playback stops with an error that names the nearest date; a report of
            // 12:00:07 is accepted.
            if (Math.Abs((f_task.Position - cur_time).TotalSeconds) > 10)
            {
                Disconnect();
                SetSourceError(f_task, new Exception(string.Format("Видео фрагмент не найден{0}Ближайшая дата [{1}]", Environment.NewLine, cur_time)), false);
                return;
            }
            // Later reports are measured against the last accepted position, so normal playback
            // stays within the 10-second window.
            f_task.Position = cur_time;

            PositionChanged?.Invoke(f_task, new PSMediaPositionChangedArgs(this, f_task, f_task.Position));

        }
        /// <summary>
        /// StateChanged fires only on a real change, so repeated reports of the same state, such as
        /// several LiveTransfer codes of 1, raise it once.
        /// </summary>
        private void SetSourceState(PSMediaTask task, PSMediaSourceState state)
        {
            if (state != f_state)
            {
                PSMediaSourceState oldState = f_state;
                f_state = state;
                if (StateChanged != null)
                {
                    StateChanged(this, new PSMediaSourceStateChangedArgs(this, task == null ? null : task, oldState, state));
                }
            }
        }
        /// <summary>
        /// Stores the exception for the Error property before the state moves to Error, so
        /// StateChanged handlers can read it. Both values of reconnect lead to the same state.
        /// </summary>
        void SetSourceError(PSMediaTask task, Exception e, bool reconnect = true)
        {
            f_error = e;
            if (reconnect)
            {
                SetSourceState(task, PSMediaSourceState.Error);
            }
            else
            {
                SetSourceState(task, PSMediaSourceState.Error);
            }
        }
        Exception f_error;
        PSMediaTask f_task;
        Thread f_thread;
    }
}
