/*
 * Holds one platform subsystem entry: its name, its platform type and the prefix path used to
 * reach it, filled from the V20 SUBSYSINFO struct.
 */
using System;

namespace iVMS5200.Data
{
    /// <summary>
    /// 平台子系统信息
    /// </summary>
    public class SubSysInfo
    {
        /// <summary>
        /// 子系统名称
        /// </summary>
        public string strName { get; set; }

        /// <summary>
        /// 子系统平台类型,具体见enumPlatform_Type
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 访问子系统指定前缀路径
        /// </summary>
        public string strAccessURL { get; set; }

        /// <summary>
        /// Returns this, so PlatCapability can build and add an entry in one expression; the type
        /// is cast without checks.
        /// </summary>
        internal SubSysInfo FormStruct(CSDK_V20.SUBSYSINFO s_subSysInfo)
        {
            this.strName = s_subSysInfo.strName;
            this.dwPlatformType = (Enum.enumPlatformType)s_subSysInfo.dwPlatformType;
            this.strAccessURL = s_subSysInfo.strAccessURL;
            return this;
        }

    }
}
