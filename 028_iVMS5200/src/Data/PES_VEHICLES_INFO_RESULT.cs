using System.Runtime.InteropServices;

namespace iVMS5200.Data
{
    // 停车场 - 车辆进入离开事件推送结构体
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct PES_VEHICLES_INFO_RESULT
    {
        public uint dwSize; // 结构体大小
        public int iVehicleColorType; // 车身颜色类型, 参考 enumVehicleColorType
        public int iCountry; // 国家, 参考 enumCountryType 
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string sDepartment; // 所属机构名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sGatewayId; // 卡口编号@ parkingLot 端的 gractBayld 对应
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string sOwnerName; // 车主名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sParkingLotId; // 停车场 ID@ParkingLot端的 parkingLotCode 对应
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sPassageId; // 通道编号@ParkingLot端的PassageWayCode对应
        public int iParkingType; // 车辆类别, 参考 enumParkingType
        /// <summary>
        /// Milliseconds since the Unix epoch in UTC. For example, 1427780113627 is 1427780113 s
        /// after 1970-01-01 00:00:00 UTC.
        /// </summary>
        public long tPassTime; //产生记录时间(距1970年1月1号0点的毫秒数), 采用系统UTC时间配置
        /// <summary>
        /// The -1, 0 and 1 values line up with enumPassageType PT_NA, PT_IN and PT_OUT.
        /// </summary>
        public int iPassageType; // 出入类型, -1－进出类型为unknow，0－进，1－出, 参考 enumPassageType
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sPlateLicense; // 车牌号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sPlateLicenseImageUrl; // 车牌图片URL
        public int iReleaseRule; // 放行规则, 参考 enumReleaseRule
        public int iGenderType; //性别, 参考 enumGenderType
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sVehicleId; // ParkingLot端生成的车辆记录的guid
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sVehicleImageUrl; // 车辆图片URL
        /// <summary>
        /// This is a reserved 64-byte tail, so the array length must stay 64 for marshalling to
        /// native memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public byte[] byRes;			// 保留
    }
}
