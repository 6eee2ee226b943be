/*
 * Pulls one frame from a media channel's archive at a requested position and raises ImageRendered
 * with it as a System.Drawing Bitmap. The constructor builds the source and an archive task and
 * subscribes to their events; Start sets the position and sends the task. RGB32 video frames go
 * straight to ProcessRGB32Frame. Other formats pass through a decoder whose output comes back to
 * ProcessRGB32Frame through its Received or BufferDecoded events. Pixel memory comes from
 * RGB32Buffer, which wraps either a WriteableBitmap back buffer or an unmanaged block of its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using PSBase;
using PSVideoIntrf;
using PSSDB;

namespace PSClient2
{
    class PreviewWrapper
    {
        private PSMediaTask f_task;
        private IPSMediaChannel f_channel;
        private IPSMediaSource f_source;
        private IPSMediaFrameSource f_frame_source;
        private PSMediaSourceState f_state;
        private IPSMediaDecoder f_decoder = null;
        private RGB32Buffer f_bmp_buffer;
        private RGB32Buffer f_tmp_buffer = null;
        private WriteableBitmap f_bmp = null;

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        /// <summary>
        /// obj_lock serializes Start calls; f_lock guards the replacement and disposal of the
        /// bitmap and temporary buffers.
        /// </summary>
        private Object obj_lock = new Object();
        private Object f_lock = new Object();

        public event PSMediaImageRenderedHandler ImageRendered;

        public PSMediaSourceState State { get { return this.f_state; } }

        public PreviewWrapper(IPSMediaChannel channel, TimeSpan srv_timezone)
        {
            this.f_channel = channel;
            this.f_source = this.f_channel.CreateSource();
            this.f_frame_source = (IPSMediaFrameSource)this.f_source;
            this.f_task = PSMediaTask.CreateArchive(this.f_source, DateTime.Now, 1);
            this.f_task.ServerTimeZone = srv_timezone;

            this.ConnectEvents();
        }

        public void Start(DateTime date)
        {
            lock (this.obj_lock)
            {
                // f_state is written only by F_source_StateChanged, so a Start made while an
                // earlier request is connecting or connected is dropped, not queued, and its
                // position is lost.
                if (this.f_state == PSMediaSourceState.Connected || this.f_state == PSMediaSourceState.Connecting)
                    return; 

                this.f_task.Position = date;
                this.f_source.SendTask(this.f_task);
            }
        }

        private void ConnectEvents()
        {
            this.f_source.StateChanged += F_source_StateChanged;
            this.f_frame_source.Received += F_frame_source_Received;
        }

        private void DisconnectEvents()
        {
            this.f_frame_source.Received -= F_frame_source_Received;
        }

        private void F_source_StateChanged(object sender, PSMediaSourceStateChangedArgs args)
        {
            this.f_state = args.NewState;
        }

        private void F_frame_source_Received(object sender, PSMediaFrameReceivedArgs args)
        {
            try
            {
                var frame = args.Frame;
                if (frame.MajorType != PSFrameMajorType.Video)
                {
                    frame.SetProcessed();
                    frame.ReleaseData();
                    return;
                }

                if (frame.Format == PSFrameFormat.RGB32)
                {
                    this.ProcessRGB32Frame(frame);
                    // After a directly usable RGB32 frame the source is disconnected, so each
                    // Start yields one image; a later Start can resend the task once the state
                    // leaves Connected and Connecting.
                    this.f_source.Disconnect();
                }
                else
                {
                    try
                    {
                        // The decoder is created lazily and rebuilt whenever the incoming format
                        // differs from its InputFormat, disposing the previous one first.
                        if (this.f_decoder == null || this.f_decoder.InputFormat != frame.Format)
                        {
                            this.InternalClearDecoder();
                            this.f_decoder = PSDecoding.PSDecoders.GetDecoder(frame.Format);
                            this.f_decoder.Received += f_decoder_Converted;
                            this.f_decoder.BufferDecoded += this.F_decoder_BufferDecoded;
                        }

                        this.f_decoder.PushInputFrame(frame);
                    }
                    catch
                    {
                        frame.ReleaseData();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void f_decoder_Converted(object sender, PSMediaFrameReceivedArgs e)
        {
            var frame = e.Frame;
            // Output from any decoder other than the current one, such as one replaced after a
            // format change, is marked processed, released and ignored.
            if (frame.Source != this.f_decoder)
            {
                frame.SetProcessed();
                frame.ReleaseData();
                return;
            }

            this.ProcessRGB32Frame(frame);
        }

        private void InternalClearDecoder()
        {
            if (this.f_decoder != null)
            {
                this.f_decoder.Dispose();
                this.f_decoder = null;
            }
        }

        private void ProcessRGB32Frame(IPSMediaFrame frame)
        {
            try
            {
                var buffer = this.BeginUpdate(frame.Width, frame.Height);

                // NeedRotate frames have their rows written in reverse order by CopyInverted;
                // otherwise Height × Width × 4 bytes after HeadSize are copied in one block.
                if (frame.NeedRotate)
                {
                    this.CopyInverted(frame.Data, frame.HeadSize, buffer, frame.Height, frame.Width * 4);
                }
                else
                {
                    frame.Data.CopyTo(buffer, 0, frame.HeadSize, frame.Height * frame.Width * 4);
                }

                // This Bitmap constructor wraps the pointer without copying, so the image passed
                // to ImageRendered reads directly from the buffer that BeginUpdate returned.
                var bmp = new Bitmap(frame.Width, frame.Height, frame.Stride, System.Drawing.Imaging.PixelFormat.Format32bppRgb, buffer);

                this.ImageRendered?.Invoke(this, new PSMediaImageRenderedArgs(this.f_source, this.f_task, bmp));
            }
            catch (Exception e)
            {
            }
            finally
            {
                frame.SetProcessed();
                frame.ReleaseData();
                if (this.f_source.State != PSMediaSourceState.Connected)
                    this.f_source.Disconnect();
            }
        }

        /// <summary>
        /// Returns memory for Width × Height RGB32 pixels. On the first frame of a size, such as
        /// 640 × 480, StartCreateBitmap creates the WriteableBitmap and its back-buffer wrapper,
        /// and a zeroed 640 × 480 temporary buffer is then allocated and returned. Later frames of
        /// the same size get the back buffer directly, and a new size repeats the first path. A
        /// width or height of zero or less throws ArgumentOutOfRangeException.
        /// </summary>
        public IntPtr BeginUpdate(int width, int height, int timeout = -1)
        {
            if (width <= 0)
                throw new ArgumentOutOfRangeException(nameof(width));

            if (height <= 0)
                throw new ArgumentOutOfRangeException(nameof(height));

            if (this.f_bmp_buffer?.IsCompatibleTo(width, height) == true)
                return this.f_bmp_buffer.Buffer;

            this.StartCreateBitmap(width, height);

            if (this.f_tmp_buffer?.IsCompatibleTo(width, height) != true)
                this.CreateTempBuffer(width, height);

            return this.f_tmp_buffer.Buffer;
        }

        private void StartCreateBitmap(int width, int height)
        {
            lock (this.f_lock)
            {
                // Checked again under f_lock, so two callers racing on the same new size create
                // only one bitmap.
                if (this.f_bmp_buffer?.IsCompatibleTo(width, height) == true)
                    return;

                this.ClearBitmap();
                this.f_bmp = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                this.f_bmp_buffer = new RGB32Buffer(width, height, this.f_bmp.BackBuffer);

                // If the temporary buffer already has the new size, its pixels are copied into the
                // back buffer between Lock and Unlock, with the whole area marked dirty; the
                // temporary buffer is freed either way.
                if (this.f_bmp_buffer.IsCompatibleTo(this.f_tmp_buffer) == true)
                {
                    this.f_bmp.Lock();
                    this.f_bmp.AddDirtyRect(new Int32Rect(0, 0, this.f_bmp.PixelWidth, this.f_bmp.PixelHeight));
                    CopyMemory(this.f_bmp_buffer.Buffer, this.f_tmp_buffer.Buffer, (uint)this.f_bmp_buffer.Size);
                    this.f_bmp.Unlock();
                }

                this.ClearTempBuffer();
            }
        }

        private void ClearBitmap()
        {
            lock (this.f_lock)
            {
                this.f_bmp_buffer?.Dispose();
                this.f_bmp_buffer = null;
                this.f_bmp = null;
            }
        }

        private void CreateTempBuffer(int width, int height)
        {
            this.ClearTempBuffer();
            this.f_tmp_buffer = new RGB32Buffer(width, height, IntPtr.Zero);
        }

        private void ClearTempBuffer()
        {
            lock (this.f_lock)
            {
                if (this.f_tmp_buffer != null)
                {
                    this.f_tmp_buffer?.Dispose();
                    this.f_tmp_buffer = null;
                }
            }
        }

        /// <summary>
        /// Only RGB32 results are handled here; the args are marked WasProcessed before rendering,
        /// and other formats are left untouched.
        /// </summary>
        private void F_decoder_BufferDecoded(object sender, PSMediaBufferDecodedArgs args)
        {
            if (args.Frame.Format != PSFrameFormat.RGB32)
                return;
            args.WasProcessed = true;
            this.ProcessRGB32Frame(args.Frame);
        }

        /// <summary>
        /// Source row i, starting at head_size + stride × i, goes to destination row height − 1 −
        /// i. With height 3 and stride 2560, row 0 is read at head_size and written at dest + 5120.
        /// </summary>
        private void CopyInverted(PS3Intrf.IPSBuffer src, int head_size, IntPtr dest, int height, int stride)
        {
            for (int i = 0; i < height; i++)
            {
                var s = (stride * i) + head_size;
                var d = dest + (stride * (height - i - 1));
                src.CopyTo(d, 0, s, stride);
            }
        }
    }

    /// <summary>
    /// Fixed-size pixel buffer of Width × Height × 4 bytes (640 × 480 gives 1,228,800) that either
    /// wraps existing memory or owns an unmanaged block.
    /// </summary>
    internal sealed class RGB32Buffer : IDisposable
    {
        private int f_disposed = 0;

        [DllImport("Kernel32.dll", EntryPoint = "RtlZeroMemory")]
        private static extern void ZeroMemory(IntPtr dest, IntPtr size);

        public IntPtr Buffer { get; }
        public bool IsBufferOwned { get; }
        public int Width { get; }
        public int Height { get; }
        public int Size { get { return this.Width * this.Height * 4; } }

        public RGB32Buffer(int width, int height, IntPtr buffer)
        {
            if (width <= 0)
                throw new ArgumentOutOfRangeException(nameof(width));

            if (height <= 0)
                throw new ArgumentOutOfRangeException(nameof(height));

            this.Width = width;
            this.Height = height;

            // IntPtr.Zero means allocate: the block comes from AllocHGlobal, is zero-filled and is
            // marked owned, so Dispose frees it. A non-zero pointer, such as a back buffer, is
            // only wrapped and never freed here.
            if (buffer == IntPtr.Zero)
            {
                this.Buffer = Marshal.AllocHGlobal(this.Size);
                ZeroMemory(this.Buffer, new IntPtr(this.Size));
            
                this.IsBufferOwned = true;
                return;
            }

            this.Buffer = buffer;
            this.IsBufferOwned = false;
        }

        ~RGB32Buffer()
        {
            this.Dispose();
        }

        public bool IsCompatibleTo(RGB32Buffer other)
        {
            if (other == null)
                return false;
            return (this.Width == other.Width) && (this.Height == other.Height);
        }

        public bool IsCompatibleTo(int width, int height)
        {
            return (this.Width == width) && (this.Height == height);
        }

        public void Dispose()
        {
            // The Interlocked flag lets only the first Dispose, whether called in code or by the
            // finalizer, free owned memory.
            if (Interlocked.CompareExchange(ref this.f_disposed, 1, 0) == 0 && this.IsBufferOwned==true)
                Marshal.FreeHGlobal(this.Buffer);
        }
    }
}
