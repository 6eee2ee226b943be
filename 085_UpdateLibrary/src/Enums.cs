using System;
using System.ComponentModel;

namespace UpdateLibrary
{
    /// <summary>
    /// общие перечисления, использующиеся в проектах решения
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// аргументы, используемые в приложении
        /// </summary>
        public enum UpdateArgs
        {
            /// <summary>
            /// продолжить обновление
            /// </summary>
            [Description ("StartUpdate")]
            StartUpdate = 0,
            /// <summary>
            /// ручное обновление
            /// </summary>
            [Description("ManualUpdate")]
            ManualUpdate = 1,
            /// <summary>
            /// установить обновление из папки Backup
            /// </summary>
            [Description("InstallUpdate")]
            InstallUpdate = 2,
            /// <summary>
            /// указать путь, куда установить обновление
            /// </summary>
            [Description("InstallPath")]
            InstallPath = 3,
            /// <summary>
            /// указывает путь до обновления
            /// </summary>
            [Description("UpdatePath")]
            UpdatePath = 4,
            /// <summary>
            /// указывает версию обновления
            /// </summary>
            [Description("Version")]
            UpdateVersion = 5,
        }
    }    
}
