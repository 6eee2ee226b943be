/*
 * Mirrors a native parking alarm record so it can be read from unmanaged memory with the interop
 * marshaller. Field order, field types and every SizeConst together fix the byte layout. Changing
 * any of them shifts every later field.
 */
using System.Runtime.InteropServices;

namespace iVMS5200.Data
{
    /// <summary>
    /// Pack = 1 leaves no padding, so the 8-byte tHappenTime starts right after iAlarmType. The
    /// Ansi charset makes each ByValTStr one byte per character.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct PES_ALARM_INFO_RESULT
    {
        public uint dwSize;// 结构体长度
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sAlarmID; // 报警流水号，匹配解除方使用
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sEventID;	// EPS系统内唯一标识一条停车场事件
        public int iAlarmType;// 告警类型，参考enumANPRPESALARMTYPE
        /// <summary>
        /// A 64-bit millisecond count; dividing by 1000 gives seconds.
        /// </summary>
        public long tHappenTime;// 单位为ms，发生告警的时间戳，可直接通过此字段获取告警发生的时间
        public int iCountry; // 国家, 参考enumCountryType
        public int iParkingType; // 车辆类型 enumParkingType
        public int iPassageType; // 停车场通道类型, enumPassageType
        public int iAlarmStatus; // 报警标志
        public int iTriggerAlarm; // 是否触发外部报警输出, 0-未知 1-不触发 2-触发
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sVehicleGuid; // 车辆guid
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string sOwnerName; // 车主姓名
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sParkLotIndex; // 停车场唯一键值
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sPassageIndex; // 通道唯一键值
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sGateWayIndex; // 卡口唯一键值
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sPlateLicense; // 车牌号，UTF-8编码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sPlateLicenseURL; // 车牌图片路径
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sVechicleURL;// 车辆图片路径
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public byte[] byRes;
    }
}
