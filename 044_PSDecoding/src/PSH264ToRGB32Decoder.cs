/*
 * Decodes H.264 frames into RGB32 frames by running a DirectShow graph made of a managed source
 * filter, a decoder created from a class id, and a managed renderer filter, all owned by a
 * dedicated STA thread with its own dispatcher. Callers push frames into a bounded queue, and the
 * source pin's streaming thread pulls them, copies their bytes into a media sample and moves each
 * frame into a second queue of frames in flight. The renderer pairs each decoded sample with the
 * oldest frame in flight and offers the pixels to BufferDecoded handlers, or to Received as a
 * bitmap frame when no handler takes them. Graph build and teardown run under f_graph_lock, the
 * two queues and the push event under f_data_lock, and state changes under f_state_lock. Dispose
 * tears down the graph, drops queued frames and then shuts down the graph thread.
 */
using System;
using DirectShow;
using System.Diagnostics;
using PSVideoIntrf;
using Sonic;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows;

namespace PSDecoding
{
    public sealed partial class PSH264ToRGB32Decoder : IPSMediaDecoder, IPSEVRSupport
    {
        /// <summary>
        /// Cap on queued input frames, also used as the initial capacity of both queues. Reaching
        /// it does nothing by itself; only an I-frame arriving at 6144 or more queued frames
        /// triggers a graph teardown.
        /// </summary>
        public const int MAX_QUEUE_COUNT = 1024 * 6;

        /// <summary>
        /// Set once by Dispose and read without a lock by the streaming and renderer threads, hence
        /// volatile.
        /// </summary>
        private volatile bool f_disposed = false;
        private volatile Exception f_error = null;
        /// <summary>
        /// Minimum sample buffer size, set each time a graph is built and read by
        /// MySourceFilter.DecideBufferSize.
        /// </summary>
        private int f_buffer_size = 0;
        /// <summary>
        /// The four graph fields are built together and nulled together; InternalGetGraph treats
        /// any one of them being null as no graph and builds a new one.
        /// </summary>
        private MySourceFilter f_source = null;
        private IBaseFilter f_decoder = null;
        private MyRendererFilter f_renderer = null;
        private IMediaControl f_media_control = null;
        private Thread f_graph_thread = null;
        /// <summary>
        /// Published by GraphThreadRun; readers go through GraphDispatcher so they wait until it
        /// exists.
        /// </summary>
        private volatile Dispatcher f_graph_dispatcher;

        /// <summary>
        /// Serializes graph build and teardown, and in PushInputFrame the teardown, enqueue and
        /// rebuild sequence as one step.
        /// </summary>
        private object f_graph_lock = new object();
        /// <summary>
        /// Guards f_queue, f_processing_frames and the push event.
        /// </summary>
        private object f_data_lock = new object();
        /// <summary>
        /// Held while the state changes and StateChanged fires; exposed through Lock.
        /// </summary>
        private object f_state_lock = new object();
        private volatile PSMediaSourceState f_state = PSMediaSourceState.Connecting;
        /// <summary>
        /// Frames pushed by callers but not yet copied into a media sample.
        /// </summary>
        private Queue<IPSMediaFrame> f_queue = new Queue<IPSMediaFrame>(MAX_QUEUE_COUNT);
        /// <summary>
        /// Frames already copied into a sample and waiting for decoded output; the renderer takes
        /// them in FIFO order, so the first decoded sample is matched with the first frame sent.
        /// </summary>
        private Queue<IPSMediaFrame> f_processing_frames = new Queue<IPSMediaFrame>(MAX_QUEUE_COUNT);
        /// <summary>
        /// Signaled while f_queue has items; FetchFrame resets it when it takes the last one.
        /// </summary>
        private ManualResetEvent f_push_event = new ManualResetEvent(false);
        private ManualResetEvent f_graph_dispatcher_ready_event = new ManualResetEvent(false);

        /// <summary>
        /// Returns storage of graph dispatcher
        /// </summary>
        private Dispatcher GraphDispatcher
        {
            get
            {
                // The constructor starts the graph thread, so this wait only lasts until
                // GraphThreadRun has published its dispatcher.
                if (f_graph_dispatcher == null)
                {
                    f_graph_dispatcher_ready_event.WaitOne();
                }

                return f_graph_dispatcher;
            }
        }

