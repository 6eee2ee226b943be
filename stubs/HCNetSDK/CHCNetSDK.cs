// Stands in for the Hik network SDK (HCNetSDK.dll) and its wrapper class CHCNetSDK: logins, live and playback streams
// and record search answered by StandInDevice recorders. Streams are StandInDevice.PictureStream: a header
// (NET_DVR_SYSHEAD) then picture packets (NET_DVR_STREAMDATA).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using StandInDevice;

public static class CHCNetSDK
{
    #region Constants
    public const int NET_DVR_SYSHEAD = 1;
    public const int NET_DVR_STREAMDATA = 2;
    public const int NET_DVR_PLAYSTART = 1;
    public const int NET_DVR_PLAYSTOP = 2;
    public const int NET_DVR_FILE_SUCCESS = 1000;
    public const int NET_DVR_FILE_NOFIND = 1001;
    public const int NET_DVR_ISFINDING = 1002;
    public const int NET_DVR_NOMOREFILE = 1003;

    /// <summary>Error codes of NET_DVR_GetLastError.</summary>
    public const uint NET_DVR_NOERROR = 0, NET_DVR_PASSWORD_ERROR = 1, NET_DVR_NOINIT = 3, NET_DVR_CHANNEL_ERROR = 4,
        NET_DVR_OVER_MAXLINK = 5, NET_DVR_NETWORK_FAIL_CONNECT = 7, NET_DVR_PARAMETER_ERROR = 17, NET_DVR_NOENOUGH_BUF = 43,
        NET_DVR_INVALID_HANDLE = 47;
    #endregion

