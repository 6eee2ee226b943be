namespace vmintrf
{
    /// <summary>
    /// Конфигурация драйвера для INLBDriver.LoadConfig. Хост старых драйверов передаёт только null,
    /// члены интерфейса (и его GUID в библиотеке типов) нигде не используются.
    /// </summary>
    public interface INLBConfiguration
    {
    }
}
