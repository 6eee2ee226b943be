/*
 * Log minor types. Apart from alarm_lpr_all at -1, each value equals one of enumANPRESALARMTYPE's
 * subtype codes.
 */
namespace iVMS5200.Enum
{
    public enum enumMinorType
    {
        alarm_lpr_all = -1,
        alarm_lpr_whilelist_device = 10110,
        alarm_lpr_blaclist_device = 10111,
        alarm_lpr_whilelist_platform = 10112,
        alarm_lpr_blaclist_platform = 10113,
        alarm_lpr_video_losing = 10000,
        alarm_union = 9100,
        deviceoffline = 50101,
        alarminput = 20000,
        serverexception = 50001
    }
}