    #region Types
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_DVR_TIME
    {
        public uint dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;

        public override string ToString()
        {
            return string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_DVR_FIND_DATA
    {
        public string sFileName;
        public NET_DVR_TIME struStartTime;
        public NET_DVR_TIME struStopTime;
        public uint dwFileSize;
    }

    /// <summary>
    /// Only the channel count and the first channel number are filled in here; the SDK's structure
    /// also carries the serial number, alarm port counts, disk count, device type and more, so its
    /// layout differs from the native one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_DVR_DEVICEINFO_V30
    {
        public byte byChanNum;
        public byte byStartChan;
    }

    /// <summary>lLinkMode: bit 31 set asks for the sub stream.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_DVR_CLIENTINFO
    {
        public int lChannel;
        public int lLinkMode;
        public IntPtr hPlayWnd;
    }

    public delegate void REALDATACALLBACK(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr pUser);
    public delegate void PLAYDATACALLBACK(int lPlayHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, uint dwUser);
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
        public DateTime From, Till;
        public bool Sub;
        public REALDATACALLBACK Live;
        public IntPtr LiveUser;
        public PLAYDATACALLBACK Play;
        public uint PlayUser;
        public Thread Thread;
        public volatile bool Stop;
    }

    sealed class Search
    {
        public Queue<NET_DVR_FIND_DATA> Files;
    }

    static readonly object s_lock = new object();
    static bool s_initialized;
    static int s_next_handle;
    static readonly Dictionary<int, Session> s_sessions = new Dictionary<int, Session>();
    static readonly Dictionary<int, Stream> s_streams = new Dictionary<int, Stream>();
    static readonly Dictionary<int, Search> s_searches = new Dictionary<int, Search>();
    [ThreadStatic] static uint s_last_error;

    static int Fail(uint error)
    {
        s_last_error = error;
        return -1;
    }

    static int NewHandle() { return s_next_handle++; }
    #endregion

    #region SDK
    public static bool NET_DVR_Init()
    {
        lock (s_lock)
            s_initialized = true;
        return true;
    }

    public static bool NET_DVR_Cleanup()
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

    public static uint NET_DVR_GetLastError()
    {
        return s_last_error;
    }

    /// <summary>A user id, or -1: NET_DVR_NETWORK_FAIL_CONNECT (nothing at the address), NET_DVR_PASSWORD_ERROR, NET_DVR_OVER_MAXLINK.</summary>
    public static int NET_DVR_Login_V30(string sDVRIP, int wDVRPort, string sUserName, string sPassword, ref NET_DVR_DEVICEINFO_V30 lpDeviceInfo)
    {
        lock (s_lock)
        {
            if (!s_initialized)
                return Fail(NET_DVR_NOINIT);
            Recorder recorder = Recorder.Find(sDVRIP, wDVRPort);
            if (recorder == null)
                return Fail(NET_DVR_NETWORK_FAIL_CONNECT);
            if (!recorder.CheckLogin(sUserName, sPassword))
                return Fail(NET_DVR_PASSWORD_ERROR);
            if (!recorder.OpenSession())
                return Fail(NET_DVR_OVER_MAXLINK);
            int user = NewHandle();
            s_sessions[user] = new Session { Recorder = recorder };
            lpDeviceInfo.byChanNum = (byte)recorder.Channels;
            lpDeviceInfo.byStartChan = 1;
            s_last_error = NET_DVR_NOERROR;
            return user;
        }
    }

    public static bool NET_DVR_Logout(int lUserID)
    {
        lock (s_lock)
        {
            if (!s_sessions.TryGetValue(lUserID, out Session session))
                return Fail(NET_DVR_INVALID_HANDLE) == 0;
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
            Fail(NET_DVR_INVALID_HANDLE);
            return null;
        }
        if (!session.Recorder.HasChannel(channel))
        {
            Fail(NET_DVR_CHANNEL_ERROR);
            return null;
        }
        handle = NewHandle();
        var stream = new Stream { Session = session, Channel = channel };
        s_streams[handle] = stream;
        return stream;
    }

    /// <summary>Starts the live stream of the channel at once: header, then a picture each frame interval.</summary>
    public static int NET_DVR_RealPlay_V30(int lUserID, ref NET_DVR_CLIENTINFO lpClientInfo, REALDATACALLBACK fRealDataCallBack_V30, IntPtr pUser, uint bBlocked)
    {
        // hPlayWnd and bBlocked are ignored, so nothing is drawn and data reach only the callback.
        // The SDK decodes and shows the stream in hPlayWnd when one is given.
        lock (s_lock)
        {
            Stream stream = NewStream(lUserID, lpClientInfo.lChannel, out int handle);
            if (stream == null)
                return -1;
            stream.Live = fRealDataCallBack_V30;
            stream.LiveUser = pUser;
            stream.Sub = (lpClientInfo.lLinkMode & unchecked((int)0x80000000)) != 0;
            Start(handle, stream, true);
            return handle;
        }
    }

    public static bool NET_DVR_StopRealPlay(int lRealHandle)
    {
        return StopStream(lRealHandle);
    }

    /// <summary>Opens playback of the channel's recording from start to stop; data flows after NET_DVR_PLAYSTART.</summary>
    public static int NET_DVR_PlayBackByTime(int lUserID, int lChannel, ref NET_DVR_TIME lpStartTime, ref NET_DVR_TIME lpStopTime, IntPtr hWnd)
    {
        // hWnd is ignored and nothing is shown. The SDK renders playback into a non-zero hWnd;
        // here data reach only a callback set through NET_DVR_SetPlayDataCallBack.
        lock (s_lock)
        {
            Stream stream = NewStream(lUserID, lChannel, out int handle);
            if (stream == null)
                return -1;
            stream.From = ToDateTime(lpStartTime);
            stream.Till = ToDateTime(lpStopTime);
            return handle;
        }
    }

    public static bool NET_DVR_SetPlayDataCallBack(int lPlayHandle, PLAYDATACALLBACK fPlayDataCallBack, uint dwUser)
    {
        lock (s_lock)
        {
            if (!s_streams.TryGetValue(lPlayHandle, out Stream stream))
                return Fail(NET_DVR_INVALID_HANDLE) == 0;
            stream.Play = fPlayDataCallBack;
            stream.PlayUser = dwUser;
            return true;
        }
    }

    public static bool NET_DVR_PlayBackControl(int lPlayHandle, uint dwControlCode, uint dwInValue, ref uint lpOutValue)
    {
        lock (s_lock)
        {
            if (!s_streams.TryGetValue(lPlayHandle, out Stream stream))
                return Fail(NET_DVR_INVALID_HANDLE) == 0;
            // Only start and stop are handled, and dwInValue and lpOutValue are never used. Every
            // other code, including the SDK's pause, resume, fast, slow and set-position codes,
            // fails here with NET_DVR_PARAMETER_ERROR.
            switch (dwControlCode)
            {
                case NET_DVR_PLAYSTART:
                    if (stream.Thread == null)
                        Start(lPlayHandle, stream, false);
                    return true;
                case NET_DVR_PLAYSTOP:
                    stream.Stop = true;
                    return true;
                default:
                    return Fail(NET_DVR_PARAMETER_ERROR) == 0;
            }
        }
    }

    public static bool NET_DVR_StopPlayBack(int lPlayHandle)
    {
        return StopStream(lPlayHandle);
    }

    /// <summary>Searches the channel's recording in [start, stop]: one file for each recorded hour that meets the span.</summary>
    public static int NET_DVR_FindFile(int lUserID, int lChannel, uint dwFileType, ref NET_DVR_TIME lpStartTime, ref NET_DVR_TIME lpStopTime)
    {
        // dwFileType is ignored, so every hour file is listed whatever type is asked for. The SDK
        // filters by it, with 0xff meaning all types.
        lock (s_lock)
        {
            if (!s_sessions.TryGetValue(lUserID, out Session session))
                return Fail(NET_DVR_INVALID_HANDLE);
            if (!session.Recorder.HasChannel(lChannel))
                return Fail(NET_DVR_CHANNEL_ERROR);
            DateTime from = ToDateTime(lpStartTime), till = ToDateTime(lpStopTime);
            var files = new Queue<NET_DVR_FIND_DATA>();
            Recorder recorder = session.Recorder;
            for (DateTime hour = recorder.RecordFrom; hour < recorder.RecordTill; hour = hour.AddHours(1))
            {
                DateTime end = hour.AddHours(1) < recorder.RecordTill ? hour.AddHours(1) : recorder.RecordTill;
                if (end > from && hour < till)
                    files.Enqueue(new NET_DVR_FIND_DATA
                    {
                        sFileName = string.Format("ch{0:00}_{1:yyyyMMddHHmmss}", lChannel, hour),
                        struStartTime = ToTime(hour), struStopTime = ToTime(end), dwFileSize = (uint)(end - hour).TotalSeconds * 4096
                    });
            }
            int handle = NewHandle();
            s_searches[handle] = new Search { Files = files };
            return handle;
        }
    }

    public static int NET_DVR_FindNextFile(int lFindHandle, ref NET_DVR_FIND_DATA lpFindData)
    {
        lock (s_lock)
        {
            if (!s_searches.TryGetValue(lFindHandle, out Search search))
                return Fail(NET_DVR_INVALID_HANDLE);
            // The list is built in full by NET_DVR_FindFile, so this never answers
            // NET_DVR_ISFINDING, which the SDK gives while the device is still searching. An empty
            // search gives NET_DVR_NOMOREFILE here, where the SDK answers NET_DVR_FILE_NOFIND.
            if (search.Files.Count == 0)
                return NET_DVR_NOMOREFILE;
            lpFindData = search.Files.Dequeue();
            return NET_DVR_FILE_SUCCESS;
        }
    }

    public static bool NET_DVR_FindClose(int lFindHandle)
    {
        lock (s_lock)
            return s_searches.Remove(lFindHandle);
    }
    #endregion

    #region Streaming
    static DateTime ToDateTime(NET_DVR_TIME time)
    {
        return new DateTime((int)time.dwYear, (int)time.dwMonth, (int)time.dwDay, (int)time.dwHour, (int)time.dwMinute, (int)time.dwSecond);
    }

    static NET_DVR_TIME ToTime(DateTime time)
    {
        return new NET_DVR_TIME
        {
            dwYear = (uint)time.Year, dwMonth = (uint)time.Month, dwDay = (uint)time.Day,
            dwHour = (uint)time.Hour, dwMinute = (uint)time.Minute, dwSecond = (uint)time.Second
        };
    }

    static bool StopStream(int handle)
    {
        Stream stream;
        lock (s_lock)
        {
            if (!s_streams.TryGetValue(handle, out stream))
                return Fail(NET_DVR_INVALID_HANDLE) == 0;
            s_streams.Remove(handle);
            stream.Stop = true;
        }
        if (stream.Thread != null && stream.Thread != Thread.CurrentThread)
            stream.Thread.Join(2000);
        return true;
    }

    /// <summary>
    /// Live: a picture each frame interval, stamped with the time since the start. Playback: the recorded pictures from
    /// the start on, stamped with their time after it, at four times their pace, until stop or the record's end.
    /// </summary>
    static void Start(int handle, Stream stream, bool live)
    {
        Recorder recorder = stream.Session.Recorder;
        int divider = stream.Sub ? 2 : 1;
        int width = recorder.Width / divider, height = recorder.Height / divider;
        stream.Thread = new Thread(() =>
        {
            Send(handle, stream, NET_DVR_SYSHEAD, PictureStream.Header(width, height, recorder.FrameRate));
            DateTime started = DateTime.Now;
            DateTime moment = live ? started : stream.From;
            while (!stream.Stop)
            {
                if (!live && (moment >= stream.Till || moment >= recorder.RecordTill))
                    break;
                if (live || recorder.IsRecorded(stream.Channel, moment))
                {
                    long stamp = (long)(moment - (live ? started : stream.From)).TotalMilliseconds;
                    Send(handle, stream, NET_DVR_STREAMDATA, PictureStream.Packet(stamp, Picture.Jpeg(width, height, stream.Channel, moment)));
                }
                if (live)
                {
                    Thread.Sleep(recorder.FrameInterval);
                    moment = DateTime.Now;
                }
                else
                {
                    Thread.Sleep(TimeSpan.FromTicks(recorder.FrameInterval.Ticks / 4));
                    moment = moment < recorder.RecordFrom ? recorder.RecordFrom : moment + recorder.FrameInterval;
                }
            }
        }) { IsBackground = true, Name = "HCNetSDK stream " + handle };
        stream.Thread.Start();
    }

    static void Send(int handle, Stream stream, uint type, byte[] data)
    {
        IntPtr buffer = Marshal.AllocHGlobal(data.Length);
        try
        {
            Marshal.Copy(data, 0, buffer, data.Length);
            if (stream.Live != null)
                stream.Live(handle, type, buffer, (uint)data.Length, stream.LiveUser);
            else
                stream.Play?.Invoke(handle, type, buffer, (uint)data.Length, stream.PlayUser);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }
    #endregion
}
