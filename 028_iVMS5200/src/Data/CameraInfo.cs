/*
 * Converts camera records from the CSDK and CSDK_V20 PLAT_CAMERAINFO structs into one managed
 * CameraInfo shape, so callers see the same type whichever SDK answered. Both FromStruct overloads
 * overwrite every property of this instance and return it for chaining. They differ only in how
 * dwPlatformType is set.
 */
using System;

namespace iVMS5200.Data
{
    /// <summary>
    /// 摄像机信息
    /// </summary>
    public class CameraInfo
    {
        /// <summary>摄像机ID（参考EN_ResType），由业务系统管理</summary>
        public int iCameraID { get; set; }

        /// <summary>所属区域ID（参考EN_ResType），由业务系统管理</summary>
        public int iAreaID { get; set; }

        /// <summary>设备ID（参考EN_ResType），由业务系统管理</summary>
        public int iDeviceID { get; set; }

        /// <summary>摄像机编号</summary>
        public int iCameraNO { get; set; }

        /// <summary>码流类型</summary>
        public int iStreamType { get; set; }

        /// <summary>通道类型</summary>
        public int iChannelType { get; set; }

        /// <summary>连接类型</summary>
        public int iConnectionType { get; set; }

        /// <summary>摄像机Key ID</summary>
        public string szCameraKeyID { get; set; }

        /// <summary>摄像机名称</summary>
        public string szCamerName { get; set; }

        /// <summary>摄像机对应的平台类型</summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// Identity, stream, channel and connection fields are copied as raw integers, with no
        /// range checks.
        /// </summary>
        internal CameraInfo FromStruct(CSDK.PLAT_CAMERAINFO s_Info)
        {
            this.iCameraID = s_Info.iCameraID;
            this.iAreaID = s_Info.iAreaID;
            this.iDeviceID = s_Info.iDeviceID;
            this.iCameraNO = s_Info.iCameraNO;
            this.iStreamType = s_Info.iStreamType;
            this.iChannelType = s_Info.iChannelType;
            this.iConnectionType = s_Info.iConnectionType;
            this.szCameraKeyID = s_Info.szCameraKeyID;
            this.szCamerName = s_Info.szCamerName;
            // CSDK structs have no platform field, so V10 cameras are always reported as VSM.
            this.dwPlatformType = Enum.enumPlatformType.VSM;
            return this;
        }
        internal CameraInfo FromStruct(CSDK_V20.PLAT_CAMERAINFO s_Info)
        {
            this.iCameraID = s_Info.iCameraID;
            this.iAreaID = s_Info.iAreaID;
            this.iDeviceID = s_Info.iDeviceID;
            this.iCameraNO = s_Info.iCameraNO;
            this.iStreamType = s_Info.iStreamType;
            this.iChannelType = s_Info.iChannelType;
            this.iConnectionType = s_Info.iConnectionType;
            this.szCameraKeyID = s_Info.szCameraKeyID;
            this.szCamerName = s_Info.szCamerName;
            // Cast from the V20 struct's numeric type. An undefined number passes through as an
            // unnamed enum value instead of failing.
            this.dwPlatformType = (Enum.enumPlatformType)s_Info.dwPlatformType;
            return this;
        }
    }
}
