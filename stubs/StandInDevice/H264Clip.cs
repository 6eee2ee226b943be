// Stands in for a camera's H.264 encoder: Debian's ffmpeg program encodes a test pattern once, cut into access units.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace StandInDevice
{
    /// <summary>
    /// A looped H.264 clip (Annex B, an access-unit delimiter before each picture, a key frame every GopSize pictures).
    /// The recorders send its units in turn, so a stream starts on a key frame when its index is a multiple of GopSize.
    /// </summary>
    public sealed class H264Clip
    {
        public const int GopSize = 5;
        static readonly Dictionary<string, H264Clip> f_clips = new Dictionary<string, H264Clip>();

        public List<byte[]> Units { get; private set; }

        public static H264Clip Get(int width, int height)
        {
            string key = width + "x" + height;
            lock (f_clips)
            {
                if (!f_clips.TryGetValue(key, out H264Clip clip))
                    f_clips[key] = clip = Encode(width, height);
                return clip;
            }
        }

        public byte[] this[long index] { get { return Units[(int)(index % Units.Count)]; } }

        public static bool IsKey(long index) { return index % GopSize == 0; }

        static H264Clip Encode(int width, int height)
        {
            var info = new ProcessStartInfo("ffmpeg",
                string.Format("-hide_banner -loglevel error -f lavfi -i testsrc=size={0}x{1}:rate=25 -frames:v {2} " +
                              "-c:v libx264 -g {3} -bf 0 -pix_fmt yuv420p -bsf:v h264_metadata=aud=insert -f h264 -",
                    width, height, 50, GopSize))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            byte[] data;
            using (var process = Process.Start(info))
            using (var stream = new MemoryStream())
            {
                process.StandardOutput.BaseStream.CopyTo(stream);
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("ffmpeg: " + process.StandardError.ReadToEnd());
                data = stream.ToArray();
            }
            var units = new List<byte[]>();
            int start = 0;
            for (int i = 1; i + 4 < data.Length; i++)
            {
                if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 0 && data[i + 3] == 1 && data[i + 4] == 9)
                {
                    units.Add(Slice(data, start, i));
                    start = i;
                }
            }
            units.Add(Slice(data, start, data.Length));
            return new H264Clip { Units = units };
        }

        static byte[] Slice(byte[] data, int from, int till)
        {
            var result = new byte[till - from];
            Array.Copy(data, from, result, 0, result.Length);
            return result;
        }
    }
}
