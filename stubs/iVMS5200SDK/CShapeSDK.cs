// Stands in for the iVMS5200 platform SDK (iVMS5200_SDK.dll) and its C# facade CShapeSDK: CMS logins, real-stream
// URLs, record search and playing a URL's stream to a callback, answered by StandInDevice recorders. Camera key ids
// are channel numbers. Streams are StandInDevice.PictureStream: the header as stream type 1, pictures as type 2.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using iVMS5200.Data;
using iVMS5200.Delegate;
using iVMS5200.Enum;
using iVMS5200.Extension;
using iVMS5200.RecordData;
using StandInDevice;

namespace iVMS5200
{
    /// <summary>
    /// Keeps logins and streams in static tables under one lock, and the last error per thread.
    /// LoginCMS needs Init first and binds a new handle to the Recorder found for the address and
    /// port. The query methods check that handle and a numeric camera id, then build rtsp URLs from
    /// that recorder's host and port. PlayVideo parses such a URL back, checks that it names the
    /// login's recorder, and starts a background thread that sends the header and then a picture
    /// per frame interval, until StopVideo or Free flags it or a record URL's end passes. Login,
    /// stream and user-data handles share one counter.
    /// </summary>
    public static class CShapeSDK
    {
        /// <summary>Login error when the CMS has no session left (the driver tells the user to restart the CPM server).</summary>
        public const int PLAT_MAX_CONNECTION = 1086;
        /// <summary>Other error codes, as the platform's error list numbers them.</summary>
        const int PLAT_V20_LOGIN_PSWERROR = 2, PLAT_V20_NOINIT = 12, PLAT_V20_STREAMSTART_FAIL = 13, PLAT_V20_NOUSERHANDLE = 14,
            PLAT_V20_GETCAMINFO_FAIL = 18, PLAT_V20_USER_HANDLE_ERROR = 37, PLAT_V20_LOGIN_CMS_ERROR = 71;

        sealed class Stream
        {
            public Thread Thread;
            public volatile bool Stop;
            public double Speed = 1;
        }

        static readonly object s_lock = new object();
        static bool s_initialized;
        static int s_next_handle = 1;
        static readonly Dictionary<int, Recorder> s_users = new Dictionary<int, Recorder>();
        static readonly Dictionary<int, Stream> s_streams = new Dictionary<int, Stream>();
        [ThreadStatic] static int s_last_error;
        static readonly Regex s_url = new Regex(@"^(\[\w+:playback\])?rtsp://([^:/]+):(\d+)/(live|record)/(\d+)/(\w+)(\?start=(\d+)&end=(\d+))?$");

        /// <summary>The handle of the last CMS login; archive URLs play with it.</summary>
        public static int UserHander { get; private set; } = -1;

        static int Fail(int error)
        {
            s_last_error = error;
            return -1;
        }

        public static int GetLastError()
        {
            return s_last_error;
        }

        public static bool Init()
        {
            lock (s_lock)
                s_initialized = true;
            s_last_error = 0;
            return true;
        }

        public static bool Free()
        {
            lock (s_lock)
            {
                foreach (var stream in s_streams.Values)
                    stream.Stop = true;
                s_streams.Clear();
                foreach (var recorder in s_users.Values)
                    recorder.CloseSession();
                s_users.Clear();
                s_initialized = false;
                UserHander = -1;
            }
            return true;
        }

        /// <summary>A user handle above 0, or -1: LOGIN_CMS_ERROR (nothing answers), LOGIN_PSWERROR, PLAT_MAX_CONNECTION.</summary>
        public static int LoginCMS(string address, int port, string user_name, string password)
        {
            lock (s_lock)
            {
                if (!s_initialized)
                    return Fail(PLAT_V20_NOINIT);
                Recorder recorder = Recorder.Find(address, port);
                if (recorder == null)
                    return Fail(PLAT_V20_LOGIN_CMS_ERROR);
                if (!recorder.CheckLogin(user_name, password))
                    return Fail(PLAT_V20_LOGIN_PSWERROR);
                if (!recorder.OpenSession())
                {
                    s_last_error = PLAT_MAX_CONNECTION;
                    return -1;
                }
                int handle = s_next_handle++;
                s_users[handle] = recorder;
                UserHander = handle;
                s_last_error = 0;
                return handle;
            }
        }

        public static int LogoutCMS(int user_handle)
        {
            lock (s_lock)
            {
                if (!s_users.TryGetValue(user_handle, out Recorder recorder))
                    return Fail(PLAT_V20_USER_HANDLE_ERROR);
                s_users.Remove(user_handle);
                recorder.CloseSession();
                if (UserHander == user_handle)
                    UserHander = -1;
                return 0;
            }
        }

        public static IntPtr NewUserData()
        {
            return new IntPtr(Interlocked.Increment(ref s_next_handle));
        }

        static Recorder User(int user_handle, string camera, out int channel)
        {
            channel = 0;
            if (!s_users.TryGetValue(user_handle, out Recorder recorder))
            {
                Fail(PLAT_V20_NOUSERHANDLE);
                return null;
            }
            if (!int.TryParse(camera, out channel) || !recorder.HasChannel(channel))
            {
                Fail(PLAT_V20_GETCAMINFO_FAIL);
                return null;
            }
            return recorder;
        }

