/*
 * Chooses whether a log search covers alarm records or event records.
 */
namespace iVMS5200.Enum
{
    public enum AlarmLogSearchType
    {
        AlarmLog = 0,	//报警日志
        EventLog = 1	//事件日志
    }
}
