namespace iVMS5200.Delegate
{
    /// <summary>
    /// GPS消息回调函数
    /// </summary>
    /// <param name="strMsg">设置的消息内容</param>
    public delegate void fGPSRecvMsgCallBack(string strMsg);
}
