/*
 * Reads V20 PLATFORM_VERSION into a name, a version, a type and a subsystem list. Subsystems are
 * taken in order from the fixed SubSystems array until the first entry whose platform type is zero
 * or below.
 */
using System;
using System.Collections.Generic;

namespace iVMS5200.Data
{
    /// <summary>
    /// 平台版本信息
    /// </summary>
    public class PlatVersion
    {
        /// <summary>
        /// 平台名称
        /// </summary>
        public string strPlatformName { get; set; }

        /// <summary>
        /// 平台版本
        /// </summary>
        public string strPlatformVersion { get; set; }

        /// <summary>
        /// 平台类型，具体见enumPlatform
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        public List<SubSystem> subSystems { get; set; }

        internal PlatVersion FromStruct(CSDK_V20.PLATFORM_VERSION s_platform_version)
        {
            this.strPlatformName = s_platform_version.strPlatfromName;
            this.strPlatformVersion = s_platform_version.strPlatfromVersion;
            this.dwPlatformType = (Enum.enumPlatformType)s_platform_version.dwPlatformType;
            foreach (CSDK_V20.SUBSYSTEM subsystem in s_platform_version.SubSystems)
            {
                if (subsystem.dwPlatformType <= 0)
                {
                    break;
                }
                else
                {
                    // Lazy creation leaves subSystems null when the first entry already ends the
                    // scan: types 0, 4 give null, while 4, 0 give a one-item list. Repeated calls
                    // on one instance append to the list instead of replacing it.
                    if (null == this.subSystems)
                    {
                        this.subSystems = new List<SubSystem>();
                    }
                    this.subSystems.Add(new SubSystem().FormStruct(subsystem));
                }
            }
            return this;
        }
    }
}
