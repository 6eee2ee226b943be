/*
 * Turns parking-lot data received as CSDK_V20 structs into a tree of classes, and builds the
 * struct for a barrier-gate registration request. ParkingLotInfo.FromStruct walks the gateway
 * array, and each GatewayInfo builds an entrance PassageInfo and an exit PassageInfo. Each
 * PassageInfo in turn builds barrier, screen and passage-arming objects. BarrierControllerInfo
 * goes one level further, to BarrierControllerConfigInfo and its open and close BarrierParam.
 * Every FromStruct allocates fresh child objects and returns this, so each level is built in one
 * chained call. Integer flags from the structs become true only when they equal 1.
 * RegBarrierGateInfo is the one class here with ToStruct and no FromStruct.
 */
namespace iVMS5200.Data {
    using System;
    using System.Collections.Generic;
    using iVMS5200;

    /// <summary>
    /// 获取车场信息
    /// </summary>
    public class ParkingLotInfo {
        /// <summary>
        /// 车场ID
        /// </summary>
        public string sParkingLotID { get; set; }
        /// <summary>
        /// 车场名称
        /// </summary>
        public string sParkingLotName { get; set; }
        /// <summary>
        /// UTC时间,精确到ms
        /// </summary>
        public long lCreateTime { get; set; }
        /// <summary>
        /// UTC时间,精确到ms
        /// </summary>
        public long lUpdateTime { get; set; }
        /// <summary>
        /// 总车位数
        /// </summary>
        public uint dwTotal { get; set; }
        /// <summary>
        /// 剩余车位数
        /// </summary>
        public int iRemaining { get; set; }
        /// <summary>
        /// 释放规则
        /// </summary>
        public iVMS5200.Enum.enumReleaseRule iReleaseRule { get; set; }
        /// <summary>
        /// 出入口列表
        /// </summary>
        public List<GatewayInfo> gateWayList { get; set; }
        /// <summary>
        /// 保留字段
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// Fills the whole parking-lot tree from one struct; gateWayList is replaced by a new list
        /// on each call, so calling it twice does not append to the old list.
        /// </summary>
        internal ParkingLotInfo FromStruct(CSDK_V20.PARKINGLOT_INFO s_Info) {
            this.sParkingLotID = s_Info.sParkingLotID;
            this.sParkingLotName = s_Info.sParkingLotName;
            this.lCreateTime = s_Info.lCreateTime;
            this.lUpdateTime = s_Info.lUpdateTime;
            this.dwTotal = s_Info.dwTotal;
            this.iRemaining = s_Info.iRemaining;
            // iReleaseRule is cast straight into enumReleaseRule; a number with no named member is
            // kept as that raw value.
            this.iReleaseRule = (iVMS5200.Enum.enumReleaseRule)s_Info.iReleaseRule;
            this.byRes = s_Info.byRes;
            this.gateWayList = new List<GatewayInfo>();
            // foreach needs stGatewayInfo to be non-null; the array is scanned in order, and each
            // entry before the stop is converted together with its nested passages.
            foreach (var item in s_Info.stGatewayInfo) {
                // The first entry whose gateway ID equals the empty string ends the scan, so later
                // entries are dropped even if filled. For example, IDs A, B, empty, C give a list
                // of A and B. A null ID does not equal the empty string, so that entry would still
                // be converted.
                if ("" == item.sGatewayID)
                    break;
                this.gateWayList.Add(new GatewayInfo().FromStruct(item));
            }
            return this;
        }
    }
    /// <summary>
    /// 无障碍通行配置
    /// </summary>
    public class Armed4Passages {
        /// <summary>
        /// true-启用，false-不启用
        /// </summary>
        public bool bArmedState { get; set; }
        /// <summary>
        /// 客户端会话标识
        /// </summary>
        public string sArmingClientSession { get; set; }
        /// <summary>
        /// 监控端
        /// 监控端人员
        /// </summary>
        public int iArmingPersonId { get; set; }
        /// <summary>
        /// byte[128], 保留字段
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// Copies the arming state, client session and person ID from the struct and returns this
        /// for use inside PassageInfo.FromStruct.
        /// </summary>
        internal Armed4Passages FromStruct(CSDK_V20.ARMED4PASSAGES_INFO s_Info) {
            // Only a stored value of exactly 1 gives true; 0, 2 or any other number gives false.
            this.bArmedState = s_Info.bArmedState == 1;
            this.sArmingClientSession = s_Info.sArmingClientSession;
            this.iArmingPersonId = s_Info.iArmingPersonId;
            this.byRes = s_Info.byRes;
            return this;
        }
    }
    /// <summary>
    /// 屏幕配置信息
    /// </summary>
    public class ScreenConfig {
        /// <summary>
        /// 指示牌的通讯方式 ，1.TCP/IP 2.串口
        /// </summary>
        public int iCommunicationMode { get; set; }
        /// <summary>
        /// 控制码
        /// </summary>
        public int iControlCode { get; set; }
        /// <summary>
        /// 空闲状态下，显示的默认信息
        /// </summary>
        public string sDefaultDisplayContent { get; set; }
        /// <summary>
        /// 用于显示自定义内容
        /// </summary>
        public string displayContent { get; set; }
        /// <summary>
        /// 字体颜色 1.红色 2.黄色 3.绿色 4.蓝色 5.白色 6.黑色
        /// </summary>
        public int iFontColor { get; set; }
        /// <summary>
        /// ip地址
        /// </summary>
        public string sIpAddress { get; set; }
        /// <summary>
        /// 播放速度 1-10 ，1表示最慢 10表示最快
        /// </summary>
        public int iPlaySpeed { get; set; }
        /// <summary>
        /// 显示器名称
        /// </summary>
        public string sScreenName { get; set; }
        /// <summary>
        /// 滚动方向 1.从左往右 2.从右往左 3.从上往下 4.从下往上 5.保持
        /// </summary>
        public int iScrollWay { get; set; }
        /// <summary>
        /// 指示牌端口
        /// </summary>
        public int iSerialNumber { get; set; }
        /// <summary>
        /// byte[128], 保留字段
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// Returns this so Screen.FromStruct can build its configuration in one expression.
        /// </summary>
        internal ScreenConfig FromStruct(CSDK_V20.SCREENCONFIG_INFO s_Info) {
            // All screen settings are copied as raw integers and strings; the ranges in the
            // property comments are not checked here: font colour 1 to 6, speed 1 to 10 and scroll
            // way 1 to 5.
            this.iCommunicationMode = s_Info.iCommunicationMode;
            this.iControlCode = s_Info.iControlCode;
            this.sDefaultDisplayContent = s_Info.sDefaultDisplayContent;
            this.displayContent = s_Info.displayContent;
            this.iFontColor = s_Info.iFontColor;
            this.sIpAddress = s_Info.sIpAddress;
            this.iPlaySpeed = s_Info.iPlaySpeed;
            this.sScreenName = s_Info.sScreenName;
            this.iScrollWay = s_Info.iScrollWay;
            this.iSerialNumber = s_Info.iSerialNumber;
            this.byRes = s_Info.byRes;
            return this;
        }
    }
    /// <summary>
    /// 显示屏配置
    /// </summary>
    public class Screen {
        /// <summary>
        /// true-启用，false-不启用
        /// </summary>
        public bool bEnableScreen { get; set; }
        /// <summary>
        /// 屏幕配置
        /// </summary>
        public ScreenConfig screenConfig { get; set; }

