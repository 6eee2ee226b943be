/*
 * Platform configuration query kinds; only version info, value 1, exists.
 */
namespace iVMS5200.Enum
{
    public enum enumGetPlatformConfigType
    {
        GET_PLATFORM_VERSION_INFO = 1
    }
}
