using iVMS5200.Enum;

namespace iVMS5200.Delegate
{
    /// <summary>
    /// 消息回调函数V21版本
    /// </summary>
    /// <param name="dwPaltformType">平台类型，参见 PlatformType</param>
    /// <param name="iSubscribeType">回调消息订阅类型，参见 SubscribeType定义</param>
    /// <param name="pOutParam">消息结构指针（结构体详见不同结构体定义）</param>
    ///  <param name="dwBufLen">For iVMS5000</param>
    /// <param name="pUserData">用户数据</param>
    public delegate void MSGCallBack_V21(uint dwPaltformType, int iSubscribeType, nint pOutParam, uint dwBufLen, nint pUserData);
}
