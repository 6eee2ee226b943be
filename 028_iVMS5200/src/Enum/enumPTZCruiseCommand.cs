/*
 * Cruise sequence codes; none collides with enumPTZControlCommand or preset values.
 */
namespace iVMS5200.Enum
{
    public enum enumPTZCruiseCommand
    {
        FILL_PRE_SEQ = 30,
        SET_SEQ_DWELL = 31,
        SET_SEQ_SPEED = 32,
        CLE_PRE_SEQ = 33,
        RUN_SEQ = 37,
        STOP_SEQ = 38,
        PROXY_GET_CRUISEROUTE = 104
    }
}
