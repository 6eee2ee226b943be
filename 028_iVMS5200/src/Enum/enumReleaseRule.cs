namespace iVMS5200.Enum
{
    public enum enumReleaseRule
    {
        /// <summary>
        /// -1 is a filter for all rules, and 0 to 2 are the values carried in iReleaseRule.
        /// </summary>
        releaseRule =-1,//全部
        NotAllowed = 0,// 否
        AutoAllowed = 1,// 自动允许通行
        ManualAllowed =2// 手动允许通行
    }
}
