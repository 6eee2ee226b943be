// Stands in for the FalconEye network SDK (dhnetsdk.dll) and its C# wrapper NETClient: logins, live and playback
// streams, on-screen time and downloads to a file, answered by StandInDevice recorders. Channels count from 0; the
// stream is StandInDevice.PictureStream. Failures throw NETClientExcetion with the SDK's error code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using StandInDevice;

namespace LormeFen.SDK
{
    #region Types
    public enum EM_LOGIN_SPAC_CAP_TYPE { TCP = 0, ANY = 1, SERVER_CONN = 2, MULTICAST = 3, UDP = 4 }
    public enum EM_RealPlayType { Realplay = 0, Multiplay = 1, Realplay_0 = 2, Realplay_1 = 3 }
    public enum EM_USEDEV_MODE { RECORD_STREAM_TYPE = 16, RECORD_TYPE = 17 }
    public enum EM_RECORD_TYPE { ALL = 0 }
    public enum EM_QUERY_RECORD_TYPE { ALL = 0 }
    public enum PlayBackType { Play, Pause, Stop, Fast, Slow, Normal }
    public enum EM_REALPLAY_DISCONNECT_EVENT_TYPE { REAVE = 0, NETFORBID = 1, SUBCONNECT = 2 }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_TIME
    {
        public uint dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;

        public static NET_TIME FromDateTime(DateTime time)
        {
            return new NET_TIME
            {
                dwYear = (uint)time.Year, dwMonth = (uint)time.Month, dwDay = (uint)time.Day,
                dwHour = (uint)time.Hour, dwMinute = (uint)time.Minute, dwSecond = (uint)time.Second
            };
        }

        public DateTime ToDateTime()
        {
            return new DateTime((int)dwYear, (int)dwMonth, (int)dwDay, (int)dwHour, (int)dwMinute, (int)dwSecond);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_DEVICEINFO_Ex
    {
        public int nChanNum;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_RECORDFILE_INFO
    {
        public uint ch;
        public uint size;
        public NET_TIME starttime;
        public NET_TIME endtime;
    }

    public delegate void fDisConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);
    public delegate void fHaveReConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);
    public delegate void fRealDataCallBackEx(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, int param, IntPtr dwUser);
    public delegate void fRealPlayDisConnectCallBack(IntPtr lOperateHandle, EM_REALPLAY_DISCONNECT_EVENT_TYPE dwEventType, IntPtr param, IntPtr dwUser);
    public delegate int fDataCallBack(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser);
    public delegate void fTimeDownLoadPosCallBack(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, int index, NET_RECORDFILE_INFO recordfileinfo, IntPtr dwUser);

    public struct NET_IN_PLAY_BACK_BY_TIME_INFO
    {
        public NET_TIME stStartTime;
        public NET_TIME stStopTime;
        public IntPtr hWnd;
        public IntPtr dwPosUser;
        public fDataCallBack fDownLoadDataCallBack;
        public IntPtr dwDataUser;
        public int nPlayDirection;
        public int nWaittime;
    }

    public struct NET_OUT_PLAY_BACK_BY_TIME_INFO
    {
        public uint dwDummy;
    }

    public class NETClientExcetion : Exception
    {
        public NETClientExcetion(int error_code, string message) : base(message)
        {
            ErrorCode = error_code;
        }

        public int ErrorCode { get; private set; }
    }
    #endregion

    public static class NETClient
    {
        /// <summary>Error codes: the SDK is not initialised, nothing answers, a wrong login, no such channel, no record.</summary>
        public const int NET_NOINIT = unchecked((int)0x80000003), NET_NETWORK_ERROR = unchecked((int)0x8000006B),
            NET_LOGIN_ERROR_PASSWORD = unchecked((int)0x80000064), NET_ERROR_CHANNEL = unchecked((int)0x80000067),
            NET_NO_RECORD_FOUND = unchecked((int)0x8000006F), NET_INVALID_HANDLE = unchecked((int)0x80000004);

