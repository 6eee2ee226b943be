using System;
using System.Reflection;

namespace VMInstallationUpdate
{
    /// <summary>
    /// Класс настроек приложения.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Получает приветствие и версию для приложения.
        /// </summary>
        /// <returns>Приветствие и версия.</returns>
        public static string GetProgrammNameAndVersionForWindowsTitle()
        {
            return string.Format("Обновление инсталляции «ВидеоМаркет», v. \"{0}\"", Assembly.GetExecutingAssembly().GetName().Version);
        }
    }
}
