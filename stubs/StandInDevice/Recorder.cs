// Stands in for a video recorder on the network (DVR, NVR or VMS server): the vendor SDK stand-ins ask it for logins,
// channels, recordings and pictures instead of talking to a device.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandInDevice
{
    /// <summary>
    /// One recorder: where it answers, its account, its channels, and the span its archive holds on each channel.
    /// Recorders are registered by whoever starts one (a test, a start script); an SDK stand-in looks them up by address.
    /// </summary>
    public sealed class Recorder
    {
        #region Registry
        static readonly List<Recorder> f_recorders = new List<Recorder>();

        public static Recorder Start(string host, int port, string login, string password, int channels, DateTime record_from, DateTime record_till)
        {
            var recorder = new Recorder
            {
                Host = host, Port = port, Login = login, Password = password, Channels = channels,
                RecordFrom = record_from, RecordTill = record_till
            };
            lock (f_recorders)
                f_recorders.Add(recorder);
            return recorder;
        }

        public void Stop()
        {
            lock (f_recorders)
                f_recorders.Remove(this);
        }

        /// <summary>The recorder answering at host:port, or null: nothing listens there.</summary>
        public static Recorder Find(string host, int port)
        {
            lock (f_recorders)
                return f_recorders.FirstOrDefault(i => string.Equals(i.Host, host, StringComparison.OrdinalIgnoreCase) && i.Port == port);
        }
        #endregion

        #region Properties
        public string Host { get; private set; }
        public int Port { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public int Channels { get; private set; }
        public DateTime RecordFrom { get; private set; }
        public DateTime RecordTill { get; private set; }
        /// <summary>Frames a second of live and archive streams.</summary>
        public int FrameRate { get; set; } = 25;
        public int Width { get; set; } = 320;
        public int Height { get; set; } = 240;
        /// <summary>Sessions open at once; a login past it is refused.</summary>
        public int MaxSessions { get; set; } = 16;
        #endregion

        #region Sessions
        int f_sessions;

        public bool CheckLogin(string login, string password)
        {
            return login == Login && password == Password;
        }

        public bool OpenSession()
        {
            lock (this)
            {
                if (f_sessions >= MaxSessions)
                    return false;
                f_sessions++;
                return true;
            }
        }

        public void CloseSession()
        {
            lock (this)
                if (f_sessions > 0)
                    f_sessions--;
        }

        public int Sessions { get { lock (this) return f_sessions; } }
        #endregion

        #region Archive
        public bool HasChannel(int channel)
        {
            return channel >= 1 && channel <= Channels;
        }

        /// <summary>True when the archive of the channel holds the moment.</summary>
        public bool IsRecorded(int channel, DateTime position)
        {
            return HasChannel(channel) && position >= RecordFrom && position < RecordTill;
        }

        /// <summary>The recorded span cut to [from, till), or null when they do not meet.</summary>
        public Tuple<DateTime, DateTime> FindRecord(int channel, DateTime from, DateTime till)
        {
            if (!HasChannel(channel))
                return null;
            DateTime start = from > RecordFrom ? from : RecordFrom;
            DateTime end = till < RecordTill ? till : RecordTill;
            return start < end ? Tuple.Create(RecordFrom, RecordTill) : null;
        }

        public TimeSpan FrameInterval { get { return TimeSpan.FromSeconds(1.0 / FrameRate); } }
        #endregion
    }
}
