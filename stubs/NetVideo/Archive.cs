// Stands in for the archive part of the NetVideo client library: playback of a StandInDevice.Recorder's recordings.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using StandInDevice;

namespace NetVideo.Archive
{
    public enum ArchivePlayDirection
    {
        Forward,
        Backward
    }

    public sealed class NetVideoArchive
    {
        readonly NetVideoServer f_server;

        internal NetVideoArchive(NetVideoServer server)
        {
            f_server = server;
        }

        public NetVideoArchiveSubscription Subscribe()
        {
            return new NetVideoArchiveSubscription(f_server);
        }
    }

    public sealed class PlaybackSettings
    {
        public sealed class ChannelSettings
        {
            public bool IsPlayRecord { get; set; }
        }

        public sealed class StreamSpeed
        {
            public bool AllChannels { get; set; }
            /// <summary>The channel sent at full rate; 0: none.</summary>
            public int FullStreamChannel { get; set; }
        }

        public sealed class ChannelSettingsCollection
        {
            readonly Dictionary<int, ChannelSettings> f_channels = new Dictionary<int, ChannelSettings>();

            public ChannelSettings this[int number]
            {
                get
                {
                    if (!f_channels.TryGetValue(number, out ChannelSettings settings))
                        f_channels[number] = settings = new ChannelSettings();
                    return settings;
                }
            }

            internal IEnumerable<int> Playing
            {
                get
                {
                    foreach (var i in f_channels)
                        if (i.Value.IsPlayRecord)
                            yield return i.Key;
                }
            }
        }

        public ChannelSettingsCollection Channels { get; } = new ChannelSettingsCollection();
        public DateTime Position { get; set; }
        public ArchivePlayDirection Direction { get; set; }
        public StreamSpeed Speed { get; set; } = new StreamSpeed();
    }

    public sealed class NetVideoArchiveSubscription : NetVideoSubscription
    {
        readonly NetVideoServer f_server;
        bool f_connected;

        internal NetVideoArchiveSubscription(NetVideoServer server)
        {
            f_server = server;
        }

        /// <summary>An archive stream takes a session of its own; ConnectionLimitException when the recorder has none left.</summary>
        public Task ConnectAsync(CancellationToken token)
        {
            if (!f_server.Recorder.OpenSession())
                throw new ConnectionLimitException();
            f_connected = true;
            return Task.FromResult(0);
        }

        public PlaybackSettings CreatePlaybackSettings()
        {
            return new PlaybackSettings();
        }

        /// <summary>
        /// Plays the recorded pictures of the first playing channel from the key frame at or before Position, forward or
        /// backward, until the recording ends.
        /// </summary>
        public void ApplyPlaybackSettings(PlaybackSettings settings)
        {
            Recorder recorder = f_server.Recorder;
            int channel = 0;
            foreach (int i in settings.Channels.Playing)
            {
                channel = i;
                break;
            }
            if (channel == 0)
            {
                Close();
                return;
            }
            H264Clip clip = H264Clip.Get(recorder.Width, recorder.Height);
            TimeSpan interval = recorder.FrameInterval;
            long first = (long)((settings.Position - recorder.RecordFrom).Ticks / interval.Ticks);
            first = first < 0 ? 0 : first / H264Clip.GopSize * H264Clip.GopSize;
            int step = settings.Direction == ArchivePlayDirection.Forward ? 1 : -1;
            StartSending(i =>
            {
                long index = first + step * i;
                DateTime stamp = recorder.RecordFrom + TimeSpan.FromTicks(index * interval.Ticks);
                if (!recorder.IsRecorded(channel, stamp))
                    return null;
                return new NetVideoImage
                {
                    Channel = channel,
                    Data = new ArraySegment<byte>(clip[index]),
                    IsKeyFrame = H264Clip.IsKey(index),
                    Timestamp = stamp
                };
            }, interval);
        }

        public new void Close()
        {
            base.Close();
            if (f_connected)
                f_server.Recorder.CloseSession();
            f_connected = false;
        }
    }
}