        internal Screen FromStruct(CSDK_V20.SCREEN_INFO s_Info) {
            // bEnableScreen becomes true only for 1; the screen configuration is converted
            // regardless of this flag, so a disabled screen still carries its settings.
            this.bEnableScreen = s_Info.bEnableScreen == 1;
            // A new ScreenConfig is built on each call rather than reused.
            this.screenConfig = new ScreenConfig().FromStruct(s_Info.screenConfig);
            return this;
        }
    }
    /// <summary>
    /// 道闸具体参数配置
    /// </summary>
    public class BarrierParam {
        /// <summary>
        /// 波特率
        /// </summary>
        public int iBaudRate { get; set; }
        /// <summary>
        /// 通道号
        /// </summary>
        public int iChannelNo { get; set; }
        /// <summary>
        /// IO口
        /// </summary>
        public int iIOID { get; set; }
        /// <summary>
        /// 继电器路数
        /// </summary>
        public int iRelayNumber { get; set; }
        /// <summary>
        /// 串口号
        /// </summary>
        public int iSerialNumber { get; set; }
        /// <summary>
        /// byte[128], 保留字段
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// Copies the baud rate, channel, serial, relay and IO settings as given; per the parent's
        /// property comment, which of them apply depends on the barrier type.
        /// </summary>
        internal BarrierParam FromStruct(CSDK_V20.BARRIERPARAM_INFO s_Info) {
            this.iBaudRate = s_Info.iBaudRate;
            this.iChannelNo = s_Info.iChannelNo;
            this.iIOID = s_Info.iIOID;
            this.iRelayNumber = s_Info.iRelayNumber;
            this.iSerialNumber = s_Info.iSerialNumber;
            this.byRes = s_Info.byRes;
            return this;
        }
    }
    /// <summary>
    /// 道闸配置信息
    /// </summary>
    public class BarrierControllerConfigInfo {
        /// <summary>
        /// 道闸名称
        /// </summary>
        public string sBarrierName { get; set; }
        /// <summary>
        /// 道闸类型决定道闸控制所需配置的参数
        /// </summary>
        public iVMS5200.Enum.enumBarrierType iBarrierType { get; set; }
        /// <summary>
        /// 道闸打开参数
        /// </summary>
        public BarrierParam barrierOpenParam { get; set; }
        /// <summary>
        /// 道闸关闭参数
        /// </summary>
        public BarrierParam barrierCloseParam { get; set; }

