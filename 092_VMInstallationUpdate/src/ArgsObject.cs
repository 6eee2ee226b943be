/*
 * Turns command-line arguments into static flags and paths that the rest of the program reads
 * through ArgsObject's static properties. Parse compares every argument with the description
 * strings of the UpdateArgs enum values, sets the mode flags it meets, and remembers where the
 * path flags sit. After the scan it takes the argument after each path flag as that path and
 * checks that DirectoryInfo accepts it. SetIsAutoUpdate switches on the start-update flag after
 * parsing.
 */
using System;
using System.IO;

namespace VMInstallationUpdate
{
    internal class ArgsObject
    {
        /// <summary>
        /// Static, so the value set by any ArgsObject instance is seen by every reader.
        /// </summary>
        internal static bool IsStartUpdate { get; private set; }

        internal static bool IsManualUpdate { get; private set; }

        internal static bool IsInstallUpdate { get; private set; }

        internal static string InstallPath { get; private set; }

        internal static string UpdatePath { get; private set; }

        /// <summary>
        /// Unlike the other members this is a plain public-settable field, and Parse never clears
        /// it before the scan.
        /// </summary>
        internal static Version UpdateVersion;
        
        internal void Parse(string[] args)
        {
            // Any single argument, whatever its text, selects manual mode and skips the reset
            // below, so the other flags keep their earlier values.
            if (args.Length == 1)
            {
                IsManualUpdate = true;
                return;
            }

            // Cleared before the scan so that a second Parse call starts from defaults.
            IsStartUpdate = false;
            IsManualUpdate = false;
            IsInstallUpdate = false;
            InstallPath = "";
            UpdatePath = "";

            bool instFind = false;
            // Only the position is kept here; the path value is read after the loop, and a
            // repeated flag leaves the last position.
            int instPos = -1;
            bool updFind = false;
            int updPos = -1;

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == SELRABEX.EnumUtils.GetDescription(UpdateLibrary.Enums.UpdateArgs.StartUpdate))
                {
                    IsStartUpdate = true;
                }

                if (args[i] == SELRABEX.EnumUtils.GetDescription(UpdateLibrary.Enums.UpdateArgs.ManualUpdate))
                {
                    IsManualUpdate = true;
                }

                if (args[i] == SELRABEX.EnumUtils.GetDescription(UpdateLibrary.Enums.UpdateArgs.InstallUpdate))
                {
                    IsInstallUpdate = true;
                }

                if (args[i] == SELRABEX.EnumUtils.GetDescription(UpdateLibrary.Enums.UpdateArgs.InstallPath))
                {
                    instFind = true;
                    instPos = i;
                }

                if (args[i] == SELRABEX.EnumUtils.GetDescription(UpdateLibrary.Enums.UpdateArgs.UpdatePath))
                {
                    updFind = true;
                    updPos = i;
                }

                // The length check keeps args[i+1] in range; a version flag given as the last
                // argument leaves UpdateVersion unchanged.
                if (args[i] == SELRABEX.EnumUtils.GetDescription(UpdateLibrary.Enums.UpdateArgs.UpdateVersion) && args.Length > i+1)
                {
                    Version version;
                    if(Version.TryParse(args[i+1],out version))
                    {
                        UpdateVersion = version;
                    }
                    else
                    {
                        // A value that Version.TryParse rejects clears any version set before.
                        UpdateVersion = null;
                    }
                }
            }

            if (instFind)
            {
                try
                {
                    // If the flag is the last argument, for example at index 2 of three arguments,
                    // index 3 is out of range and the catch reports a missing path. The next
                    // argument is taken as the path even if it is another flag.
                    InstallPath = args[instPos + 1];
                }
                catch
                {
                    throw new ApplicationException("Не указан путь к инсталляционной директории.");
                }

                try
                {
                    // The DirectoryInfo constructor rejects an empty or malformed path string, but
                    // the directory is not required to exist.
                    DirectoryInfo info = new DirectoryInfo(InstallPath);
                }
                catch
                {
                    throw new ApplicationException("Неверно указан путь к инсталляционной директории.");
                }
            }

            if (updFind)
            {
                try
                {
                    UpdatePath = args[updPos + 1];
                }
                catch
                {
                    throw new ApplicationException("Не указан путь к обновлениям.");
                }

                try
                {
                    DirectoryInfo info = new DirectoryInfo(UpdatePath);
                }
                catch
                {
                    throw new ApplicationException("Неверно указан путь к обновлениям.");
                }
            }
        }

        /// <summary>
        /// Only sets the flag; the instance is used just to reach the static setter.
        /// </summary>
        public void SetIsAutoUpdate()
        {
            IsStartUpdate = true;
        }
    }
}
