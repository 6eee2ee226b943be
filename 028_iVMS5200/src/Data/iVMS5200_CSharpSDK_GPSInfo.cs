/*
 * Converts data for GPS subscriptions, vehicle messages, GPS history queries and GPS reports
 * between public classes and CSDK_V20 structs. Request classes build their structs in ToStruct and
 * can be refilled with FromStruct. ToStruct starts from a default struct and copies the fields. It
 * turns enums into uint with Convert.ToUInt32, uses a zeroed 256-byte byRes when byRes is null,
 * and sets dwSize last. GPSInfo has only FromStruct, so it is filled from a struct and never
 * turned back into one here.
 */
namespace iVMS5200.Data {
    using System;
    using iVMS5200;
    /// <summary>
    /// 订阅GPS上传
    /// </summary>
    public class SubscribeGPSInfo {
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal SubscribeGPSInfo FromStruct(CSDK_V20.SUBSCRIBE_GPS_INFO s_Info) {
            // Returns this after filling, so a struct received from the SDK can be wrapped with
            // new SubscribeGPSInfo().FromStruct(s).
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.SUBSCRIBE_GPS_INFO ToStruct() {
            CSDK_V20.SUBSCRIBE_GPS_INFO s_Info = default(CSDK_V20.SUBSCRIBE_GPS_INFO);
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            // Marshal.SizeOf reports the unmanaged size of the struct type, so dwSize is the same
            // for every instance whatever the field contents.
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// 消息下发
    /// </summary>
    public class SendVehicleMsgInfo {
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public string sDeviceKeyID { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string strMsg;
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal SendVehicleMsgInfo FromStruct(CSDK_V20.SEND_VEHICLE_MSG_INFO s_Info) {
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.sDeviceKeyID = s_Info.sDeviceKeyID;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.SEND_VEHICLE_MSG_INFO ToStruct() {
            CSDK_V20.SEND_VEHICLE_MSG_INFO s_Info = default(CSDK_V20.SEND_VEHICLE_MSG_INFO);
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            // The device ID string is handed to the struct as is; a null ID stays null.
            s_Info.sDeviceKeyID = this.sDeviceKeyID;
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// GPS历史信息查询
    /// </summary>
    public class QueryGPSHistoryDataInfo {
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 设备索引
        /// </summary>
        public string sDeviceKeyID { get; set; }
        ///<summary>
        ///开始时间utc时间，精确到ms;无开始时间传-1，lStartTime<=lEndTime
        ///</summary>
        public long lStartTime { get; set; }
        ///<summary>
        ///结束时间utc时间，精确到ms;无结束时间传-1，lEndTime>=lStartTime         
        ///</summary>
        public long lEndTime { get; set; }
        /// <summary>
        /// 查询_第几页
        /// </summary>
        public uint dwPage { get; set; } = 0;
        /// <summary>
        /// 每页条数，最大支持100
        /// </summary>
        public uint dwPageSize { get; set; } = 0;
        /// <summary>
        /// 查询结果总条数
        /// </summary>
        public uint dwTotal { get; set; } = 0;
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal QueryGPSHistoryDataInfo FromStruct(CSDK_V20.QUERY_GPS_HISTORY_DATA_INFO s_Info) {
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.sDeviceKeyID = s_Info.sDeviceKeyID;
            this.lStartTime = s_Info.lStartTime;
            this.lEndTime = s_Info.lEndTime;
            this.dwPage = s_Info.dwPage;
            this.dwPageSize = s_Info.dwPageSize;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.QUERY_GPS_HISTORY_DATA_INFO ToStruct() {
            CSDK_V20.QUERY_GPS_HISTORY_DATA_INFO s_Info = default(CSDK_V20.QUERY_GPS_HISTORY_DATA_INFO);
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.sDeviceKeyID = this.sDeviceKeyID;
            // Start and end times pass through unchanged. Nothing here checks that start is at
            // most end or that -1 is the only negative value, so callers must keep those rules
            // themselves.
            s_Info.lStartTime = this.lStartTime;
            s_Info.lEndTime = this.lEndTime;
            s_Info.dwPage = this.dwPage;
            // dwPageSize is not capped here, so a value above the 100 noted on the property
            // reaches the struct as given; dwPage and dwPageSize both default to 0.
            s_Info.dwPageSize = this.dwPageSize;
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// GPS上传信息
    /// </summary>
    public class GPSInfo {
        /// <summary>
        /// 设备索引
        /// </summary>
        public string szEhomeIndexCode { get; set; }
        /// <summary>
        /// 当前时间utc时间，精确到ms 用于消息乱序时进行排序
        /// </summary>
        public long lTime { get; set; } = 0;
        /// <summary>
        /// 经度
        /// </summary>
        public long lLongitude { get; set; } = 0;
        /// <summary>
        /// 纬度
        /// </summary>
        public long lLatitude { get; set; } = 0;
        /// <summary>
        /// 方向
        /// </summary>
        public int iDirection { get; set; } = 0;
        /// <summary>
        /// 速度 单位
        /// </summary>
        public int iSpeed { get; set; } = 0;

        /// <summary>
        /// Copies a reported position as raw integers: longitude, latitude, direction and speed are
        /// not scaled or converted, so their units are those of the struct.
        /// </summary>
        internal GPSInfo FromStruct(CSDK_V20.GPS_INFO s_Info) {
            this.szEhomeIndexCode = s_Info.szEhomeIndexCode;
            // lTime is UTC milliseconds and, per the property comment, lets a consumer order
            // reports that arrive out of sequence; nothing here sorts them.
            this.lTime = s_Info.lTime;
            this.lLongitude = s_Info.lLongitude;
            this.lLatitude = s_Info.lLatitude;
            this.iDirection = s_Info.iDirection;
            this.iSpeed = s_Info.iSpeed;
            return this;
        }
    }
}
