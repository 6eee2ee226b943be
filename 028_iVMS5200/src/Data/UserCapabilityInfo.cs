/*
 * Pairs a platform type and a permission type with a reserved block, for exchange in both
 * directions through the V20 USER_CAPABILITY_INFO struct.
 */
using System;
using System.Runtime.InteropServices;
namespace iVMS5200.Data
{
    public class UserCapabilityInfo
    {
        /// <summary>
        /// 平台类型 enumPlatform_Type
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 权限类型 enumPlatform_PermissionType
        /// </summary>
        public UInt32 dwPermissionType { get; set; }

        /// <summary>
        /// 用户能力集
        /// </summary>
        public UserCapability userCapability { get; set; }

        /// <summary>
        /// 保留字段，8字节对齐用
        /// </summary>
        public byte[] byRes = new byte[256];

        internal UserCapabilityInfo FromStruct(CSDK_V20.USER_CAPABILITY_INFO s_Info)
        {
            // Only the platform type, permission type and byRes come back; userCapability is left
            // as it was.
            this.dwPlatformType = (Enum.enumPlatformType)s_Info.dwPlatformType;
            this.dwPermissionType = s_Info.dwPermissionType;
            this.byRes = s_Info.byRes;
            return this;
        }

        internal CSDK_V20.USER_CAPABILITY_INFO ToStruct()
        {
            CSDK_V20.USER_CAPABILITY_INFO s_Info = new CSDK_V20.USER_CAPABILITY_INFO();
            // Convert.ToUInt32 throws OverflowException for a negative enum value instead of
            // wrapping it.
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.dwPermissionType = this.dwPermissionType;
            s_Info.byRes = (byRes == null) ? new byte[256] : byRes;
            // A null byRes is first replaced by 256 zero bytes, and dwSize then gets the struct's
            // unmanaged size.
            s_Info.dwSize = Convert.ToUInt32(Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
}
