/*
 * Holds one recording segment read from XML by XmlSerializer: its start and end times, type, size
 * in bytes, lock flag and two optional URLs. The time getters hand back a trimmed form of the
 * stored text. Url picks one of the two URLs and, for RTSP links, adds a playback tag chosen by
 * the internal direct flag, so that flag should be set before Url is read.
 */
using System;
using System.Xml.Serialization;

namespace iVMS5200.RecordData
{
    /// <summary>
    /// 录像段
    /// </summary>
    public class RecordSegment
    {
        /// <summary>
        /// 录像开始时间
        /// 2012-10-31T03:31:52Z
        /// </summary>
        [XmlElement(ElementName = "BeginTime")]
        public string BeginTime
        {
            get
            {
                // Upper-cases and drops every "Z", so "2012-10-31T03:31:52Z" reads as
                // "2012-10-31T03:31:52"; serializing also writes this stripped form.
                return m_BeginTime.ToUpper().Replace("Z", "");
            }
            set
            {
                m_BeginTime = value;
            }
        }

        /// <summary>
        /// 录像结束时间
        /// 2012-11-02T17:38:55Z
        /// </summary>
        [XmlElement(ElementName = "EndTime")]
        public string EndTime
        {
            get
            {
                // Same trimming as BeginTime, e.g. "2012-11-02T17:38:55Z" becomes
                // "2012-11-02T17:38:55".
                return m_EndTime.ToUpper().Replace("Z", "");
            }
            set
            {
                m_EndTime = value;
            }
        }

        /// <summary>
        /// 录像类型：
        /// 1.时间计划录像。
        /// 2.报警录像。
        /// 3.动体检测录像。
        /// 4.手动启动录像。
        /// 5.命令启动录像。
        /// 6.关闭预录录像。
        /// </summary>
        [XmlElement(ElementName = "RecordType")]
        public int RecordType { get; set; }

        /// <summary>
        /// 录像数据大小。
        /// UInt64类型，以B为单位。
        /// </summary>
        [XmlElement(ElementName = "MediaDataLen")]
        public ulong MediaDataLen { get; set; }

        /// <summary>
        /// 锁定标志(0:未锁定，1:锁定)。
        /// </summary>
        [XmlElement(ElementName = "IsLocked")]
        public int IsLocked { get; set; }

        /// <summary>
        /// URL。可选字段，当提供此URL时表示可直接播放或者下载录像，没有URL时，表示需要根据RecordSegment中的字段进行组装发送DESCRIBE消息。
        /// 普通SDP(xml_group.xsd)形式：rtsp://[domain]/43050000041320000002_4_20121008_05_20_19_20_1_1.sdp
        /// 或XML_group格式。
        /// </summary>
        [XmlElement(ElementName = "PlayURL")]
        public string PlayURL { get; set; }

        /// <summary>
        /// 设备上直接下载的URL。可选字段，当提供此URL时表示可直接播放或者下载录像。
        /// </summary>
        [XmlElement(ElementName = "DirectPlayURL")]
        public string DirectPlayURL { get; set; }

        /// <summary>
        /// Internal, so XmlSerializer skips it; it stays false unless code in this assembly sets
        /// it.
        /// </summary>
        internal bool IsDirect
        {
            get { return m_IsDirect; }
            set { m_IsDirect = value; }
        }

        /// <summary>
        /// 标识是直连还是转发
        /// </summary>
        private bool m_IsDirect;

        public string Url
        {
            get
            {
                // DirectPlayURL wins when it is non-empty; null or "" falls back to PlayURL.
                string playUrl = string.IsNullOrEmpty(DirectPlayURL)?PlayURL:DirectPlayURL;
                // Only links containing "rtsp:" get a tag; null and other URLs pass through
                // unchanged.
                if (playUrl != null && playUrl.Contains("rtsp:"))
                {
                    if (m_IsDirect)
                    {
                        return "[sdk:playback]" + playUrl;
                    }
                    else
                    {
                        return "[sms:playback]" + playUrl;
                    }
                }
                else
                {
                    return playUrl;
                }
            }
        }

        /// <summary>
        /// Starts empty so the getters return "" when no BeginTime element was read.
        /// </summary>
        private string m_BeginTime = string.Empty;

        private string m_EndTime = string.Empty;
    }
}
