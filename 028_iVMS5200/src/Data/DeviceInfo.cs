/*
 * Gathers a device's registration, channel, talk and alarm I/O counts, together with its
 * identifying strings, into DeviceInfo. The data comes from either the CSDK or the CSDK_V20
 * PLAT_DEVICEINFO struct. Each FromStruct writes every property on this instance and returns it,
 * so reusing an instance replaces all earlier values. Both overloads copy the same sixteen fields
 * and differ only in how dwPlatformType is derived.
 */
using System;

namespace iVMS5200.Data
{
    /// <summary>
    /// 设备信息。此结构用于描述设备的编码通道信息和报警输入/输出等相关信息。
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>注册方式：0－IP注册，1－域名注册</summary>
        public int iRegType { get; set; }

        /// <summary>设备ID（参考EN_ResType），由业务系统管理</summary>
        public int iDeviceID { get; set; }

        /// <summary>语音对讲通道个数</summary>
        public int iDeviceTalk { get; set; }

        /// <summary>语音对讲起始编号</summary>
        public int iDeviceDigitalTalkStartNO { get; set; }

        /// <summary>模拟通道个数</summary>
        public int iDeviceAnalogChan { get; set; }

        /// <summary>数字通道个数</summary>
        public int iDeviceDigitalChan { get; set; }

        /// <summary>数字通道起始号</summary>
        public int iDeviceDigitalStartChanNO { get; set; }

        /// <summary>设备端口号</summary>
        public int iDevicePort { get; set; }

        /// <summary>报警输入个数</summary>
        public int iDeviceAlarmIn { get; set; }

        /// <summary>报警输出个数</summary>
        public int iDeviceAlarmOut { get; set; }

        /// <summary>设备厂商</summary>
        public int iCompanyType { get; set; }

        /// <summary>设备Key ID</summary>
        public string szDeviceKeyID { get; set; }

        /// <summary>设备名称</summary>
        public string szDeviceName { get; set; }

        /// <summary>设备IP地址</summary>
        public string szIPAddress { get; set; }

        /// <summary>序列号</summary>
        public string szDeviceSeriNO { get; set; }

        /// <summary>设备编码</summary>
        public string szIndexCode { get; set; }

        /// <summary>设备类型</summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// Counts and start numbers are copied exactly as the SDK gives them. Nothing checks how a
        /// start number relates to its count, so a digital start number of 33 with 8 digital
        /// channels is reported just like that.
        /// </summary>
        internal DeviceInfo FromStruct(CSDK.PLAT_DEVICEINFO s_Info)
        {
            this.iRegType = s_Info.iRegType;
            this.iDeviceID = s_Info.iDeviceID;
            this.iDeviceTalk = s_Info.iDeviceTalk;
            this.iDeviceDigitalTalkStartNO = s_Info.iDeviceDigitalTalkStartNO;
            this.iDeviceAnalogChan = s_Info.iDeviceAnalogChan;
            this.iDeviceDigitalChan = s_Info.iDeviceDigitalChan;
            this.iDeviceDigitalStartChanNO = s_Info.iDeviceDigitalStartChanNO;
            this.iDevicePort = s_Info.iDevicePort;
            this.iDeviceAlarmIn = s_Info.iDeviceAlarmIn;
            this.iDeviceAlarmOut = s_Info.iDeviceAlarmOut;
            this.szDeviceKeyID = s_Info.szDeviceKeyID;
            this.szDeviceName = s_Info.szDeviceName;
            this.szIPAddress = s_Info.szIPAddress;
            this.szDeviceSeriNO = s_Info.szDeviceSeriNO;
            this.szIndexCode = s_Info.szIndexCode;
            // iCompanyType is copied last but does not depend on the other fields; the order of
            // these assignments has no meaning.
            this.iCompanyType = s_Info.iCompanyType;
            // CSDK device records have no platform field, so every V10 device is tagged VSM
            // whatever its real type.
            this.dwPlatformType = Enum.enumPlatformType.VSM;
            return this;
        }
        internal DeviceInfo FromStruct(CSDK_V20.PLAT_DEVICEINFO s_Info)
        {
            this.iRegType = s_Info.iRegType;
            this.iDeviceID = s_Info.iDeviceID;
            this.iDeviceTalk = s_Info.iDeviceTalk;
            this.iDeviceDigitalTalkStartNO = s_Info.iDeviceDigitalTalkStartNO;
            this.iDeviceAnalogChan = s_Info.iDeviceAnalogChan;
            this.iDeviceDigitalChan = s_Info.iDeviceDigitalChan;
            this.iDeviceDigitalStartChanNO = s_Info.iDeviceDigitalStartChanNO;
            this.iDevicePort = s_Info.iDevicePort;
            this.iDeviceAlarmIn = s_Info.iDeviceAlarmIn;
            this.iDeviceAlarmOut = s_Info.iDeviceAlarmOut;
            this.szDeviceKeyID = s_Info.szDeviceKeyID;
            this.szDeviceName = s_Info.szDeviceName;
            this.szIPAddress = s_Info.szIPAddress;
            this.szDeviceSeriNO = s_Info.szDeviceSeriNO;
            this.szIndexCode = s_Info.szIndexCode;
            this.iCompanyType = s_Info.iCompanyType;
            // V20 gives the type as a number, and the cast keeps any value, including ones with no
            // enumPlatformType member.
            this.dwPlatformType = (Enum.enumPlatformType)s_Info.dwPlatformType;
            return this;
        }
    }
}
