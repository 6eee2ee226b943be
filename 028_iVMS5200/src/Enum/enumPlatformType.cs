/*
 * Platform kinds; EXPRESS jumps to 50, so 6 to 49 are unnamed.
 */
namespace iVMS5200.Enum
{
    public enum enumPlatformType
    {
        IPM = 1,
        VSM = 2,
        MSM = 3,
        SPM = 4,
        ACM = 5,
        EXPRESS = 50
    }
}
