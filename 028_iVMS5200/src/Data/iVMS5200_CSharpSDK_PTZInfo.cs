/*
 * Maps PTZ movement, preset and cruise requests onto CSDK_V20 structs and back. Two struct types
 * are shared between classes. PTZ_CONTROL_INFO carries both direct movement (PTZControlInfo) and
 * cruise commands (SetPTZCruiseInfo), and its generic dwParam1 to dwParam4 slots mean different
 * things for each. PTZ_PRESRT_INFO carries both preset actions (PTZPresetControlInfo) and the
 * preset-list request (GetPTZPresetInfo). Every ToStruct fills a default struct, converts enums
 * with Convert.ToUInt32, substitutes a zeroed 256-byte byRes for null and sets dwSize last; every
 * FromStruct copies back and returns this.
 */
namespace iVMS5200.Data {
    using System;
    using System.Collections.Generic;
    using iVMS5200;

    /// <summary>
    /// PTZ控制信息
    /// </summary>
    public class PTZControlInfo {
        /// <summary>
        /// 通道ID
        /// </summary>
        public string sCameraKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// SDK_PTZ_CONTROL_CMD,
        /// </summary>
        public iVMS5200.Enum.enumPTZControlCommand dwPTZCommand { get; set; }
        /// <summary>
        /// 开始/停止，若为 PROXY_PTZ_MOVE_AUTO 则为 0/1， 若为 PROXY_PTZ_CONTROL_3D，SDK_PTZ_COMMAND_START/ SDK_PTZ_COMMAND_STOP：开始/停止
        /// </summary>
        public iVMS5200.Enum.enumPTZCommand dwStop { get; set; }
        /// <summary>
        /// 速度，SDK_PTZ_SPEED_MIN/SDK_PTZ_SPEED_DEFAULT/ SDK_PTZ_SPEED_MAX
        /// </summary>
        public uint dwSpeed { get; set; }
        /// <summary>
        /// 若为 PROXY_PTZ_CONTROL_3D，拉框的起始位置x
        /// </summary>
        public uint dwParam3 { get; set; }
        /// <summary>
        /// 若为 PROXY_PTZ_CONTROL_3D，拉框的起始位置y
        /// </summary>
        public uint dwParam4 { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal PTZControlInfo FromStruct(CSDK_V20.PTZ_CONTROL_INFO s_Info) {
            this.sCameraKeyID = s_Info.sCameraKeyID;
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.dwPTZCommand = (iVMS5200.Enum.enumPTZControlCommand)(int)s_Info.dwPTZCommand;
            // dwParam1 holds the start/stop value and dwParam2 the speed; the start/stop number is
            // cast through int into enumPTZCommand, and a number with no named member is kept as
            // is.
            this.dwStop = (iVMS5200.Enum.enumPTZCommand)(int)s_Info.dwParam1;
            this.dwSpeed = s_Info.dwParam2;
            // Per the property comments, dwParam3 and dwParam4 are the starting x and y of a drawn
            // box only for the 3D command; for other commands they are copied but carry no stated
            // meaning.
            this.dwParam3 = s_Info.dwParam3;
            this.dwParam4 = s_Info.dwParam4;
            this.byRes = s_Info.byRes;
            return this;
        }
        /// <summary>
        /// Builds the struct for an outbound movement command from a default value, so any field
        /// not assigned below starts as zero or null.
        /// </summary>
        internal CSDK_V20.PTZ_CONTROL_INFO ToStruct() {
            CSDK_V20.PTZ_CONTROL_INFO s_Info = default(CSDK_V20.PTZ_CONTROL_INFO);
            s_Info.sCameraKeyID = this.sCameraKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.dwPTZCommand = Convert.ToUInt32(this.dwPTZCommand);
            // Writing dwStop into dwParam1 and dwSpeed into dwParam2 must mirror FromStruct;
            // swapping either side would send the speed as the start/stop flag.
            s_Info.dwParam1 = Convert.ToUInt32(this.dwStop);
            s_Info.dwParam2 = this.dwSpeed;
            s_Info.dwParam3 = this.dwParam3;
            s_Info.dwParam4 = this.dwParam4;
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            // dwSize is taken after every field is set, though Marshal.SizeOf depends only on the
            // struct's layout, so its value is the same for each request.
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// PTZ预置点结构体
    /// </summary>
    public class PTZPresetControlInfo {
        /// <summary>
        /// 通道ID
        /// </summary>
        public string sCameraKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义 
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// PTZ命令,预置点操作类型
        /// </summary>
        public iVMS5200.Enum.enumPTZPresetCommand dwPTZCommand { get; set; }
        /// <summary>
        /// 预置点索引
        /// </summary>
        public uint dwPresetIndex { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal PTZPresetControlInfo FromStruct(CSDK_V20.PTZ_PRESRT_INFO s_Info) {
            this.sCameraKeyID = s_Info.sCameraKeyID;
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            // The command number is cast through int into enumPTZPresetCommand without checking
            // that it names a member; the preset index is copied straight from the struct.
            this.dwPTZCommand = (iVMS5200.Enum.enumPTZPresetCommand)(int)s_Info.dwPTZCommand;
            this.dwPresetIndex = s_Info.dwPresetIndex;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.PTZ_PRESRT_INFO ToStruct() {
            CSDK_V20.PTZ_PRESRT_INFO s_Info = default(CSDK_V20.PTZ_PRESRT_INFO);
            s_Info.sCameraKeyID = this.sCameraKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.dwPTZCommand = Convert.ToUInt32(this.dwPTZCommand);
            // Convert.ToUInt32 on a uint returns the same number, so the preset index passes
            // through unchanged.
            s_Info.dwPresetIndex = Convert.ToUInt32(this.dwPresetIndex);
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// 获取预置点列表信息
    /// </summary>
    public class GetPTZPresetInfo {
        /// <summary>
        /// 通道ID
        /// </summary>
        public string sCameraKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考 EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 预置点列表
        /// </summary>
        public List<PTZPresetInfo> objPrestInfoList { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        /// <summary>
        /// Shares PTZ_PRESRT_INFO with PTZPresetControlInfo but reads back only camera, platform
        /// and reserved bytes; the command and preset index in the struct are not kept on this
        /// object.
        /// </summary>
        internal GetPTZPresetInfo FromStruct(CSDK_V20.PTZ_PRESRT_INFO s_Info) {
            this.sCameraKeyID = s_Info.sCameraKeyID;
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.PTZ_PRESRT_INFO ToStruct() {
            CSDK_V20.PTZ_PRESRT_INFO s_Info = default(CSDK_V20.PTZ_PRESRT_INFO);
            s_Info.sCameraKeyID = this.sCameraKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            // The command is fixed to PROXY_GET_PRESET and the index to 0 whatever the caller set,
            // which is what makes this class a preset-list request rather than a preset action.
            s_Info.dwPTZCommand = Convert.ToUInt32(iVMS5200.Enum.enumPTZPresetCommand.PROXY_GET_PRESET);
            s_Info.dwPresetIndex = 0;
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// PTZ巡航
    /// </summary>
    public class SetPTZCruiseInfo {
        /// <summary>
        /// 通道ID
        /// </summary>
        public string sCameraKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 操作命令
        /// </summary>
        public iVMS5200.Enum.enumPTZCruiseCommand dwCommand { get; set; }
        /// <summary>
        /// 巡航编号
        /// </summary>
        public uint dwCruiseNO { get; set; }
        /// <summary>
        /// 点对点巡航用的的预置点
        /// </summary>
        public uint dwCruisePoint { get; set; }
        /// <summary>
        /// 各命令对应的输入参数
        /// </summary>
        public uint dwInput { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        /// <summary>
        /// Reads a PTZ_CONTROL_INFO with the cruise meaning of its slots: dwParam1 is the cruise
        /// number, dwParam2 the preset point and dwParam3 the command input; dwParam4 is ignored.
        /// </summary>
        internal SetPTZCruiseInfo FromStruct(CSDK_V20.PTZ_CONTROL_INFO s_Info) {
            this.sCameraKeyID = s_Info.sCameraKeyID;
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.dwCommand = (iVMS5200.Enum.enumPTZCruiseCommand)(int)s_Info.dwPTZCommand;
            this.dwCruiseNO = s_Info.dwParam1;
            this.dwCruisePoint = s_Info.dwParam2;
            this.dwInput = s_Info.dwParam3;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.PTZ_CONTROL_INFO ToStruct() {
            CSDK_V20.PTZ_CONTROL_INFO s_Info = default(CSDK_V20.PTZ_CONTROL_INFO);
            s_Info.sCameraKeyID = this.sCameraKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            s_Info.dwPTZCommand = Convert.ToUInt32(this.dwCommand);
            // The slot order must match FromStruct; for example dwCruiseNO 2, dwCruisePoint 5 and
            // dwInput 10 go into dwParam1, dwParam2 and dwParam3 as 2, 5 and 10.
            s_Info.dwParam1 = this.dwCruiseNO;
            s_Info.dwParam2 = this.dwCruisePoint;
            s_Info.dwParam3 = this.dwInput;
            // dwParam4 has no cruise field and is written as 0, the same value the default struct
            // already holds.
            s_Info.dwParam4 = 0;
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
    /// <summary>
    /// 获取PTZ巡航
    /// </summary>
    public class GetPtzCruiseInfo {
        /// <summary>
        /// 通道ID
        /// </summary>
        public string sCameraKeyID { get; set; }
        /// <summary>
        /// 平台类型，取值参考EnumPlatformType定义
        /// </summary>
        public iVMS5200.Enum.enumPlatformType dwPlatformType { get; set; }
        /// <summary>
        /// 巡航轨迹编号
        /// </summary>
        public uint dwCruiseNO { get; set; }
        /// <summary>
        /// 点对点巡航信息
        /// </summary>
        public List<CruisePoint> cruisePointList { get; set; }
        /// <summary>
        /// 预留
        /// </summary>
        public byte[] byRes = new byte[256];

        internal GetPtzCruiseInfo FromStruct(CSDK_V20.GET_PTZ_CRUISE_INFO s_Info) {
            this.sCameraKeyID = s_Info.sCameraKeyID;
            this.dwPlatformType = (iVMS5200.Enum.enumPlatformType)(int)s_Info.dwPlatformType;
            this.dwCruiseNO = s_Info.dwCruiseNO;
            this.byRes = s_Info.byRes;
            return this;
        }
        internal CSDK_V20.GET_PTZ_CRUISE_INFO ToStruct() {
            CSDK_V20.GET_PTZ_CRUISE_INFO s_Info = default(CSDK_V20.GET_PTZ_CRUISE_INFO);
            s_Info.sCameraKeyID = this.sCameraKeyID;
            s_Info.dwPlatformType = Convert.ToUInt32(this.dwPlatformType);
            // The cruise number selects which track is requested; it is copied unchanged with no
            // range check.
            s_Info.dwCruiseNO = this.dwCruiseNO;
            s_Info.byRes = this.byRes == null ? new byte[256] : this.byRes;
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
}
