namespace iVMS5200.Delegate
{
    /// <summary>
    /// 状态回调函数
    /// </summary>
    /// <param name="iUserHandle">e.g.1</param>
    /// <param name="iMsgType">e.g.1</param>
    /// <param name="pUserData">e.g.null</param>
    public delegate int fLoginCallBack(int iUserHandle, int iMsgType, nint pUserData);
}
