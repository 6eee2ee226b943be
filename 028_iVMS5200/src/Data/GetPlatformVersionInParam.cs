/*
 * Carries the CPM and CMS addresses and ports used to ask the V20 SDK for platform versions, and
 * packs them into GET_PLATFORM_VERSION_IN_PARAM through ToStruct.
 */
using System;
using System.Runtime.InteropServices;

namespace iVMS5200.Data
{
    public class GetPlatformVersionInParam
    {
        /// <summary>
        /// CPM ip地址
        /// </summary>
        public string sCPMAddress { get; set; }

        /// <summary>
        /// CPM端口号
        /// </summary>
        public UInt32 dwCPMPort { get; set; }

        /// <summary>
        /// CMS ip地址
        /// </summary>
        public string sCMSAddress { get; set; }

        /// <summary>
        /// CMS端口号
        /// </summary>
        public UInt32 dwCMSPort { get; set; }

        /// <summary>
        /// 保留字段，8字节对齐用
        /// </summary>
        public byte[] byRes = new byte[32];

        internal CSDK_V20.GET_PLATFORM_VERSION_IN_PARAM ToStruct()
        {
            CSDK_V20.GET_PLATFORM_VERSION_IN_PARAM s_info = new CSDK_V20.GET_PLATFORM_VERSION_IN_PARAM();
            s_info.sCPMAddress = this.sCPMAddress;
            s_info.dwCPMPort = this.dwCPMPort;
            s_info.sCMSAddress = this.sCMSAddress;
            s_info.dwCMSPort = this.dwCMSPort;
            // A null byRes is replaced with a new 32-byte zero array, so the reserved field is
            // never null when marshaled.
            s_info.byRes = (byRes == null) ? new byte[32] : byRes;
            // dwSize is set to the struct's marshaled size, which comes from its type layout and
            // not from the field values.
            s_info.dwSize = Convert.ToUInt32(Marshal.SizeOf(s_info));
            return s_info;
        }
    }
}
