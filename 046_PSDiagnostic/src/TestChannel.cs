/*
 * Checks whether a camera delivers video. Start resolves the camera's driver, builds a device,
 * media channel and frame source, subscribes to received frames and sends a live task. The first
 * frame sets HasStream, disconnects its source and releases the frame, so a single frame is enough
 * proof. Stop disconnects a connected source and drops the task. Exceptions in Start and Stop are
 * swallowed, so a failure shows only as HasStream staying false.
 */
using System;
using PSSDB;
using PSDeviceIntrf;
using PSVideoIntrf;
using PSBase;


namespace PSDiagnostic
{
    class TestChannel
    {
        /// <summary>
        /// Start sets this to false and the frame handler sets it to true; Stop leaves it as it is.
        /// </summary>
        bool f_has_stream = false;
        public bool HasStream
        {
            get { return f_has_stream; }
        }
        PSDBCamera f_camera;
        public int ChID
        {
            get { return f_camera.Code; }
        }

        volatile IPSMediaChannel f_channel = null;
        volatile IPSMediaSource f_source = null;
        volatile IPSMediaFrameSource f_frame_source = null;
        volatile PSMediaTask f_task = null;

        public TestChannel
            (
            PSDBCamera cam
            )
        {
            f_camera = cam;
        }

        public void Start()
        {
            try
            {
                // Reset first, so a frame seen in an earlier run does not count for this one.
                f_has_stream = false;
                // Channel and source are built once and reused; the live task is made anew after
                // each Stop, so a second Start sends a fresh one.
                if (f_channel == null || f_source == null)
                {
                    IPSDeviceDriver drv = DeviceDriverManager.Get(this.f_camera.Driver);
                    drv.SetAllocators(PSAllocator.Managed, PSAllocator.Unmanaged);
                    IPSDevice dev = drv.CreateDeviceFromIdent(f_camera.Ident);
                    // Returning here leaves the channel unset, so the next Start tries to create
                    // the device again.
                    if (!dev.PossiblySupportsType(PSVideoType.ID))
                        return;
                    f_channel = (IPSMediaChannel)dev;
                    f_source = f_channel.CreateSource();
                    if (!(f_source is IPSMediaFrameSource))
                        return;
                    f_frame_source = (IPSMediaFrameSource)f_source;
                    f_frame_source.Received += new PSMediaFrameReceivedHandler(f_frame_source_Received);
                }
                if (f_task == null)
                {
                    f_task = PSMediaTask.CreateLive(f_source, false, true);
                    f_task.Type = PSMediaTaskType.Live;
                }
                f_source.SendTask(f_task);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Serialises frame callbacks that may arrive on different threads.
        /// </summary>
        object f_source_lock = new object();
        private void f_frame_source_Received(object sender, PSMediaFrameReceivedArgs args)
        {
            // Set before the lock is taken, so the frame counts even if the disconnect below
            // throws.
            f_has_stream = true;
            lock (f_source_lock)
            {
                // Whichever source delivered the frame is disconnected, so streaming ends once a
                // frame has been seen.
                if (args.Source == f_source)
                    f_source.Disconnect();
                else
                    args.Source.Disconnect();
                args.Frame.SetProcessed();
                args.Frame.ReleaseData();
            }
        }

        public void Stop()
        {
            try
            {
                // Disconnect is only attempted on a source whose state is Connected.
                if (f_source != null)
                    if (f_source.State == PSMediaSourceState.Connected)
                        f_source.Disconnect();
                // Only the task is cleared; channel and source stay set, so the next Start skips
                // their creation and makes a new task.
                f_task = null;
            }
            catch
            {
            }
        }

    }
}
