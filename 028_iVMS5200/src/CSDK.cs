using System;
using System.Linq;
using System.Runtime.InteropServices;

using iVMS5200.Delegate;

namespace iVMS5200
{
    /// <summary>
    /// P/Invoke declarations. Calls that take a user handle need the handle returned by
    /// iVMS_SDK_LoginCMS, and iVMS_SDK_Init must run before any other call.
    /// </summary>
    class CSDK
    {
        #region sdk函数

        //最大网元个数
        public const int MAX_CENTER = 128;
        //最大区域数
        public const int MAX_AREA = 1024;
        //资源名称长度（区域，设备，摄像机，端口等）
        public const int MAX_NAME_LEN = 128;
        //最大编码设备个数
        public const int MAX_DEVICE = 1024;
        //最大摄像机个数
        public const int MAX_CAMERA = 1024 * 3;
        //最大端口个数
        public const int MAX_IO = 2048;
        /* 资源ID长度 */
        //资源编码长度(区域，设备，摄像机，端口等)
        public const int MAX_KEYID_LEN = 64;
        //通用索引号长度
        public const int IO_INDEXCODE_LEN = 128;
        //巡航点数
        public const int MAX_CYCLE_NUM = 256;

        /// <summary>
        /// SDK初始化库，先进行动态库初始化工作
        /// </summary>
        /// <returns>SDK的上次错误</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_Init();

        /// <summary>
        /// SDK清除库，在进程退出时调用
        /// </summary>
        /// <returns>SDK的上次错误</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_Free();

        /// <summary>
        /// 登录cms
        /// </summary>
        /// <param name="csCMSAddress">服务器地址</param>
        /// <param name="csUserName">用户名</param>
        /// <param name="csPassword">用户口令</param>
        /// <param name="iCMSPort">端口</param>
        /// <param name="pUserData">回掉时传递用户数据</param>
        /// <param name="msgFun">事件回掉指针,登陆互斥回掉</param>
        /// <returns>-1=登录失败，sdk错误信息可以调用 获取错误码 获取. iVMS_SDK_GetLastError();>=0 = 返回的 用户连接句柄（用于后续操作）</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_LoginCMS(string csCMSAddress, string csUserName, string csPassword, int iCMSPort, IntPtr pUserData, fLoginCallBack msgFun);

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <param name="iUserhandle">登录时返回的用户连接句柄</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_LogoutCMS(int iUserhandle);

        /// <summary>
        /// 获取SDK上次错误码
        /// </summary>
        /// <returns>sdk的上次错误</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_GetLastError();

        /// <summary>
        /// 设置sdk的错误码（用于服务器平台调用）
        /// </summary>
        /// <param name="iError">传入要设置的值</param>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern void iVMS_SDK_SetLastError(int iError);

        /// <summary>
        /// 查询资源，调用前需要的内存按照指定的结构申请
        /// </summary>
        /// <param name="iResourceType">资源类型:1=区域,2=设备,3=摄像机,4=端口,5=门禁，6=LED,7=客户端用户,8=LED上墙</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="iResLen">资源网元节点数量/资源数量</param>
        /// <param name="pResourceList">资源列表指针,需要调用者根据资源网元节点和资源个数以及资源类型对应的结构体大小 来声明内存空间，以及定义上层接收的数据结构</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_QueryAllResource(int iResourceType, int iUserHandle, int iResLen, ref PLAT_AREALIST pResourceList);
        /// <summary>
        /// The same export declared per list type so the marshaller copies the matching header. The
        /// header's pointer must address a buffer sized to the count times the matching info
        /// struct.
        /// </summary>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_QueryAllResource(int iResourceType, int iUserHandle, int iResLen, ref PLAT_DEVICELIST pResourceList);
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_QueryAllResource(int iResourceType, int iUserHandle, int iResLen, ref PLAT_CAMERALIST pResourceList);
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_QueryAllResource(int iResourceType, int iUserHandle, int iResLen, ref PLAT_IOLIST pResourceList);
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_QueryAllResource(int iResourceType, int iUserHandle, int iResLen, ref PLAT_USERLIST pResourceList);

