/*
 * Barrier gate command; Close is 0 and therefore the default value.
 */
namespace iVMS5200.Enum
{
    public enum enumBarrierGateCtrlType
    {
        CloseBarrierGate = 0,
        OpenBarrierGate = 1
    }
}
