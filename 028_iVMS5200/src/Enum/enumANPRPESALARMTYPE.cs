/*
 * Parking alarm types numbered 60101 to 60106 with no gaps, the codes the alarm result's
 * iAlarmType refers to.
 */
namespace iVMS5200.Enum
{
    //ANPR - ES 告警类型枚举类 - eps推送
    public enum enumANPRPESALARMTYPE
    {
        ALARM_TYPE_WHITELIST = 60101,
        ALARM_TYPE_BLACKLIST = 60102,
        ALARM_TYPE_ILLEAGLACCESS = 60103,
        ALARM_TYPE_SITECLEARING = 60104,
        ALARM_TYPE_STOPINGOVER = 60105,
        ALARM_TYPE_WHITELISTFAIL = 60106
    }
}
