// Stands in for the LTV network SDK (DVR_NET_SDK.dll) and its wrapper class DVR_NET_SDK: logins, live and playback
// streams of H.264 frames (StandInDevice.H264Clip) and record search, answered by StandInDevice recorders. Channels
// count from 0 here. Frame times are microseconds since 1970 (UTC).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using StandInDevice;

public static class DVR_NET_SDK
{
    #region Types
    public enum NET_SDK_ERROR
    {
        NET_SDK_SUCCESS = 0,
        NET_SDK_PASSWORD_ERROR = 1,
        NET_SDK_NOINIT = 3,
        NET_SDK_CHANNEL_ERROR = 4,
        NET_SDK_OVER_MAXLINK = 5,
        NET_SDK_NETWORK_FAIL_CONNECT = 7,
        NET_SDK_PARAMETER_ERROR = 17,
        NET_SDK_INVALID_HANDLE = 47,
        NET_SDK_NO_RECORD = 86
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_SDK_DEVICEINFO
    {
        public byte videoInputNum;
        public int deviceID;
    }

    /// <summary>streamType 0: main stream, 1: sub stream.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_SDK_CLIENTINFO
    {
        public int lChannel;
        public int streamType;
        public IntPtr hPlayWnd;
    }

    /// <summary>frameType 1: video, 5: the video format (a BITMAPINFOHEADER).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_SDK_FRAME_INFO
    {
        public uint deviceID;
        public uint channel;
        public uint frameType;
        public uint length;
        public uint keyFrame;
        public uint width;
        public uint height;
        public uint frameIndex;
        public long time;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_FRAME_INFO
    {
        public uint nLength;
        public uint frameType;
        public uint keyFrame;
        public uint nWidth;
        public uint nHeight;
        public long nStamp;
    }

    /// <summary>year from 1900, month from 0, wday 0 = Sunday.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DD_TIME
    {
        public byte second;
        public byte minute;
        public byte hour;
        public byte wday;
        public byte mday;
        public byte month;
        public ushort year;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_SDK_REC_TIME
    {
        public uint dwChannel;
        public DD_TIME startTime;
        public DD_TIME stopTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BITMAPINFOHEADER
    {
        public uint biSize;
        public int biWidth;
        public int biHeight;
        public ushort biPlanes;
        public ushort biBitCount;
        public uint biCompression;
        public uint biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public uint biClrUsed;
        public uint biClrImportant;
    }

    public delegate void EXCEPTION_CALLBACK(uint dwType, int lUserID, int lHandle, IntPtr pUser);
    public delegate void LIVE_DATA_CALLBACK(int lLiveHandle, NET_SDK_FRAME_INFO frameInfo, IntPtr pBuffer, IntPtr pUser);
    public delegate void PLAY_DATA_CALLBACK(int lPlayHandle, NET_SDK_FRAME_INFO frameInfo, IntPtr pBuffer, IntPtr pUser);
    public delegate void YUV_DATA_CALLBACK(int lLiveHandle, SDK_FRAME_INFO frameInfo, IntPtr pBuffer, IntPtr pUser);

    /// <summary>Results of NET_SDK_FindNextTime.</summary>
    public const int NET_SDK_FIND_NOMORE = 86, NET_SDK_FIND_SUCCESS = 87;
    /// <summary>NET_SDK_PlayBackControl: command 1 sets the speed; values 4 to 10 are 1/4, 1/2, 1, 2, 4, 8, 16 times.</summary>
    public const uint NET_SDK_PLAYCTRL_SPEED = 1;
    #endregion

    #region State
    sealed class Session
    {
        public Recorder Recorder;
    }

    sealed class Stream
    {
        public Session Session;
        public int Channel;
        public bool Sub;
        public DateTime From, Till;
        public LIVE_DATA_CALLBACK Live;
        public PLAY_DATA_CALLBACK Play;
        public IntPtr User;
        public double Speed = 1;
        public Thread Thread;
        public volatile bool Stop;
    }

    static readonly object s_lock = new object();
    static bool s_initialized;
    static int s_next_handle = 1;
    static EXCEPTION_CALLBACK s_exception_callback;
    static readonly Dictionary<int, Session> s_sessions = new Dictionary<int, Session>();
    static readonly Dictionary<int, Stream> s_streams = new Dictionary<int, Stream>();
    static readonly Dictionary<long, Queue<NET_SDK_REC_TIME>> s_searches = new Dictionary<long, Queue<NET_SDK_REC_TIME>>();
    [ThreadStatic] static NET_SDK_ERROR s_last_error;

    static int Fail(NET_SDK_ERROR error)
    {
        s_last_error = error;
        return -1;
    }
    #endregion

    #region SDK
    public static bool NET_SDK_Init()
    {
        lock (s_lock)
            s_initialized = true;
        return true;
    }

    public static bool NET_SDK_Cleanup()
    {
        lock (s_lock)
        {
            foreach (var stream in s_streams.Values)
                stream.Stop = true;
            s_streams.Clear();
            foreach (var session in s_sessions.Values)
                session.Recorder.CloseSession();
            s_sessions.Clear();
            s_initialized = false;
        }
        return true;
    }

    /// <summary>
    /// Both settings are ignored and true is returned, unlike the SDK, which uses the connect wait,
    /// retry count and reconnect interval for logins and streams.
    /// </summary>
    public static bool NET_SDK_SetConnectTime(uint dwWaitTime, uint dwTryTimes) { return true; }
    public static bool NET_SDK_SetReconnect(uint dwInterval, bool bEnableRecon) { return true; }

    /// <summary>
    /// The callback is kept but never called, and the message number and window are ignored; the
    /// SDK calls it to report events such as a lost connection.
    /// </summary>
    public static bool NET_SDK_SetSDKMessageCallBack(uint nMessage, IntPtr hWnd, EXCEPTION_CALLBACK fExceptionCallBack, IntPtr[] pUser)
    {
        s_exception_callback = fExceptionCallBack;
        return true;
    }

    public static uint NET_SDK_GetLastError()
    {
        return (uint)s_last_error;
    }

    public static uint GetbiCompression(uint biCompression)
    {
        return biCompression;
    }

    /// <summary>A user id from 1 on, or -1: NET_SDK_NETWORK_FAIL_CONNECT, NET_SDK_PASSWORD_ERROR, NET_SDK_OVER_MAXLINK.</summary>
    public static int NET_SDK_Login(string sDVRIP, ushort wDVRPort, string sUserName, string sPassword, ref NET_SDK_DEVICEINFO lpDeviceInfo)
    {
        lock (s_lock)
        {
            if (!s_initialized)
                return Fail(NET_SDK_ERROR.NET_SDK_NOINIT);
            Recorder recorder = Recorder.Find(sDVRIP, wDVRPort);
            if (recorder == null)
                return Fail(NET_SDK_ERROR.NET_SDK_NETWORK_FAIL_CONNECT);
            if (!recorder.CheckLogin(sUserName, sPassword))
                return Fail(NET_SDK_ERROR.NET_SDK_PASSWORD_ERROR);
            if (!recorder.OpenSession())
                return Fail(NET_SDK_ERROR.NET_SDK_OVER_MAXLINK);
            int user = s_next_handle++;
            s_sessions[user] = new Session { Recorder = recorder };
            lpDeviceInfo.videoInputNum = (byte)recorder.Channels;
            s_last_error = NET_SDK_ERROR.NET_SDK_SUCCESS;
            return user;
        }
    }

    public static bool NET_SDK_Logout(int lUserID)
    {
        lock (s_lock)
        {
            if (!s_sessions.TryGetValue(lUserID, out Session session))
                return Fail(NET_SDK_ERROR.NET_SDK_INVALID_HANDLE) == 0;
            s_sessions.Remove(lUserID);
            session.Recorder.CloseSession();
            return true;
        }
    }

    static Stream NewStream(int user, int channel, out int handle)
    {
        handle = -1;
        if (!s_sessions.TryGetValue(user, out Session session))
        {
            Fail(NET_SDK_ERROR.NET_SDK_INVALID_HANDLE);
            return null;
        }
        if (!session.Recorder.HasChannel(channel + 1))
        {
            Fail(NET_SDK_ERROR.NET_SDK_CHANNEL_ERROR);
            return null;
        }
        handle = s_next_handle++;
        var stream = new Stream { Session = session, Channel = channel + 1 };
        s_streams[handle] = stream;
        return stream;
    }

    public static int NET_SDK_LivePlay(int lUserID, ref NET_SDK_CLIENTINFO lpClientInfo, LIVE_DATA_CALLBACK fLiveDataCallBack, IntPtr pUser)
    {
        lock (s_lock)
        {
            // hPlayWnd is ignored and nothing is drawn, unlike the SDK, which renders the live
            // picture into that window; frames reach only the data callback.
            Stream stream = NewStream(lUserID, lpClientInfo.lChannel, out int handle);
            if (stream == null)
                return -1;
            stream.Sub = lpClientInfo.streamType == 1;
            stream.Live = fLiveDataCallBack;
            stream.User = pUser;
            Start(handle, stream, true);
            return handle;
        }
    }

    public static bool NET_SDK_StopLivePlay(int lLiveHandle)
    {
        return StopStream(lLiveHandle);
    }

    /// <summary>Opens playback of the first channel from start to stop; data flows once the data callback is set.</summary>
    public static int NET_SDK_PlayBackByTimeEx(int lUserID, uint[] pChannels, int channelNum, ref DD_TIME pStartTime, ref DD_TIME pStopTime, IntPtr[] hWnds, bool bSyncPlay)
    {
        lock (s_lock)
        {
            if (pChannels == null || channelNum < 1)
                return Fail(NET_SDK_ERROR.NET_SDK_PARAMETER_ERROR);
            Stream stream = NewStream(lUserID, (int)pChannels[0], out int handle);
            if (stream == null)
                return -1;
            stream.From = ToDateTime(pStartTime);
            stream.Till = ToDateTime(pStopTime);
            return handle;
        }
    }

    public static bool NET_SDK_SetPlayDataCallBack(int lPlayHandle, PLAY_DATA_CALLBACK fPlayDataCallBack, IntPtr pUser)
    {
        lock (s_lock)
        {
            if (!s_streams.TryGetValue(lPlayHandle, out Stream stream))
                return Fail(NET_SDK_ERROR.NET_SDK_INVALID_HANDLE) == 0;
            stream.Play = fPlayDataCallBack;
            stream.User = pUser;
            if (stream.Thread == null)
                Start(lPlayHandle, stream, false);
            return true;
        }
    }

    public static bool NET_SDK_PlayBackControl(int lPlayHandle, uint dwControlCode, uint dwInValue, uint[] lpOutValue)
    {
        lock (s_lock)
        {
            if (!s_streams.TryGetValue(lPlayHandle, out Stream stream))
                return Fail(NET_SDK_ERROR.NET_SDK_INVALID_HANDLE) == 0;
            if (dwControlCode != NET_SDK_PLAYCTRL_SPEED || dwInValue < 4 || dwInValue > 10)
                return Fail(NET_SDK_ERROR.NET_SDK_PARAMETER_ERROR) == 0;
            stream.Speed = Math.Pow(2, (int)dwInValue - 6);
            return true;
        }
    }

    public static bool NET_SDK_StopPlayBack(int lPlayHandle)
    {
        return StopStream(lPlayHandle);
    }

    /// <summary>Searches the channel's recording in [start, stop]: the recorded span where they meet.</summary>
    public static int NET_SDK_FindTime(int lUserID, int lChannel, ref DD_TIME lpStartTime, ref DD_TIME lpStopTime)
    {
        lock (s_lock)
        {
            if (!s_sessions.TryGetValue(lUserID, out Session session))
                return Fail(NET_SDK_ERROR.NET_SDK_INVALID_HANDLE);
            if (!session.Recorder.HasChannel(lChannel + 1))
                return Fail(NET_SDK_ERROR.NET_SDK_CHANNEL_ERROR);
            var found = new Queue<NET_SDK_REC_TIME>();
            Tuple<DateTime, DateTime> record = session.Recorder.FindRecord(lChannel + 1, ToDateTime(lpStartTime), ToDateTime(lpStopTime));
            if (record != null)
                found.Enqueue(new NET_SDK_REC_TIME { dwChannel = (uint)lChannel, startTime = ToDDTime(record.Item1), stopTime = ToDDTime(record.Item2) });
            int handle = s_next_handle++;
            s_searches[handle] = found;
            return handle;
        }
    }

    public static int NET_SDK_FindNextTime(long lFindHandle, ref NET_SDK_REC_TIME lpRecTime)
    {
        lock (s_lock)
        {
            if (!s_searches.TryGetValue(lFindHandle, out Queue<NET_SDK_REC_TIME> found))
                return Fail(NET_SDK_ERROR.NET_SDK_INVALID_HANDLE);
            if (found.Count == 0)
            {
                s_searches.Remove(lFindHandle);
                return NET_SDK_FIND_NOMORE;
            }
            lpRecTime = found.Dequeue();
            return NET_SDK_FIND_SUCCESS;
        }
    }
    #endregion

    #region Streaming
    static DateTime ToDateTime(DD_TIME time)
    {
        return new DateTime(time.year + 1900, time.month + 1, time.mday, time.hour, time.minute, time.second);
    }

    static DD_TIME ToDDTime(DateTime time)
    {
        return new DD_TIME
        {
            year = (ushort)(time.Year - 1900), month = (byte)(time.Month - 1), mday = (byte)time.Day, wday = (byte)time.DayOfWeek,
            hour = (byte)time.Hour, minute = (byte)time.Minute, second = (byte)time.Second
        };
    }

    static bool StopStream(int handle)
    {
        Stream stream;
        lock (s_lock)
        {
            if (!s_streams.TryGetValue(handle, out stream))
                return Fail(NET_SDK_ERROR.NET_SDK_INVALID_HANDLE) == 0;
            s_streams.Remove(handle);
            stream.Stop = true;
        }
        if (stream.Thread != null && stream.Thread != Thread.CurrentThread)
            stream.Thread.Join(2000);
        return true;
    }

    /// <summary>
    /// The format (frame type 5) first, then H.264 frames (type 1) each frame interval: live from the next key frame,
    /// playback from the key frame at or before the start, at the set speed, until stop or the end of the record.
    /// </summary>
    static void Start(int handle, Stream stream, bool live)
    {
        Recorder recorder = stream.Session.Recorder;
        int divider = stream.Sub ? 2 : 1;
        int width = recorder.Width / divider, height = recorder.Height / divider;
        H264Clip clip = H264Clip.Get(width, height);
        stream.Thread = new Thread(() =>
        {
            var format = new BITMAPINFOHEADER
            {
                biSize = (uint)Marshal.SizeOf(typeof(BITMAPINFOHEADER)), biWidth = width, biHeight = height, biPlanes = 1,
                biCompression = (uint)('H' | ('2' << 8) | ('6' << 16) | ('4' << 24))
            };
            IntPtr head = Marshal.AllocHGlobal((int)format.biSize);
            Marshal.StructureToPtr(format, head, false);
            Send(handle, stream, new NET_SDK_FRAME_INFO { frameType = 5, length = format.biSize, width = (uint)width, height = (uint)height }, head);
            Marshal.FreeHGlobal(head);

            TimeSpan interval = recorder.FrameInterval;
            long index = 0;
            if (!live)
            {
                long first = (stream.From - recorder.RecordFrom).Ticks / interval.Ticks;
                index = first < 0 ? 0 : first / H264Clip.GopSize * H264Clip.GopSize;
            }
            while (!stream.Stop)
            {
                DateTime moment = live ? DateTime.Now : recorder.RecordFrom + TimeSpan.FromTicks(index * interval.Ticks);
                if (!live && (moment >= stream.Till || !recorder.IsRecorded(stream.Channel, moment)))
                    break;
                byte[] unit = clip[index];
                IntPtr buffer = Marshal.AllocHGlobal(unit.Length);
                Marshal.Copy(unit, 0, buffer, unit.Length);
                Send(handle, stream, new NET_SDK_FRAME_INFO
                {
                    channel = (uint)stream.Channel - 1, frameType = 1, length = (uint)unit.Length, keyFrame = H264Clip.IsKey(index) ? 1u : 0u,
                    width = (uint)width, height = (uint)height, frameIndex = (uint)index,
                    time = (moment.ToUniversalTime() - new DateTime(1970, 1, 1)).Ticks / 10
                }, buffer);
                Marshal.FreeHGlobal(buffer);
                index++;
                Thread.Sleep(TimeSpan.FromTicks((long)(interval.Ticks / (live ? 1 : stream.Speed))));
            }
        }) { IsBackground = true, Name = "DVR_NET_SDK stream " + handle };
        stream.Thread.Start();
    }

    static void Send(int handle, Stream stream, NET_SDK_FRAME_INFO info, IntPtr buffer)
    {
        if (stream.Live != null)
            stream.Live(handle, info, buffer, stream.User);
        else
            stream.Play?.Invoke(handle, info, buffer, stream.User);
    }
    #endregion
}
