/*
 * Wraps one session with the native video SDK. Login stores a login handle, and every later
 * stream, playback, download and device-mode call passes that handle along. Live view, playback
 * and download by time each keep their own handle beside it. Starting live view or playback first
 * stops the stream already held in that slot. Each Stop method clears its handle only when the SDK
 * reports success. Failures that the SDK reports as a zero handle or a false result go to Trace
 * rather than being thrown, so callers see them only as handles that stay zero.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LormeFen
{
    /// <summary>
    /// Класс для осуществления подключения SDK.
    /// </summary>
    public class FalconEye
    {
        /// <summary>
        /// Zero means no session. Login returns at once while this is set, and it is the first
        /// argument of every stream, playback, download and device-mode call below.
        /// </summary>
        private IntPtr loginHandle;
        /// <summary>
        /// Each stream handle is zero while idle. A Play method replaces it, and the matching Stop
        /// method clears it only after a successful stop.
        /// </summary>
        private IntPtr realPlayHandle;
        private IntPtr playBackHandle;
        /// <summary>
        /// Set by DownloadByTime and cleared only by a successful StopDownload.
        /// </summary>
        private IntPtr DownloadByTimeHadle;
        /// <summary>
        /// Serves as the connect wait time in Login and as the wait passed to StartRealPlay.
        /// </summary>
        private const uint TIME_OUT_CONNECTION = 5000; //timeout in amilliseconds
        private SDK.fDataCallBack downloadDataCallBack;  
        
        /// <summary>
        /// Устанавливает время ожидания ответа в миллисекундах, и количество попыток.
        /// </summary>
        /// <param name="nWaitTime"></param>
        /// <param name="nTryTimes"></param>
        [DllImport("dhnetsdk.dll", EntryPoint = "CLIENT_SetConnectTime")]
        private static extern void CLIENT_SetConnectTime(int nWaitTime, int nTryTimes);
        
        /// <summary>
        /// Starts with no session and no streams; the download handle keeps its default of zero.
        /// </summary>
        public FalconEye()
        {
            this.loginHandle = IntPtr.Zero;
            this.realPlayHandle = IntPtr.Zero;
            this.playBackHandle = IntPtr.Zero;
        }
        
        /// <summary>
        /// Opens the session over TCP. No exception signals a failed login; the handle simply stays
        /// zero and a trace line is written.
        /// </summary>
        public void Login(string host, UInt16 port, string user_name, string password)
        {
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            // An open session makes the call a no-op, so new host or credential arguments are
            // ignored until loginHandle is cleared.
            if(this.loginHandle != IntPtr.Zero) return;
             Int32 nWaitTime = 3;
            // Sets the global connect timing before logging in. The 5000 ms constant is the wait
            // time, and nWaitTime, valued 3, fills the try-count position.
            CLIENT_SetConnectTime((int)TIME_OUT_CONNECTION, nWaitTime);

            // Receives the device description filled in by the SDK; it is local and is not kept
            // after Login returns.
            SDK.NET_DEVICEINFO_Ex lpDeviceInfo = new SDK.NET_DEVICEINFO_Ex();
            this.loginHandle = SDK.NETClient.Login(host, port, user_name, password,
                SDK.EM_LOGIN_SPAC_CAP_TYPE.TCP, IntPtr.Zero, ref lpDeviceInfo);
            if (this.loginHandle == IntPtr.Zero)
                Trace.WriteLine(string.Format("{0} {1} error get handle login", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }

        public void Logout()
        {
            Trace.WriteLine(string.Format("{0} try {1}", DateTime.Now,
    new StackTrace().GetFrame(0).GetMethod()));
            // With no session open, nothing more is logged after the "try" line.
            if (this.loginHandle == IntPtr.Zero) return;
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }
        /// <summary>
        /// Запускает прямую трансляцию по указанному номеру канала.
        /// </summary>
        /// <param name="channel_number">Номер канала.</param>
        public void PlayLiveVideo(int channel_number, IntPtr current_play_handle, SDK.EM_RealPlayType video_quality,
            SDK.fRealDataCallBackEx data_call_back, SDK.fRealPlayDisConnectCallBack disconnect_call_back)
        {
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            // An existing live stream is stopped before a new one is requested.
            if (this.realPlayHandle != IntPtr.Zero)
                this.StopLiveVideo();

            // Opens the stream on the logged-in session, passing current_play_handle, the chosen
            // quality and both callbacks. The result replaces realPlayHandle even when it is zero.
            this.realPlayHandle = SDK.NETClient.StartRealPlay(loginHandle, channel_number, current_play_handle
                ,  video_quality
                , data_call_back, disconnect_call_back, IntPtr.Zero , TIME_OUT_CONNECTION);
            if (this.realPlayHandle == IntPtr.Zero)
                Trace.WriteLine(string.Format("{0} {1} error get handle real play", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));

            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }

        public void StopLiveVideo()
        {
            // A zero handle returns at once, which lets PlayLiveVideo and Dispose call this
            // unconditionally.
            if (this.realPlayHandle == IntPtr.Zero) return;
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            // Uses the OriginalSDK import directly, whereas the playback and download stops go
            // through NETClient.
            if (SDK.OriginalSDK.CLIENT_StopRealPlayEx(this.realPlayHandle)) //discontinue the real play
                this.realPlayHandle = IntPtr.Zero;
            else
                Trace.WriteLine(string.Format("{0} {1} error stop live video.", DateTime.Now,
                    new StackTrace().GetFrame(0).GetMethod()));
            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }
        /// <summary>
        /// Requests a fixed 20-minute window beginning at start_time, after putting the device into
        /// stream type 1 and all record types. Example: start_time 10:00 leaves the local stopTime
        /// at 10:00, which goes into stStartTime, and startTime at 10:20, which goes into
        /// stStopTime.
        /// </summary>
        public void PlayPlayBackVideo(DateTime start_time, float speed, int channel_number, IntPtr play_handle, SDK.fDataCallBack data_call_back)
        {
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            // A running playback is stopped before the device mode is changed and a new one is
            // requested.
            if (this.playBackHandle != IntPtr.Zero)
                this.StopPlayBack();

            int stream_type = 1;
            SDK.EM_RECORD_TYPE recordtype = SDK.EM_RECORD_TYPE.ALL;

            // Runs before the playback request, including SetDevice's 100 ms pause.
            this.SetDevice(stream_type, recordtype);

            SDK.NET_IN_PLAY_BACK_BY_TIME_INFO in_param = new SDK.NET_IN_PLAY_BACK_BY_TIME_INFO();
            SDK.NET_OUT_PLAY_BACK_BY_TIME_INFO out_param = new SDK.NET_OUT_PLAY_BACK_BY_TIME_INFO();
            DateTime stopTime = start_time;
            DateTime startTime = start_time.AddMinutes(20);
            in_param.stStartTime = SDK.NET_TIME.FromDateTime(stopTime);
            in_param.stStopTime = SDK.NET_TIME.FromDateTime(startTime);
            in_param.hWnd = play_handle;
            in_param.dwPosUser = IntPtr.Zero;
            in_param.fDownLoadDataCallBack = data_call_back;
            in_param.dwDataUser = IntPtr.Zero;
            in_param.nPlayDirection = 0;  // positive playback
            // A wait of 5000 ms, the same number as TIME_OUT_CONNECTION but written out here.
            in_param.nWaittime = 5000;
            this.playBackHandle = SDK.NETClient.PlayBackByTime(this.loginHandle, channel_number, in_param, ref out_param);

            // Speed is truncated to an int and applied only above 1.0: 2.0 gives 2x, 4.0 gives 4x,
            // and 3.5 becomes 3, which SetSpeed ignores. This runs before the handle check below,
            // but SetSpeed returns at once on a zero handle.
            if (speed > 1.0f)
            {
                this.SetSpeed((int)speed);
            }

            if (this.playBackHandle == IntPtr.Zero)
                Trace.WriteLine(string.Format("{0} {1} error gwt handle play back", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));

            Trace.WriteLine(string.Format("{0} {1}  end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }

        /// <summary>
        /// Writes each setting into a 4-byte unmanaged buffer, because SetDeviceMode takes a
        /// pointer. A false result for the stream type is only logged, while an exception in that
        /// block is rethrown as ApplicationException carrying only the original message.
        /// </summary>
        private void SetDevice(int stream_type, SDK.EM_RECORD_TYPE record_type)
        {
            IntPtr ptrStreamType = IntPtr.Zero;
            IntPtr ptrRecordType = IntPtr.Zero;
            try
            {
                ptrStreamType = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
                Marshal.StructureToPtr(stream_type, ptrStreamType, true);
                bool value = SDK.NETClient.SetDeviceMode(this.loginHandle, SDK.EM_USEDEV_MODE.RECORD_STREAM_TYPE, ptrStreamType);
                if (value == false)
                {
                    Trace.WriteLine(string.Format("{0} {1} error set settings for play back video.", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                // FreeHGlobal does nothing for IntPtr.Zero, so this finally block also handles an
                // allocation that never happened; ptrRecordType is still zero at this point.
                Marshal.FreeHGlobal(ptrStreamType);
                Marshal.FreeHGlobal(ptrRecordType);
            }

            // The record type is written as its int value into a second buffer and applied after
            // the stream type.
            ptrRecordType = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
            Marshal.StructureToPtr((int)record_type, ptrRecordType, true);
            SDK.NETClient.SetDeviceMode(this.loginHandle, SDK.EM_USEDEV_MODE.RECORD_TYPE, ptrRecordType);
            // Short pause after both mode changes, before control returns to the playback or
            // download request.
            System.Threading.Thread.Sleep(100);
        }

        public void StopPlayBack()
        {
            // The zero-handle early return lets PlayPlayBackVideo and Dispose call this whether or
            // not playback is running.
            if (this.playBackHandle == IntPtr.Zero) return;
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            if (SDK.NETClient.PlayBackControl(this.playBackHandle, SDK.PlayBackType.Stop))
                this.playBackHandle = IntPtr.Zero;
            else
                Trace.WriteLine(string.Format("{0} {1} error stop play back.", DateTime.Now,
                    new StackTrace().GetFrame(0).GetMethod()));
            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }

        /// <summary>
        /// Each change first resets to Normal, then sends Fast once for 2 or twice for 4. The chain
        /// stops at the first call returning false, and that speed's error is logged. Any other
        /// value, including 1, sends nothing and writes only the begin and end traces.
        /// </summary>
        public void SetSpeed(int speed)
        {
            if (this.playBackHandle == IntPtr.Zero) return;
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            if (speed == 2)
            {
                bool value = SDK.NETClient.PlayBackControl(this.playBackHandle, SDK.PlayBackType.Normal);
                if (value)
                    value = SDK.NETClient.PlayBackControl(this.playBackHandle, SDK.PlayBackType.Fast);

                if (value)
                    Trace.WriteLine("Speed 2x.");
                else
                    Trace.WriteLine(string.Format("{0} {1} ошибка установки 2х кратной скорости видео.",
                    DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            }
            else if (speed == 4)
            {
                bool value = SDK.NETClient.PlayBackControl(this.playBackHandle, SDK.PlayBackType.Normal);
                if (value)
                    value = SDK.NETClient.PlayBackControl(this.playBackHandle, SDK.PlayBackType.Fast);
                if (value)
                    value = SDK.NETClient.PlayBackControl(this.playBackHandle, SDK.PlayBackType.Fast);
                if (value)
                    Trace.WriteLine("Speed 4x.");
                else
                    Trace.WriteLine(string.Format("{0} {1} ошибка установки 4х кратной скорости видео.",
                    DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));

            }
            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }

        /// <summary>
        /// Applies the same device setup as playback, then asks for all record types between
        /// start_time and end_time to be saved to saved_file_name. Progress is reported through
        /// time_download_position_call_back and data through data_call_back; a zero handle is only
        /// traced.
        /// </summary>
        public void DownloadByTime(int channel_number, DateTime start_time, DateTime end_time, 
            string saved_file_name, SDK.fTimeDownLoadPosCallBack time_download_position_call_back, SDK.fDataCallBack data_call_back)
        {
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            int stream_type = 1;
            SDK.EM_RECORD_TYPE recordtype = SDK.EM_RECORD_TYPE.ALL;

            this.SetDevice(stream_type, recordtype);
            this.DownloadByTimeHadle = SDK.NETClient.DownloadByTime(this.loginHandle, channel_number,
                SDK.EM_QUERY_RECORD_TYPE.ALL, start_time, end_time, saved_file_name ,
            time_download_position_call_back, IntPtr.Zero, data_call_back, IntPtr.Zero, IntPtr.Zero);
            if (this.DownloadByTimeHadle == IntPtr.Zero)
                Trace.WriteLine(string.Format("{0} {1} error get handle download by time", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }

        public void StopDownload()
        { 
            if (this.DownloadByTimeHadle == IntPtr.Zero) return;
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            // Clears the handle only when the SDK's StopDownload succeeds; a zero handle already
            // returned above.
            if (SDK.NETClient.StopDownload(this.DownloadByTimeHadle))
                this.DownloadByTimeHadle = IntPtr.Zero;
            else
                Trace.WriteLine(string.Format("{0} {1} error stop download by time", DateTime.Now,
                    new StackTrace().GetFrame(0).GetMethod()));
            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }

        /// <summary>
        /// Order matters: streams are stopped while the login handle is still valid, then the
        /// session is closed. A stream handle whose stop failed stays set so a later call can
        /// retry it; the download handle is not touched.
        /// </summary>
        public void Dispose()
        {
            this.StopLiveVideo();
            this.StopPlayBack();
            this.Logout();
            // Cleared after Logout so that a later Login on this object opens a fresh session
            // instead of returning early.
            this.loginHandle = IntPtr.Zero;
        }
    }
}