        /// <summary>
        /// Fixed to H264; MySourceFilter.GetMediaType picks the subtype and compression code from
        /// this value.
        /// </summary>
        public PSFrameFormat InputFormat
        {
            get;
        } = PSFrameFormat.H264;

        public PSFrameFormat OutputFormat
        {
            get
            {
                return PSFrameFormat.RGB32;
            }
        }

        /// <summary>
        /// The thread is background so it does not keep the process alive, and STA because the
        /// DirectShow COM objects are created and released on it.
        /// </summary>
        public PSH264ToRGB32Decoder()
        {
            f_graph_thread = new Thread(GraphThreadRun);
            f_graph_thread.Name = "H264GraphThread";
            f_graph_thread.SetApartmentState(ApartmentState.STA);
            f_graph_thread.IsBackground = true;
            f_graph_thread.Start();
        }

        ~PSH264ToRGB32Decoder()
        {
            Dispose();
        }

        /// <summary>
        /// The dispatcher is published and the event set before the thread starts pumping, so
        /// GraphDispatcher callers can wake up and queue work to it.
        /// </summary>
        private void GraphThreadRun(object obj)
        {
            f_graph_dispatcher = Dispatcher.CurrentDispatcher;
            f_graph_dispatcher_ready_event.Set();
            // A frame of this thread's own, as Dispatcher.Run pushes on .NET: Mono's Dispatcher.Run pushes one frame
            // shared by the whole process, which throws on a second graph thread while the first one still runs.
            Dispatcher.PushFrame(new DispatcherFrame());
        }

        /// <summary>
        /// Push input frame to decoder.
        /// It should return ASAP to avoid blocks, and it may need to be executed in a singled threading.
        /// </summary>
        /// <param name="frame">Frame to be pushed.</param>
        public void PushInputFrame(IPSMediaFrame frame)
        {
            // After disposal the frame is still marked processed and released before throwing, so
            // the caller's frame data is not left held.
            if (f_disposed)
            {
                frame.SetProcessed();
                frame.ReleaseData();
                throw new ObjectDisposedException(GetType().Name);
            }

            // Overflow needs both a full queue and an I-frame. With 6144 frames queued a P-frame
            // is still enqueued, making 6145, while an I-frame instead causes a graph teardown
            // first.
            bool queue_overflow = false;
            lock (f_data_lock)
            {
                if ((f_queue.Count >= MAX_QUEUE_COUNT) && (frame.Type == PSFrameType.I))
                {
                    Trace.WriteLine(string.Format("+++++++++++++++PushInputFrame: Clear queue: Count = {0}", f_queue.Count));
                    queue_overflow = true;
                }
            }

            lock (f_graph_lock)
            {
                // The teardown and the one-second sleep both hold f_graph_lock, so no other push
                // can build a graph until this frame is enqueued and GetGraph runs.
                if (queue_overflow)
                {
                    DestroyGraph();

                    Thread.Sleep(1000);
                }

                // Enqueue and signal in one lock so FetchFrame cannot reset the event between the
                // two steps.
                lock (f_data_lock)
                {
                    f_queue.Enqueue(frame);
                    f_push_event.Set();
                }

                // Only the first frame after a teardown builds the graph. The sample buffer holds the
                // media type's picture size, or twelve times this frame's size if that is more.
                GetGraph(frame);
            }
        }

        /// <summary>
        /// Get or create DirectShow's graph.
        /// </summary>
        /// <param name="frame">First frame that will be decoded. It provides the decoder with necessary info.</param>
        /// <returns>A graph object.</returns>
        private IMediaControl GetGraph(IPSMediaFrame frame)
        {
            // f_graph_lock is re-entrant, so PushInputFrame can call this while already holding
            // it. On the graph thread the build runs directly; elsewhere it is handed to
            // InvokeOnGraphThread and the result is read from the captured local afterwards.
            lock (f_graph_lock)
            {
                if (GraphDispatcher.CheckAccess())
                {
                    return InternalGetGraph(frame);
                }
                else
                {
                    IMediaControl graph = null;
                    InvokeOnGraphThread(delegate ()
                    {
                        graph = InternalGetGraph(frame);
                    });
                    return graph;
                }
            }
        }

