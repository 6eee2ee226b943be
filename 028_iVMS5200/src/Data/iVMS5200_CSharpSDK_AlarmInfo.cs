/*
 * Wraps three alarm requests as classes that convert to and from their CSDK_V20 structs: alarm
 * subscription, switching an alarm output, and reading an alarm output's status. Each ToStruct
 * starts from a default struct, copies the fields, turns enums into uint with Convert.ToUInt32,
 * swaps a null byRes for a zeroed 256-byte array and sets dwSize last from Marshal.SizeOf. Each
 * FromStruct copies struct fields back into the object and returns it for chaining.
 */
namespace iVMS5200.Data {
    using System;
    using iVMS5200;

    /// <summary>
    /// 订阅报警
    /// </summary>
    public class SubscribeAlarmInfo {
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 电子地图模块，除平台自身外，平台会上传所有设备的报警到客户端，这里是订阅的类型
        /// </summary>
        public string sAlarmType { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        /// <summary>
        /// Returns this so the call can follow a constructor; byRes takes the struct's array
        /// reference rather than a new array.
        /// </summary>
        internal SubscribeAlarmInfo FromStruct(CSDK_V20.SUBSCRIBE_ALARM_INFO s_Info) {
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.SUBSCRIBE_ALARM_INFO ToStruct() {
            CSDK_V20.SUBSCRIBE_ALARM_INFO s_Info = default(CSDK_V20.SUBSCRIBE_ALARM_INFO);
            // Convert.ToUInt32 throws OverflowException if the enum holds a negative value, so an
            // out-of-range platform type fails here instead of reaching the struct.
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// 对报警输出进行开/关的控制
    /// </summary>
    public class AlarmOutControlInfo {
        /// <summary>
        /// 报警输出ID
        /// </summary>
        public string sAlarmOutKeyID { get; set; }
        /// <summary>
        /// 平台类型。取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 报警输出控制命令取值参考AlarmOutControlCommand定义
        /// </summary>
        public iVMS5200.Enum.enumAlarmOutControlCommand dwCommand { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal AlarmOutControlInfo FromStruct(CSDK_V20.ALARM_OUT_CONTROL_INFO s_Info) {
            this.sAlarmOutKeyID = s_Info.sAlarmOutKeyID;
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            // The command number is cast through int into enumAlarmOutControlCommand; a number
            // with no named member still becomes an enum value, because C# enum casts are not
            // checked.
            this.dwCommand = (iVMS5200.Enum.enumAlarmOutControlCommand)(int)s_Info.dwCommand;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.ALARM_OUT_CONTROL_INFO ToStruct() {
            CSDK_V20.ALARM_OUT_CONTROL_INFO s_Info = default(CSDK_V20.ALARM_OUT_CONTROL_INFO);
            s_Info.sAlarmOutKeyID = this.sAlarmOutKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.dwCommand = Convert.ToUInt32(this.dwCommand);
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// 获取报警输出的状态
    /// </summary>
    public class GetAlarmOutStatusInfo {
        /// <summary>
        /// 报警输出ID
        /// </summary>
        public string sAlarmOutKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// IO状态0 低电平,1 高电平
        /// </summary>
        public uint dwIOStatus { get; set; } = 0;
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal GetAlarmOutStatusInfo FromStruct(CSDK_V20.GET_ALARM_OUT_STATUS_INFO s_Info) {
            this.sAlarmOutKeyID = s_Info.sAlarmOutKeyID;
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            // dwIOStatus is copied from the struct without checking that it is 0 or 1.
            this.dwIOStatus = s_Info.dwIOStatus;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.GET_ALARM_OUT_STATUS_INFO ToStruct() {
            CSDK_V20.GET_ALARM_OUT_STATUS_INFO s_Info = default(CSDK_V20.GET_ALARM_OUT_STATUS_INFO);
            s_Info.sAlarmOutKeyID = this.sAlarmOutKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.dwIOStatus = this.dwIOStatus;
            // A caller that sets byRes to null still gets a full 256-byte reserved block here; a
            // non-null array of another length is passed through unchanged.
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
}
