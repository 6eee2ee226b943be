/*
 * Alarm source kinds; IO's 0x4e20 is 20000 and DEVICE's 0x11170 is 70000.
 */
namespace iVMS5200.Enum
{
    public enum enumAlarmSourceType
    {
        IO = 0x4e20,
        CAMERA = 60000,
        DEVICE = 0x11170
    }
}
