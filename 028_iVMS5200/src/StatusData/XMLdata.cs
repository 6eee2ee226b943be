/*
 * Declares XmlSerializer mappings for a storage server status record and for an NVRStatusList
 * document that lists encoding device statuses. StorageServerStatus and NVRStatus share element
 * names for record status, CPU, memory, exception code, server id and server status. Only
 * StorageServerStatus adds SessionCount.
 */
using System.Xml.Serialization;//添加xml序列化引用

namespace iVMS5200.StatusData
{
    //存储服务器状态数据
    public class StorageServerStatus
    {
        /// <summary>
        /// Element names are set explicitly and match the property names, so renaming a property
        /// leaves the XML format unchanged.
        /// </summary>
        [XmlElement(ElementName = "CameraRecordStatus")]//用于修饰元素的名称,属性还可以用于修饰元素的值等<CameraRecordStatus></CameraRecordStatus>
        public int CameraRecordStatus { set; get; }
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

    //编码设备接入状态(服务器主动查询)
    [XmlRoot("NVRStatusList")]//用于修饰类的名称,都是<ClassName></ClassName>
    public class NVRStatusList
    {
        private NVRStatus[] m_NVRStatus;

        /// <summary>
        /// Each NVRStatus entry appears as a direct NVRStatus child of the NVRStatusList root, with
        /// no element wrapping the array.
        /// </summary>
        [XmlElement("NVRStatus")]//用于修饰属性名称
        public NVRStatus[] NVRStatuss
        {
            set { m_NVRStatus = value; }
            get { return m_NVRStatus; }
        }
    }

    public class NVRStatus
    {
        /// <summary>
        /// Values are read as int, so a non-integer element value makes XmlSerializer
        /// deserialization fail.
        /// </summary>
        [XmlElement(ElementName = "CameraRecordStatus")]
        public int CameraRecordStatus { set; get; }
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
    }
}