        /// <summary>
        /// 根据cameraid获取实况播放视频流地址
        /// </summary>
        /// <param name="csCameraKeyID">cameraid</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="iUrlLen">长度</param>
        /// <param name="pUrl">获取的url</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_QueryRealStreamURL(string csCameraKeyID, int iUserHandle, int iUrlLen, ref byte pUrl);

        /// <summary>
        /// 根据设备编码（首个参数），查询指定时间段内录像信息，使用过程中需要调用释放接口
        /// </summary>
        /// <param name="csCameraKeyID">cameraid</param>
        /// <param name="lStartTime">查询录像开始时间，精度到秒</param>
        /// <param name="lEndtime">查询录像结束时间，精度到秒</param>
        /// <param name="iQueryCondition">查询条件，需要设置此参数</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="pRecList">外部定义结构接收 结果集</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int iVMS_SDK_QueryRecordFile(string csCameraKeyID, Int64 lStartTime, Int64 lEndtime, int iQueryCondition, int iUserHandle, ref IntPtr pRecList);

        /// <summary>
        /// 根据设备编码（首个参数），查询指定时间段内录像信息，使用过程中需要调用释放接口(带查询Uuid)
        /// </summary>
        /// <param name="csCameraKeyID">cameraid</param>
        /// <param name="lStartTime">查询录像开始时间，精度到秒</param>
        /// <param name="lEndtime">查询录像结束时间，精度到秒</param>
        /// <param name="iQueryCondition">查询条件，需要设置此参数</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="pRecList">外部定义结构接收 结果集</param>
        /// <param name="csQueryuuid">查询唯一标识id</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int iVMS_SDK_QueryRecordFileEx(string csCameraKeyID, Int64 lStartTime, Int64 lEndtime, int iQueryCondition, int iUserHandle, ref IntPtr pRecList, string csQueryuuid);

        /// <summary>
        /// 实时或者回访播放
        /// </summary>
        /// <param name="URL">通过接口获取到的播放url，实时或者回放的url</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="fStreamFun">播放回调函数</param>
        /// <param name="pUserData">传递回调参数</param>
        /// <returns>错误码，小于0时表示失败，可以通过调用获取错误码。大于0 表示有效的句柄</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_PlayVideo(string URL, int iUserHandle, fStreamCallback fStreamFun, IntPtr pUserData);

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="iStreamHandle">play得到的句柄</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StopVideo(int iStreamHandle);

        /// <summary>
        /// 播放控制
        /// </summary>
        /// <param name="iStreamHandle">登录成功返回的userhandle</param>
        /// <param name="iCommand">参考设计文档数据结构和定义</param>
        /// <param name="iParam">根据不同指令传参</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_PlayControl(int iStreamHandle, int iCommand, float iParam);

        /// <summary>
        /// PTZ控制
        /// </summary>
        /// <param name="csCameraKeyID">cameraid</param>
        /// <param name="iPTZCommand">参考设计文档数据结构和定义</param>
        /// <param name="iParam1">云台速度(PTZ镜像参数)</param>
        /// <param name="iParam2">备用</param>
        /// <param name="iParam3">备用</param>
        /// <param name="iParam4">备用</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_PTZControl(string csCameraKeyID, int iPTZCommand, int iParam1, int iParam2, int iParam3, int iParam4, int iUserHandle);

        /// <summary>
        /// 云台预置点控制
        /// </summary>
        /// <param name="csCameraKeyID">cameraid</param>
        /// <param name="iPTZCommand">1=设定，2=转到，3=删除</param>
        /// <param name="iPresetIndex">1-112值，目前990快被占用</param>
        /// <param name="pPrestInfo">返回预置点列表</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_PTZPreset(string csCameraKeyID, int iPTZCommand, int iPresetIndex, ref PLAT_PTZPresetList pPrestInfo, int iUserHandle);
        /// <summary>
        /// This overload passes IntPtr.Zero or a caller buffer when the preset list is not needed,
        /// as for set, goto and delete.
        /// </summary>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_PTZPreset(string csCameraKeyID, int iPTZCommand, int iPresetIndex, IntPtr pPrestInfo, int iUserHandle);

