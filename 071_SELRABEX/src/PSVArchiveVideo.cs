/*
 * Abstract base for archive video drivers that show an archive for a camera in a Windows Forms
 * control. Subclasses implement opening, play, stop and reading or setting the playback time. They
 * report changes through the protected Raise methods, which pass the driver, control, camera and
 * archive in the event arguments.
 */
namespace SELRABEX
{
    using System;
    using System.Windows.Forms;

    public abstract class PSVArchiveVideo : PSVDriver
    {
        public event PSVEventHandler OnPlay;

        public event PSVEventHandler OnStop;

        public event PSVPositionHandler OnPosition;

        public PSVArchiveVideo(Guid driver_id, string driver_name) : base(driver_id, driver_name)
        {
        }

        public abstract DateTime GetPosition(Control c);
        public abstract void Open(Control c, object archive, object camera, int cam_code);
        public abstract void Play(Control c);
        /// <summary>
        /// Does nothing when no handler is subscribed. Overrides can change or suppress the
        /// notification.
        /// </summary>
        protected virtual void RaiseOnPlay(Control c, object camera, object archive)
        {
            if (this.OnPlay != null)
            {
                this.OnPlay(this, new PSVEventArgs(this, c, camera, archive));
            }
        }

        protected virtual void RaiseOnPosition(Control c, object camera, object archive, DateTime position)
        {
            if (this.OnPosition != null)
            {
                this.OnPosition(this, new PSVPositionEventArgs(this, c, camera, archive, position));
            }
        }

        protected virtual void RaiseOnStop(Control c, object camera, object archive)
        {
            if (this.OnStop != null)
            {
                this.OnStop(this, new PSVEventArgs(this, c, camera, archive));
            }
        }

        public abstract void SetPosition(Control c, DateTime value);
        public abstract void Stop(Control c);

        /// <summary>
        /// Sealed so every subclass reports Archive, while PSVLiveVideo fixes LiveVideo the same
        /// way.
        /// </summary>
        public override sealed PSVSourceType SourceType
        {
            get
            {
                return PSVSourceType.Archive;
            }
        }
    }
}
