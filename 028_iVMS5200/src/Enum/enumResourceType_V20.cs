/*
 * IO splits into 4 and 5 here, so User moves from 5 to 6.
 */
namespace iVMS5200.Enum
{
    /// <summary>
    /// V20资源类型
    /// </summary>
    public enum enumResourceType_V20
    {
        Area = 1,
        Device = 2,
        Camera = 3,
        IO_In = 4,
        IO_Out = 5,
        User = 6
    }
}