        private IMediaControl InternalGetGraph(IPSMediaFrame frame)
        {
            // The graph is built only when a piece is missing, so the buffer size comes from the
            // first frame after a teardown: a 50,000-byte frame gives 600,000 bytes. The source,
            // decoder and renderer are added and RenderStream connects them, and a failure HRESULT
            // in any step throws.
            if (f_source == null || f_renderer == null || f_media_control == null || f_decoder == null)
            {
                // predefined buffer size
                f_buffer_size = frame.Data.DataSize * 12;

                ICaptureGraphBuilder2 _graph_builder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
                IFilterGraph2 _filter_graph = new FilterGraph() as IFilterGraph2;
                Marshal.ThrowExceptionForHR(_graph_builder.SetFiltergraph(_filter_graph as IGraphBuilder));

                f_source = new MySourceFilter(this);
                HRD(_filter_graph.AddFilter(f_source as IBaseFilter, "Source"));

                Guid _class_id = Guid.Parse("EE30215D-164F-4A92-A4EB-9D4C13390F9F");
                f_decoder = DsFilters.Create(_class_id);
                Marshal.ThrowExceptionForHR(_filter_graph.AddFilter(f_decoder, "Decoder"));

                f_renderer = new MyRendererFilter(this);
                HRD(_filter_graph.AddFilter(f_renderer, "Renderer"));

                HRD(_graph_builder.RenderStream(null, null, f_source as object, f_decoder, f_renderer as IBaseFilter));

                f_media_control = _filter_graph as IMediaControl;
                
                // Connecting is set before Run; the source stream's OnThreadCreate and the
                // renderer's StartStreaming later move it to Connected.
                SetSourceState(PSMediaSourceState.Connecting);

                // For archive tasks the graph gets no reference clock, so samples are rendered as
                // soon as they are decoded instead of waiting for presentation times.
                if (frame.Task.Type == PSMediaTaskType.Archive)
                {
                    HRD((_filter_graph as IMediaFilter).SetSyncSource(IntPtr.Zero));
                }

                HRD(f_media_control.Run());
            }

            // An existing graph is returned unchanged, whatever the frame passed in.
            return f_media_control;
        }

        /// <summary>
        /// The flag and state are set first so FetchFrame, QueueProcessingFrame and
        /// ProcessOuputFrame stop accepting work; the graph thread is shut down last because
        /// DestroyGraph still needs its dispatcher. The state changes here without raising
        /// StateChanged.
        /// </summary>
        public void Dispose()
        {
            if (f_disposed) return;

            f_disposed = true;

            f_state = PSMediaSourceState.Disconnected;

            DestroyGraph();
            ClearData();

            ShutdownGraphThread();
        }

        /// <summary>
        /// Same dispatch rule as GetGraph: run directly on the graph thread, otherwise hand the
        /// teardown to it.
        /// </summary>
        private void DestroyGraph()
        {
            lock (f_graph_lock)
            {
                if (GraphDispatcher.CheckAccess())
                {
                    InternalDestroyGraph();
                }
                else
                {
                    InvokeOnGraphThread(delegate ()
                    {
                        InternalDestroyGraph();
                    });
                }
            }
        }

        /// <summary>
        /// Stops the graph, removes the decoder and fully releases the graph and decoder COM
        /// objects. Any exception is swallowed, so all four fields are nulled in every case and the
        /// next push builds a fresh graph; the managed source and renderer filters are only
        /// dropped.
        /// </summary>
        private void InternalDestroyGraph()
        {
            Trace.WriteLine(GetType().Name + ": Destroy graph");

            if (f_media_control != null)
            {
                try
                {
                    f_media_control.Stop();

                    var _filter_graph = f_media_control as IFilterGraph;

                    try
                    {
                        _filter_graph.RemoveFilter(f_decoder);
                    }
                    catch
                    {
                        Trace.WriteLine("Failed to remove decoder.");
                    }

                    Marshal.FinalReleaseComObject(f_media_control);
                    Marshal.FinalReleaseComObject(f_decoder);
                }
                catch
                {
                }
            }

            f_source = null;
            f_decoder = null;
            f_renderer = null;
            f_media_control = null;
        }