        /// <summary>
        /// 获取PTZ巡航
        /// </summary>
        /// <param name="csCameraKeyID">cameraid</param>
        /// <param name="iCruiseNO">巡航路线，范围1到10，调用者需指明</param>
        /// <param name="pList">返回巡航线路点列表，调用者需要根据模块定义提前声明结构大小，定义好接收变量</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_GetPTZCruise(string csCameraKeyID, int iCruiseNO, ref CRUISE_POINT_LIST pList, int iUserHandle);

        /// <summary>
        /// 本地存储开启
        /// </summary>
        /// <param name="iStreamHandle">登录成功返回的userhandle</param>
        /// <param name="savefilepath">存储路径</param>
        /// <param name="ullMAXFileSize">最大存储容量</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StartLocalStore(int iStreamHandle, string savefilepath, UInt64 ullMAXFileSize);

        /// <summary>
        /// 停止本地存储
        /// </summary>
        /// <param name="iStreamHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StopLocalStore(int iStreamHandle);

        /// <summary>
        /// 获取回放进度
        /// </summary>
        /// <param name="iStreamHandle">登录成功返回的userhandle</param>
        /// <param name="pVal">0-100</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_GetPlaybackPercent(int iStreamHandle, ref int pVal);

        /// <summary>
        /// 开始下载录像
        /// </summary>
        /// <param name="csURL">下载录像url</param>
        /// <param name="csSaveFilePath">下载文件路径</param>
        /// <param name="lStartTime">开始时间</param>
        /// <param name="lEndtime">结束时间</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="lMAXFileSize">预留参数</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StartDownLoad(string csURL, string csSaveFilePath, int lStartTime, int lEndtime, int iUserHandle, UInt64 lMAXFileSize);

        /// <summary>
        /// 停止下载录像
        /// </summary>
        /// <param name="iStreamHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StopDownLoad(int iStreamHandle);

        /// <summary>
        /// 获取下载进度
        /// </summary>
        /// <param name="iStreamHandle">登录成功返回的userhandle</param>
        /// <param name="pVal">进度 0-100</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_GetDownLoadFilePercent(int iStreamHandle, ref int pVal);

        /// <summary>
        /// 开启对讲
        /// </summary>
        /// <param name="csDeviceKeyID">设备编码</param>
        /// <param name="iVoiceChan">语音通道</param>
        /// <param name="csCameraKeyID">摄像机编码</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StartTalk(string csDeviceKeyID, int iVoiceChan, string csCameraKeyID, int iUserHandle);

        /// <summary>
        /// 结束对讲
        /// </summary>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="iTalkHandle">对讲句柄</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StopTalk(int iUserHandle, int iTalkHandle);

        /// <summary>
        /// 发送对讲数据
        /// </summary>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="iTalkHandle">对端句柄</param>
        /// <param name="pVoiceData">语音数据指针</param>
        /// <param name="iDataLen">数据长度</param>
        /// <returns></returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_SendTalkData(int iUserHandle, int iTalkHandle, IntPtr pVoiceData, int iDataLen);

        /// <summary>
        /// 订阅报警
        /// </summary>
        /// <param name="fAlarmFun">报警回调函数</param>
        /// <param name="pUserData">回调函数传入自定义数据</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_SubscribeAlarm(fAlarmCallback fAlarmFun, IntPtr pUserData, int iUserHandle);

        /// <summary>
        /// 取消订阅报警
        /// </summary>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_UnSubscribeAlarm(int iUserHandle);

        /// <summary>
        /// 布防
        /// </summary>
        /// <param name="csAlarmOutKeyID">报警输出编码</param>
        /// <param name="iCommand">参考设计文档数据结构和定义</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_AlarmOutControl(string csAlarmOutKeyID, int iCommand, int iUserHandle);

