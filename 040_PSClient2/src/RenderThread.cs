/*
 * Runs a dedicated STA thread with its own WPF dispatcher that owns a WBDraw surface, hosted in
 * the HostVisual that StartWorker returns, and moves media frames onto that surface. Push is
 * called from the caller's thread. It releases non-video frames, draws RGB32 frames at once and
 * queues every other video frame to FrameReceived on the render thread. FrameReceived feeds the
 * frame to a decoder chosen for its format. Decoded frames come back through the decoder's events,
 * are queued to the dispatcher again and end in ProcessRGB32Frame, which copies the pixels into
 * WBDraw and raises FrameRendered on the render thread. Two interlocked counters measure the
 * queued and decoded backlogs so that excess frames are dropped. StartWorker must run first,
 * because Dispatcher and the surface are only set on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Threading;
using PSVideoIntrf;
using System.Windows.Threading;
using PS3Intrf;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows;
using PSDecoding;

namespace PSClient2
{
    class RenderThread
    {
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr dest, IntPtr src, int count);

        public event PSMediaFrameReceivedHandler FrameRendered;

        /// <summary>
        /// Guards f_threads, which Register, Unregister and ClearAll reach from different threads.
        /// </summary>
        private static object f_static_lock = new object();
        /// <summary>
        /// Every render thread whose dispatcher is running, so that ClearAll can shut them all
        /// down.
        /// </summary>
        private static List<RenderThread> f_threads = new List<RenderThread>();

        /// <summary>
        /// Limit on f_frames_in_queue; beyond it FrameReceived drops frames.
        /// </summary>
        public const int MAX_FRAMES_IN_QUEUE = 30;
        /// <summary>
        /// Limit on f_frames_decoded; beyond it ProcessDecodedFrame skips frames.
        /// </summary>
        public const int MAX_DECODED_FRAMES_IN_QUEUE = 4;

        private Thread _thread;
        private WBDraw f_draw;
        /// <summary>
        /// Number of frames posted to FrameReceived but not yet run. It is changed with Interlocked
        /// because Push runs on other threads.
        /// </summary>
        private int f_frames_in_queue;
        /// <summary>
        /// Number of decoded frames posted to ProcessDecodedFrame but not yet run.
        /// </summary>
        private int f_frames_decoded;
        /// <summary>
        /// One-shot signal from Worker that Dispatcher and the visual tree exist. StartWorker waits
        /// on it and then closes it.
        /// </summary>
        private ManualResetEvent f_dispatcher_event = new ManualResetEvent(false);

        /// <summary>
        /// Replaced or cleared on the render thread and compared in ProcessDecodedFrame to reject
        /// frames from an earlier decoder.
        /// </summary>
        private volatile IPSMediaDecoder f_decoder;

        private void Register()
        {
            lock (f_static_lock)
            {
                f_threads.Add(this);
            }
        }

        private void Unregister()
        {
            lock (f_static_lock)
            {
                f_threads.Remove(this);
            }
        }

        public static void ClearAll()
        {
            lock (f_static_lock)
            {
                foreach (var thr in f_threads)
                {
                    // Shutdown is asynchronous: each worker's Dispatcher.Run returns later on its
                    // own thread, and that thread then unregisters itself.
                    thr.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                }
            }
        }

        public System.Windows.Threading.Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Blocks the caller until the worker has built its visual tree, so the returned HostVisual
        /// is already connected to the WBDraw surface.
        /// </summary>
        public HostVisual StartWorker()
        {
            HostVisual visual = new HostVisual();
            _thread = new Thread(Worker);
            _thread.Name = "PSClient2.RenderThread";
            // WPF visuals and Dispatcher.Run need an STA thread.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start(visual);
            f_dispatcher_event.WaitOne();
            f_dispatcher_event.Close();
            return visual;
        }

        /// <summary>
        /// The dispatcher must belong to this thread, so it is captured here and not in
        /// StartWorker.
        /// </summary>
        private void Worker(object arg)
        {
            this.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            Register();
            f_draw = new WBDraw();
            // Connects the render thread's visual tree to the HostVisual that the caller places in
            // its own tree.
            var container = new VisualTargetPresentationSource((HostVisual)arg);
            container.RootVisual = f_draw;
            f_dispatcher_event.Set();
            // Processes queued work until the dispatcher shuts down. Only then does the thread
            // remove itself from f_threads.
            System.Windows.Threading.Dispatcher.Run();
            Unregister();
        }

        /// <summary>
        /// Только поток вызова.
        /// </summary>
        public void Push(IPSMediaFrame frame)
        {
            if (frame.MajorType != PSFrameMajorType.Video)
            {
                // Frames that are not video are marked processed and released at once and never
                // reach the render thread.
                frame.SetProcessed();
                frame.ReleaseData();
                return;
            }
            if (frame.Format == PSFrameFormat.RGB32) //без буфферизации и скипа кадров
            {
                this.ProcessRGB32Frame(frame);
                return;
            }
            // The increment comes before the post so that FrameReceived sees this frame in the
            // backlog count.
            Interlocked.Increment(ref f_frames_in_queue);
            try
            {
                Dispatcher.BeginInvoke(new Action<IPSMediaFrame>(this.FrameReceived), DispatcherPriority.Send, frame);
            }
            catch
            {
                Trace.WriteLine("RenderThread: Failed to invoke FrameReceived.");
                frame.SetProcessed();
                frame.ReleaseData();
                Interlocked.Decrement(ref f_frames_in_queue);
            }
        }

        public void Resize(System.Windows.Size size)
        {
            try
            {
                // Posted asynchronously because f_draw belongs to the render thread. Failures,
                // such as an unset Dispatcher, are ignored.
                Dispatcher.BeginInvoke(new Action<System.Windows.Size>(this.InternalResize), size);
            }
            catch { }
        }

        private void InternalResize(System.Windows.Size size)
        {
            f_draw.Width = size.Width;
            f_draw.Height = size.Height;
        }

        /// <summary>
        /// Должна выполняться в потоке rend_thr.
        /// </summary>
        private void FrameReceived(IPSMediaFrame frame)
        {
            // After the decrement the counter holds the frames still queued behind this one. With
            // 35 queued, the first frames see 34, 33 and so on, all above 30, and are dropped
            // until the backlog falls to 30.
            Interlocked.Decrement(ref f_frames_in_queue);
            if (f_frames_in_queue > MAX_FRAMES_IN_QUEUE)
            {
                frame.ReleaseData();
                return;
            }
            try
            {
                if (frame.Format == PSFrameFormat.RGB32)
                {
                    this.ProcessRGB32Frame(frame);
                }
                else
                {
                    // When no decoder exists or the format has changed, the old decoder is
                    // disposed and a new one is created and subscribed. Frames the old decoder
                    // emits later are rejected in ProcessDecodedFrame.
                    if (f_decoder == null || f_decoder.InputFormat != frame.Format)
                    {
                        InternalClearDecoder();
                        f_decoder = PSDecoders.GetDecoder(frame.Format);
                        f_decoder.Received += new PSVideoIntrf.PSMediaFrameReceivedHandler(f_decoder_Converted);
                        f_decoder.BufferDecoded += new PSMediaBufferDecodedHandler(F_decoder_BufferDecoded);
                    }
                    f_decoder.PushInputFrame(frame);
                }
            }
            catch (Exception e)
            {
                frame.ReleaseData();
                ShowError(e);                
            }
        }

        /// <summary>
        /// Raised by the decoder for a decoded buffer. RGB32 buffers are drawn at once on the
        /// thread that raises the event, and WasProcessed is set on the args. Other formats are
        /// left unhandled here.
        /// </summary>
        private void F_decoder_BufferDecoded(object sender, PSMediaBufferDecodedArgs args)
        {
            if (args.Frame.Format != PSFrameFormat.RGB32)
                return;
            ProcessRGB32Frame(args.Frame);
            args.WasProcessed = true;
        }

        private void InternalBufferDecoded(PSMediaBufferDecodedArgs args)
        {
            ProcessRGB32Frame(args.Frame);
        }

        /// <summary>
        /// Disposing and nulling the decoder drops its subscriptions with it. The next non-RGB32
        /// frame creates a fresh decoder.
        /// </summary>
        private void InternalClearDecoder()
        {
            if (f_decoder != null)
            {
                f_decoder.Dispose();
                this.f_decoder = null;
            }
        }

        /// <summary>
        /// Uses the synchronous Invoke so that the decoder is disposed on the render thread and is
        /// gone when this call returns.
        /// </summary>
        public void ClearDecoder()
        {
            this.Dispatcher.Invoke((Action)(() =>
                {
                    InternalClearDecoder();
                }));
        }

        /// <summary>
        /// The count rises before posting, so ProcessDecodedFrame can measure how many decoded
        /// frames wait behind the current one.
        /// </summary>
        void f_decoder_Converted(object sender, PSMediaFrameReceivedArgs e)
        {
            Interlocked.Increment(ref f_frames_decoded);
            Dispatcher.BeginInvoke(new Action<IPSMediaFrame>(this.ProcessDecodedFrame), DispatcherPriority.Send, e.Frame);
        }

        private void ProcessDecodedFrame(IPSMediaFrame frame)
        {
            Interlocked.Decrement(ref f_frames_decoded);
            // A frame from a decoder that has since been replaced or cleared is discarded, so a
            // stale stream cannot draw over the new one.
            if (frame.Source != f_decoder)
            {
                Trace.WriteLine("RenderThread: Decoded frame skipped due to other decoder.");
                frame.SetProcessed();
                frame.ReleaseData();
                return;
            }
            // For example, 7 decoded frames pending: the first runs with 6 behind it, above 4, and
            // is skipped, as is the next with 5. The one with 4 behind it is drawn.
            if (f_frames_decoded > MAX_DECODED_FRAMES_IN_QUEUE)
            {
                Trace.WriteLine("RenderThread: Decoded frame skipped due to max count.");
                frame.SetProcessed();
                frame.ReleaseData();
                return;
            }
            ProcessRGB32Frame(frame);
        }

        private void ProcessRGB32Frame(IPSMediaFrame frame)
        {
            try
            {
                // A buffer frame is drawn only if Lock succeeds. Otherwise drawing is skipped, but
                // FrameRendered is still raised and the frame is still released.
                if (!(frame is IPSBufferFrame) || (frame as IPSBufferFrame).Lock())
                {
                    IntPtr dest = f_draw.BeginUpdate(frame.Width, frame.Height);
                    try
                    {
                        // Each row is Width*4 bytes at 32 bits per pixel. A 640x480 frame is 480
                        // rows of 2560 bytes after HeadSize, and NeedRotate writes them in reverse
                        // row order.
                        if (frame.NeedRotate)
                        {
                            CopyInverted(frame.Data, frame.HeadSize, dest, frame.Height, frame.Width * 4);
                        }
                        else
                        {
                            frame.Data.CopyTo(dest, 0, frame.HeadSize, frame.Height * frame.Width * 4);
                        }
                    }
                    finally
                    {
                        // EndUpdate must pair with BeginUpdate even when the copy throws, and a
                        // locked buffer must be unlocked.
                        f_draw.EndUpdate();
                        if (frame is IPSBufferFrame)
                        {                        
                            (frame as IPSBufferFrame).Unlock();
                        }
                    }
                }

                // FrameRendered always fires on the render thread. This call may be running on a
                // decoder's thread through F_decoder_BufferDecoded.
                if (Dispatcher.CheckAccess())
                {
                    if (FrameRendered != null)
                        FrameRendered(this, new PSMediaFrameReceivedArgs(GetFrameSource(frame), frame.Task, frame));
                }
                else
                {
                    try
                    {
                        Dispatcher.BeginInvoke(new Action<IPSMediaFrame>((_frame) =>
                        {
                            if (FrameRendered != null)
                                FrameRendered(this, new PSMediaFrameReceivedArgs(GetFrameSource(_frame), _frame.Task, _frame));
                        }), DispatcherPriority.Send, frame);
                    }
                    catch { }
                }
                this.f_last_draw_frame = frame;
                this.f_last_draw_tick = Environment.TickCount;
            }
            catch (Exception e)
            {
                ShowError(e);
            }
            finally
            {
                // Runs for every frame, even after an error, so the frame is always marked
                // processed and released and f_frame_counter counts each attempt.
                frame.SetProcessed();
                frame.ReleaseData();
                f_frame_counter++;
            }
        }

        public uint f_frame_counter = 0;

        /// <summary>
        /// Follows the SourceFrame chain back to the first frame and returns its Source. The result
        /// is null if that Source is not an IPSMediaSource.
        /// </summary>
        private static IPSMediaSource GetFrameSource(IPSMediaFrame frame)
        {
            if (frame.SourceFrame != null)
                return GetFrameSource(frame.SourceFrame);
            else
                return frame.Source as IPSMediaSource;
        }


        /// <summary>
        /// Logs the error and, if the surface is larger than 50x15, paints the message in red on a
        /// black bitmap in place of the video. A 640-wide surface with text 200 wide puts the text
        /// at x = 220.
        /// </summary>
        private void ShowError(Exception e)
        {
            Trace.WriteLine(string.Format("RenderThread: {0}: {1}", e.GetType(), e.Message));
            if (f_draw != null && f_draw.Width > 50 && f_draw.Height > 15)
            {
                Bitmap bmp = new Bitmap((int)f_draw.Width, (int)f_draw.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    string msg = e.Message;
                    var font = new Font("Tahoma", 16);
                    var brush = System.Drawing.Brushes.Red;
                    SizeF measure = g.MeasureString(msg, font);
                    float x = (bmp.Width - measure.Width) / 2;
                    float y = (bmp.Height - measure.Height) / 2;
                    g.DrawString(msg, font, brush, x, y);
                    font.Dispose();
                }
                var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);
                var dest = f_draw.BeginUpdate(data.Width, data.Height);
                try
                {
                    // Copies Height*Stride bytes, so the whole bitmap, including any stride
                    // padding, is copied to the surface.
                    CopyMemory(dest, data.Scan0, data.Height * data.Stride);
                }
                finally
                {
                    f_draw.EndUpdate();
                    bmp.UnlockBits(data);
                }
                bmp.Dispose();
            }
        }

        /// <summary>
        /// Source row i starts at head_size + stride*i and goes to destination row height-1-i. With
        /// a height of 480, row 0 becomes row 479, which flips the image vertically.
        /// </summary>
        private static void CopyInverted(IPSBuffer src, int head_size, IntPtr dest, int height, int stride)
        {
            for (int i = 0; i < height; i++)
            {
                int srci = stride * i + head_size;
                var npos = dest + stride * (height - i - 1);
                src.CopyTo(npos, 0, srci, stride);
            }
        }

        public void ClearImage()
        {
            try
            {
                // Runs synchronously on the render thread. Any failure, including an unset or
                // shut-down dispatcher, is ignored.
                Dispatcher.Invoke((Action)(() =>
                {
                    this.f_draw.Clear();
                }));
            }
            catch { }
        }

        /// <summary>
        /// Written only at the end of ProcessRGB32Frame, with the TickCount of that draw attempt.
        /// </summary>
        private volatile int f_last_draw_tick;
        private volatile IPSMediaFrame f_last_draw_frame;
    }
}