        /// <summary>
        /// Returns this after building fresh open and close parameter objects, so
        /// BarrierControllerInfo can set its configuration in one chained call.
        /// </summary>
        internal BarrierControllerConfigInfo FromStruct(CSDK_V20.BARRIERCONTROLLER_CONFIG_INFO s_Info) {
            this.sBarrierName = s_Info.sBarrierName;
            // The barrier type number is cast into enumBarrierType without checking, and both
            // parameter sets are converted whatever the type is.
            this.iBarrierType = (iVMS5200.Enum.enumBarrierType)s_Info.iBarrierType;
            this.barrierOpenParam = new BarrierParam().FromStruct(s_Info.barrierOpenParam);
            this.barrierCloseParam = new BarrierParam().FromStruct(s_Info.barrierCloseParam);
            return this;
        }
    }
    /// <summary>
    /// 道闸配置
    /// </summary>
    public class BarrierControllerInfo {
        /// <summary>
        /// true-启用，false-不启用
        /// </summary>
        public bool bEnableBarrierController { get; set; }
        /// <summary>
        /// 道闸配置
        /// </summary>
        public BarrierControllerConfigInfo barrierControllerConfig { get; set; }

        internal BarrierControllerInfo FromStruct(CSDK_V20.BARRIERCONTROLLER_INFO s_Info) {
            // Only 1 enables the barrier controller; its configuration is still converted when
            // disabled.
            this.bEnableBarrierController = s_Info.bEnableBarrierController == 1;
            this.barrierControllerConfig = new BarrierControllerConfigInfo().FromStruct(s_Info.barrierControllerConfig);
            return this;
        }
    }
    /// <summary>
    /// 车场通道信息
    /// </summary>
    public class PassageInfo {
        /// <summary>
        /// 通道标识
        /// </summary>
        public string sPassagesID { get; set; }
        /// <summary>
        /// 摄像机id
        /// </summary>
        public int iCameraID { get; set; }
        /// <summary>
        /// 设备id
        /// </summary>
        public int iDeviceID { get; set; }
        /// <summary>
        /// 道闸配置
        /// </summary>
        public BarrierControllerInfo barrierController { get; set; }
        /// <summary>
        /// 屏幕配置
        /// </summary>
        public Screen screen { get; set; }
        /// <summary>
        /// 无障碍通行配置
        /// </summary>
        public Armed4Passages armed4Passages { get; set; }
        /// <summary>
        /// 保证8字节对齐
        /// byte[16], 保留字段
        /// </summary>
        public byte[] byRes { get; set; }

