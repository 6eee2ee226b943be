namespace BolidLib
{
    // Тип оборудования Болид
    public enum BolidDeviceType
    {
        // ПП с Modbus ID
        S2000PP,
        // Устройство питания
        PowerSupply
    }
}
