namespace BolidLib
{
    // Тип записи в конфигурации Болид
    public enum BolidElementType
    {
        // Устройство
        Device = 0,
        // Шлейф/выход устройства
        Element = 1
        
    }
}
