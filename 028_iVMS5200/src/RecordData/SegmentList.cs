/*
 * Gathers the repeated RecordSegment elements of a SegmentList node into one array during XML
 * deserialization.
 */
using System.Xml.Serialization;

namespace iVMS5200.RecordData
{
    /// <summary> 
    /// 录像列表 
    /// </summary>
    public class SegmentList
    {
        [XmlElement("RecordSegment")]
        public RecordSegment[] Segments
        {
            get { return m_SegmentList; }
            set { m_SegmentList = value; }
        }

        private RecordSegment[] m_SegmentList;
    }
}