        /// <summary>
        /// Builds the passage's barrier, screen and arming objects from the nested structs in that
        /// order; each is a new object, so the three are independent of any earlier PassageInfo.
        /// </summary>
        internal PassageInfo FromStruct(CSDK_V20.PASSAGES_INFO s_Info) {
            this.sPassagesID = s_Info.sPassagesID;
            this.iCameraID = s_Info.iCameraID;
            this.iDeviceID = s_Info.iDeviceID;
            this.barrierController = new BarrierControllerInfo().FromStruct(s_Info.barrierController);
            this.screen = new Screen().FromStruct(s_Info.screen);
            this.armed4Passages = new Armed4Passages().FromStruct(s_Info.armed4Passages);
            this.byRes = s_Info.byRes;
            return this;
        }
    }
    /// <summary>
    /// 出入口
    /// </summary>
    public class GatewayInfo {
        /// <summary>
        /// 出入口标识
        /// </summary>
        public string sGatewayID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string sGatewayName { get; set; }
        /// <summary>
        /// 车场标识
        /// </summary>
        public string sParkingLotID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long lCreateTime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public long lUpdateTime { get; set; }
        /// <summary>
        /// 入口配置
        /// </summary>
        public PassageInfo entrances { get; set; }
        /// <summary>
        /// 出口配置
        /// </summary>
        public PassageInfo exit { get; set; }
        /// <summary>
        /// 保证8字节对齐
        /// byte[16], 保留字段
        /// </summary>
        public byte[] byRes { get; set; }

        internal GatewayInfo FromStruct(CSDK_V20.GATEWAY_INFO s_Info) {
            this.sGatewayID = s_Info.sGatewayID;
            this.sGatewayName = s_Info.sGatewayName;
            this.sParkingLotID = s_Info.sParkingLotID;
            this.lCreateTime = s_Info.lCreateTime;
            this.lUpdateTime = s_Info.lUpdateTime;
            // Entrance and exit are converted from separate nested structs into two separate
            // PassageInfo objects, so editing one does not change the other.
            this.entrances = new PassageInfo().FromStruct(s_Info.entrances);
            this.exit = new PassageInfo().FromStruct(s_Info.exit);
            this.byRes = s_Info.byRes;
            return this;
        }
    }
    /// <summary>
    /// 通道注册请求
    /// </summary>
    public class RegBarrierGateInfo {
        /// <summary>
        /// 设备IP，以数值类型发送过来
        /// </summary>
        public string sDeviceIP { get; set; }
        /// <summary>
        /// 设备端口
        /// </summary>
        public uint dwDevicePort { get; set; }
        /// <summary>
        /// 设备用户名
        /// </summary>
        public string sDeviceUserName { get; set; }
        /// <summary>
        /// 设备密码
        /// </summary>
        public string sDevicePassword { get; set; }
        /// <summary>
        /// byte[64], 保留字段
        /// </summary>
        public byte[] byRes = new byte[64];

        /// <summary>
        /// Builds the registration struct from the device address, port and login strings, copied
        /// as given. The reserved block here is 64 bytes, not the 256 used by the request classes
        /// elsewhere, so a null byRes is replaced with a 64-byte zero array.
        /// </summary>
        internal CSDK_V20.PLAT_REG_BARRIERGATE_INFO ToStruct() {
            CSDK_V20.PLAT_REG_BARRIERGATE_INFO s_Info = default(CSDK_V20.PLAT_REG_BARRIERGATE_INFO);
            s_Info.sDeviceIP = this.sDeviceIP;
            s_Info.dwDevicePort = this.dwDevicePort;
            s_Info.sDeviceUserName = this.sDeviceUserName;
            s_Info.sDevicePassword = this.sDevicePassword;
            s_Info.byRes = this.byRes == null ? new byte[64] : this.byRes;
            // dwSize is the struct's unmanaged size from Marshal.SizeOf, computed after the other
            // fields though it depends only on the struct layout.
            s_Info.dwSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(s_Info));
            return s_Info;
        }
    }
}
