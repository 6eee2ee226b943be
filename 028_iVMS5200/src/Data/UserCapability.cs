/*
 * Reads a V20 user capability: a permission type, plus resource IDs taken from a fixed array up to
 * the first zero.
 */
using System;
using System.Collections.Generic;


namespace iVMS5200.Data
{
    /// <summary>
    /// 用户能力集
    /// </summary>
    public class UserCapability
    {
        /// <summary>
        /// 权限类型 enumPlatform_PermissionType
        /// </summary>
        public UInt32 dwPermissionType { get; set; }

        /// <summary>
        /// 资源ID列表
        /// </summary>
        public List<int> resourceIds { get; set; }

        internal UserCapability FromStruct(CSDK_V20.USER_CAPABILITY s_user_capability)
        {
            this.dwPermissionType = s_user_capability.dwPermissionType;
            foreach (int resourceId in s_user_capability.resourceIds)
            {
                // The list is created on the first element, before the zero check, so a leading 0
                // gives an empty list and only a zero-length array leaves it null. Example: 12,
                // 40, 0, 9 gives 12 and 40.
                if (null == this.resourceIds)
                {
                    this.resourceIds = new List<int>();
                }
                if (0 == resourceId)
                {
                    break;
                }
                this.resourceIds.Add(resourceId);
            }
            return this;
        }
    }
}