        /// <summary>
        /// Waits up to timeSpan for the push event, then takes one frame under the data lock.
        /// Returns null after disposal, when no graph exists, or when the queue is still empty
        /// after the wait. Resetting the event on the last frame makes the next call wait instead
        /// of spinning.
        /// </summary>
        private IPSMediaFrame FetchFrame(TimeSpan timeSpan)
        {
            if (f_disposed) return null;

            f_push_event.WaitOne(timeSpan);

            lock (f_data_lock)
            {
                if (f_disposed) return null;
                if (f_media_control == null) return null;

                if (f_queue.Count > 0)
                {
                    var frame = f_queue.Dequeue();
                    if (f_queue.Count == 0)
                    {
                        f_push_event.Reset();
                    }

                    return frame;
                }
            }

            return null;
        }

        /// <summary>
        /// Called by FillBuffer after a frame's bytes are in a sample; after disposal the frame is
        /// not queued.
        /// </summary>
        private void QueueProcessingFrame(IPSMediaFrame input_frame)
        {
            lock (f_data_lock)
            {
                if (f_disposed)
                {
                    Trace.WriteLine("QueueProcessingFrame: Disposed.");
                    return;
                }

                f_processing_frames.Enqueue(input_frame);
            }
        }

        /// <summary>
        /// Clear frame buffers.
        /// </summary>
        private void ClearData()
        {
            lock (f_data_lock)
            {
                Trace.WriteLine(GetType().Name + ": ClearData");

                foreach (var frame in f_queue)
                {
                    frame.SetProcessed();
                    frame.ReleaseData();
                }
                f_queue.Clear();

                f_processing_frames.Clear();

                f_push_event.Reset();
            }
        }

        /// <summary>
        /// Returns null after disposal or when no frame is in flight, which DoRenderSample treats
        /// as a sample it cannot match.
        /// </summary>
        private IPSMediaFrame DequeueProcessingFrame()
        {
            lock (f_data_lock)
            {
                if (f_disposed || f_processing_frames.Count == 0) return null;

                return f_processing_frames.Dequeue();
            }
        }

        /// <summary>
        /// Received runs on the renderer's thread only while not disposed, a graph exists and a
        /// handler is attached; otherwise the output frame is marked processed and released here.
        /// </summary>
        private void ProcessOuputFrame(IPSMediaFrame output)
        {
            if (!f_disposed && f_media_control != null && Received != null)
            {
                Received(this, new PSMediaFrameReceivedArgs(this, null, output));
            }
            else
            {
                Trace.WriteLine("ProcessOuputFrame: frame skipped.");
                output.SetProcessed();
                output.ReleaseData();
            }
        }

        /// <summary>
        /// Throws for failure HRESULTs through DirectShowLib and returns for success codes.
        /// </summary>
        private static void HRD(int code)
        {
            DirectShowLib.DsError.ThrowExceptionForHR(code);
        }

        #region IPSMediaDecoder

        public PSFrameFormat Format => OutputFormat;

        public event PSMediaFrameReceivedHandler Received;

        public IPSMediaChannel Channel => null;

        /// <summary>
        /// Read without the lock; hold Lock for a value consistent with StateChanged.
        /// </summary>
        public PSMediaSourceState State => f_state;

        /// <summary>
        /// Lets callers hold the same lock SetSourceState uses while raising StateChanged.
        /// </summary>
        public object Lock => f_state_lock;

        public Exception Error => f_error;

        /// <summary>
        /// True because the renderer raises BufferDecoded before falling back to Received.
        /// </summary>
        public bool IsBufferDecodedHandlerSupported { get { return true; } }

        #endregion

        #region IPSMediaSource

        public event PSMediaSourceStateChangedHandler StateChanged;

        public event PSMediaBufferDecodedHandler BufferDecoded;

        public event PSMediaPositionChangedHandler PositionChanged;

        /// <summary>
        /// Decoders receive work only through PushInputFrame.
        /// </summary>
        public void SendTask(PSMediaTask task)
        {
            throw new NotSupportedException("SendTask is not supported by decoders.");
        }

