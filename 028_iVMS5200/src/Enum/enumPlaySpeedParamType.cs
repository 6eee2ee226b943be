/*
 * Each magnitude matches the factor in its name; slow speeds are negative, and 1 is normal.
 */
namespace iVMS5200.Enum
{
    public enum enumPlaySpeedParamType
    {
        Normal = 1,
        Slow_2x = -2,
        Slow_4x = -4,
        Slow_8x = -8,
        Fast_2x = 2,
        Fast_4x = 4,
        Fast_8x = 8,
    }
}
