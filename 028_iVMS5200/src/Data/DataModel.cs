using iVMS5200.Enum;
using iVMS5200.StatusData;
using System;
using System.Runtime.InteropServices; //使用 Marshal 类
using System.Xml.Serialization;//添加xml序列化引用

namespace iVMS5200.Data
{
    /// <summary>
    /// 存储空间告警信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ES_ALARM_INFO
    {
        //结构体大小
        public UInt32 dwSize;
        //告警名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string sAlarmName;	//String(128)	
        ///报警源编码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sSourceIndexCode;	//String(64)	
		//报警源名称
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string sSourceName;	//String(128)	
		//报警源类型,0-iVMS平台,1-外域服务器,2-设备(IPC或NVR),3-摄像机,8-设备端口,9-RTDU，6-门禁控制器,15-停车场门口机/道闸,16-停车场LED屏
		public Int32 iSourceType;				//Integer	
        // 报警类型，结合平台资料
        public Int32 iAlarmType;	//Integer	
        //报警状态，目前需推送告警。告警产生时平台需推送两次消息，告警开始和告警恢复，
        ///当告警时长大于1分钟时，平台需再次推送告警，推送间隔为1分钟。/0-恢复,1-开始
        public Int32 iAlarmStatus;		//Integer	
        //报警发生时间,使用UTC时间
        public Int64 tHappenTime;	//Integer	
        //报警结束时间。使用UTC时间
        public Int64 tEndTime;		//Integer	
        //处理级别
        public Int32 iProcessLevel;		//Integer	
        ////车牌
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sPlateLicense;		//String(32)	车牌
        //保留字段空间
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.I1, SizeConst = 64)]
        public Byte[] byRes;
    }


    /// <summary>
    /// 车辆识别结果数据类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ES_LPR_INFO_RESULT
    {
        //结构体大小	
        public UInt32 dwSize;
        //摄像机编码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sCamereIndexCode;	//String(64)	
        //车牌	
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sPlateLicense;	//String(32)		
        //车辆类型	
        public Int32 iVehicleType;		//Integer	Vehicle type:0, Unknown; 1, Minvan; 2, SUV; 3, Small bus; 4, Large bus; 5, Sedan; 6, Cab; 7, Pickup; 8, Mini-truck; 9, Small truck; 10, Large truck; 11, Medium truck; 12, Van; 13, Hatch back; 14, Mini bus; 15, Minivan; 16, Big bus; 17, Medium bus
        //车辆颜色0：未知，1：白，2：灰，3：黄，4：粉，5：红，6：紫，7：绿，8：蓝，9：黑
        public Int32 iVehicleColorType;//Integer	
        //车辆标志 
        public Int32 iVehicleLogo;		//Integer	
        //车牌颜色0：未知，1：蓝，2：黄，3：白，4：黑
        public Int32 iPlateColorType;	//Integer	
        //车辆图片URL
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sVehicleImageUrl;//	String(256)
        //车辆图片保存结果0：失败，1：成功
        public Int32 iImageSaveResult;	//Integer	
        //抓拍时间,使用UTC时间	
        public Int64 tTriggerTime;			//Integer	Triggered time
        //保留字段空间
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.I1, SizeConst = 64)]
        public Byte[] byRes;
    }

    /// <summary>
    /// 车载GPS信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MES_GPS_INFO
    {
        //结构体大小(字节数)
        public UInt32 dwSize;
        //启平台编码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String sEhomeIndexCode;	//String(64)	
        //产品类型
        public Int32 iEhomeType;		//Integer	
        ///数据的时间点,使用UTC时间
        public Int64 tTime;			//Integer	Data time point
        //经度(结果要大于实际值的10^6(百万）倍)(E/W,+E-W)
        public Int64 lLongitude;		//Integer	
        //纬度(结果要大于实际值的10^6(百万）倍)(N/S,+N-S)
        public Int64 lLatitude;	//Integer	
        //方向(按顺时针，范围0-360,例如东北向为45度)
        public Int32 iDirection;//Integer	
        //速度(km/h)
        public Int32 iSpeed;	//Integer	
        //保留字段空间
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.I1, SizeConst = 64)]
        public Byte[] byRes;
    }
}
