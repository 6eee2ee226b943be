/*
 * Alarm subtype codes. The hex members are 10000, 20000 and 50001, the same numbers enumMinorType
 * uses for video loss, alarm input and server exception.
 */
namespace iVMS5200.Enum
{
    public enum enumANPRESALARMTYPE
    {
        ALARM_SUB_TYPE_PLATE_WHILELIST_DEVICE = 10110,
        ALARM_SUB_TYPE_PLATE_BLACLIST_DEVICE = 10111,
        ALARM_SUB_TYPE_PLATE_WHILELIST_PLATFORM = 10112,
        ALARM_SUB_TYPE_PLATE_BLACLIST_PLATFORM = 10113,
        ALARM_SUB_TYPE_VILOST = 0x2710,
        ALARM_SUB_TYPE_IPM = 9100,
        ALARM_SUB_TYPE_NMS_DEV_OFFLINE = 50101,
        ALARM_SUB_TYPE_IO = 0x4E20,
        ALARM_SUB_TYPE_NMS_SERVER_EXCEPTION = 0xC351
    }
}