        public void Disconnect()
        {
            Dispose();
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Raises StateChanged only on a real change and while holding f_state_lock, on whichever
        /// thread calls it. Connected from OnThreadCreate followed by Connected from StartStreaming
        /// raises one event.
        /// </summary>
        private void SetSourceState(PSMediaSourceState new_state)
        {
            lock (f_state_lock)
            {
                if (f_state != new_state)
                {
                    var old_state = f_state;
                    f_state = new_state;

                    StateChanged?.Invoke(this, new PSMediaSourceStateChangedArgs(this, null, old_state, new_state));
                }
            }
        }

        #endregion

        #region Buffer

        /// <summary>
        /// Output pin of the source filter; its streaming thread pulls frames from the owner and
        /// fills samples.
        /// </summary>
        public class MySourceStream : DirectShow.BaseClasses.SourceStream
        {
            private PSH264ToRGB32Decoder f_owner;
            /// <summary>
            /// Running stream time, reset when the streaming thread starts and advanced by
            /// m_nAvgTimePerFrame per sample.
            /// </summary>
            private long f_time = 0;

            public MySourceStream(PSH264ToRGB32Decoder owner, DirectShow.BaseClasses.BaseSourceFilter _filter)
                : base("Output", _filter)
            {
                f_owner = owner;
            }

            public override int GetMediaType(ref AMMediaType pMediaType)
            {
                return (m_Filter as MySourceFilter).GetMediaType(ref pMediaType);
            }

            /// <summary>
            /// Buffer negotiation is refused until the pin is connected, then left to the filter.
            /// </summary>
            public override int DecideBufferSize(ref IMemAllocatorImpl pAlloc, ref AllocatorProperties prop)
            {
                if (!IsConnected)
                {
                    return COMHelper.VFW_E_NOT_CONNECTED;
                }

                return (m_Filter as MySourceFilter).DecideBufferSize(ref pAlloc, ref prop);
            }

            /// <summary>
            /// Polls FetchFrame every 60 ms while the state is Connected or Connecting; any other
            /// state, such as Disconnected set by the renderer's StopStreaming, makes it return
            /// S_FALSE instead of a sample.
            /// </summary>
            public override int FillBuffer(ref IMediaSampleImpl _sample)
            {
                IPSMediaFrame input_frame = null;
                while ((input_frame = f_owner.FetchFrame(TimeSpan.FromMilliseconds(60))) == null)
                {
                    if (f_owner.State == PSMediaSourceState.Connected || f_owner.State == PSMediaSourceState.Connecting)
                    {
                        continue;
                    }
                    else
                    {
                        Trace.WriteLine("MySourceFilter: Exiting due to source disconnected or timeout");
                        return COMHelper.S_FALSE;
                    }
                }

                // A frame larger than the sample is released and dropped. With an 8,294,400-byte
                // sample, a 9,000,000-byte frame is discarded.
                if (input_frame == null || input_frame.Data.DataSize > _sample.GetSize())
                {
                    Trace.WriteLine(string.Format("MySourceFilter: Exiting due to invalid frame sample_size={0}", _sample.GetSize()));
                    input_frame?.SetProcessed();
                    input_frame?.ReleaseData();
                    return COMHelper.S_FALSE;
                }

                var _pvi = (BitmapInfoHeader)base.CurrentMediaType;

                IntPtr _buffer;
                _sample.GetPointer(out _buffer);

                try
                {
                    input_frame.Data.CopyTo(_buffer, 0, 0, input_frame.Data.DataSize);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("FillBuffer: {0}: {1}", e.GetType().Name, e.Message));
                    return COMHelper.S_FALSE;
                }

                // Every sample gets the frame's exact length and is marked as a sync point,
                // whatever the frame type.
                _sample.SetActualDataLength(input_frame.Data.DataSize);
                _sample.SetSyncPoint(true);

                // Only the frame's data is released here; the frame object moves to the processing
                // queue so the renderer can attach its task to the decoded output.
                input_frame.SetProcessed();
                input_frame.ReleaseData();

                f_owner.QueueProcessingFrame(input_frame);

                MySourceFilter _filter = (MySourceFilter)Filter;

                long _start_time = this.f_time;
                long _end_time = _start_time + _filter.m_nAvgTimePerFrame;

                // Samples carry no timestamps, while f_time still advances by one frame time.
                _sample.SetTime(null, null);
                this.f_time = _end_time;

                return COMHelper.NOERROR;
            }

            /// <summary>
            /// Runs when the streaming thread starts: time restarts at zero and the owner reports
            /// Connected.
            /// </summary>
            protected override int OnThreadCreate()
            {
                f_time = 0;
                f_owner.SetSourceState(PSMediaSourceState.Connected);
                return COMHelper.NOERROR;
            }

            /// <summary>
            /// Runs when the streaming thread ends and drops any frames still waiting for a sample.
            /// </summary>
            protected override int OnThreadDestroy()
            {
                f_owner.ClearData();
                return COMHelper.NOERROR;
            }
        }

