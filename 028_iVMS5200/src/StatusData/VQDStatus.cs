/*
 * Defines the XML shape for video quality diagnosis results: a VQDStatusList root holding repeated
 * VQDStatus elements. Each VQDStatus has CameraId, DiagnoseTime, ScoreValue, State and Type child
 * elements, all integers.
 */
using System;
using System.Xml.Serialization;

namespace iVMS5200.StatusData
{
    ///定义状态查询结构体数组
    [XmlRootAttribute("VQDStatusList")]
    public class VQDStatusList
    {
        private VQDStatus[] m_VQDStatus;

        /// <summary>
        /// XmlElement on an array makes each item its own VQDStatus element directly under the
        /// root, with no wrapping container.
        /// </summary>
        [XmlElement("VQDStatus")]
        public VQDStatus[] VQDStatuss
        {
            get
            {
                return m_VQDStatus;
            }
            set
            {
                m_VQDStatus = value;
            }
        }
    }

    public class VQDStatus
    {
        ///摄像机ID
        [XmlElement(ElementName="CameraId")]
        public int CameraId { get; set; }

        /// 诊断时间
        [XmlElement(ElementName="DiagnoseTime")]
        public int DiagnoseTime { get; set; }

        /// 得分
        [XmlElement(ElementName="ScoreValue")]
        public int ScoreValue { get; set; }

        /// 设备状态
        [XmlElement(ElementName="State")]
        public int State { get; set; }

        /// 异常类型
        [XmlElement(ElementName="Type")]
        public int Type { get; set; }

    }
   

}
