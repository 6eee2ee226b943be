/*
 * Copies one V20 version entry, with its platform name, version string, numeric type and reserved
 * bytes, into managed properties.
 */
using System;

namespace iVMS5200.Data
{
    public class PlatformVersionInfoV20
    {
        /// <summary>
        /// 平台名字
        /// </summary>
        public string sPlatfromName { get; set; }

        /// <summary>
        /// 平台版本
        /// </summary>
        public string sPlatfromVersion { get; set; }

        /// <summary>
        /// 平台类型
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 保留字段
        /// </summary>
        public byte[] byRes { get; set; }

        internal PlatformVersionInfoV20 FromStruct(CSDK_V20.PLATFORM_VERSION_INFO_V20 s_Info)
        {
            // The type is cast without checks, so an unlisted number is kept as it is; byRes is
            // taken from the struct as is.
            this.dwPlatformType = (Enum.enumPlatformType)s_Info.dwPlatformType;
            this.sPlatfromName = s_Info.strPlatfromName;
            this.sPlatfromVersion = s_Info.strPlatfromVersion;
            this.byRes = s_Info.byRes;
            return this;
        }
    }
}
