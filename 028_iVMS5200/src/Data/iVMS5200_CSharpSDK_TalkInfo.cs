/*
 * Converts talk and broadcast requests between public classes and the CSDK_V20 START_TALK_INFO and
 * ADD_BROADCAST_INFO structs. Each ToStruct fills a default struct with the device, the camera
 * where present, the platform type and the voice channel. It turns the enum into uint with
 * Convert.ToUInt32, puts a zeroed 256-byte array in place of a null byRes and sets dwSize last.
 * Each FromStruct copies the same fields back and returns this.
 */
namespace iVMS5200.Data {
    using System;
    using iVMS5200;

    /// <summary>
    /// 开启对讲
    /// </summary>
    public class StartTalkInfo {
        /// <summary>
        /// 设备ID
        /// </summary>
        public string sDeviceKeyID { get; set; }
        /// <summary>
        /// 通道ID
        /// </summary>
        public string sCameraKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType 定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 语音通道码
        /// </summary>
        public uint dwVoiceChan { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal StartTalkInfo FromStruct(CSDK_V20.START_TALK_INFO s_Info) {
            this.sDeviceKeyID = s_Info.sDeviceKeyID;
            this.sCameraKeyID = s_Info.sCameraKeyID;
            // The platform number goes through int before the enum cast, so by default a uint
            // above int.MaxValue turns into a negative enum value instead of failing.
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.dwVoiceChan = s_Info.dwVoiceChan;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.START_TALK_INFO ToStruct() {
            CSDK_V20.START_TALK_INFO s_Info = default(CSDK_V20.START_TALK_INFO);
            s_Info.sDeviceKeyID = this.sDeviceKeyID;
            s_Info.sCameraKeyID = this.sCameraKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            // The voice channel number is copied without range checking; both device and camera
            // IDs are passed as given, null included.
            s_Info.dwVoiceChan = this.dwVoiceChan;
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// 添加广播
    /// </summary>
    public class AddBroadcastInfo {
        /// <summary>
        /// 设备ID
        /// </summary>
        public string sDeviceKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 语音通道码
        /// </summary>
        public uint dwVoiceChan { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal AddBroadcastInfo FromStruct(CSDK_V20.ADD_BROADCAST_INFO s_Info) {
            this.sDeviceKeyID = s_Info.sDeviceKeyID;
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.dwVoiceChan = s_Info.dwVoiceChan;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.ADD_BROADCAST_INFO ToStruct() {
            CSDK_V20.ADD_BROADCAST_INFO s_Info = default(CSDK_V20.ADD_BROADCAST_INFO);
            s_Info.sDeviceKeyID = this.sDeviceKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            // Unlike StartTalkInfo, a broadcast request carries no camera ID, only the device and
            // its voice channel.
            s_Info.dwVoiceChan = this.dwVoiceChan;
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            // Marshal.SizeOf gives the unmanaged size of the struct type, so every broadcast
            // request gets the same dwSize.
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }

}
