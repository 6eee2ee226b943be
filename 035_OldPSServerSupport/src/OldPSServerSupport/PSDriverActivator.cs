using System;

using SELRABEX;

using PSBase;

namespace OldPSServerSupport
{
    /// <summary>
    /// Создаёт драйвер старого сервера по имени из настройки Driver: ProgID COM-сервера драйвера
    /// или имя типа .NET с именем сборки ("Тип, Сборка").
    /// </summary>
    public static class PSDriverActivator
    {
        public static IPSDriver GetDriver(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            Type type = Type.GetType(name, false) ?? Type.GetTypeFromProgID(name);
            if (type == null) throw new PSException(string.Format("Драйвер {0} не найден.", name));

            return (IPSDriver)Activator.CreateInstance(type);
        }
    }
}
