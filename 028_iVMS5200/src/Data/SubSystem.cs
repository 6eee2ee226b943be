/*
 * Holds one subsystem's name, platform type and version, read from the V20 SUBSYSTEM struct.
 */
using System;

namespace iVMS5200.Data
{
    /// <summary>
    /// 平台子系统版本信息
    /// </summary>
    public class SubSystem
    {
        /// <summary>
        /// 子系统名字
        /// </summary>
        public string strName { get; set; }

        /// <summary>
        /// 子系统平台类型,具体见enumPlatform_Type
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 子系统版本
        /// </summary>
        public string strVersion { get; set; }


        /// <summary>
        /// Returns this so PlatVersion can build and add an entry in one expression; numbers
        /// outside enumPlatformType stay as unnamed enum values.
        /// </summary>
        internal SubSystem FormStruct(CSDK_V20.SUBSYSTEM s_subSystem)
        {
            this.strName = s_subSystem.strName;
            this.dwPlatformType = (Enum.enumPlatformType)s_subSystem.dwPlatformType;
            this.strVersion = s_subSystem.strVersion;
            return this;
        }
    }
}