        /// <summary>
        /// 获取报警输出状态
        /// </summary>
        /// <param name="csAlarmOutKeyID">报警输出端口编码</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="pIoStatus">报警布防状态：0=撤防，1=布防</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_GetAlarmOutStatus(string csAlarmOutKeyID, int iUserHandle, ref int pIoStatus);

        /// <summary>
        /// 广播开始
        /// </summary>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StartBroadcast(int iUserHandle);

        /// <summary>
        /// 往广播会话添加设备
        /// </summary>
        /// <param name="csDeviceKeyID">设备编码</param>
        /// <param name="iVoiceChan">音频通道</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_AddDevicetoBroadcast(string csDeviceKeyID, int iVoiceChan, int iUserHandle);

        /// <summary>
        /// 将设备从广播会话中删除
        /// </summary>
        /// <param name="iHandle">iVMS_SDK_AddDevicetoBroadcast返回句柄</param>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_DelDevicefromBroadcast(int iHandle, int iUserHandle);

        /// <summary>
        /// 释放广播会话
        /// </summary>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StopBroadcast(int iUserHandle);

        /// <summary>
        /// 开启手动录像
        /// </summary>
        /// <param name="iUserHandle">登录成功返回的userhandle</param>
        /// <param name="csCameraKeyID">cameraid</param>
        /// <param name="storeType">预留参数,传0就可以</param>
        /// <param name="iSeconds">录像时间，单位（秒）</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StartManualRecord(int iUserHandle, string csCameraKeyID, int storeType, int iSeconds);

        /// <summary>
        ///注册一个GPS数据的回调函数（Call back registration）
        /// </summary>
        /// <param name="iUserHandle">iVMS_SDK_LoginCMS返回的句柄</param>
        /// <param name="fGPSFun">获取数据的回调函数（自定义的编码和服务器之间接受数据的回调函数）</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_SetGPSCallBack(int iUserHandle, fGPSCallBack fGPSFun);
        /// <summary>
        /// 为从返回的数据中解析接入设备车辆信息、车辆位置、车辆状态、车辆历史报警业务（Parse the data returned from IPD to the device information, vehicle position, vehicle status and vehicle historical alarm）
        /// </summary>
        /// <param name="iUserHandle">iVMS_SDK_LoginCMS返回的句柄</param>
        /// <param name="count">要获取gps数据的设备个数</param>
        /// <param name="ppcIndexCodes">要获取gps数据的设备编码</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StartGetGPSInfo(int iUserHandle, int count, string[] ppcIndexCodes);
        /// <summary>
        /// 停止获取设备GPS业务。开始停止设备的GPS（）
        /// </summary>
        /// <param name="iUserHandle">iVMS_SDK_LoginCMS返回的句柄</param>
        /// <param name="count">要获取gps数据的设备个数</param>
        /// <param name="ppcIndexCodes">要获取gps数据的设备编码</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_StopGetGPSInfo(int iUserHandle, int count, string[] ppcIndexCodes);

        /// <summary>
        /// 获取停车场信息列表
        /// THIS_API int STDMETHODCALLTYPE iVMS_SKD_GetParkInfo(int iUserHandle, char *pBuf, int iLength);
        /// </summary>
        /// <param name="iUserHandle">登录句柄</param>
        /// <param name="pBuf">停车场列表</param>
        /// <param name="iLength">pBuf的长度</param>
        /// <returns>SDK错误码</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SKD_GetParkInfo(int iUserHandle, ref byte pBuf, int iLength);

