/*
 * Carries a manual recording request between callers and the CSDK_V20.START_MANUAL_RECORD_INFO
 * struct. ToStruct builds the struct for outbound calls, and FromStruct fills this object back
 * from one and returns it, so a caller can write new StartManualRecordInfo().FromStruct(s).
 */
namespace iVMS5200.Data {
    using System;
    using iVMS5200;

    /// <summary>
    /// 手动录像
    /// </summary>
    public class StartManualRecordInfo {
        /// <summary>
        /// 通道ID
        /// </summary>
        public string sCameraKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 录像存储类型，参考EnumRecordStorageType定义
        /// </summary>
        public iVMS5200.Enum.enumRecordStorageType dwStoreType { get; set; }
        /// <summary>
        /// 录像时长，当 dwStoreType为 PROXY_STORE_PU_URL时有效
        /// </summary>
        public uint dwSeconds { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal StartManualRecordInfo FromStruct(CSDK_V20.START_MANUAL_RECORD_INFO s_Info) {
            this.sCameraKeyID = s_Info.sCameraKeyID;
            // The uint from the struct goes through int before the enum cast, so by default a
            // value above int.MaxValue wraps to a negative enum value rather than failing.
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.dwStoreType = (iVMS5200.Enum.enumRecordStorageType)(int)s_Info.dwStoreType;
            this.dwSeconds = s_Info.dwSeconds;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.START_MANUAL_RECORD_INFO ToStruct() {
            CSDK_V20.START_MANUAL_RECORD_INFO s_Info = default(CSDK_V20.START_MANUAL_RECORD_INFO);
            s_Info.sCameraKeyID = this.sCameraKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.dwStoreType = Convert.ToUInt32(this.dwStoreType);
            s_Info.dwSeconds = this.dwSeconds;
            // A null byRes is replaced with a zeroed 256-byte array, so the struct gets a reserved
            // block even when the caller cleared it.
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
}
