namespace iVMS5200.Enum
{
    /// <summary>
    /// PTZ框内变倍控制命令
    /// </summary>
    public enum enumPTZCommand
    {
        /// <summary>
        /// In this enum Start is 0 and Stop is 1.
        /// </summary>
        Start = 0,// 开始
        Stop = 1// 结束
    }
}