        /// <summary>
        /// 注册道闸通知
        /// </summary>
        /// <param name="iUserHandle">iVMS_SDK_LoginCMS返回的句柄</param>
        /// <param name="szParkLotID">停车场编码,通过向接口iVMS_SKD_GetParkInfo传入用户句柄获取</param>
        /// <param name="szGateWayID">入口编码/出口编码，通音向接口iVMS_SKD_GetParkInfo传入用户句柄获取</param>
        /// <param name="szPassageID">通道编码，通过向接口iVMS_SKD_GetParkInfo传入用户句柄获取</param>
        /// <param name="iIoChannel">端口channel</param>
        /// <param name="szCameraIp">摄像机IP，通过向接口iVMS_SDK_QueryAllResource 传入用户句柄，查询前端设备获取</param>
        /// <param name="usCameraPort">摄像机端口，通过向接口iVMS_SDK_QueryAllResource传入用户句柄，查询前端设备获取</param>
        /// <param name="szUserName">终端系统接收指令，ivms回调的通知消息中，会携带该字段</param>
        /// <param name="szPwd">接听注册回来的推送信息，使用该字段校验携带的字段和注册时的用户名、密码是否一致</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_RegStrobe(int iUserHandle, string szParkLotID, string szGateWayID, string szPassageID, int iIoChannel, string szCameraIp, UInt16 usCameraPort, string szUserName, string szPwd);
        /// <summary>
        /// 设置道闸状态
        /// </summary>
        /// <param name="iUserHandle">iVMS_SDK_LoginCMS返回的句柄</param>
        /// <param name="szParkLotID">停车场编码,通过向接口iVMS_SKD_GetParkInfo传入用户句柄获取</param>
        /// <param name="szGateWayID">入口编码/出口编码，通音向接口iVMS_SKD_GetParkInfo传入用户句柄获取</param>
        /// <param name="szPassageID">通道编码，通过向接口iVMS_SKD_GetParkInfo传入用户句柄获取</param>
        /// <param name="iSwitch">设置道闸信号；0--关闭，1--打开</param>
        /// <returns></returns>
		[DllImport(@"iVMS5200_SDK.dll")]
		public static extern int iVMS_SDK_SetStrobe(int iUserHandle, string szParkLotID, string szGateWayID, string szPassageID, int iSwitch);
        /// <summary>
        /// 当收到出入口结果通知时，进行此操作
        /// </summary>
        /// <param name="iUserHandle">登录句柄</param>
        /// <param name="szParkLotID">停车场编号</param>
        /// <param name="szGateWayID">出入口编号</param>
        /// <param name="szPassageID">通道编号</param>
        /// <param name="isEnterCar">是否入口；0--入口；1--出口</param>
        /// <param name="pcCaptureURLBuf">抓拍URL返回</param>
        /// <param name="bufSize">缓存大小</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern int iVMS_SDK_GetLastCarCapture(int iUserHandle, string szParkLotID, string szGateWayID, string szPassageID, int isEnterCar, ref byte pcCaptureURLBuf, int bufSize);

        /// <summary>
        /// 下载截图信息
        /// </summary>
        /// <param name="iUserHandle">登录句柄</param>
        /// <param name="szFileName">本地保存地址</param>
        /// <param name="szURL">截图URL,由接口iVMS_SDK_GetLastCarCapture获取</param>
        /// <returns></returns>
		[DllImport(@"iVMS5200_SDK.dll")]
		public static extern int iVMS_SDK_DownLoadCarCapture(int iUserHandle, string szFileName, string szURL);

        /// <summary>
        /// 获取黑白名单
        /// </summary>
        /// <param name="iUserHandle">登录句柄</param>
        /// <param name="szParkLotID">停车场编号</param>
        /// <param name="pcCaptureURLBuf">抓拍的URL信息</param>
        /// <param name="iBufSize">缓存大小</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
		public static extern int iVMS_SDK_GetBlackWhiteList(int iUserHandle, string szParkLotID, ref byte pcCaptureURLBuf, int iBufSize);

        /// <summary>
        /// 查询停车场信息
        /// </summary>
        /// <param name="iUserHandle">登录句柄</param>
        /// <param name="szParkLotID">停车场编号</param>
        /// <param name="szPlateNumber">车牌信息</param>
        /// <param name="pcBuf">查询结果集</param>
        /// <param name="iSize">缓冲大小</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
		public static extern int iVMS_SDK_GetCarParkInfo(int iUserHandle, string szParkLotID, string szPlateNumber, ref byte pcBuf, int iSize);

