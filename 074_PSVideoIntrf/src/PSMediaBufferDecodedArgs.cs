/*
 * Event arguments for a decoded buffer frame, typing the frame as IPSBufferFrame and adding a
 * settable processed flag.
 */
using PSDeviceIntrf;

namespace PSVideoIntrf
{
    public class PSMediaBufferDecodedArgs : PSMediaFrameReceivedArgs
    {
        /// <summary>
        /// Hides the base Frame by casting it, so a non-buffer base frame would throw
        /// InvalidCastException.
        /// </summary>
        public new IPSBufferFrame Frame => (IPSBufferFrame)base.Frame;
        public bool WasProcessed { get; set; } = false;

        public PSMediaBufferDecodedArgs(IPSMediaSource source, PSMediaTask task, IPSBufferFrame frame) : base(source, task, frame) { }
    }
}
