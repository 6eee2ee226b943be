/*
 * Channel kinds numbered implicitly from 0: Analog 0, Digital 1, Zero 2.
 */
namespace iVMS5200.Enum
{
    public enum enumChannelType
    {
        Analog,
        Digital,
        Zero
    }
}
