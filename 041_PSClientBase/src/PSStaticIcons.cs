/*
 * Holds relative paths to icon image files as string constants for the alarm, not-active, active,
 * ticket and crash states.
 */
namespace PSClientBase
{
    public static class PSStaticIcons
    {
        public const string ICON_ALARM = "Icons/alarm.ico";
        public const string ICON_NOT_ACTIVE = "Icons/not_available.png";
        public const string ICON_ACTIVE = "Icons/Active1.ico";
        public const string ICON_TICKET = "Icons/repair.png";
        public const string ICON_CRASH = "Icons/error.ico";
    }
}