        /// <summary>
        /// Source filter with one output pin announcing a fixed 1920 by 1080, 32-bit video format.
        /// </summary>
        [Guid("B99628B6-0989-4B8A-923F-7F0D88414CA0")]
        [DirectShow.BaseClasses.AMovieSetup(true)]
        public class MySourceFilter : DirectShow.BaseClasses.BaseSourceFilter
        {
            private PSH264ToRGB32Decoder f_owner;
            /// <summary>
            /// Written into the format's AvgTimePerFrame and used by MySourceStream to advance its
            /// stream time.
            /// </summary>
            internal long m_nAvgTimePerFrame = 166666;

            public MySourceFilter(PSH264ToRGB32Decoder owner)
                : base("Nordavo H.264 source")
            {
                f_owner = owner;
            }

            ~MySourceFilter()
            {
            }

            protected override int OnInitializePins()
            {
                AddPin(new MySourceStream(f_owner, this));
                return COMHelper.NOERROR;
            }

            public override int Pause()
            {
                var _hr = base.Pause();

                return _hr;
            }

            /// <summary>
            /// Subtype and compression code follow InputFormat; any format other than H264 or MJPEG
            /// returns S_FALSE. ImageSize is 1920 × 1080 × (32 / 8) = 8,294,400 bytes, used as
            /// sampleSize, while fixedSizeSamples is false so each sample states its own length.
            /// </summary>
            public int GetMediaType(ref AMMediaType pMediaType)
            {
                pMediaType.majorType = MediaType.Video;
                if (f_owner.InputFormat == PSFrameFormat.H264)
                {
                    pMediaType.subType = MediaSubType.H264;
                }
                else if (f_owner.InputFormat == PSFrameFormat.MJPEG)
                {
                    pMediaType.subType = MediaSubType.MJPG;
                }
                else
                {
                    return COMHelper.S_FALSE;
                }

                pMediaType.formatType = FormatType.VideoInfo;

                VideoInfoHeader _pvi = new VideoInfoHeader();

                _pvi.AvgTimePerFrame = m_nAvgTimePerFrame;
                _pvi.BmiHeader = new BitmapInfoHeader();
                _pvi.BmiHeader.Size = Marshal.SizeOf(typeof(BitmapInfoHeader));
                if (f_owner.InputFormat == PSFrameFormat.H264)
                {
                    _pvi.BmiHeader.Compression = COMHelper.MAKEFOURCC('H', '2', '6', '4');
                }
                else if (f_owner.InputFormat == PSFrameFormat.MJPEG)
                {
                    _pvi.BmiHeader.Compression = COMHelper.MAKEFOURCC('M', 'J', 'P', 'G');
                }
                else
                {
                    return COMHelper.S_FALSE;
                }

                _pvi.BmiHeader.BitCount = 32;
                _pvi.BmiHeader.Width = 1920;
                _pvi.BmiHeader.Height = 1080;
                _pvi.BmiHeader.Planes = 1;
                _pvi.BmiHeader.ImageSize = _pvi.BmiHeader.Width * _pvi.BmiHeader.Height * (_pvi.BmiHeader.BitCount / 8);
                _pvi.SrcRect = new DsRect();
                _pvi.TargetRect = new DsRect();
                AMMediaType.SetFormat(ref pMediaType, ref _pvi);
                pMediaType.fixedSizeSamples = false;
                pMediaType.sampleSize = _pvi.BmiHeader.ImageSize;

                return COMHelper.NOERROR;
            }

            /// <summary>
            /// Asks for one buffer, so only one sample is outstanding at a time. Its size is the
            /// larger of the bitmap size and f_buffer_size: a 1,000,000-byte first frame gives
            /// 12,000,000, a 50,000-byte one keeps 8,294,400. The negotiated result in _actual is
            /// not read.
            /// </summary>
            public int DecideBufferSize(ref IMemAllocatorImpl pAlloc, ref AllocatorProperties prop)
            {
                AllocatorProperties _actual = new AllocatorProperties();

                BitmapInfoHeader _info_header = (BitmapInfoHeader)Pins[0].CurrentMediaType;

                prop.cbBuffer = _info_header.GetBitmapSize();

                if (prop.cbBuffer < f_owner.f_buffer_size) { prop.cbBuffer = f_owner.f_buffer_size; }
                prop.cBuffers = 1;

                return pAlloc.SetProperties(prop, _actual);
            }
        }
        #endregion Buffer

