/*
 * Subscription kinds 1 to 5 that a message callback's iSubscribeType names.
 */
namespace iVMS5200.Enum
{
    public enum enumSubscribeType
    {
        SUBSCRIBE_ES_ALARM = 1,
        SUBSCRIBE_GPS = 2,
        SUBSCRIBE_PES_ALARM = 3,
        SUBSCRIBE_VEHICLES = 4,
        SUBSCRIBE_LPR = 5
    }
}
