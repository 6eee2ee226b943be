/*
 * Wraps one H.264 video buffer from an LTVSource as a media frame. Construction increments the
 * source's unprocessed-frame counter. SetProcessed decrements that counter, and ReleaseData
 * releases the buffer. Each of these two acts only once per frame, because a compare-exchange on a
 * 0/1 flag means repeated or concurrent calls do nothing after the first. Stride, header size and
 * format are fixed.
 */
using System;
using PSVideoIntrf;
using PS3Intrf;
using System.Threading;

namespace SELNOVIK
{
    public sealed class LTVFrame : IPSMediaFrame
    {
        /// <summary>
        /// 0 until SetProcessed first runs, then 1; IsProcessed reads it.
        /// </summary>
        int f_processed = 0;
        /// <summary>
        /// 0 until ReleaseData first runs, then 1.
        /// </summary>
        int f_released = 0;
        public LTVSource Source { get; private set; }

        #region IPSMediaFrame
        public IPSMediaFrame SourceFrame
        {
            get { return null; }
        }

        public PSMediaTask Task { get; private set; }
        public IPSManagedBuffer Data { get; private set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Stride 0 and H.264 format are fixed: the data is one coded picture, its size in Width and
        /// Height.
        /// </summary>
        public int Stride { get { return 0; } }
        public PSFrameMajorType MajorType { get; private set; }

        public PSFrameFormat Format
        {
            get { return PSFrameFormat.H264; }
        }

        public PSFrameType Type { get; private set; }
        public bool NeedRotate { get; }

        public LTVFrame(LTVSource source, PSMediaTask task, IPSManagedBuffer data)
        {
            Source = source;
            Task = task;
            MajorType = PSFrameMajorType.Video;
            Type = PSFrameType.I;
            Data = data;
            // Paired with the single decrement in SetProcessed; a frame that is never marked
            // processed stays counted on the source.
            Interlocked.Increment(ref Source.f_unprocessed_frames);
        }

        #endregion

        IPSMediaFrameSource IPSMediaFrame.Source
        {
            get { return Source; }
        }

        IPSBuffer IPSMediaFrame.Data
        {
            get { return Data; }
        }

        public int HeadSize
        {
            get { return 0; }
        }

        public bool IsHeadIncluded
        {
            get { return false; }
        }

        public bool IsProcessed
        {
            get { return f_processed > 0; }
        }

        public DateTime? Position
        {
            // Reads the task's position each time, so the value follows any later change to that
            // task.
            get { return Task.Position; }
        }

        /// <summary>
        /// After the first call Data is null, so later reads of Data through either property return
        /// null.
        /// </summary>
        public void ReleaseData()
        {
            if (Interlocked.CompareExchange(ref f_released, 1, 0) == 0)
            {
                Data.Release();
                Data = null;
            }
        }

        public void SetProcessed()
        {
            if (Interlocked.CompareExchange(ref f_processed, 1, 0) == 0)
            {
                Interlocked.Decrement(ref Source.f_unprocessed_frames);
            }
        }
    }
}
