/*
 * Stream choice; the main stream is 0 and so the default.
 */
namespace iVMS5200.Enum
{
    public enum enumStreamType
    {
        MAIM_STREAM = 0,
        SUB_STREAM = 1
    }
}
