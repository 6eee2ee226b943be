namespace iVMS5200.Delegate
{
    /// <summary>
    /// 语音回调
    /// </summary>
    /// <param name="iDataType">语音类型</param>
    /// <param name="pData">音频数据流</param>
    /// <param name="iDataSize">流大小</param>
    /// <param name="pUser">用户数据</param>
    public delegate void fVoiceDataCallBack(
        int iDataType,
        nint pData,
        int iDataSize,
        nint pUser);
}