        /// <summary>
        /// 获取车辆统计信息
        /// </summary>
        /// <param name="iUserHandle">登录句柄</param>
        /// <param name="szParkLotID">停车场编号</param>
        /// <param name="lBeginTime">开始时间</param>
        /// <param name="lEndTime">结束时间</param>
        /// <param name="isEnter">入口：1-入口，0-出口</param>
        /// <returns>0=成功，其他=失败</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
		public static extern int iVMS_SDK_GetVehicleStatistics(int iUserHandle, string szParkLotID, UInt64 lBeginTime, UInt64 lEndTime, int isEnter);
        /// <summary>
        /// 获取剩余车位数
        /// </summary>
        /// <param name="iUserHandle">登录句柄</param>
        /// <param name="szParkLotID">停车场编号</param>
        /// <returns>剩余车位数量</returns>
        [DllImport(@"iVMS5200_SDK.dll")]
		public static extern int iVMS_SDK_GetRemainParkCount(int iUserHandle, string szParkLotID);

        /// <summary>
        /// 释放SDK内部申请的数据
        /// </summary>
        /// <param name="ptr">指针</param>
        [DllImport(@"iVMS5200_SDK.dll")]
        public static extern void iVMS_SDK_FreeTemporaryData(IntPtr ptr);
        #endregion

        #region sdk数据结构

        #region 云台巡航数据结构

        //巡航点
        public struct CRUISE_POINT
        {
            /// <summary>
            /// Blittable fields of four bytes each, so CRUISE_POINT is 16 bytes even without an
            /// explicit layout.
            /// </summary>
            public Int32 iPresetNum;	//预置点号(1-256)	
            public Int32 iDwell;			//停留时间（单位：秒）
            public Int32 iSpeed;			//速度（1-40）
            public Int32 iReserve;			//备用
        };
        //巡航点列表
        [StructLayout(LayoutKind.Sequential)]
        public struct CRUISE_POINT_LIST
        {
            /// <summary>
            /// Fixed at 32 points (512 bytes); the native struct must match or the fields after it
            /// shift. A managed instance needs this array allocated with exactly 32 elements before
            /// the call.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.Struct, SizeConst = 32)]
            public CRUISE_POINT[] CruisePoint;
        };

        #endregion

        #region 数据结构----区域相关


        /// <summary>定义区域信息数据结构</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_AREAINFO
        {
            public int iAreaID;                     //区域ID
            public int iParentAreaID;               //父区域ID
            /// <summary>
            /// ByValTStr keeps at most SizeConst - 1 characters plus the terminator, so a 64-byte
            /// key holds 63 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szAreaKeyID;   //区域编码
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szName;       //区域名称
        }

        /// <summary>定义区域列表</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_AREALIST
        {
            /// <summary>
            /// Count of the entries at pAreaInfo. Read each one with Marshal.PtrToStructure at a
            /// stride of Marshal.SizeOf(typeof(PLAT_AREAINFO)).
            /// </summary>
            public int iSize;                       //长度
            public IntPtr pAreaInfo;                //区域信息
        }

        #endregion

        #region 数据结构----摄像机相关

        /// <summary>定义摄像机信息</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_CAMERAINFO
        {
            public int iCameraID;                   //摄像机ID
            public int iAreaID;                     //所属区域ID
            public int iDeviceID;                   //所属编码设备ID
            public int iCameraNO;                   //设备通道号
            public int iStreamType;                 //码流类型
            public int iChannelType;                //放像机类型
            public int iConnectionType;             //连接类型
            /// <summary>
            /// The order of these fields must follow the native layout exactly, or every later
            /// field reads the wrong bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szCameraKeyID;      //摄像机编码
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szCamerName;				    //摄像机名称
        }