        internal sealed class Stream
        {
            public Recorder Recorder;
            public int Channel;
            public DateTime From, Till;
            public double Speed = 1;
            public DateTime Shown;
            public Thread Thread;
            public volatile bool Stop;
        }

        internal static readonly object s_lock = new object();
        static bool s_initialized;
        static long s_next_handle = 1;
        static readonly Dictionary<IntPtr, Recorder> s_logins = new Dictionary<IntPtr, Recorder>();
        internal static readonly Dictionary<IntPtr, Stream> s_streams = new Dictionary<IntPtr, Stream>();

        static NETClientExcetion Error(int code, string message)
        {
            return new NETClientExcetion(code, message);
        }

        public static bool Init()
        {
            return Init(null, IntPtr.Zero);
        }

        /// <summary>
        /// The disconnect callback and its user value are ignored in this stub, so no loss of a
        /// device is ever reported; the SDK calls that callback when a logged-in device's
        /// connection drops.
        /// </summary>
        public static bool Init(fDisConnectCallBack cbDisConnect, IntPtr dwUser)
        {
            lock (s_lock)
                s_initialized = true;
            return true;
        }

        public static void Cleanup()
        {
            lock (s_lock)
            {
                foreach (var stream in s_streams.Values)
                    stream.Stop = true;
                s_streams.Clear();
                foreach (var recorder in s_logins.Values)
                    recorder.CloseSession();
                s_logins.Clear();
                s_initialized = false;
            }
        }

        /// <summary>
        /// This stub's body is empty, so the reconnect callback is never stored or called; the SDK
        /// calls it when a device whose connection dropped is reached again.
        /// </summary>
        public static void SetAutoReconnect(fHaveReConnectCallBack cbAutoConnect, IntPtr dwUser)
        {
        }

        public static IntPtr Login(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword, EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex deviceInfo)
        {
            lock (s_lock)
            {
                if (!s_initialized)
                    throw Error(NET_NOINIT, "SDK not initialized");
                Recorder recorder = Recorder.Find(pchDVRIP, wDVRPort);
                if (recorder == null)
                    throw Error(NET_NETWORK_ERROR, "Network error");
                if (!recorder.CheckLogin(pchUserName, pchPassword))
                    throw Error(NET_LOGIN_ERROR_PASSWORD, "Wrong password");
                recorder.OpenSession();
                var handle = new IntPtr(s_next_handle++);
                s_logins[handle] = recorder;
                deviceInfo.nChanNum = recorder.Channels;
                return handle;
            }
        }

        /// <summary>
        /// This stub only reports whether the login handle is known and ignores the mode and its
        /// value, unlike the SDK, which applies them to that login's later record queries and
        /// playback.
        /// </summary>
        public static bool SetDeviceMode(IntPtr lLoginID, EM_USEDEV_MODE emType, IntPtr pValue)
        {
            lock (s_lock)
                return s_logins.ContainsKey(lLoginID);
        }

        static Stream NewStream(IntPtr login, int channel, out IntPtr handle)
        {
            if (!s_logins.TryGetValue(login, out Recorder recorder))
                throw Error(NET_INVALID_HANDLE, "Invalid login handle");
            if (!recorder.HasChannel(channel + 1))
                throw Error(NET_ERROR_CHANNEL, "Invalid channel");
            handle = new IntPtr(s_next_handle++);
            var stream = new Stream { Recorder = recorder, Channel = channel + 1 };
            s_streams[handle] = stream;
            return stream;
        }

