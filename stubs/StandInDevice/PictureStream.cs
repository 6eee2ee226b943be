// Stands in for a recorder's stream container as its SDK hands it over: a header, then packets each holding one
// picture (JPEG) and its time from the start of the stream. The player stand-ins read what the SDK stand-ins write.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace StandInDevice
{
    public static class PictureStream
    {
        static readonly byte[] s_magic = Encoding.ASCII.GetBytes("SIPS");
        public const int HeaderSize = 16;

        public static byte[] Header(int width, int height, int frame_rate)
        {
            var header = new byte[HeaderSize];
            Array.Copy(s_magic, header, 4);
            BitConverter.GetBytes(width).CopyTo(header, 4);
            BitConverter.GetBytes(height).CopyTo(header, 8);
            BitConverter.GetBytes(frame_rate).CopyTo(header, 12);
            return header;
        }

        /// <summary>Width, height and frame rate of a header, or null when the bytes are no header of this stream.</summary>
        public static int[] ReadHeader(byte[] header)
        {
            if (header == null || header.Length < HeaderSize || Encoding.ASCII.GetString(header, 0, 4) != "SIPS")
                return null;
            return new[] { BitConverter.ToInt32(header, 4), BitConverter.ToInt32(header, 8), BitConverter.ToInt32(header, 12) };
        }

        /// <summary>One picture: length of what follows, its time in milliseconds from the stream's start, the JPEG.</summary>
        public static byte[] Packet(long stamp_ms, byte[] jpeg)
        {
            var packet = new byte[12 + jpeg.Length];
            BitConverter.GetBytes(8 + jpeg.Length).CopyTo(packet, 0);
            BitConverter.GetBytes(stamp_ms).CopyTo(packet, 4);
            jpeg.CopyTo(packet, 12);
            return packet;
        }

        /// <summary>Cuts whole packets off the front of the bytes received so far; a part packet stays for the next data.</summary>
        public static List<Tuple<long, byte[]>> ReadPackets(MemoryStream pending)
        {
            var result = new List<Tuple<long, byte[]>>();
            byte[] data = pending.ToArray();
            int offset = 0;
            while (data.Length - offset >= 12)
            {
                int length = BitConverter.ToInt32(data, offset);
                if (length < 8 || data.Length - offset - 4 < length)
                    break;
                long stamp = BitConverter.ToInt64(data, offset + 4);
                var jpeg = new byte[length - 8];
                Array.Copy(data, offset + 12, jpeg, 0, jpeg.Length);
                result.Add(Tuple.Create(stamp, jpeg));
                offset += 4 + length;
            }
            pending.SetLength(0);
            pending.Write(data, offset, data.Length - offset);
            return result;
        }
    }
}
