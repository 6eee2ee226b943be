/*
 * Resource kinds 1 to 5; the V20 variant splits IO into two.
 */
namespace iVMS5200.Enum
{
    public enum enumResourceType
    {
        Area = 1,
        Device = 2,
        Camera = 3,
        IO = 4,
        User = 5
    }
}
