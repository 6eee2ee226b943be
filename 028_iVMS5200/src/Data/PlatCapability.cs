/*
 * Reads the V20 platform capability struct. The support flag, name and type are copied, then
 * subsystems are collected from its fixed SubSysInfo array up to the first unused slot.
 */
using System;
using System.Collections.Generic;

namespace iVMS5200.Data
{
    /// <summary>
    /// SDK支持平台能力集结构体
    /// </summary>
    public class PlatCapability
    {
        /// <summary>
        /// 是否支持，0：不支持， 1：支持， 预留
        /// </summary>
        public int iSDKSupport { get; set; }

        /// <summary>
        /// 平台名称
        /// </summary>
        public string strPlatformName { get; set; } 

        /// <summary>
        /// 平台类型：具体见enumPlatformType定义
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 平台子系统信息
        /// </summary>
        public List<SubSysInfo> subSystems { get; set; }

        internal PlatCapability FromStruct(CSDK_V20.PLATFORM_CAPABILITY s_platform_capability)
        {
            this.iSDKSupport = s_platform_capability.iSDKSupport;
            this.strPlatformName = s_platform_capability.strPlatformName;
            this.dwPlatformType = (Enum.enumPlatformType)s_platform_capability.dwPlatformType;
            foreach (CSDK_V20.SUBSYSINFO subSysInfo in s_platform_capability.SubSysInfo)
            {
                // A slot with platform type zero or below ends the scan. Example: types 3, 5, 0, 7
                // give two subsystems, and 7 is ignored.
                if (subSysInfo.dwPlatformType <= 0)
                {
                    break;
                }
                else
                {
                    // The list is created only when the first valid subsystem is found, so
                    // subSystems stays null if there is none. Calling FromStruct again on the same
                    // instance appends to the existing list.
                    if (null == this.subSystems)
                    {
                        this.subSystems = new List<SubSysInfo>();
                    }
                    this.subSystems.Add(new SubSysInfo().FormStruct(subSysInfo));
                }
            }
            return this;
        }
    }
}