        /// <summary>Live: the stream goes to the callback (and to the window, which this stand-in does not draw).</summary>
        public static IntPtr StartRealPlay(IntPtr lLoginID, int nChannelID, IntPtr hWnd, EM_RealPlayType rType, fRealDataCallBackEx cbRealData,
            fRealPlayDisConnectCallBack cbDisconnect, IntPtr dwUser, uint dwWaitTime)
        {
            lock (s_lock)
            {
                // This stub ignores rType and dwWaitTime and never calls cbDisconnect; the SDK
                // calls that callback when a live stream is cut off.
                Stream stream = NewStream(lLoginID, nChannelID, out IntPtr handle);
                Run(handle, stream, true, (data, size) => cbRealData?.Invoke(handle, 0, data, size, 0, dwUser));
                return handle;
            }
        }

        /// <summary>Playback of the record from start to stop; NET_NO_RECORD_FOUND when none of it is recorded.</summary>
        public static IntPtr PlayBackByTime(IntPtr lLoginID, int nChannelID, NET_IN_PLAY_BACK_BY_TIME_INFO pstNetIn, ref NET_OUT_PLAY_BACK_BY_TIME_INFO pstNetOut)
        {
            lock (s_lock)
            {
                Stream stream = NewStream(lLoginID, nChannelID, out IntPtr handle);
                stream.From = pstNetIn.stStartTime.ToDateTime();
                stream.Till = pstNetIn.stStopTime.ToDateTime();
                if (stream.Recorder.FindRecord(stream.Channel, stream.From, stream.Till) == null)
                {
                    s_streams.Remove(handle);
                    throw Error(NET_NO_RECORD_FOUND, "No record found");
                }
                fDataCallBack callback = pstNetIn.fDownLoadDataCallBack;
                IntPtr user = pstNetIn.dwDataUser;
                Run(handle, stream, false, (data, size) => callback?.Invoke(handle, 0, data, size, user));
                return handle;
            }
        }

        public static bool PlayBackControl(IntPtr lPlayHandle, PlayBackType type)
        {
            lock (s_lock)
            {
                if (!s_streams.TryGetValue(lPlayHandle, out Stream stream))
                    return false;
                switch (type)
                {
                    case PlayBackType.Stop:
                        stream.Stop = true;
                        s_streams.Remove(lPlayHandle);
                        return true;
                    case PlayBackType.Normal:
                        stream.Speed = 1;
                        return true;
                    case PlayBackType.Fast:
                        stream.Speed = Math.Min(16, stream.Speed * 2);
                        return true;
                    case PlayBackType.Slow:
                        stream.Speed = Math.Max(1.0 / 16, stream.Speed / 2);
                        return true;
                    // Pause and Play fall through to false in this stub, so a paused playback
                    // cannot be paused or resumed; the SDK's playback control supports both.
                    default:
                        return false;
                }
            }
        }

        /// <summary>The time of the picture last played and the span asked for.</summary>
        public static bool GetPlayBackOsdTime(IntPtr lPlayHandle, ref NET_TIME lpOsdTime, ref NET_TIME lpStartTime, ref NET_TIME lpEndTime)
        {
            lock (s_lock)
            {
                if (!s_streams.TryGetValue(lPlayHandle, out Stream stream))
                    throw Error(NET_INVALID_HANDLE, "Invalid play handle");
                lpOsdTime = stream.Shown == DateTime.MinValue ? default(NET_TIME) : NET_TIME.FromDateTime(stream.Shown);
                lpStartTime = NET_TIME.FromDateTime(stream.From);
                lpEndTime = NET_TIME.FromDateTime(stream.Till);
                return true;
            }
        }

