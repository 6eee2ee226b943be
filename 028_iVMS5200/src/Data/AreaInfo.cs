/*
 * Builds the managed AreaInfo from either SDK generation's PLAT_AREAINFO struct, copying fields
 * one to one. Each FromStruct fills this instance and returns it, so a caller can write new
 * AreaInfo().FromStruct(s).
 */
using System;

namespace iVMS5200.Data
{
    /// <summary>
    /// 区域信息
    /// </summary>
    public class AreaInfo
    {
        /// <summary>区域id（参考EN_ResType），由业务系统管理</summary>
        public int iAreaID { get; set; }

        /// <summary>父区域id（参考EN_ResType），由业务系统管理</summary>
        public int iParentAreaID { get; set; }

        /// <summary>父区域key id</summary>
        public string szAreaKeyID { get; set; }

        /// <summary>区域名称</summary>
        public string szName { get; set; }

        /// <summary>区域对应的平台类型</summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        internal AreaInfo FromStruct(CSDK.PLAT_AREAINFO s_areaInfo)
        {
            this.iAreaID = s_areaInfo.iAreaID;
            this.iParentAreaID = s_areaInfo.iParentAreaID;
            this.szAreaKeyID = s_areaInfo.szAreaKeyID;
            this.szName = s_areaInfo.szName;
            // The V10 struct has no platform type, so every area read through CSDK is tagged VSM.
            this.dwPlatformType = Enum.enumPlatformType.VSM;
            return this;
        }
        internal AreaInfo FromStruct(CSDK_V20.PLAT_AREAINFO s_areaInfo)
        {
            this.iAreaID = s_areaInfo.iAreaID;
            this.iParentAreaID = s_areaInfo.iParentAreaID;
            this.szAreaKeyID = s_areaInfo.szAreaKeyID;
            this.szName = s_areaInfo.szName;
            // The raw number is cast without checks, so a value with no enum member stays as that
            // number.
            this.dwPlatformType = (Enum.enumPlatformType)s_areaInfo.dwPlatformType;
            return this;
        }
    }
}
