/*
 * Tests the decoders PSDecoders returns for a frame format. CodedFrame is a minimal IPSMediaFrame
 * around managed bytes: it records SetProcessed and counts ReleaseData calls, so a test can see
 * what the decoder did with its input. MJPEG is checked straight after PushInputFrame returns, so
 * its picture is expected by then. The H264 tests feed 20 frames and wait on an event with a
 * timeout, taking pictures in a handler under a lock. NalUnits splits one access unit so the
 * decoder also gets single NAL units followed by larger frames.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using PS3Intrf;
using PSBase;
using PSVideoIntrf;
using StandInDevice;
using Xunit;

namespace PSDecoding.Tests
{
    public class DecoderTests
    {
        /// <summary>A coded picture as a driver hands it on: managed data, counted processed and released.</summary>
        sealed class CodedFrame : IPSMediaFrame
        {
            public CodedFrame(PSFrameFormat format, byte[] data, DateTime position)
            {
                Format = format;
                // The bytes are handed to the current allocator, and the frame exposes them only
                // as an IPSBuffer.
                Data = PSAllocator.Current.Assign(data);
                Position = position;
                Task = PSMediaTask.CreateLive(null);
            }

            public IPSMediaFrameSource Source => null;
            public IPSMediaFrame SourceFrame => null;
            public PSMediaTask Task { get; }
            public PSFrameMajorType MajorType => PSFrameMajorType.Video;
            public PSFrameFormat Format { get; }
            public PSFrameType Type => PSFrameType.I;
            public bool NeedRotate => false;
            public DateTime? Position { get; }
            public IPSBuffer Data { get; private set; }
            /// <summary>
            /// A coded frame has no known size, stride or header.
            /// </summary>
            public int Width => 0;
            public int Height => 0;
            public int Stride => 0;
            public bool IsHeadIncluded => false;
            public int HeadSize => 0;
            public bool IsProcessed { get; private set; }
            public int Releases;
            /// <summary>
            /// Only counts the calls, so a test can check for a release without freeing anything.
            /// </summary>
            public void ReleaseData() { Releases++; }
            public void SetProcessed() { IsProcessed = true; }
        }

        static byte[] Jpeg(Color color)
        {
            // 64×48 pixels, which gives a stride of 64 × 4 = 256 bytes once decoded to RGB32.
            using (var bitmap = new Bitmap(64, 48))
            using (var g = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                g.Clear(color);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        [Fact]
        public void Mjpeg_decodes_to_an_rgb32_picture_of_the_same_size_and_colour()
        {
            IPSMediaDecoder decoder = PSDecoders.GetDecoder(PSFrameFormat.MJPEG);
            IPSMediaFrame picture = null;
            decoder.Received += (s, e) => picture = e.Frame;
            var position = new DateTime(2024, 5, 6, 7, 8, 9);
            var input = new CodedFrame(PSFrameFormat.MJPEG, Jpeg(Color.Red), position);
            decoder.PushInputFrame(input);

            Assert.True(input.IsProcessed);
            Assert.Equal(PSFrameFormat.RGB32, picture.Format);
            // Stride 256 is 64 pixels of 4 bytes, with no padding.
            Assert.Equal(new[] { 64, 48, 256 }, new[] { picture.Width, picture.Height, picture.Stride });
            Assert.Equal(position, picture.Position);
            // The unmanaged copy (kernel32 RtlMoveMemory, libc memmove under Mono) gives the pixels out.
            IntPtr pixels = Marshal.AllocHGlobal(4);
            try
            {
                // Offset 4 × (10 × 64 + 10) = 2600 is the pixel at row 10, column 10; 4 bytes are
                // copied.
                picture.Data.CopyTo(pixels, 0, 4 * (10 * 64 + 10), 4);
                // In GDI's 32-bit layout the bytes run blue, green, red, alpha, so byte 2 is red;
                // the ranges allow for JPEG loss.
                Assert.InRange(Marshal.ReadByte(pixels, 2), 240, 255);
                Assert.InRange(Marshal.ReadByte(pixels, 1), 0, 15);
            }
            finally
            {
                Marshal.FreeHGlobal(pixels);
                // The decoded picture is the test's to release, even when an assertion fails.
                picture.ReleaseData();
            }
        }

        [Fact]
        public void A_broken_picture_is_still_marked_processed_and_released()
        {
            IPSMediaDecoder decoder = PSDecoders.GetDecoder(PSFrameFormat.MJPEG);
            decoder.Received += (s, e) => { };
            // Starts like a JPEG and then breaks off.
            var input = new CodedFrame(PSFrameFormat.MJPEG, new byte[] { 0xFF, 0xD8, 1, 2, 3 }, DateTime.Now);
            // The exception must reach the caller, yet the input must still be marked processed
            // and released.
            Assert.ThrowsAny<Exception>(() => decoder.PushInputFrame(input));
            Assert.True(input.IsProcessed);
            Assert.True(input.Releases > 0);
        }

        [Fact]
        public void H264_goes_through_the_graph_and_comes_out_as_pictures_in_order()
        {
            // Asserted below to decode at 160×120.
            H264Clip clip = H264Clip.Get(160, 120);
            var decoded = new List<Tuple<int, int, DateTime?>>();
            var done = new ManualResetEvent(false);
            using (IPSMediaDecoder decoder = PSDecoders.GetDecoder(PSFrameFormat.H264))
            {
                decoder.Received += (s, e) =>
                {
                    // The tenth picture sets the event; later ones keep being added.
                    lock (decoded) { decoded.Add(Tuple.Create(e.Frame.Width, e.Frame.Height, e.Frame.Position)); if (decoded.Count == 10) done.Set(); }
                    // Each output picture is marked processed and released by the handler, as the
                    // decoder's consumer.
                    e.Frame.SetProcessed();
                    e.Frame.ReleaseData();
                };
                DateTime start = new DateTime(2024, 1, 1, 12, 0, 0);
                // 20 frames 40 ms apart, so frame i carries start + 40·i ms.
                for (int i = 0; i < 20; i++)
                    decoder.PushInputFrame(new CodedFrame(PSFrameFormat.H264, clip[i], start.AddMilliseconds(40 * i)));
                Assert.True(done.WaitOne(20000), "no pictures in time");
                // A snapshot: the handler goes on adding to the list it captured while the pictures are checked.
                Tuple<int, int, DateTime?>[] pictures;
                lock (decoded) pictures = decoded.ToArray();
                Assert.All(pictures, d => Assert.Equal(Tuple.Create(160, 120), Tuple.Create(d.Item1, d.Item2)));
                Assert.Equal(start, pictures[0].Item3);
                // The tenth picture is at start + 360 ms, so the order and positions survive
                // decoding.
                Assert.Equal(start.AddMilliseconds(40 * 9), pictures[9].Item3);
            }
        }

        /// <summary>The NAL units of an access unit, each with its start code, as a driver handing on single units gives them.</summary>
        static List<byte[]> NalUnits(byte[] unit)
        {
            // The first unit is taken to begin at 0 with its own start code.
            var cuts = new List<int> { 0 };
            // The scan starts at 3, past a start code at the very beginning. Each 00 00 01 marks a
            // cut; when a zero comes before it, the cut moves back one so a 4-byte 00 00 00 01
            // code stays with its unit.
            for (int i = 3; i + 2 < unit.Length; i++)
                if (unit[i] == 0 && unit[i + 1] == 0 && unit[i + 2] == 1)
                    cuts.Add(unit[i - 1] == 0 ? i - 1 : i);
            // The last unit runs to the end of the access unit.
            cuts.Add(unit.Length);
            var units = new List<byte[]>();
            for (int i = 1; i < cuts.Count; i++)
            {
                // Each unit is the bytes from one cut up to the next.
                var nal = new byte[cuts[i] - cuts[i - 1]];
                Array.Copy(unit, cuts[i - 1], nal, 0, nal.Length);
                units.Add(nal);
            }
            return units;
        }

        [Fact]
        public void H264_frames_far_larger_than_the_first_one_still_come_out_as_pictures()
        {
            H264Clip clip = H264Clip.Get(160, 120);
            var done = new ManualResetEvent(false);
            using (IPSMediaDecoder decoder = PSDecoders.GetDecoder(PSFrameFormat.H264))
            {
                decoder.Received += (s, e) =>
                {
                    done.Set();
                    e.Frame.SetProcessed();
                    e.Frame.ReleaseData();
                };
                // The first frame is the 6-byte access unit delimiter; the picture's units and frames come after it.
                var frames = NalUnits(clip[0]);
                // The other access units go in whole, so they are far larger than the first frame.
                for (int i = 1; i < 20; i++)
                    frames.Add(clip[i]);
                DateTime start = new DateTime(2024, 1, 1, 12, 0, 0);
                // Each frame, split units included, gets its own 40 ms step.
                for (int i = 0; i < frames.Count; i++)
                    decoder.PushInputFrame(new CodedFrame(PSFrameFormat.H264, frames[i], start.AddMilliseconds(40 * i)));
                // One picture is enough to show the larger frames were taken.
                Assert.True(done.WaitOne(20000), "no pictures in time");
            }
        }

        [Fact]
        public void A_format_without_decoder_is_refused()
        {
            // G711 has no decoder, and the lookup throws rather than returning null.
            Assert.Throws<KeyNotFoundException>(() => PSDecoders.GetDecoder(PSFrameFormat.G711));
        }
    }
}
