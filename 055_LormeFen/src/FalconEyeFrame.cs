/*
 * Wraps one buffer from a FalconEyeSource as a video frame with a fixed 718×576 size, P type and
 * unknown format. Creating a frame increments the source's UnprocessedFrames counter, and
 * SetProcessed decrements it once, so the source can track frames not yet handled. ReleaseData
 * returns the buffer once. Position is read from the task each time it is asked for, not stored
 * when the frame is created.
 */
using System;
using System.Threading;
using System.Windows;
using LormeFen.SDK;
using PS3Intrf;
using PSVideoIntrf;

namespace LormeFen
{
    public class FalconEyeFrame : IPSMediaFrame
    {
        /// <summary>
        /// Holds 0 until SetProcessed runs. CompareExchange flips it to 1, so only the first call
        /// decrements the source counter, even when threads compete.
        /// </summary>
        int processed = 0;

        /// <summary>
        /// The same one-shot flag for ReleaseData, so a second call neither releases the buffer
        /// again nor touches the nulled Data.
        /// </summary>
        int released = 0;

        public FalconEyeSource Source
        {
            get;
            private set;
        }

        IPSMediaFrameSource IPSMediaFrame.Source
        {
            get 
            {
                return Source; 
            }
        }

        public IPSMediaFrame SourceFrame
        {
            get 
            { 
                return null; 
            }
        }

        public PSMediaTask Task
        {
            get;
            private set;
        }

        public PSFrameMajorType MajorType
        {
            get;
            private set;
        }

        public PSFrameFormat Format
        {
            get 
            { 
                return PSFrameFormat.Unknown; 
            }
        }

        public PSFrameType Type
        {
            get;
            private set;
        }

        public bool NeedRotate
        {
            get 
            { 
                return false; 
            }
        }

        public DateTime? Position
        {
            get
            {
                return Task.Position;
            }
        }

        public IPSManagedBuffer Data
        {
            get;
            private set;
        }

        IPSBuffer IPSMediaFrame.Data
        {
            get 
            { 
                return this.Data; 
            }
        }

        public int Width { get; set; }
        public int Height { get; set; }

        public int Stride
        {
            get 
            { 
                return 0; 
            }
        }

        public bool IsHeadIncluded
        {
            get 
            { 
                return false; 
            }
        }

        public int HeadSize
        {
            get 
            { 
                return 0;
            }
        }

        public bool IsProcessed 
        { 
            get { return processed > 0; } 
        }

        public FalconEyeFrame(FalconEyeSource source, PSMediaTask task, IPSManagedBuffer data)
        {
            this.Source = source;
            this.Task = task;
            this.MajorType = PSFrameMajorType.Video;
            this.Type = PSFrameType.P;
            this.Data = data;
            this.Width = 718;
            this.Height = 576;
            Interlocked.Increment(ref this.Source.UnprocessedFrames);
        }

        public void ReleaseData()
        {
            if (Interlocked.CompareExchange(ref this.released, 1, 0) == 0)
            {
                this.Data.Release();
                this.Data = null;
            }
        }

        public void SetProcessed()
        {
            if (Interlocked.CompareExchange(ref this.processed, 1, 0) == 0)
            {
                Interlocked.Decrement(ref this.Source.UnprocessedFrames);                
            }
        }
    }
}
