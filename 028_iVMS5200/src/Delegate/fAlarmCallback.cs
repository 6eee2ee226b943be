namespace iVMS5200.Delegate
{
    /// <summary>
    /// 报警消息处理函数
    /// </summary>
    /// <param name="csResourceKeyID">报警源ID</param>
    /// <param name="iAlarmtype">报警类型</param>
    /// <param name="alarmResourceType">报警源类型</param>
    /// <param name="csAlarmDetail">报警详细信息</param>
    /// <param name="iAlarmLevel">报警等级</param>
    /// <param name="csHappendTime">报警发生时间</param>
    /// <param name="csEndTime">报警结束时间</param>
    /// <param name="iAction">报警动作：1开始，2结束</param>
    /// <param name="pUserData">用户数据</param>
    public delegate void fAlarmCallback(
        string csResourceKeyID,
        int iAlarmtype,
        int alarmResourceType,
        string csAlarmDetail,
        int iAlarmLevel,
        string csHappendTime,
        string csEndTime,
        int iAction,
        nint pUserData);
}
