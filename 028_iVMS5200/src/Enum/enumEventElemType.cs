/*
 * Event source kinds run from ELEM_NONE at -1 to ELEM_PARKING_LOT at 12 with no gaps, so only -1
 * through 12 map to named members.
 */
namespace iVMS5200.Enum
{
    // 事件来源标识类型，和事件类型
    public enum enumEventElemType
    {
        ELEM_NONE = -1,
        ELEM_CAMERA = 0,
        ELEM_IO_IN = 1,
        ELEM_IO_OUT = 2,
        ELEM_SERVER = 3,
        ELEM_POS = 4,
        ELEM_DEVICE = 5,
        ELEM_ACCESS = 6,
        ELEM_CUSTOM = 7,
        ELEM_CVR = 8,
        ELEM_DEVICE_EHOMEVEHICLE = 9,
        ELEM_DEVICE_EHOMEHANDLE = 10,
        ELEM_NVR = 11,
        ELEM_PARKING_LOT = 12
    }
}
