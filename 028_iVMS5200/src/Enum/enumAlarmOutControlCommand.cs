/*
 * Alarm output switch command; Close is 0, the enum's default value.
 */
namespace iVMS5200.Enum
{
    public enum enumAlarmOutControlCommand
    {
        Open = 1,
        Close = 0
    }
}
