/*
 * Abstract base for live video drivers: subclasses open a camera into a control, and the source
 * type is fixed to LiveVideo.
 */
namespace SELRABEX
{
    using System;
    using System.Windows.Forms;

    public abstract class PSVLiveVideo : PSVDriver
    {
        public PSVLiveVideo(Guid driver_id, string driver_name) : base(driver_id, driver_name)
        {
        }

        public abstract void Open(Control c, object camera);

        public override sealed PSVSourceType SourceType
        {
            get
            {
                return PSVSourceType.LiveVideo;
            }
        }
    }
}
