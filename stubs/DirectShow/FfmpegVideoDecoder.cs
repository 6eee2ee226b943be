// Stands in for the system's video decoder filter (CLSID EE30215D-164F-4A92-A4EB-9D4C13390F9F): H.264 or MJPEG in,
// bottom-up RGB32 out, decoded by Debian's ffmpeg program through pipes. ffmpeg gives each picture a few coded frames
// after it came in; the frames it probes the stream with are decoded too (no -fflags nobuffer, which dropped them).
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using DirectShow.BaseClasses;

namespace DirectShow
{
    public sealed class FfmpegVideoDecoder : TransformFilter
    {
        public static readonly Guid CLSID = new Guid("EE30215D-164F-4A92-A4EB-9D4C13390F9F");

        static readonly Regex s_size = new Regex(@"Video: rawvideo.*?, (\d+)x(\d+)");

        Process f_process;
        Thread f_reader;
        readonly ManualResetEvent f_size_known = new ManualResetEvent(false);
        int f_width, f_height;

        public override int CheckInputType(AMMediaType media_type)
        {
            if (media_type.majorType != MediaType.Video || (media_type.subType != MediaSubType.H264 && media_type.subType != MediaSubType.MJPG))
                return COMHelper.VFW_E_TYPE_NOT_ACCEPTED;
            return COMHelper.NOERROR;
        }

        /// <summary>RGB32 of the input's announced size; the decoded size replaces it with the first picture.</summary>
        public override AMMediaType GetOutputType(AMMediaType input_type)
        {
            BitmapInfoHeader input = (BitmapInfoHeader)input_type;
            return MakeType(input?.Width ?? 0, input?.Height ?? 0);
        }

        static AMMediaType MakeType(int width, int height)
        {
            var type = new AMMediaType { majorType = MediaType.Video, subType = MediaSubType.RGB32, formatType = FormatType.VideoInfo };
            var format = new VideoInfoHeader
            {
                BmiHeader = new BitmapInfoHeader
                {
                    Size = Marshal.SizeOf(typeof(BitmapInfoHeader)), Width = width, Height = height, Planes = 1, BitCount = 32,
                    ImageSize = width * height * 4
                }
            };
            AMMediaType.SetFormat(ref type, ref format);
            type.sampleSize = format.BmiHeader.ImageSize;
            type.fixedSizeSamples = true;
            return type;
        }

        public override int Receive(IMediaSampleImpl sample)
        {
            try
            {
                if (f_process == null)
                    StartProcess();
                sample.GetPointer(out IntPtr pointer);
                var data = new byte[sample.GetActualDataLength()];
                Marshal.Copy(pointer, data, 0, data.Length);
                f_process.StandardInput.BaseStream.Write(data, 0, data.Length);
                f_process.StandardInput.BaseStream.Flush();
                return COMHelper.NOERROR;
            }
            catch (IOException)
            {
                return COMHelper.S_FALSE;
            }
        }

        public override void EndOfStream()
        {
            try
            {
                f_process?.StandardInput.Close();
            }
            catch (IOException)
            {
            }
        }

        public override void Stop()
        {
            Process process = f_process;
            f_process = null;
            if (process == null)
                return;
            try
            {
                if (!process.HasExited)
                    process.Kill();
            }
            catch (InvalidOperationException)
            {
            }
            f_reader?.Join(2000);
            process.Dispose();
        }

        void StartProcess()
        {
            string input = InputType.subType == MediaSubType.MJPG ? "mjpeg" : "h264";
            var info = new ProcessStartInfo("ffmpeg",
                "-hide_banner -nostats -probesize 32 -analyzeduration 0 -flags low_delay -threads 1 " +
                "-f " + input + " -i pipe:0 -vf vflip -f rawvideo -pix_fmt bgra pipe:1")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            Process process = Process.Start(info);
            process.ErrorDataReceived += (s, e) =>
            {
                Match match = e.Data == null ? null : s_size.Match(e.Data);
                if (match != null && match.Success && !f_size_known.WaitOne(0))
                {
                    f_width = int.Parse(match.Groups[1].Value);
                    f_height = int.Parse(match.Groups[2].Value);
                    f_size_known.Set();
                }
            };
            process.BeginErrorReadLine();
            f_process = process;
            f_reader = new Thread(() => ReadPictures(process)) { IsBackground = true, Name = "ffmpeg reader" };
            f_reader.Start();
        }

        /// <summary>Cuts ffmpeg's output into pictures of the size it announced and delivers each one.</summary>
        void ReadPictures(Process process)
        {
            Stream output = process.StandardOutput.BaseStream;
            while (!f_size_known.WaitOne(100))
                if (process.HasExited)
                    return;
            int size = f_width * f_height * 4;
            var picture = new byte[size];
            // The samples point into the pinned picture: Receive is done with one before the next is read into it.
            GCHandle pinned = GCHandle.Alloc(picture, GCHandleType.Pinned);
            try
            {
                var renderer = Output as RendererInputPin;
                if (renderer != null)
                    renderer.CurrentMediaType = MakeType(f_width, f_height);
                while (true)
                {
                    int read = 0;
                    while (read < size)
                    {
                        int n = output.Read(picture, read, size - read);
                        if (n <= 0)
                            return;
                        read += n;
                    }
                    Output?.Receive(new IMediaSampleImpl(pinned.AddrOfPinnedObject(), size));
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                pinned.Free();
            }
        }
    }
}
