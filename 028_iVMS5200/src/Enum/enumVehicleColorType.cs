/*
 * Vehicle colours run color_all at -1, then named colours 0 to 12 with no gaps, then
 * unidentification at 255, leaving 13 to 254 unnamed.
 */
namespace iVMS5200.Enum
{
    public enum enumVehicleColorType
    {
        color_all = -1,//全部
        other = 0,// other
        white = 1,
        silver = 2,
        gray = 3,
        black = 4,
        red = 5,
        darkBlue = 6,
        blue = 7,
        yellow = 8,
        green = 9,
        brown = 10,
        pink = 11,
        purple = 12,
        unidentification = 255
    }
}
