/*
 * Maps alarm input and output records from both SDK generations into IOInfo. Each overload copies
 * the same seven fields, sets dwPlatformType, and returns this for chaining.
 */
using System;

namespace iVMS5200.Data
{
    /// <summary>
    /// 报警输入输出管理. 此结构用于报告报警输入输出设备的配置信息。
    /// </summary>
    public class IOInfo
    {
        /// <summary>输入输出设备id（参考EN_ResType），由业务系统管理  </summary>
        public int iIOID { get; set; }

        /// <summary>输入输出设备编号</summary>
        public int iIONO { get; set; }

        /// <summary>类型 0报警输入 1报警输出</summary>
        public int iType { get; set; }

        /// <summary>设备id（参考EN_ResType），由业务系统管理</summary>
        public int iDeviceID { get; set; }

        /// <summary>区域id（参考EN_ResType），由业务系统管理</summary>
        public int iAreaID { get; set; }

        /// <summary>IO设备名称</summary>
        public string szIOName { get; set; }

        /// <summary>IO设备的Key id</summary>
        public string szIOKeyID { get; set; }

        /// <summary>IO设备对应的平台类型</summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        internal IOInfo FromStruct(CSDK.PLAT_IOINFO s_Info)
        {
            this.iIOID = s_Info.iIOID;
            this.iIONO = s_Info.iIONO;
            // iType is copied as is. Per the property comment, 0 means alarm input and 1 means
            // alarm output; other numbers pass through unchanged.
            this.iType = s_Info.iType;
            this.iDeviceID = s_Info.iDeviceID;
            this.iAreaID = s_Info.iAreaID;
            this.szIOName = s_Info.szIOName;
            this.szIOKeyID = s_Info.szIOKeyID;
            // V10 IO records have no platform type, so they are always marked VSM.
            this.dwPlatformType = Enum.enumPlatformType.VSM;
            return this;
        }
        internal IOInfo FromStruct(CSDK_V20.PLAT_IOINFO s_Info)
        {
            this.iIOID = s_Info.iIOID;
            this.iIONO = s_Info.iIONO;
            this.iType = s_Info.iType;
            this.iDeviceID = s_Info.iDeviceID;
            this.iAreaID = s_Info.iAreaID;
            this.szIOName = s_Info.szIOName;
            this.szIOKeyID = s_Info.szIOKeyID;
            // A V20 type number with no matching enum member is kept as that number instead of
            // being rejected.
            this.dwPlatformType = (Enum.enumPlatformType)s_Info.dwPlatformType;
            return this;
        }
    }
}
