/*
 * Defines three V20 query descriptors: a paged resource lookup, a live stream URL lookup and a
 * recorded file lookup, each converting to and from its CSDK_V20 struct. ToStruct fills the
 * struct's fields, uses a 256-byte zero block when byRes is null, and writes dwSize last.
 * FromStruct copies the fields back and returns this. Enum properties go out through
 * Convert.ToUInt32 and come back by a plain cast.
 */
using System;
using System.Runtime.InteropServices;

namespace iVMS5200.Data
{
    /// <summary>
    /// Describes one page of a resource query: the resource type, the forwarding platform, a page
    /// number starting at 1, and the page size.
    /// </summary>
    public class QueryResourceInfo
    {
        /// <summary>
        /// 资源类型
        /// </summary>
        public Enum.enumResourceType_V20 dwResourceType { get; set; }

        /// <summary>
        /// 转发平台类型
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 当前查询的页码，从1开始
        /// </summary>
        public UInt32 dwPage { get; set; }

        /// <summary>
        /// 当前每页最大记录数
        /// </summary>
        public UInt32 dwPageSize { get; set; }

        /// <summary>
        /// 当前查询的总记录数
        /// </summary>
        public UInt32 dwTotal { get; set; }

        /// <summary>
        /// 保留字段，8字节对齐用
        /// </summary>
        public byte[] byRes = new byte[256];

        /// <summary>
        /// Reads the resource type, platform, page, page size and reserved bytes back from the
        /// struct and returns this.
        /// </summary>
        internal QueryResourceInfo FromStruct(CSDK_V20.QUERY_RESOURCE_INFO s_QueryResource_info)
        {
            this.dwResourceType = (Enum.enumResourceType_V20)s_QueryResource_info.dwResourceType;
            this.dwPlatformType = (Enum.enumPlatformType)s_QueryResource_info.dwPlatformType;
            this.dwPage = s_QueryResource_info.dwPage;
            this.dwPageSize = s_QueryResource_info.dwPageSize;
            this.byRes = s_QueryResource_info.byRes;
            return this;
        }
        internal CSDK_V20.QUERY_RESOURCE_INFO ToStruct()
        {
            CSDK_V20.QUERY_RESOURCE_INFO s_QueryResource_info = new CSDK_V20.QUERY_RESOURCE_INFO();
            // Convert.ToUInt32 on an enum converts its underlying value and throws
            // OverflowException if that value is negative, unlike a plain cast.
            s_QueryResource_info.dwResourceType = Convert.ToUInt32(this.dwResourceType);
            s_QueryResource_info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            // Paging values are passed through without checks, so a page of 0 reaches the SDK as
            // is, even though pages are described as starting at 1.
            s_QueryResource_info.dwPage = this.dwPage;
            s_QueryResource_info.dwPageSize = this.dwPageSize;
            s_QueryResource_info.byRes = (byRes == null) ? new byte[256] : byRes;
            // dwSize reflects the unmanaged layout of QUERY_RESOURCE_INFO and is set after the
            // other fields.
            s_QueryResource_info.dwSize = Convert.ToUInt32(Marshal.SizeOf(s_QueryResource_info));
            return s_QueryResource_info;
        }
    }

    /// <summary>
    /// Asks for the live stream URL of one camera, given by its key, for a given platform and
    /// stream type; sUrl travels in both directions.
    /// </summary>
    public class QueryRealStreamUrlInfo
    {
        /// <summary>
        /// 摄像机的Key ID
        /// </summary>
        public string sCameraKeyID { get; set; }

        /// <summary>
        /// 转发平台类型，默认0
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 码流类型
        /// </summary>
        public Enum.enumStreamType dwStreamType { get; set; }

        /// <summary>
        /// 要请求的实况流URL
        /// </summary>
        public string sUrl { get; set; }

        /// <summary>
        /// 保留字段，8字节对齐用
        /// </summary>
        public byte[] byRes = new byte[256];

