/*
 * Holds three small enumerations; RelayDeviceType starts at 1, so its default value 0 names no
 * member.
 */
namespace SELRABEX
{
    public enum PSSplitPriority
    {
        Left,
        Right
    }

    public enum ParamType
    {
        Theme,
        Language
    }
    public enum RelayDeviceType {
        RODOS=1,
        NetPing=2
    }
}