        /// <summary>定义摄像机列表</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_CAMERALIST
        {
            /// <summary>
            /// Count of the entries at pCameraInfo. Each entry is seven ints plus 64 and 128
            /// characters, so 220 bytes.
            /// </summary>
            public int iSize;                           //长度
            public IntPtr pCameraInfo;                  //摄像机信息
        }

        #endregion

        #region 数据结构----设备相关
        /// <summary>定义设备信息</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_DEVICEINFO
        {
            public int iRegType;                      //接入类型
            public int iDeviceID;                     //设备ID
            public int iDeviceTalk;                   //设备语音对讲属性
            public int iDeviceDigitalTalkStartNO;     //设备对讲模拟头数量
            public int iDeviceAnalogChan;             //设备模拟头
            public int iDeviceDigitalChan;            //设备数字头
            /// <summary>
            /// The field order mirrors the native struct. Reordering or inserting a field corrupts
            /// every device after the first in the array.
            /// </summary>
            public int iDeviceDigitalStartChanNO;     //设备数字头起始（-1） 1 2  
            public int iDevicePort;                   //设备端口
            public int iDeviceAlarmIn;                //设备报警输入
            public int iDeviceAlarmOut;               //设备报警输出
            public int iCompanyType;                  //外域编码公司类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szDeviceKeyID;              //设备编码                           
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szDeviceName;               //设备名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szIPAddress;                //设备IP
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szDeviceSeriNO;                //设备序列号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szIndexCode;              //团体索引号
        }

        /// <summary>定义设备列表</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_DEVICELIST
        {
            /// <summary>
            /// Count of the entries at pDeviceInfo, each one of size
            /// Marshal.SizeOf(typeof(PLAT_DEVICEINFO)).
            /// </summary>
            public int iSize;                             //长度
            public IntPtr pDeviceInfo;               //数组头指针
        }
        #endregion

        #region 数据结构----端口相关

        /// <summary>定义端口信息数据结构</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_IOINFO
        {
            public int iIOID;                     //IO口ID
            public int iIONO;                     //io口通道号
            public int iType;                     //端口类型
            public int iDeviceID;                 //端口所在设备ID
            public int iAreaID;                   //端口所在区域ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szIOName;    //端口名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szIOKeyID;  //端口编码
        }

        /// <summary>定义IO口列表</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_IOLIST
        {
            /// <summary>
            /// Count of the entries at pIOInfo.
            /// </summary>
            public int iSize;               //长度
            public IntPtr pIOInfo;          //IO口信息
        }
        #endregion

        #region 数据结构----PTZ相关


        /// <summary>云台预置点信息,一共196Byte</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_PTZPreset
        {
            /// <summary>
            /// 4 + 64 + 128 = 196 bytes, which matches the size noted above.
            /// </summary>
            public int iPresetNo;           //预置点号，传入范围从1到112
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szCameraKeyID; //摄像机编码
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szPresetName; //预置点名称，字符串
        }

        /// <summary>预置点列表信息,一共50176Byte</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PLAT_PTZPresetList
        {
            /// <summary>
            /// 256 × 196 = 50176 bytes, which matches the size noted above. The array must hold
            /// exactly 256 entries when passed by ref.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.Struct, SizeConst = MAX_CYCLE_NUM)]
            public PLAT_PTZPreset[] stPresetInfo;
        }


        #endregion

        #region 数据结构----用户相关


        /// <summary>定义登录客户端用户信息，一共136Byte</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PLAT_USERINFO
        {
            /// <summary>
            /// 4 + 128 + 4 = 136 bytes, which matches the size noted above.
            /// </summary>
            public int iUserID;                   //用户ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szUserName; //用户名
            public int ptzPriority;               //ptz优先级
        }
        //记录用户记录信息
        [StructLayout(LayoutKind.Sequential)]
        public struct PLAT_USERLIST
        {
            /// <summary>
            /// Count of the entries at pUserInfo, 136 bytes each.
            /// </summary>
            public int iSize;                     //返回记录条数
            public IntPtr pUserInfo;                   //结果集
        }
        #endregion


        #endregion
    }
}
