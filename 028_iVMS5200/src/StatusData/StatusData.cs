/*
 * Maps a device status XML document to objects for XmlSerializer: a DeviceStatusList root holds
 * repeated DeviceStatus entries, each with integer codes and a CameraStatusList of repeated
 * CameraStatus entries. The classes hold no logic, and nothing here interprets the integer codes.
 */
using System.Xml.Serialization;

namespace iVMS5200.StatusData
{
    [XmlRootAttribute("DeviceStatusList")]
    public class DeviceStatusList
    {
        private DeviceStatus[] m_DeviceStatus; 	   
        /// <summary>
        /// Because XmlElement sits on an array, each DeviceStatus element lies directly under the
        /// root with no wrapping element.
        /// </summary>
        [XmlElement("DeviceStatus")]
        public DeviceStatus[] DeviceStatuss
        {
            get
            {
                return this.m_DeviceStatus;
            }
            set
            {
                this.m_DeviceStatus = value;
            }
        }
    }

    public class DeviceStatus
    {
        /// <summary>
        /// An int element absent from the XML leaves its property at 0.
        /// </summary>
        [XmlElement(ElementName = "DeviceStaus")]
        public int DeviceStaus { get; set; }

        [XmlElement(ElementName = "DeviceID")]
        public int DeviceID { get; set; }

        [XmlElement(ElementName = "ExceptionCode")]
        public int ExceptionCode { get; set; }

        [XmlElement(ElementName = "CameraStatusList")]
        public CameraStatusList CameraStatusList { get; set; }
    }

    public class CameraStatusList
    {
        private CameraStatus[] m_CameraStatus; 	   
        /// <summary>
        /// Same flat layout: CameraStatus elements lie directly inside CameraStatusList.
        /// </summary>
        [XmlElement("CameraStatus")]
        public CameraStatus[] CameraStatuss
        {
            get
            {
                return this.m_CameraStatus;
            }
            set
            {
                this.m_CameraStatus = value;
            }
        }
    }  
    
    public class CameraStatus
    {
        [XmlElement(ElementName = "CameraID")]
        public int CameraID { get; set; }

        [XmlElement(ElementName = "ConnectStatus")]
        public int ConnectStatus { get; set; }

        [XmlElement(ElementName = "ExceptionCode")]
        public int ExceptionCode { get; set; }
    }  
}
