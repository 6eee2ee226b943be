// Stands in for the NetVideo client library of the Domination video server: a connection answered by a StandInDevice.Recorder.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NetVideo.Archive;
using StandInDevice;

namespace NetVideo
{
    /// <summary>A connection to one server: its login, its channels and its archive.</summary>
    public sealed class NetVideoServer
    {
        string f_login, f_password;
        bool f_connected;

        public string Host { get; private set; }
        public ushort Port { get; private set; }
        internal Recorder Recorder { get; private set; }
        public NetVideoChannelCollection Channels { get; private set; }
        public NetVideoArchive Archive { get; private set; }

        public NetVideoServer(string host, ushort port)
        {
            Host = host;
            Port = port;
            Channels = new NetVideoChannelCollection();
            Archive = new NetVideoArchive(this);
        }

        public void SetCredentials(string login, string password)
        {
            f_login = login;
            f_password = password;
        }

        /// <summary>SocketException when nothing answers at the address, UnauthorizedAccessException for a wrong login.</summary>
        public Task ConnectAsync(CancellationToken token)
        {
            return Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();
                Recorder recorder = Recorder.Find(Host, Port);
                if (recorder == null)
                    throw new SocketException((int)SocketError.ConnectionRefused);
                if (!recorder.CheckLogin(f_login, f_password))
                    throw new UnauthorizedAccessException();
                if (!recorder.OpenSession())
                    throw new ConnectionLimitException();
                Recorder = recorder;
                f_connected = true;
                for (int i = 1; i <= recorder.Channels; i++)
                    Channels.Add(new NetVideoChannel(this, i));
            }, token);
        }

        public void Close()
        {
            if (f_connected)
                Recorder.CloseSession();
            f_connected = false;
        }
    }

    /// <summary>The server's channels by their number, 1 to Count.</summary>
    public sealed class NetVideoChannelCollection
    {
        readonly List<NetVideoChannel> f_channels = new List<NetVideoChannel>();

        public int Count { get { return f_channels.Count; } }

        public NetVideoChannel this[int number] { get { return f_channels[number - 1]; } }

        internal void Add(NetVideoChannel channel) { f_channels.Add(channel); }
    }

    public sealed class NetVideoChannel
    {
        internal NetVideoServer Server { get; private set; }
        public int Number { get; private set; }
        public bool HasSubstream { get { return true; } }
        public bool CanLowLatencyMode { get { return true; } }

        internal NetVideoChannel(NetVideoServer server, int number)
        {
            Server = server;
            Number = number;
        }

        public RealtimeVideoSubscription Subscribe()
        {
            return new RealtimeVideoSubscription(this);
        }
    }

    public class NetVideoMessage : EventArgs
    {
    }

    /// <summary>One H.264 access unit.</summary>
    public sealed class NetVideoImage : NetVideoMessage
    {
        public int Channel { get; internal set; }
        public ArraySegment<byte> Data { get; internal set; }
        public bool IsKeyFrame { get; internal set; }
        public DateTime Timestamp { get; internal set; }
    }

    public sealed class ConnectionLimitException : Exception
    {
        public ConnectionLimitException() : base("Connection limit") { }
    }

    /// <summary>Sends pictures on a thread of its own until stopped; each picture goes to NewMessage.</summary>
    public abstract class NetVideoSubscription
    {
        volatile bool f_stop;
        Thread f_thread;

        public event EventHandler<NetVideoMessage> NewMessage;

        protected void StartSending(Func<long, NetVideoImage> picture, TimeSpan interval)
        {
            Close();
            f_stop = false;
            f_thread = new Thread(() =>
            {
                for (long i = 0; !f_stop; i++)
                {
                    NetVideoImage image = picture(i);
                    if (image == null)
                        break;
                    NewMessage?.Invoke(this, image);
                    Thread.Sleep(interval);
                }
            }) { IsBackground = true, Name = "NetVideo" };
            f_thread.Start();
        }

        public void Close()
        {
            f_stop = true;
        }
    }

    public sealed class RealtimeVideoSubscription : NetVideoSubscription
    {
        readonly NetVideoChannel f_channel;

        public bool UseSubstream { get; set; }
        public bool LowLatencyMode { get; set; }

        internal RealtimeVideoSubscription(NetVideoChannel channel)
        {
            f_channel = channel;
        }

        /// <summary>Live pictures from the next key frame on; the substream is half the size.</summary>
        public Task ConnectAsync(CancellationToken token)
        {
            Recorder recorder = f_channel.Server.Recorder;
            int divider = UseSubstream ? 2 : 1;
            H264Clip clip = H264Clip.Get(recorder.Width / divider, recorder.Height / divider);
            StartSending(i => new NetVideoImage
            {
                Channel = f_channel.Number,
                Data = new ArraySegment<byte>(clip[i]),
                IsKeyFrame = H264Clip.IsKey(i),
                Timestamp = DateTime.Now
            }, recorder.FrameInterval);
            return Task.FromResult(0);
        }
    }
}
