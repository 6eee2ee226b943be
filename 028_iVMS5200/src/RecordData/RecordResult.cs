using System.Xml.Serialization;

namespace iVMS5200.RecordData
{
    /// <summary>
    /// 录像查询返回数据
    /// </summary>
    [XmlRoot("QueryResult")]
    public class RecordResult
    {
        /// <summary>
        /// 错误码
        /// </summary>
        [XmlElement(ElementName = "ErrorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// IPC/iNVR直接回应：QueryType不为0,SegmentCount不为0
        /// NMS转发回应：QueryType不为0，bRecvAll为1,SegmentCount不为0
        /// </summary>
        [XmlElement(ElementName = "QueryType")]
        public int QueryType { get; set; }

        /// <summary>
        /// 当NMS返回此节点只固定为1
        /// </summary>
        [XmlElement(ElementName = "bRecvAll")]
        public int bRecvAll { get; set; }

        /// <summary>
        /// 录像段数目。NMS需将各设备录像段相加
        /// </summary>
        [XmlElement(ElementName = "SegmentCount")]
        public int SegmentCount { get; set; }

        /// <summary>
        /// 录像段流媒体URL。只有当“SegmentCount”为1时有效
        /// </summary>
        [XmlElement(ElementName = "SegmentListPlayUrl")]
        public string SegmentListPlayUrl { get; set; }

        /// <summary>
        /// 查询会话的唯一标示
        /// </summary>
        [XmlElement(ElementName = "Queryuuid")]
        public string Queryuuid { get; set; }

        /// <summary> 
        /// 录像列表（SegmentCount不为0时有此节点） 
        /// </summary>
        [XmlElement(ElementName = "SegmentList")]
        public SegmentList SegmentList { get; set; }

        /// <summary>
        /// 是否是从设备上直接下载的.
        /// </summary>
        public bool IsDirect { get; set; }
    }
}
