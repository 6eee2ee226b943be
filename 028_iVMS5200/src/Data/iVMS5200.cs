/*
 * Wraps the parking and plate-recognition requests and results of a native platform SDK in managed
 * classes, and maps recording-server and storage-server status lists to XML. Each request class
 * (barrier gate control, vehicle, black/white list, recognition and alarm-log queries, image
 * download, subscriptions) has a ToStruct method. ToStruct copies the properties into the matching
 * CSDK_V20 struct, casts enums to raw integers, uses a zeroed reserved buffer when byRes is null,
 * and in most cases sets dwSize with Marshal.SizeOf. The result classes work the other way:
 * FromStruct copies a returned struct into the current instance and returns that instance. The
 * list classes pair a total count with a List of converted records, and Arraylen supplies the
 * shared buffer and slot lengths.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Collections.Generic;
using iVMS5200.Data;
using iVMS5200.Enum;

namespace iVMS5200.Data
{
    #region EBG

    /// <summary>
    /// Request to release a barrier gate registration identified by dwRegHandle, which must be the
    /// handle obtained when the gate was registered.
    /// </summary>
    public class UnRegBarrierGateInfo
    {
        /// <summary>
        /// 注册句柄
        /// </summary>
        public uint dwRegHandle { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[16];

        #region 构造结构体辅助方法

        /// <summary>
        /// Builds a new native struct from the current values. A null byRes is replaced by a fresh
        /// zeroed 16-byte array. A non-null array is assigned by reference, so the struct and this
        /// object share the same buffer instance.
        /// </summary>
        internal CSDK_V20.PLAT_UNREG_BARRIERGATE_INFO ToStruct()
        {
            CSDK_V20.PLAT_UNREG_BARRIERGATE_INFO t_struct = new CSDK_V20.PLAT_UNREG_BARRIERGATE_INFO();
            t_struct.dwRegHandle = this.dwRegHandle;
            t_struct.byRes = this.byRes == null ? new byte[16] :  this.byRes;
            // Marshal.SizeOf on a struct value measures the unmanaged layout of its type. dwSize
            // therefore reflects the struct's marshaling declarations, not the values assigned
            // above, and always comes out the same for a given struct type.
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Barrier gate control request that combines a registration handle, a channel number taken
    /// from road info and the control action to perform.
    /// </summary>
    public class ControlBarrierGateInfo
    {
        /// <summary>
        /// 注册句柄
        /// </summary>
        public uint dwRegHandle { get; set; }

        /// <summary>
        /// 通道ID，从PLAT_ROAD_INFO中获取
        /// </summary>
        public uint dwChannelNo { get; set; }

        /// <summary>
        /// 道闸控制类型
        /// </summary>
        public enumBarrierGateCtrlType dwBarrierGateCtrlType { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[16];

        #region 转换结构体辅助方法

        /// <summary>
        /// Conversion follows the same pattern as UnRegBarrierGateInfo. Fields are copied one by
        /// one, the reserved buffer falls back to 16 zero bytes, and dwSize is stamped last.
        /// </summary>
        internal CSDK_V20.PLAT_CONTROL_BARRIERGATE_INFO ToStruct()
        {
            CSDK_V20.PLAT_CONTROL_BARRIERGATE_INFO t_struct = new CSDK_V20.PLAT_CONTROL_BARRIERGATE_INFO();
            t_struct.dwChannelNo = this.dwChannelNo;
            t_struct.dwRegHandle = this.dwRegHandle;
            // The control action goes out as its underlying number cast to uint. No check is made
            // that the value is a defined member of enumBarrierGateCtrlType, so any number stored
            // in the property is forwarded.
            t_struct.dwBarrierGateCtrlType = (uint)this.dwBarrierGateCtrlType;
            t_struct.byRes = this.byRes == null ? new byte[16] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// 车辆信息
    /// </summary>
    public class VehicleInfo
    {
        /// <summary>
        /// 标准缴费金额（保留字段）
        /// </summary>
        public string sCharge { get; set; }

        /// <summary>
        /// 车身颜色 
        /// </summary>
        public enumVehicleColorType iVehicleColorType { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        public string sContact { get; set; }

        /// <summary>
        /// 国家标准
        /// </summary>
        public enumCountryType iCountry { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string sDepartment { get; set; }

        /// <summary>
        /// 网关ID
        /// </summary>
        public string sGatewayId { get; set; }

        /// <summary>
        /// 车主名称（中文，GB2312编码）
        /// </summary>
        public string sOwnerName { get; set; }

        /// <summary>
        /// 车场ID
        /// </summary>
        public string sParkingLotId { get; set; }

        /// <summary>
        /// 车辆类型
        /// </summary>
        public enumParkingType iParkingType { get; set; }

        /// <summary>
        /// 通过时间（精确到秒，如2014-09-09 08:08:08，UTC时间）
        /// </summary>
        public long lPassTime { get; set; }

        /// <summary>
        /// 车道ID
        /// </summary>
        public string sPassageId { get; set; }

        /// <summary>
        /// 车道类型
        /// </summary>
        public enumPassageType iPassageType { get; set; }

        /// <summary>
        /// 车牌(GB2312编码)
        /// </summary>
        public string sPlateLicense { get; set; }

        /// <summary>
        /// 车牌图片URL
        /// </summary>
        public string sPlateLicenseImageUrl { get; set; }

        /// <summary>
        /// 放行规则
        /// </summary>
        public enumReleaseRule iReleaseRule { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public enumGenderType iGenderType { get; set; }

        /// <summary>
        /// 车辆ID
        /// </summary>
        public string sVehicleId { get; set; }

        /// <summary>
        /// 车辆图片URL
        /// </summary>
        public string sVehicleImageUrl { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// 初始化一个<see cref="VehicleInfo"/>对象。
        /// </summary>
        internal VehicleInfo FromStruct(CSDK_V20.PLAT_VEHICLE_INFO s_Info)
        {
            // Overwrites every property of this instance from the native record, so the same
            // object can be refilled. Integer codes are cast to enums without validation: a colour
            // code the enum does not define, such as 42, survives as an undefined enum value
            // instead of throwing.
            this.sCharge = s_Info.sCharge;
            this.iVehicleColorType = (enumVehicleColorType)s_Info.iVehicleColorType;
            this.sContact = s_Info.sContact;
            this.iCountry = (enumCountryType)s_Info.iCountry;
            this.sDepartment = s_Info.sDepartment;
            this.sGatewayId = s_Info.sGatewayId;
            this.sOwnerName = s_Info.sOwnerName;
            this.sParkingLotId = s_Info.sParkingLotId;
            this.iParkingType = (enumParkingType)s_Info.iParkingType;
            this.lPassTime = s_Info.lPassTime;
            this.sPassageId = s_Info.sPassageId;
            this.iPassageType = (enumPassageType)s_Info.iPassageType;
            this.sPlateLicense = s_Info.sPlateLicense;
            this.sPlateLicenseImageUrl = s_Info.sPlateLicenseImageUrl;
            this.iReleaseRule = (enumReleaseRule)s_Info.iReleaseRule;
            this.iGenderType = (enumGenderType)s_Info.iGenderType;
            this.sVehicleId = s_Info.sVehicleId;
            this.sVehicleImageUrl = s_Info.sVehicleImageUrl;
            // byRes takes the struct's array reference, so this object and s_Info refer to the
            // same reserved buffer after the call.
            this.byRes = s_Info.byRes;

            // Returning this allows a one-line build such as new VehicleInfo().FromStruct(s) when
            // filling a result list.
            return this;
        }
    }

    /// <summary>
    /// Query for the most recent vehicle to pass a lot. The lot ID is the required key, and the
    /// passage and plate narrow the search when set.
    /// </summary>
    public class QueryLastPassVehicleInfo
    {
        /// <summary>
        /// 车场ID 必选
        /// </summary>
        public string sParkingLotID { get; set; }

        /// <summary>
        /// 车道ID 可选
        /// </summary>
        public string sPassagesID { get; set; }

        /// <summary>
        /// 车道类型 
        /// </summary>
        public enumPassageType dwPassageType { get; set; }

        /// <summary>
        /// 车牌(GB2312编码)可选，查询条件可有可无
        /// </summary>
        public string sPlateLicense { get; set; }

        /// <summary>
        /// 保留字段，设置为NULL
        /// </summary>
        public byte[] byRes = new byte[256];

        #region 结构体转换辅助方法

        /// <summary>
        /// Copies the lot, passage and plate strings unchanged, so null strings reach the struct as
        /// null. The passage type enum is cast to uint.
        /// </summary>
        internal CSDK_V20.PLAT_QUERY_LASTPASSVEHICLE_INFO ToStruct()
        {
            CSDK_V20.PLAT_QUERY_LASTPASSVEHICLE_INFO t_struct = new CSDK_V20.PLAT_QUERY_LASTPASSVEHICLE_INFO();
            t_struct.sParkingLotID = this.sParkingLotID;
            t_struct.sPassagesID = this.sPassagesID;
            t_struct.dwPassageType = (uint)this.dwPassageType;
            t_struct.sPlateLicense = this.sPlateLicense;
            // The fallback buffer is 256 bytes, matching this class's field initializer. Most
            // other requests in this file use 16 or 64 bytes.
            t_struct.byRes = byRes == null ? new byte[256] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Vehicle statistics query over the window from lStartTime to lEndTime, optionally narrowed by
    /// lot, passage and passage type.
    /// </summary>
    public class QueryVehicleStatisticsInfo
    {
        /// <summary>
        /// 车场ID  可选
        /// </summary>
        public string sParkingLotID { get; set; }

        /// <summary>
        /// 车道ID  可选
        /// </summary>
        public string sPassagesID { get; set; }

        /// <summary>
        /// 车道类型  可选
        /// </summary>
        public enumPassageType iPassageType { get; set; }

        /// <summary>
        /// 起始时间只能是准整点时间(00分00秒) 必选
        /// </summary>
        public long lStartTime { get; set; }

        /// <summary>
        /// 结束时间只能是准整点时间(00分00秒) 必选
        /// </summary>
        public long lEndTime { get; set; }

        /// <summary>
        /// 保留字段，设置为NULL
        /// </summary>
        public byte[] byRes = new byte[16];

        #region 结构体转换辅助方法

        /// <summary>
        /// The time bounds are copied as given. The on-the-hour rule stated on the properties is
        /// not enforced here, so a start of 08:30:00 would reach the native call unchanged.
        /// </summary>
        internal CSDK_V20.PLAT_QUERY_VEHICLE_STATISTICS_INFO ToStruct()
        {
            CSDK_V20.PLAT_QUERY_VEHICLE_STATISTICS_INFO t_struct = new CSDK_V20.PLAT_QUERY_VEHICLE_STATISTICS_INFO();
            t_struct.sParkingLotID = this.sParkingLotID;
            t_struct.sPassagesID = this.sPassagesID;
            // Passage type is sent as a signed Int32 here, whereas QueryLastPassVehicleInfo sends
            // the same enum as uint. The struct fields differ in type, so each cast must match its
            // own struct.
            t_struct.iPassageType = (Int32)this.iPassageType;
            t_struct.lStartTime = this.lStartTime;
            t_struct.lEndTime = this.lEndTime;
            t_struct.byRes = byRes == null ? new byte[16] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Request for the remaining capacity of one lot. Only the lot ID and the reserved buffer are
    /// sent.
    /// </summary>
    public class QueryParkingLotRemainingInfo
    {
        /// <summary>
        /// 车场ID，不可为空
        /// </summary>
        public string sParkingLotID { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[16];

        #region 转换结构体辅助方法

        /// <summary>
        /// Same conversion pattern as the other requests, with a 16-byte reserved fallback and
        /// dwSize stamped from the struct layout.
        /// </summary>
        internal CSDK_V20.PLAT_QUERY_PARKINGLOT_REMAINING_INFO ToStruct()
        {
            CSDK_V20.PLAT_QUERY_PARKINGLOT_REMAINING_INFO t_struct = new CSDK_V20.PLAT_QUERY_PARKINGLOT_REMAINING_INFO();
            t_struct.sParkingLotID = this.sParkingLotID;
            t_struct.byRes = this.byRes == null ? new byte[16] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Capacity result for a lot. dwTotal is unsigned, while iRemainingNum is signed, so a negative
    /// remaining count from the native side is preserved as is.
    /// </summary>
    public class ParkingLotRemainingInfo
    {
        /// <summary>
        /// 车场总车位数
        /// </summary>
        public uint dwTotal { get; set; }

        /// <summary>
        /// 车场剩余车位数
        /// </summary>
        public Int32 iRemainingNum { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// 初始化一个<see cref="ParkingLotRemainingInfo"/>对象。
        /// </summary>
        internal ParkingLotRemainingInfo FromStruct(CSDK_V20.PLAT_PARKINGLOT_REMAINING_INFO s_info)
        {
            // Copies the two counts and the reserved buffer reference from the native result, then
            // returns this instance for chaining.
            this.dwTotal = s_info.dwTotal;
            this.iRemainingNum = s_info.iRemainingNum;
            this.byRes = s_info.byRes;

            return this;
        }
    }

    /// <summary>
    /// Paged, filtered query for vehicle records. Strings, enums and the time range act as optional
    /// filters; dwPage and dwPageSize select the slice of results.
    /// </summary>
    public class QueryVehiclesInfo
    {
        /// <summary>
        /// 车场ID，不可为空
        /// </summary>
        public string sParkingLotId { get; set; }
        
        /// <summary>
        /// 车道ID，可为空
        /// </summary>
        public string sPassageId { get; set; }

        /// <summary>
        /// 网关ID
        /// </summary>
        public string sGatewayId { get; set; }

        /// <summary>
        /// 车牌(GB2312编码)，查询条件可有可无，精确查询放账户
        /// </summary>
        public string sPlateLicense { get; set; }

        /// <summary>
        /// 车主名称（中文，GB2312编码），查询条件可有可无，精确查询
        /// </summary>
        public string sOwnerName { get; set; }

        /// <summary>
        /// 车身颜色=-1 代表未知，0=白色，1=灰色，2=黄色，3=粉色，4=红色，5=紫色，6=绿色，7=蓝色，8=棕色，9=黑色 ，查询条件可有可无，
        /// </summary>
        public enumVehicleColorType iVehicleColor { get; set; }

        /// <summary>
        /// 国家，查询条件可有可无
        /// </summary>
        public enumCountryType iCountry { get; set; }

        /// <summary>
        /// 车辆类型，查询条件可有可无
        /// </summary>
        public enumParkingType iParkingType { get; set; }

        /// <summary>
        /// 通过时间开始点，UTC时间,作为查询条件，可有可无
        /// </summary>
        public long lStartTime { get; set; }

        /// <summary>
        /// 通过时间结束点，UTC时间,作为查询条件，可有可无
        /// </summary>
        public long lEndTime { get; set; }

        /// <summary>
        /// 放行规则，查询条件可有可无，精确查询没有默认为took_park
        /// </summary>
        public enumReleaseRule iReleaseRule { get; set; }

        /// <summary>
        /// 起始页码
        /// </summary>
        public uint dwPage { get; set; }

        /// <summary>
        /// 每页记录数
        /// </summary>
        public uint dwPageSize { get; set; }

        /// <summary>
        /// 保留字段，设置为NULL
        /// </summary>
        public byte[] byRes = new byte[32];

        #region 初始化结构体辅助方法

        /// <summary>
        /// Each enum filter is cast to Int32 before assignment, and the strings and time range are
        /// copied unchanged. The reserved fallback here is 32 bytes, matching the field
        /// initializer.
        /// </summary>
        internal CSDK_V20.PLAT_QUERY_VEHICLES_INFO ToStruct()
        {
            CSDK_V20.PLAT_QUERY_VEHICLES_INFO t_struct = new CSDK_V20.PLAT_QUERY_VEHICLES_INFO();
            t_struct.sParkingLotId = this.sParkingLotId;
            t_struct.sPassageId = this.sPassageId;
            t_struct.sGatewayId = this.sGatewayId;
            t_struct.sPlateLicense = this.sPlateLicense;
            t_struct.sOwnerName = this.sOwnerName;
            // A signed cast keeps a negative colour code, such as the -1 for unknown, negative in
            // the struct.
            t_struct.iVehicleColor = (Int32)this.iVehicleColor;
            t_struct.iCountry = (Int32)this.iCountry;
            t_struct.iParkingType = (Int32)this.iParkingType;
            t_struct.lStartTime = this.lStartTime;
            t_struct.lEndTime = this.lEndTime;
            t_struct.iReleaseRule = (Int32)this.iReleaseRule;
            // Paging values pass through without a range check, so a page or page size of 0
            // reaches the native call as 0.
            t_struct.dwPage = this.dwPage;
            t_struct.dwPageSize = this.dwPageSize;
            t_struct.byRes = this.byRes == null ? new byte[32] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// One page of vehicle query results. dwTotalNum holds the total reported count and
    /// pVehicleInfo the converted records. Both are plain public fields with no conversion logic of
    /// their own.
    /// </summary>
    public class VehiclesInfoList
    {
        public uint dwTotalNum;
        public List<VehicleInfo> pVehicleInfo;
    }

    /// <summary>
    /// Paged request for black/white list entries, optionally restricted to one lot.
    /// </summary>
    public class GetBlackWhiteListInfo
    {
        /// <summary>
        /// 车场ID，可为空，为空则查询所有车场信息
        /// </summary>
        public string sParkingLotId {get; set;}

        /// <summary>
        /// 起始页码1
        /// </summary>
        public uint dwPage {get ; set; }

        /// <summary>
        /// 每页记录数，最大30条
        /// </summary>
        public uint dwPageSize {get ; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[16];

        #region 初始化结构体辅助方法
        
        /// <summary>
        /// Copies the lot ID and paging values unchanged. The 30-record page limit noted on
        /// dwPageSize is not enforced here, so a page size of 50 is passed as 50.
        /// </summary>
        internal CSDK_V20.PLAT_GET_BLACKWHITELIST_INFO ToStruct()
        {
            CSDK_V20.PLAT_GET_BLACKWHITELIST_INFO t_struct = new CSDK_V20.PLAT_GET_BLACKWHITELIST_INFO();
            t_struct.sParkingLotId = this.sParkingLotId;
            t_struct.dwPage = this.dwPage;
            t_struct.dwPageSize = this.dwPageSize;
            t_struct.byRes = this.byRes == null ? new byte[16] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// One page of black/white list results: the reported total plus the converted entries, with no
    /// behaviour of its own.
    /// </summary>
    public class BlackWhiteInfoList
    {
        public uint dwTotalNum;
        public List<BlackWhiteInfo> pBlackWhiteInfo;
    }

    /// <summary>
    /// Managed copy of one black/white list entry, filled from the native record by FromStruct.
    /// </summary>
    public class BlackWhiteInfo
    {
        /// <summary>
        /// 黑白名单ID
        /// </summary>
        public string sBlackWhiteId { get; set; }

        /// <summary>
        /// 车场ID
        /// </summary>
        public string sParkingLotId { get; set; }

        /// <summary>
        /// 车牌
        /// </summary>
        public string sPlateLicense { get; set; }

        /// <summary>
        /// 车辆类型
        /// </summary>
        public enumParkingType iParkingType { get; set; }

        /// <summary>
        /// 放行规则
        /// </summary>
        public enumReleaseRule iReleaseRule { get; set; }

        /// <summary>
        /// 车主名称(中文，GB2312编码)
        /// </summary>
        public string sOwnerName { get; set; }

        /// <summary>
        /// 是否报警： 1:报警； 0：不报警 ；保留
        /// </summary>
        public Int32 iIsAlarm { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        public string sContact { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string sDepartment { get; set; }


        /// <summary>
        /// 性别
        /// </summary>
        public enumGenderType iSex { get; set; }

        /// <summary>
        /// 有效开始时间  UTC时间
        /// </summary>
        public long lEffectiveStartTime { get; set; }

        /// <summary>
        /// 有效结束时间  UTC时间
        /// </summary>
        public long lEffectiveEndTime { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// 初始化一个<see cref="BlackWhiteInfo"/>对象。
        /// </summary>
        internal BlackWhiteInfo FromStruct(CSDK_V20.PLAT_BLACKWHITE_INFO s_info)
        {
            // Overwrites this instance from the native entry and returns it. Type, rule and sex
            // codes are cast to enums without validation.
            this.sBlackWhiteId = s_info.sBlackWhiteId;
            this.sParkingLotId = s_info.sParkingLotId;
            this.sPlateLicense = s_info.sPlateLicense;
            this.iParkingType = (enumParkingType)s_info.iParkingType;
            this.iReleaseRule = (enumReleaseRule)s_info.iReleaseRule;
            this.sOwnerName = s_info.sOwnerName;
            // The alarm flag stays a raw Int32 rather than an enum, so any value the native side
            // returns is kept as is, not only 0 or 1.
            this.iIsAlarm = s_info.iIsAlarm;
            this.sContact = s_info.sContact;
            this.sDepartment = s_info.sDepartment;
            this.iSex = (enumGenderType)s_info.iSex;
            this.lEffectiveStartTime = s_info.lEffectiveStartTime;
            this.lEffectiveEndTime = s_info.lEffectiveEndTime;
            // Shares the struct's reserved array reference rather than allocating a new one.
            this.byRes = s_info.byRes;

            return this;
        }
    }

    /// <summary>
    /// Paged query for plate recognition records, filtered by time window, camera, plate colour,
    /// vehicle type, colour, logo and plate text.
    /// </summary>
    public class QueryVehicleRecognitionDataInfo
    {
        /// <summary>
        /// 查询开始时间
        /// </summary>
        public Int64 lStartTime { get; set; }

        /// <summary>
        /// 请求结束时间
        /// </summary>
        public Int64 lEndTime { get; set; }

        /// <summary>
        /// 监控点ID
        /// </summary>
        public Int32 iCameraId { get; set; }

        /// <summary>
        /// 车牌颜色
        /// </summary>
        public enumPlateColorType iPlatColorType { get; set; }

        /// <summary>
        /// 车辆类型
        /// </summary>
        public enumVehicleType iVehicleType { get; set; }

        /// <summary>
        /// 车辆颜色
        /// </summary>
        public enumVehicleColorType iVehicleColorType { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public enumVehicleLogoType iVehicleLogo { get; set; }

        /// <summary>
        /// 车牌
        /// </summary>
        public string sPlateLicense { get; set; }

        /// <summary>
        /// 起始页
        /// </summary>
        public uint dwPage { get; set; }

        /// <summary>
        /// 每页记录数
        /// </summary>
        public uint dwPageSize { get; set; }


        /// <summary>
        /// 保留字段，设置为NULL
        /// </summary>
        public byte[] byRes = new byte[16];

        #region 结构体转换辅助方法

        /// <summary>
        /// All four enum filters are cast to Int32. Times, camera ID, plate text and paging values
        /// are copied unchanged, and the reserved buffer falls back to 16 zero bytes.
        /// </summary>
        internal CSDK_V20.PLAT_QUERY_VEHICLE_RECOGNITION_DATA_INFO ToStruct()
        {
            CSDK_V20.PLAT_QUERY_VEHICLE_RECOGNITION_DATA_INFO t_struct = new CSDK_V20.PLAT_QUERY_VEHICLE_RECOGNITION_DATA_INFO();
            t_struct.lStartTime = this.lStartTime;
            t_struct.lEndTime = this.lEndTime;
            t_struct.iCameraId = this.iCameraId;
            // The property spelled iPlatColorType maps to the struct field of the same spelling,
            // so renaming one side requires renaming the other.
            t_struct.iPlatColorType = (Int32)this.iPlatColorType;
            t_struct.iVehicleType = (Int32)this.iVehicleType;
            t_struct.iVehicleColorType = (Int32)this.iVehicleColorType;
            t_struct.iVehicleLogo = (Int32)this.iVehicleLogo;
            t_struct.sPlateLicense = this.sPlateLicense;
            t_struct.dwPage = this.dwPage;
            t_struct.dwPageSize = this.dwPageSize;
            t_struct.byRes = byRes == null ? new byte[16] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Result page for recognition queries: the reported total and the list of converted
    /// recognition records.
    /// </summary>
    public class VehicleLogInfoList
    {
        /// <summary>
        /// 总记录数
        /// </summary>
        public uint dwTotalNum { get; set; }

        /// <summary>
        /// 上传识别信息列表
        /// </summary>
        public List<VehicleLogInfo> pVehicleLogInfo { get; set; }
    }
    
    /// <summary>
    /// Managed copy of one recognition record. The image save result stays a raw Int32 where the
    /// documented codes are 0 and 1.
    /// </summary>
    public class VehicleLogInfo
    {
        /// <summary>
        /// 车牌
        /// </summary>
        public string sPlateLicense { get; set; }

        /// <summary>
        /// 车辆类型
        /// </summary>
        public enumVehicleType iVehicleType { get; set; }

        /// <summary>
        /// 车辆颜色
        /// </summary>
        public enumVehicleColorType iVehicleColorType { get; set; }

        /// <summary>
        /// 车辆品牌
        /// </summary>
        public enumVehicleLogoType iVehicleLogo { get; set; }

        /// <summary>
        /// 车牌颜色
        /// </summary>
        public enumPlateColorType iPlateColorType { get; set; }

        /// <summary>
        /// 监控点ID
        /// </summary>
        public Int32 iCameraId { get; set; }

        /// <summary>
        /// 监控点名称
        /// </summary>
        public string sCameraName { get; set; }

        /// <summary>
        /// 车辆图片URL
        /// </summary>
        public string sVehicleImageURL { get; set; }

        /// <summary>
        /// 图片保存结果0：成功，1:失败
        /// </summary>
        public Int32 iImageSaveResult { get; set; }

        /// <summary>
        /// 程序逻辑检测到触发识别事件的时间
        /// </summary>
        public Int64 lTriggerTime { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// Copies every property from the native record and returns this instance. Type, colour,
        /// logo and plate colour codes are cast to their enums without range checks.
        /// </summary>
        internal VehicleLogInfo FromStruct(CSDK_V20.PLAT_VEHICLE_LOG_INFO s_info)
        {
            this.sPlateLicense = s_info.sPlateLicense;
            this.iVehicleType = (enumVehicleType)s_info.iVehicleType;
            this.iVehicleColorType = (enumVehicleColorType)s_info.iVehicleColorType;
            this.iVehicleLogo = (enumVehicleLogoType)s_info.iVehicleLogo;
            this.iPlateColorType = (enumPlateColorType)s_info.iPlateColorType;
            this.iCameraId = s_info.iCameraId;
            this.sCameraName = s_info.sCameraName;
            this.sVehicleImageURL = s_info.sVehicleImageURL;
            this.iImageSaveResult = s_info.iImageSaveResult;
            this.lTriggerTime = s_info.lTriggerTime;
            this.byRes = s_info.byRes;

            return this;
        }
    }

    /// <summary>
    /// Paged alarm-log query. The minor types are given as a fixed 16-slot integer array plus a
    /// separate count of used slots.
    /// </summary>
    public class QueryLPRAlarmLogInfo
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public Int64 lStartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public Int64 lEndTime { get; set; }

        /// <summary>
        /// 事件名称
        /// </summary>
        public string sAlarmName { get; set; }

        /// <summary>
        /// 事件源ID
        /// </summary>
        public Int32 iSourceId { get; set; }

        /// <summary>
        /// 报警查询类型
        /// </summary>
        public iVMS5200.Enum.AlarmLogSearchType iAlarmLogSearchType { get; set; }

        /// <summary>
        /// 事件主类型
        /// </summary>
        public iVMS5200.Enum.enumMainType iMainType { get; set; }

        /// <summary>
        /// 事件子类型数组长度
        /// </summary>
        public Int32 iMinorTypeLength { get; set; }

        /// <summary>
        /// 事件子类型
        /// </summary>
        public Int32[] iMinorType = new Int32[16];

        /// <summary>
        /// 起始页码
        /// </summary>
        public uint dwPage { get; set; }

        /// <summary>
        /// 每页记录数
        /// </summary>
        public uint dwPageSize { get; set; }

        /// <summary>
        /// 保留字段，设置为NULL
        /// </summary>
        public byte[] byRes = new byte[16];

        #region 结构体转换辅助方法

        /// <summary>
        /// Copies the scalar filters and casts the search type and main type enums to Int32. The
        /// minor type array and the reserved buffer are passed by reference.
        /// </summary>
        internal CSDK_V20.PLAT_QUERY_LPR_ALARM_LOG_INFO ToStruct()
        {
            CSDK_V20.PLAT_QUERY_LPR_ALARM_LOG_INFO t_struct = new CSDK_V20.PLAT_QUERY_LPR_ALARM_LOG_INFO();
            t_struct.lStartTime = this.lStartTime;
            t_struct.lEndTime = this.lEndTime;
            t_struct.sAlarmName = this.sAlarmName;
            t_struct.iSourceId = this.iSourceId;
            t_struct.iAlarmLogSearchType = (Int32)this.iAlarmLogSearchType;
            t_struct.iMainType = (Int32)this.iMainType;
            // The array and its used length travel separately. iMinorTypeLength is neither derived
            // from nor checked against the 16 slots, so a caller filling three codes must also set
            // the length to 3.
            t_struct.iMinorType = this.iMinorType;
            t_struct.iMinorTypeLength = this.iMinorTypeLength;
            t_struct.dwPage = this.dwPage;
            t_struct.dwPageSize = this.dwPageSize;
            t_struct.byRes = byRes == null ? new byte[16] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Result page for alarm-log queries: the reported total and the converted log entries.
    /// </summary>
    public class LPRAlarmLogInfoList
    {
        /// <summary>
        /// 总记录数
        /// </summary>
        public uint dwTotalNum { get; set; }

        /// <summary>
        /// 上传识别信息列表
        /// </summary>
        public List<LPRAlarmLogInfo> pLPRAlarmLogInfo { get; set; }
    }

    /// <summary>
    /// Managed copy of one plate-recognition alarm log entry, covering the event source, camera,
    /// event types and times, and the listed vehicle and owner details.
    /// </summary>
    public class LPRAlarmLogInfo
    {
        /// <summary>
        /// 事件触发源类型
        /// </summary>
        public Int32 iAlarmType { get; set; }    

        /// <summary>
        /// 事件ID，区分事件源iAlarmType下的多个事件
        /// </summary>
        public Int32 iEventId { get; set; }         

        /// <summary>
        /// 通道号
        /// </summary>
        public Int32 iCameraId { get; set; }        

        /// <summary>
        /// 监控点名称
        /// </summary>
        public string sCameraName { get; set; }     

        /// <summary>
        /// 组ID (监控点组ID)
        /// </summary>
        public Int32 iGroupId { get; set; }         

        /// <summary>
        /// 事件元素类型
        /// </summary>
        public enumEventElemType iEventElemType { get; set; }

        /// <summary>
        /// 报警日志ID
        /// </summary>
        public Int32 iAlarmLogId { get; set; }

        /// <summary>
        /// 日志事件主类型
        /// </summary>
        public enumMainType iMainType { get; set; }

        /// <summary>
        /// 日志事件次要类型
        /// </summary>
        public enumMinorType iMinorType { get; set; }

        /// <summary>
        /// 触发事件的时间
        /// </summary>
        public Int64 lTriggerTime { get; set; }

        /// <summary>
        /// 事件结束操作的时间
        /// </summary>
        public Int64 lEndTime { get; set; }

        /// <summary>
        /// 涉案车辆/黑名单车辆的listIndexCode
        /// </summary>
        public string sVehicleListIndexcode { get; set; }

        /// <summary>
        /// 涉案车辆/黑名单车辆的IndexCode
        /// </summary>
        public string sVehicleIndexcode { get; set; }

        /// <summary>
        /// 车牌
        /// </summary>
        public string sPlateNumber { get; set; }

        /// <summary>
        /// 车主名称
        /// </summary>
        public string sOwnerName { get; set; }

        /// <summary>
        /// 车主性别
        /// </summary>
        public enumGenderType iOwnerGender { get; set; }

        /// <summary>
        /// 涉案车辆/黑名单车辆的 国家
        /// </summary>
        public Int32 iCountry { get; set; }

        /// <summary>
        /// 涉案车辆/黑名单车辆的车身颜色
        /// </summary>
        public enumVehicleColorType iVehicleColorType { get; set; }

        /// <summary>
        /// 车辆品牌
        /// </summary>
        public string sVehicleBrand { get; set; }

        /// <summary>
        /// 车辆型号
        /// </summary>
        public string sVehicleModel { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string sPhone { get; set; }

        /// <summary>
        /// 邮件地址
        /// </summary>
        public string sEMail { get; set; }

        /// <summary>
        /// 联系 地址
        /// </summary>
        public string sContactAddress { get; set; }

        /// <summary>
        /// 车辆图片URL
        /// </summary>
        public string sVehicleImageUrl { get; set; }

        /// <summary>
        /// 是否触发录像
        /// </summary>
        public Int32 iTriggerRecord { get; set; }

        /// <summary>
        /// 监控点
        /// </summary>
        public string sMonitoringPoint{ get; set; }

        /// <summary>
        /// 日志备注
        /// </summary>
        public string sLogRemark { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// Fills this instance from the native entry and returns it. Element type, main type, minor
        /// type, gender and colour are cast to enums without validation, while the other fields are
        /// copied directly.
        /// </summary>
        internal LPRAlarmLogInfo FromStruct(CSDK_V20.PLAT_LPR_ALARM_LOG_INFO s_info)
        {
            this.iAlarmType = s_info.iAlarmType;
            this.iEventId = s_info.iEventId;
            this.iCameraId = s_info.iCameraId;
            this.sCameraName = s_info.sCameraName;
            this.iGroupId = s_info.iGroupId;
            this.iEventElemType = (enumEventElemType)s_info.iEventElemType;
            this.iAlarmLogId = s_info.iAlarmLogId;
            this.iMainType = (enumMainType)s_info.iMainType;
            this.iMinorType = (enumMinorType)s_info.iMinorType;
            this.lTriggerTime = s_info.lTriggerTime;
            this.lEndTime = s_info.lEndTime;
            this.sVehicleListIndexcode = s_info.sVehicleListIndexcode;
            this.sVehicleIndexcode = s_info.sVehicleIndexcode;
            this.sPlateNumber = s_info.sPlateNumber;
            this.sOwnerName = s_info.sOwnerName;
            this.iOwnerGender = (enumGenderType)s_info.iOwnerGender;
            // Country stays a raw Int32 here, unlike VehicleInfo, which casts it to
            // enumCountryType.
            this.iCountry = s_info.iCountry;
            this.iVehicleColorType = (enumVehicleColorType)s_info.iVehicleColorType;
            this.sVehicleBrand = s_info.sVehicleBrand;
            this.sVehicleModel = s_info.sVehicleModel;
            this.sPhone = s_info.sPhone;
            this.sContactAddress = s_info.sContactAddress;
            this.sVehicleImageUrl = s_info.sVehicleImageUrl;
            this.iTriggerRecord = s_info.iTriggerRecord;
            this.sMonitoringPoint = s_info.sMonitoringPoint;
            this.sLogRemark = s_info.sLogRemark;
            // The reserved array reference is shared with the source struct.
            this.byRes = s_info.byRes;

            return this;
        }
    }

    /// <summary>
    /// Download request pairing a capture image URL with the absolute local path where the image
    /// should be written.
    /// </summary>
    public class DownLoadCarCaptureInfo
    {
        /// <summary>
        /// 保存下载抓拍图片得绝对路径  
        /// </summary>
        public string sFileName { get; set; }

        /// <summary>
        /// 抓拍图片
        /// </summary>
        public string sImageUrl { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[Arraylen.ARRAY_LEN_128];

        #region 结构体转换辅助方法

        /// <summary>
        /// Both strings are copied unchanged. The reserved fallback uses Arraylen.ARRAY_LEN_128,
        /// the same length as the field initializer.
        /// </summary>
        internal CSDK_V20.PLAT_DOWNLOAD_CAR_CAPTURE_INFO ToStruct()
        {
            CSDK_V20.PLAT_DOWNLOAD_CAR_CAPTURE_INFO t_struct = new CSDK_V20.PLAT_DOWNLOAD_CAR_CAPTURE_INFO();
            t_struct.sFileName = this.sFileName;
            t_struct.sImageUrl = this.sImageUrl;
            t_struct.byRes = byRes == null ? new byte[Arraylen.ARRAY_LEN_128] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Subscription to vehicle history events, given as a type count and an array of event type
    /// codes.
    /// </summary>
    public class SubscribeESAlarmInfo
    {
        /// <summary>
        /// 车辆历史记录事件订阅个数
        /// </summary>
        public Int32 iSubscribeAlarmTypeNum { get; set; }

        /// <summary>
        /// 事件订阅类型数组
        /// </summary>
        public Int32[] iAlarmTypeList { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[Arraylen.ARRAY_LEN_64];

        #region 结构体转换辅助方法

        /// <summary>
        /// Sends the count and the array as given, with a 64-byte reserved fallback and dwSize
        /// taken from the struct layout.
        /// </summary>
        internal CSDK_V20.SUBSCRIBE_ES_ALARM_INFO ToStruct()
        {
            CSDK_V20.SUBSCRIBE_ES_ALARM_INFO t_struct = new CSDK_V20.SUBSCRIBE_ES_ALARM_INFO();
            t_struct.iSubscribeAlarmTypeNum = this.iSubscribeAlarmTypeNum;
            // The type array is passed by reference and its length is not compared with
            // iSubscribeAlarmTypeNum. If the array holds 5 codes, the count must be set to 5 so
            // the two stay consistent.
            t_struct.iAlarmTypeList = this.iAlarmTypeList;
            t_struct.byRes = byRes == null ? new byte[Arraylen.ARRAY_LEN_64] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Subscription to alarm events for one parking lot, given as a type count, a type array and
    /// the lot ID.
    /// </summary>
    public class SubscribePESAlarmInfo
    {
        /// <summary>
        /// pes报警事件订阅个数
        /// </summary>
        public Int32 iSubscribeAlarmTypeNum { get; set; }

        /// <summary>
        /// 事件订阅类型数组
        /// </summary>
        public Int32[] iAlarmTypeList { get; set; }

        /// <summary>
        /// 车场ID
        /// </summary>
        public string sParkingLotID { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[Arraylen.ARRAY_LEN_64];

        #region 结构体转换辅助方法

        /// <summary>
        /// Same conversion pattern as SubscribeESAlarmInfo, with the lot ID added. The array is
        /// shared by reference and the count is sent as given.
        /// </summary>
        internal CSDK_V20.SUBSCRIBE_PES_ALARM_INFO ToStruct()
        {
            CSDK_V20.SUBSCRIBE_PES_ALARM_INFO t_struct = new CSDK_V20.SUBSCRIBE_PES_ALARM_INFO();
            t_struct.iSubscribeAlarmTypeNum = this.iSubscribeAlarmTypeNum;
            t_struct.iAlarmTypeList = this.iAlarmTypeList;
            t_struct.sParkingLotID = this.sParkingLotID;
            t_struct.byRes = byRes == null ? new byte[Arraylen.ARRAY_LEN_64] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// GPS subscription request that carries only the reserved buffer. Its struct mainly gives the
    /// native call a correctly sized dwSize.
    /// </summary>
    public class SubscribeMESGPSInfo
    {
        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[Arraylen.ARRAY_LEN_64];

        #region 结构体转换辅助方法

        /// <summary>
        /// Even with no payload, dwSize is stamped from the struct layout after the reserved
        /// fallback is applied.
        /// </summary>
        internal CSDK_V20.SUBSCRIBE_MES_GPS_INFO ToStruct()
        {
            CSDK_V20.SUBSCRIBE_MES_GPS_INFO t_struct = new CSDK_V20.SUBSCRIBE_MES_GPS_INFO();
            t_struct.byRes = byRes == null ? new byte[Arraylen.ARRAY_LEN_64] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Subscription to vehicle records of one parking lot, keyed by its lot ID.
    /// </summary>
    public class SubscribePESVehiclesInfo
    {
        /// <summary>
        /// 车场ID
        /// </summary>
        public string sParkingLotID { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[Arraylen.ARRAY_LEN_64];

        #region 结构体转换辅助方法

        internal CSDK_V20.SUBSCRIBE_PES_VEHICLES_INFO ToStruct()
        {
            CSDK_V20.SUBSCRIBE_PES_VEHICLES_INFO t_struct = new CSDK_V20.SUBSCRIBE_PES_VEHICLES_INFO();
            t_struct.sParkingLotID = this.sParkingLotID;
            // The fallback length is written as the literal 64, the same value as
            // Arraylen.ARRAY_LEN_64 used by the field initializer.
            t_struct.byRes = byRes == null ? new byte[64] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// One camera entry of a recognition subscription, holding a delimited string of camera index
    /// codes.
    /// </summary>
    public class SubscribeCarmeraInfo
    {
        public string sCameraIndexCodes; // 监控点IDs,填写监控点编码,多个以';'隔开

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[Arraylen.ARRAY_LEN_64];

        #region 结构体转换辅助方法

        /// <summary>
        /// Sets only the index codes and the reserved buffer. No dwSize is assigned in this
        /// conversion, unlike the top-level request conversions in this file.
        /// </summary>
        internal CSDK_V20.SUBSCRIBE_CAMERA_INFO ToStruct()
        {
            CSDK_V20.SUBSCRIBE_CAMERA_INFO t_struct = new CSDK_V20.SUBSCRIBE_CAMERA_INFO();
            t_struct.sCameraIndexCodes = this.sCameraIndexCodes;
            t_struct.byRes = byRes == null ? new byte[Arraylen.ARRAY_LEN_64] : this.byRes;

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Recognition subscription for a set of camera entries. iSubscribeCameraNum states how many
    /// entries of stCameraInfoList are used.
    /// </summary>
    public class SubscribeESLPRInfo
    {
        /// <summary>
        /// 订阅的监测点数量
        /// </summary>
        public Int32 iSubscribeCameraNum;

        /// <summary>
        /// 监控点信息列表
        /// </summary>
        public SubscribeCarmeraInfo[] stCameraInfoList;

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[Arraylen.ARRAY_LEN_64];

        #region 结构体转换辅助方法

        /// <summary>
        /// Builds a fixed 256-slot native array and converts the first iSubscribeCameraNum managed
        /// entries into it, then applies the reserved fallback and stamps dwSize.
        /// </summary>
        internal CSDK_V20.SUBSCRIBE_ES_LPR_INFO ToStruct()
        {
            CSDK_V20.SUBSCRIBE_ES_LPR_INFO t_struct = new CSDK_V20.SUBSCRIBE_ES_LPR_INFO();
            t_struct.iSubscribeCameraNum = this.iSubscribeCameraNum;
            // The native array always has ARRAY_LEN_256 slots, whatever the count. Slots past the
            // count keep the default value of their element type.
            t_struct.stCameraInfoList = new CSDK_V20.SUBSCRIBE_CAMERA_INFO[Arraylen.ARRAY_LEN_256];
            // Slot 0 gets a new instance even when the count is 0, so the first element is always
            // populated.
            t_struct.stCameraInfoList[0] = new CSDK_V20.SUBSCRIBE_CAMERA_INFO();
            // With a count of 2, slots 0 and 1 come from stCameraInfoList[0] and [1]. A count
            // above 256 or above the managed array's length throws IndexOutOfRangeException, and a
            // null entry within the count throws NullReferenceException.
            for (int i = 0; i < this.iSubscribeCameraNum; i++ )
            {
                t_struct.stCameraInfoList[i] = this.stCameraInfoList[i].ToStruct();
            }

            t_struct.byRes = byRes == null ? new byte[Arraylen.ARRAY_LEN_64] : this.byRes;
            // Marshal.SizeOf is taken after the array is in place; the result depends on the
            // struct's declared layout rather than on how many slots were filled.
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// Cancels a subscription, identified by platform type and subscription type.
    /// </summary>
    public class UnSubscribeInfo
    {
        /// <summary>
        /// 平台类型
        /// </summary>
        public enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 订阅类型
        /// </summary>
        public enumSubscribeType iSubscribeType { get; set; }

        /// <summary>
        /// 保留字段，置为NULL
        /// </summary>
        public byte[] byRes = new byte[Arraylen.ARRAY_LEN_64];

        #region 结构体转换辅助方法

        /// <summary>
        /// Both enums are cast to the integer types of their struct fields (uint and Int32), then
        /// the reserved fallback and dwSize follow the usual pattern.
        /// </summary>
        internal CSDK_V20.UNSUBSCRIBE_INFO ToStruct()
        {
            CSDK_V20.UNSUBSCRIBE_INFO t_struct = new CSDK_V20.UNSUBSCRIBE_INFO();
            t_struct.dwPlatformType = (uint)this.dwPlatformType;
            t_struct.iSubscribeType = (Int32)this.iSubscribeType;
            t_struct.byRes = byRes == null ? new byte[Arraylen.ARRAY_LEN_64] : this.byRes;
            t_struct.dwSize = Convert.ToUInt32(Marshal.SizeOf(t_struct));

            return t_struct;
        }

        #endregion
    }

    /// <summary>
    /// 预定义结构数组长度
    /// </summary>
    public class Arraylen
    {
        /// <summary>
        /// Shared lengths for the reserved buffers and for the 256-slot camera array built in
        /// SubscribeESLPRInfo.ToStruct. Changing a value changes the fallback allocations that use
        /// it.
        /// </summary>
        public const int ARRAY_LEN_32 = 32;
        public const int ARRAY_LEN_64 = 64;
        public const int ARRAY_LEN_128 = 128;
        public const int ARRAY_LEN_256 = 256;
    }
    #endregion
}

namespace iVMS5200.StatusData
{
    #region CVR

    /// <summary>
    /// CVR设备列表
    /// </summary>
    [XmlRoot("CVRStatusList")]
    public class CVRStatusList
    {
        /// <summary>
        /// Backing store for the deserialized entries, exposed unchanged through the property
        /// below.
        /// </summary>
        private CVRStatus[] m_CVRStatus;


        /// <summary>
        /// XmlElement on an array maps each repeated CVRStatus child directly under the
        /// CVRStatusList root, with no wrapper element. Two CVRStatus children therefore produce a
        /// two-element array, and each integer property of a CVRStatus whose element is absent
        /// keeps its default of 0.
        /// </summary>
        [XmlElement("CVRStatus")]
        public CVRStatus[] CVRStatuss
        {
            get
            {
                return m_CVRStatus;
            }
            set
            {
                m_CVRStatus = value;
            }
        }
    }

    /// <summary>
    /// CVR设备信息
    /// </summary>
    public class CVRStatus
    {
        /// <summary>
        /// 录像状态，如果没有录像通道取0
        /// </summary>
        [XmlElement(ElementName = "CameraRecordStatus")]
        public int CameraRecordStatus { get; set; }

        /// <summary>
        /// XCrs.CPU使用率 
        /// </summary>
        [XmlElement(ElementName = "CpuUseage")]
        public int CpuUseage { get; set; }

        /// <summary>
        /// XCrs.异常代码：0-正常,1-程序启动异常,2-持久化文件异常,3-cpu使用率高,4-内存使用率高 , 5-CVR列表获取异常, 6-存储服务器列表获取异常    
        /// </summary>
        [XmlElement(ElementName = "ExceptionCode")]
        public int ExceptionCode { get; set; }

        /// <summary>
        /// XCrs.总内存
        /// </summary>
        [XmlElement(ElementName = "MemoryTotal")]
        public int MemoryTotal { get; set; }

        /// <summary>
        /// XCrs.已用内存
        /// </summary>
        [XmlElement(ElementName = "MemoryUse")]
        public int MemoryUse { get; set; }

        /// <summary>
        /// XCrs.服务器标识，参考获取CVR服务器列表返回的结果
        /// </summary>
        [XmlElement(ElementName = "ServerId")]
        public int ServerId { get; set; }

        /// <summary>
        /// CVR服务器状态。1：正常、2：异常
        /// </summary>
        [XmlElement(ElementName = "ServerStatus")]
        public int ServerStatus { get; set; }
    }
    #endregion

    #region StorageServer

    /// <summary>
    /// 存储服务器状态信息列表
    /// </summary>
    [XmlRoot("StorageServerStatusList")]
    public class StorageServerStatusList
    {
        /// <summary>
        /// Backing store for the deserialized storage server entries, returned and replaced as is
        /// by the property below.
        /// </summary>
        private StorageServerStatus[] m_StorageServerStatus;


        /// <summary>
        /// Each StorageServerStatus child directly under the StorageServerStatusList root becomes
        /// one array element, with no wrapper element, following the same pattern as CVRStatusList.
        /// </summary>
        [XmlElement("StorageServerStatus")]
        public StorageServerStatus[] StorageServerStatuss
        {
            get
            {
                return m_StorageServerStatus;
            }
            set
            {
                m_StorageServerStatus = value;
            }
        }
    }
    #endregion
}