        #region Renderer

        /// <summary>
        /// Renderer that accepts only RGB32 video, so RenderStream has to connect a decoder output
        /// in that format.
        /// </summary>
        [Guid("6B40502C-5021-4024-806F-D34CBEBD5B4A")]
        [DirectShow.BaseClasses.AMovieSetup(true)]
        public class MyRendererFilter : DirectShow.BaseClasses.BaseRendererFilter
        {
            private PSH264ToRGB32Decoder f_owner;

            public MyRendererFilter(PSH264ToRGB32Decoder owner)
                : base("Nordavo renderer filter")
            {
                f_owner = owner;
            }

            public override int CheckMediaType(AMMediaType pmt)
            {
                if (!pmt.IsValid() || pmt.formatPtr == IntPtr.Zero || pmt.majorType != MediaType.Video || pmt.subType != MediaSubType.RGB32)
                {
                    return COMHelper.VFW_E_TYPE_NOT_ACCEPTED;
                }

                return COMHelper.NOERROR;
            }

            /// <summary>
            /// Each sample consumes one frame in flight; with none left the sample is dropped with
            /// S_FALSE. BufferDecoded handlers see the sample buffer first; if none sets
            /// WasProcessed, a bitmap frame over the same pointer goes to ProcessOuputFrame. The
            /// source frame is released either way, and NOERROR is returned even when GetPointer
            /// fails.
            /// </summary>
            public override int DoRenderSample(ref IMediaSampleImpl pMediaSample)
            {
                var passthough_frame = f_owner.DequeueProcessingFrame();
                if (passthough_frame == null)
                {
                    Trace.WriteLine("DoRenderSample: Failed to get processing frame.");
                    return COMHelper.S_FALSE;
                }

                passthough_frame.SetProcessed();

                IntPtr _buffer;
                if (COMHelper.SUCCEEDED(pMediaSample.GetPointer(out _buffer)))
                {
                    var _bih = (BitmapInfoHeader)InputPin.CurrentMediaType;

                    // to original owner
                    bool _not_processed = true;

                    if (f_owner.BufferDecoded != null)
                    {
                        var buffer_frame = new PSRGB32BufferFrame(f_owner, passthough_frame, _bih, _buffer);
                        var args = new PSMediaBufferDecodedArgs(f_owner, passthough_frame.Task, buffer_frame);

                        f_owner.BufferDecoded(f_owner, args);

                        buffer_frame.ReleaseData();

                        _not_processed = !args.WasProcessed;
                    }

                    if (_not_processed)
                    {
                        // to Bitmap frame event handler
                        var _bitmap_frame = new PSBitmapFrame2(f_owner, _bih.Width, _bih.Height,
                            _buffer, 0, _bih.GetBitmapSize(), passthough_frame, true);
                        f_owner.ProcessOuputFrame(_bitmap_frame);
                    }
                }

                passthough_frame.ReleaseData();

                return COMHelper.NOERROR;
            }

            /// <summary>
            /// Reports Connected before base streaming starts.
            /// </summary>
            public override int StartStreaming()
            {
                f_owner.SetSourceState(PSMediaSourceState.Connected);
                return base.StartStreaming();
            }

            /// <summary>
            /// Reports Disconnected, which also ends the source stream's FetchFrame polling loop.
            /// </summary>
            public override int StopStreaming()
            {
                f_owner.SetSourceState(PSMediaSourceState.Disconnected);
                return base.StopStreaming();
            }
        }
        #endregion Renderer
        #region IPSEVRSupport

        /// <summary>
        /// EVR output is not supported by this decoder; all members throw.
        /// </summary>
        bool IPSEVRSupport.UseEVR { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        void IPSEVRSupport.SetWindow(IntPtr hwnd)
        {
            throw new NotSupportedException();
        }

        void IPSEVRSupport.SetWindowPos(System.Drawing.Rectangle rect)
        {
            throw new NotSupportedException();
        }

        void IPSEVRSupport.Repaint()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Playback speed is not supported by this decoder.
        /// </summary>
        public void SetSpeed(int speed)
        {
            throw new NotSupportedException();
        }
    }
}
