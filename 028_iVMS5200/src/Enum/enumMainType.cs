namespace iVMS5200.Enum
{
    /// <summary>
    /// 日志主类型
    /// </summary>
    public enum enumMainType
    {
        /// <summary>
        /// These are spaced in steps of 1000, and each value is a log category passed as-is.
        /// </summary>
        OperationLog = 3000,//操作
        SystemLog = 4000,//系统
        AlarmLog = 5000//报警
    }
}