        /// <summary>
        /// Writes the record from start to end into the file (the stream as the device keeps it), telling the position
        /// callback the total and written kilobytes as it goes and -1 as written when done.
        /// </summary>
        public static IntPtr DownloadByTime(IntPtr lLoginID, int nChannelId, EM_QUERY_RECORD_TYPE nRecordFileType, DateTime tmStart, DateTime tmEnd,
            string sSavedFileName, fTimeDownLoadPosCallBack cbTimeDownLoadPos, IntPtr dwUserData, fDataCallBack fDownLoadDataCallBack,
            IntPtr dwDataUser, IntPtr pReserved)
        {
            lock (s_lock)
            {
                Stream stream = NewStream(lLoginID, nChannelId, out IntPtr handle);
                stream.From = tmStart;
                stream.Till = tmEnd;
                if (stream.Recorder.FindRecord(stream.Channel, tmStart, tmEnd) == null)
                {
                    s_streams.Remove(handle);
                    throw Error(NET_NO_RECORD_FOUND, "No record found");
                }
                var file = new FileStream(sSavedFileName, FileMode.Create, FileAccess.Write);
                Recorder recorder = stream.Recorder;
                uint total_kb = (uint)((tmEnd - tmStart).Ticks / recorder.FrameInterval.Ticks * 10);
                long written = 0;
                var info = new NET_RECORDFILE_INFO
                {
                    ch = (uint)nChannelId, starttime = NET_TIME.FromDateTime(tmStart), endtime = NET_TIME.FromDateTime(tmEnd)
                };
                stream.Speed = 64;
                Run(handle, stream, false, (data, size) =>
                {
                    var bytes = new byte[size];
                    Marshal.Copy(data, bytes, 0, (int)size);
                    file.Write(bytes, 0, bytes.Length);
                    written += size;
                    fDownLoadDataCallBack?.Invoke(handle, 0, data, size, dwDataUser);
                    cbTimeDownLoadPos?.Invoke(handle, total_kb, (uint)(written / 1024), 0, info, dwUserData);
                }, () =>
                {
                    file.Dispose();
                    cbTimeDownLoadPos?.Invoke(handle, total_kb, uint.MaxValue, 0, info, dwUserData);
                });
                return handle;
            }
        }

        public static bool StopDownload(IntPtr lFileHandle)
        {
            lock (s_lock)
            {
                if (!s_streams.TryGetValue(lFileHandle, out Stream stream))
                    return false;
                stream.Stop = true;
                s_streams.Remove(lFileHandle);
                return true;
            }
        }

        /// <summary>
        /// The stream's header, then a picture each frame interval (divided by the speed when played back): live from
        /// now, played back from the record's pictures between From and Till. The end call follows the last picture.
        /// </summary>
        static void Run(IntPtr handle, Stream stream, bool live, Action<IntPtr, uint> send, Action end = null)
        {
            Recorder recorder = stream.Recorder;
            stream.Thread = new Thread(() =>
            {
                Send(send, PictureStream.Header(recorder.Width, recorder.Height, recorder.FrameRate));
                DateTime started = DateTime.Now;
                DateTime moment = live ? started : stream.From;
                while (!stream.Stop && (live || moment < stream.Till))
                {
                    if (live || recorder.IsRecorded(stream.Channel, moment))
                    {
                        stream.Shown = moment;
                        long stamp = (long)(moment - (live ? started : stream.From)).TotalMilliseconds;
                        Send(send, PictureStream.Packet(stamp, Picture.Jpeg(recorder.Width, recorder.Height, stream.Channel, moment)));
                        Thread.Sleep(TimeSpan.FromTicks((long)(recorder.FrameInterval.Ticks / (live ? 1 : stream.Speed))));
                    }
                    moment = live ? DateTime.Now : moment + recorder.FrameInterval;
                }
                end?.Invoke();
            }) { IsBackground = true, Name = "dhnetsdk stream " + handle };
            stream.Thread.Start();
        }

        static void Send(Action<IntPtr, uint> send, byte[] data)
        {
            IntPtr buffer = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.Copy(data, 0, buffer, data.Length);
                send(buffer, (uint)data.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }

    public static class OriginalSDK
    {
        public static bool CLIENT_StopRealPlayEx(IntPtr lRealHandle)
        {
            lock (NETClient.s_lock)
            {
                if (!NETClient.s_streams.TryGetValue(lRealHandle, out NETClient.Stream stream))
                    return false;
                stream.Stop = true;
                NETClient.s_streams.Remove(lRealHandle);
                return true;
            }
        }
    }
}