        /// <summary>Fills sUrl with the camera's live stream (main or sub); 0, or -1 with the error.</summary>
        public static int QueryRealStreamURL_V20(int user_handle, ref QueryRealStreamUrlInfo info)
        {
            lock (s_lock)
            {
                Recorder recorder = User(user_handle, info.sCameraKeyID, out int channel);
                if (recorder == null)
                    return -1;
                info.sUrl = string.Format("rtsp://{0}:{1}/live/{2}/{3}", recorder.Host, recorder.Port, channel,
                    info.dwStreamType == enumStreamType.SUB_STREAM ? "sub" : "main");
                s_last_error = 0;
                return 0;
            }
        }

        /// <summary>
        /// Fills recordResult with the camera's recorded hours that meet [lStartTime, lEndtime] (time_t as ToTimetUtc
        /// gives them), each cut to that span; 0, or -1 with the error.
        /// </summary>
        public static int QueryRecordFile_V20(int user_handle, ref QueryRecordFileInfo info)
        {
            lock (s_lock)
            {
                Recorder recorder = User(user_handle, info.sCameraKeyID, out int channel);
                if (recorder == null)
                    return -1;
                DateTime from = Extension.Extension.ToDateTime(info.lStartTime), till = Extension.Extension.ToDateTime(info.lEndtime);
                var segments = new List<RecordSegment>();
                for (DateTime hour = recorder.RecordFrom; hour < recorder.RecordTill; hour = hour.AddHours(1))
                {
                    DateTime end = hour.AddHours(1) < recorder.RecordTill ? hour.AddHours(1) : recorder.RecordTill;
                    DateTime begin = hour > from ? hour : from;
                    end = end < till ? end : till;
                    if (begin < end)
                        segments.Add(new RecordSegment
                        {
                            BeginTime = begin.ToString("yyyy-MM-ddTHH:mm:ssZ"), EndTime = end.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                            PlayURL = string.Format("rtsp://{0}:{1}/record/{2}/main?start={3}&end={4}", recorder.Host, recorder.Port,
                                channel, begin.ToTimetUtc(), end.ToTimetUtc())
                        });
                }
                info.recordResult = new RecordResult
                {
                    SegmentCount = segments.Count, bRecvAll = 1, Queryuuid = info.sQueryuuid,
                    SegmentList = new SegmentList { Segments = segments.ToArray() }
                };
                s_last_error = 0;
                return 0;
            }
        }

        /// <summary>
        /// Plays a live or record URL of this SDK to the callback: the stream header (type 1), then a picture (type 2)
        /// each frame interval, live from now, a record from its start to its end. A stream handle, or -1.
        /// </summary>
        public static int PlayVideo(string url, int user_handle, fStreamCallback callback, IntPtr user_data)
        {
            Match match = url == null ? Match.Empty : s_url.Match(url);
            Recorder recorder;
            int handle;
            var stream = new Stream();
            lock (s_lock)
            {
                if (!match.Success)
                    return Fail(PLAT_V20_STREAMSTART_FAIL);
                if (!s_users.TryGetValue(user_handle, out recorder) || recorder.Host != match.Groups[2].Value ||
                    recorder.Port != int.Parse(match.Groups[3].Value))
                    return Fail(PLAT_V20_NOUSERHANDLE);
                handle = s_next_handle++;
                s_streams[handle] = stream;
            }
            bool live = match.Groups[4].Value == "live";
            int channel = int.Parse(match.Groups[5].Value);
            int divider = match.Groups[6].Value == "sub" ? 2 : 1;
            int width = recorder.Width / divider, height = recorder.Height / divider;
            DateTime from = live ? DateTime.Now : Extension.Extension.ToDateTime(double.Parse(match.Groups[8].Value));
            DateTime till = live ? DateTime.MaxValue : Extension.Extension.ToDateTime(double.Parse(match.Groups[9].Value));
            stream.Thread = new Thread(() =>
            {
                Send(handle, callback, user_data, 1, PictureStream.Header(width, height, recorder.FrameRate));
                DateTime moment = from;
                while (!stream.Stop && moment < till)
                {
                    if (live || recorder.IsRecorded(channel, moment))
                        Send(handle, callback, user_data, 2, PictureStream.Packet((long)(moment - from).TotalMilliseconds,
                            Picture.Jpeg(width, height, channel, moment)));
                    Thread.Sleep(TimeSpan.FromTicks((long)(recorder.FrameInterval.Ticks / stream.Speed)));
                    moment = live ? DateTime.Now : moment + recorder.FrameInterval;
                }
            }) { IsBackground = true, Name = "iVMS5200 stream " + handle };
            stream.Thread.Start();
            s_last_error = 0;
            return handle;
        }

        static void Send(int handle, fStreamCallback callback, IntPtr user_data, int type, byte[] data)
        {
            callback(handle, type, ref data[0], data.Length, user_data);
        }

        /// <summary>The stream's own pace: Normal is its frame rate, Fast/Slow multiply or divide it.</summary>
        public static int PlayControlSpeed(int stream_handle, enumPlaySpeedParamType speed)
        {
            lock (s_lock)
            {
                if (!s_streams.TryGetValue(stream_handle, out Stream stream))
                    return Fail(PLAT_V20_STREAMSTART_FAIL);
                stream.Speed = (int)speed > 0 ? (int)speed : -1.0 / (int)speed;
                return 0;
            }
        }

        public static int StopVideo(int stream_handle)
        {
            Stream stream;
            lock (s_lock)
            {
                if (!s_streams.TryGetValue(stream_handle, out stream))
                    return Fail(PLAT_V20_STREAMSTART_FAIL);
                s_streams.Remove(stream_handle);
                stream.Stop = true;
            }
            if (stream.Thread != Thread.CurrentThread)
                stream.Thread.Join(2000);
            return 0;
        }
    }
}
