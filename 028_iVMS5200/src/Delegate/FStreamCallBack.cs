namespace iVMS5200.Delegate
{
    /// <summary>
    /// 流数据回调函数
    /// </summary>
    /// <param name="iHandle"> 请求设置回调函数的句柄</param>
    /// <param name="iStreamType">流数据类型，参见类PlatformStreamType</param>
    /// <param name="pBuff">-请求过来的下载流数据,播放流数据或语音对讲数据</param>
    /// <param name="iSize"> 请求过来的数据个数,即下载、播放或语音对讲的返回的数据个数。</param>
    /// <param name="pUserData">用户数据</param>
    public delegate int fStreamCallback(int iHandle, int iStreamType, ref byte pBuff, int iSize, nint pUserData);
}
