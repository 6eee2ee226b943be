/*
 * Converts user records from both SDK generations into UserInfo. It copies the ID, name and PTZ
 * control priority, and returns this.
 */
using System;

namespace iVMS5200.Data
{
    /// <summary>
    ///   用户信息
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public int iUserID { get; set; } 

        /// <summary>
        /// 用户名称
        /// </summary>
        public string szUserName { get; set; }

        /// <summary>
        /// 云台控制优先级
        /// </summary>
        public int ptzPriority { get; set; }

        /// <summary>转发平台的类型</summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        internal UserInfo FromStruct(CSDK.PLAT_USERINFO s_Info)
        {
            this.iUserID = s_Info.iUserID;
            this.szUserName = s_Info.szUserName;
            this.ptzPriority = s_Info.ptzPriority;
            // V10 user structs have no platform field, so these users are always tagged VSM.
            this.dwPlatformType = Enum.enumPlatformType.VSM;
            return this;
        }
        internal UserInfo FromStruct(CSDK_V20.PLAT_USERINFO s_Info)
        {
            this.iUserID = s_Info.iUserID;
            this.szUserName = s_Info.szUserName;
            this.ptzPriority = s_Info.ptzPriority;
            // The V20 number is cast without checks, so unknown values stay numeric.
            this.dwPlatformType = (Enum.enumPlatformType)s_Info.dwPlatformType;
            return this;
        }
    }
}
