/*
 * Declares classes that XmlSerializer maps to a StreamServerStatusList document whose repeated
 * StreamServeStatus children each carry integer server metrics.
 */
using System.Xml.Serialization;//添加xml序列化引用

namespace iVMS5200.StatusData
{
    #region 流媒体相关

    //流媒体状态数据
    [XmlRoot("StreamServerStatusList")]//用于修饰类的名称,都是<ClassName></ClassName>
    public class StreamServerStatusList
    {
        private StreamServeStatus[] m_StreamServeStatus;

        /// <summary>
        /// There is no XmlArray wrapper, so each array entry is read and written as a direct
        /// StreamServeStatus child of the root element.
        /// </summary>
        [XmlElement("StreamServeStatus")]//用于修饰属性名称
        public StreamServeStatus[] StreamServeStatuss
        {
            set { m_StreamServeStatus = value; }
            get { return m_StreamServeStatus; }
        }
    }

    public class StreamServeStatus
    {
        /// <summary>
        /// Each property maps to a child element of the same name, read as an int, so a non-integer
        /// value makes deserialization fail.
        /// </summary>
        [XmlElement(ElementName = "ClientCount")]
        public int ClientCount { set; get; }
        [XmlElement(ElementName = "CpuUseage")]
        public int CpuUseage { set; get; }
        [XmlElement(ElementName = "ExceptionCode")]
        public int ExceptionCode { set; get; }
        [XmlElement(ElementName = "MemoryTotal")]
        public int MemoryTotal { set; get; }
        [XmlElement(ElementName = "MemoryUse")]
        public int MemoryUse { set; get; }
        [XmlElement(ElementName = "ServerId")]
        public int ServerId { set; get; }
        [XmlElement(ElementName = "ServerStatus")]
        public int ServerStatus { set; get; }
        [XmlElement(ElementName = "SessionCount")]
        public int SessionCount { set; get; }
    }

    #endregion
}
