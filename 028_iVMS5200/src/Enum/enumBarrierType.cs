/*
 * Kinds of equipment driving a barrier; 0 names no member.
 */
namespace iVMS5200.Enum
{
    public enum enumBarrierType
    {
        ControlTeminal = 1,
        TPE = 2,
        IPC = 3
    }
}
