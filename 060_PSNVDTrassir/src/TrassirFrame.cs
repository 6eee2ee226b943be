/*
 * Wraps one multipart part as a video media frame. The constructor classifies the part as MJPEG or
 * H264 from its content type, takes its data buffer and raises the source's unprocessed-frame
 * counter. SetProcessed lowers that counter once, and ReleaseData releases the buffer once; both
 * are guarded with Interlocked.CompareExchange, so repeated or concurrent calls have no second
 * effect. Position is read live from the task rather than stored per frame.
 */
namespace PSNVDTrassir
{
    using System;
    using System.Threading;

    using MHttp;
    using PS3Intrf;
    using PSVideoIntrf;

    /// <summary>
    /// One part of the multipart stream: "Content-Type: image/jpeg", or "video/h264" with a
    /// "Frame-Type" header of I, P or B. It counts as unprocessed at the source until SetProcessed.
    /// </summary>
    internal sealed class TrassirFrame : IPSMediaFrame
    {
        /// <summary>
        /// Holds 0 or 1 and is flipped only by SetProcessed's compare-exchange, so the source
        /// counter drops at most once per frame.
        /// </summary>
        private int f_processed;
        /// <summary>
        /// Holds 0 or 1 and is flipped only by ReleaseData, so the buffer's Release is called at
        /// most once.
        /// </summary>
        private int f_released;

        public TrassirSource Source { get; private set; }
        public PSMediaTask Task { get; private set; }
        public IPSManagedBuffer Data { get; private set; }
        public PSFrameMajorType MajorType { get; private set; }
        public PSFrameFormat Format { get; private set; }
        public PSFrameType Type { get; private set; }

        public TrassirFrame(TrassirSource source, PSMediaTask task, MHttpPacket packet)
        {
            Source = source;
            Task = task;
            MajorType = PSFrameMajorType.Video;
            // A missing content type becomes empty so Contains does not throw on null; such a part
            // then falls through to the exception below.
            string content_type = packet.Header.ContentType ?? String.Empty;
            // "jpeg" is tested first, so a content type containing both words counts as MJPEG.
            if (content_type.Contains("jpeg"))
            {
                Format = PSFrameFormat.MJPEG;
            }
            else if (content_type.Contains("h264"))
            {
                Format = PSFrameFormat.H264;
                // A missing or unrecognised Frame-Type leaves Type at its default value, and the
                // frame is still accepted.
                switch (packet.Header.TryGetHeader("Frame-Type"))
                {
                    case "I": Type = PSFrameType.I; break;
                    case "P": Type = PSFrameType.P; break;
                    case "B": Type = PSFrameType.B; break;
                }
            }
            else
            {
                // Any part that is neither jpeg nor h264 throws before the counter is touched, so
                // a rejected part leaves no unprocessed count behind.
                throw new Exception("TrassirFrame: Невозможно определить тип кадра.");
            }
            Data = packet.Data;
            // Runs only after classification has succeeded. Every frame constructed must later get
            // SetProcessed to bring the source's count back down.
            Interlocked.Increment(ref Source.f_unprocessed_frames);
        }

        IPSMediaFrameSource IPSMediaFrame.Source { get { return Source; } }
        public IPSMediaFrame SourceFrame { get { return null; } }
        IPSBuffer IPSMediaFrame.Data { get { return Data; } }

        /// <summary>
        /// The source keeps the task's position up to date for the frame it hands out.
        /// </summary>
        public DateTime? Position { get { return Task.Position; } }

        public int Width { get { return 0; } }
        public int Height { get { return 0; } }
        public int Stride { get { return 0; } }
        public bool NeedRotate { get { return false; } }
        public bool IsHeadIncluded { get { return false; } }
        public int HeadSize { get { return 0; } }
        public bool IsProcessed { get { return f_processed != 0; } }

        public void ReleaseData()
        {
            // The first caller releases the buffer and nulls Data, and later calls do nothing.
            // After release Data reads as null.
            if (Interlocked.CompareExchange(ref f_released, 1, 0) == 0)
            {
                Data.Release();
                Data = null;
            }
        }

        public void SetProcessed()
        {
            if (Interlocked.CompareExchange(ref f_processed, 1, 0) == 0)
                Interlocked.Decrement(ref Source.f_unprocessed_frames);
        }
    }
}
