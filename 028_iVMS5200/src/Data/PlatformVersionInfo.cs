/*
 * Holds the CPM and CMS endpoints plus a reserved block, and converts them to and from the V20
 * PLATFORM_VERSION_INFO struct.
 */
using System;
using System.Runtime.InteropServices;
namespace iVMS5200.Data
{
    public class PlatformVersionInfo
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
        public byte[] byRes = new byte[256];

        public PlatVersion platVersion { get; set; }

        /// <summary>
        /// Copies the endpoints and byRes only; platVersion is not touched by either conversion.
        /// </summary>
        internal PlatformVersionInfo FromStruct(CSDK_V20.PLATFORM_VERSION_INFO s_info)
        {
            this.sCPMAddress = s_info.sCPMAddress;
            this.dwCPMPort = s_info.dwCPMPort;
            this.sCMSAddress = s_info.sCMSAddress;
            this.dwCMSPort = s_info.dwCMSPort;
            // byRes is replaced by the struct's array, so its length follows the struct rather
            // than the 256-byte default.
            this.byRes = s_info.byRes;
            return this;
        }
        internal CSDK_V20.PLATFORM_VERSION_INFO ToStruct()
        {
            CSDK_V20.PLATFORM_VERSION_INFO s_info = new CSDK_V20.PLATFORM_VERSION_INFO();
            s_info.sCPMAddress = this.sCPMAddress;
            s_info.dwCPMPort = this.dwCPMPort;
            s_info.sCMSAddress = this.sCMSAddress;
            s_info.dwCMSPort = this.dwCMSPort;
            // A null byRes becomes a new 256-byte zero array before marshaling.
            s_info.byRes = (byRes == null) ? new byte[256] : byRes;
            // dwSize is the unmanaged size of the struct type and is filled in after the other
            // fields.
            s_info.dwSize = Convert.ToUInt32(Marshal.SizeOf(s_info));
            return s_info;
        }

    }
}
