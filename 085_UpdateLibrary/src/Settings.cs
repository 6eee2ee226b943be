/*
 * Supplies update configuration. The remote update folder comes from an in-memory override or else
 * from SettingsUpdate.xml, and the remaining getters return fixed folder, file and process names.
 */
using System.Xml.Linq;

namespace UpdateLibrary
{
    public static class Settings
    {
        /// <summary>
        /// Set through SetRemoteDirectoryWithUpdates; while null or empty, the XML file is
        /// consulted on every call.
        /// </summary>
        private static string remoteDirectoryWithUpdates;

        private static string GetXMLElementValue(string elementName)
        {
            try
            {
                // Relative path, so the file is looked up in the current working directory and
                // re-read on each call.
                var doc = XDocument.Load("SettingsUpdate.xml");
                return doc.Root.Element(elementName).Value;
            }
            catch
            {
                // Any failure, such as a missing file or a missing element (Element returns null),
                // yields an empty string instead of an exception.
                return "";
            }
        }

        public static void SetRemoteDirectoryWithUpdates(string directory)
        {
            remoteDirectoryWithUpdates = directory;
        }

        public static string GetRemoteDirectoryWithUpdates()
        {
            if (!string.IsNullOrEmpty(remoteDirectoryWithUpdates))
                return remoteDirectoryWithUpdates;

            var result = GetXMLElementValue("RemoteDirectoryWithUpdates");
            
            return result;
        }

        public static string GetLogDirectoryName()
        {
            return "Logs";
        }

        public static string GetUpdateLocalDirectoryName()
        {
            return "Update";
        }

        public static string GetBackupDirectoryName()
        {
            return "Backup";
        }

        public static string GetUpdateUtilityDirectoryName()
        {
            return "UpdateUtility";
        }

        public static string GetLogFileName()
        {
            return "update.log";
        }

        public static string GetUpdateUtilityFileName()
        {
            return "VMInstallationUpdate.exe";
        }

        public static string GetClientName()
        {
            return "PSClient2.exe";
        }

        public static string GetServerName()
        {
            return "PSServer3.exe";
        }

        public static string GetServiceServerName()
        {
            return "PSServer3";
        }
    }
}
