/*
 * Vehicle list categories; ALLVehicle at -1 sits outside the 0–3 range of the others.
 */
namespace iVMS5200.Enum
{
    public enum enumParkingType
    {
        ALLVehicle = -1,
        WhiteVehicle = 0,
        BlackVehicle = 1,
        UnknowVehicle = 2,
        ExceptionVehicle = 3
    }
}