        /// <summary>
        /// The stream type and platform are cast from the struct's numbers without range checks.
        /// </summary>
        internal QueryRealStreamUrlInfo FromStruct(CSDK_V20.QUERY_REALSTREAM_URL_INFO s_QueryRealStream_info)
        {
            this.sCameraKeyID = s_QueryRealStream_info.sCameraKeyID;
            this.dwPlatformType = (Enum.enumPlatformType)s_QueryRealStream_info.dwPlatformType;
            this.dwStreamType = (Enum.enumStreamType)s_QueryRealStream_info.dwStreamType;
            this.sUrl = s_QueryRealStream_info.sUrl;
            this.byRes = s_QueryRealStream_info.byRes;
            return this;
        }
        internal CSDK_V20.QUERY_REALSTREAM_URL_INFO ToStruct()
        {
            CSDK_V20.QUERY_REALSTREAM_URL_INFO s_QueryRealStream_info = new CSDK_V20.QUERY_REALSTREAM_URL_INFO();
            s_QueryRealStream_info.sCameraKeyID = this.sCameraKeyID;
            s_QueryRealStream_info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_QueryRealStream_info.dwStreamType = Convert.ToUInt32(this.dwStreamType); 
            s_QueryRealStream_info.sUrl = this.sUrl;
            s_QueryRealStream_info.byRes = (byRes == null) ? new byte[256] : byRes;
            s_QueryRealStream_info.dwSize = Convert.ToUInt32(Marshal.SizeOf(s_QueryRealStream_info));
            return s_QueryRealStream_info;
        }
    }

    /// <summary>
    /// Describes a recording search for one camera between two Unix timestamps in a chosen storage
    /// type, tagged with a query uuid. recordResult is not filled by either conversion.
    /// </summary>
    public class QueryRecordFileInfo
    {
        /// <summary>
        /// 摄像机的Key ID
        /// </summary>
        public string sCameraKeyID { get; set; }

        /// <summary>
        /// 转发平台类型，默认0
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 查询开始时间戳(Unix时间戳）
        /// </summary>
        public long lStartTime { get; set; }

        /// <summary>
        /// 查询截止时间戳，同上
        /// </summary>
        public long lEndtime { get; set; }

        /// <summary>
        /// 要查询的存储类型
        /// </summary>
        public Enum.enumRecordStorageType dwRecordStorageType { get; set; }

        /// <summary>
        /// 查询uuid
        /// </summary>
        public string sQueryuuid { get; set; }

        /// <summary>
        /// 保留字段，8字节对齐用
        /// </summary>
        public byte[] byRes = new byte[256];

        /// <summary>
        /// 查询得到的录像结果
        /// </summary>
        public iVMS5200.RecordData.RecordResult recordResult { get; set; }

        internal QueryRecordFileInfo FromStruct(CSDK_V20.QUERY_RECORD_FILE_INFO s_QueryRecordFile_info)
        {
            this.sCameraKeyID = s_QueryRecordFile_info.sCameraKeyID;
            this.dwPlatformType = (Enum.enumPlatformType)s_QueryRecordFile_info.dwPlatformType;
            this.lStartTime = s_QueryRecordFile_info.lStartTime;
            this.lEndtime = s_QueryRecordFile_info.lEndtime;
            // The struct calls the storage type dwQueryCondition. It is cast into
            // dwRecordStorageType here and converted back in ToStruct.
            this.dwRecordStorageType = (Enum.enumRecordStorageType) s_QueryRecordFile_info.dwQueryCondition;
            this.sQueryuuid = s_QueryRecordFile_info.sQueryuuid;
            this.byRes = s_QueryRecordFile_info.byRes;
            return this;
        }
        internal CSDK_V20.QUERY_RECORD_FILE_INFO ToStruct()
        {
            CSDK_V20.QUERY_RECORD_FILE_INFO s_QueryRecordFile_info = new CSDK_V20.QUERY_RECORD_FILE_INFO();
            s_QueryRecordFile_info.sCameraKeyID = this.sCameraKeyID;
            s_QueryRecordFile_info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            // Start and end times are passed unchanged, and nothing checks that lStartTime comes
            // before lEndtime.
            s_QueryRecordFile_info.lStartTime = this.lStartTime;
            s_QueryRecordFile_info.lEndtime = this.lEndtime;
            s_QueryRecordFile_info.dwQueryCondition = Convert.ToUInt32(this.dwRecordStorageType);
            s_QueryRecordFile_info.sQueryuuid = this.sQueryuuid;
            s_QueryRecordFile_info.byRes = (byRes == null) ? new byte[256] : byRes;
            s_QueryRecordFile_info.dwSize = Convert.ToUInt32(Marshal.SizeOf(s_QueryRecordFile_info));
            return s_QueryRecordFile_info;
        }
    }
}
