using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SELRABEX
{
    /// <summary>
    /// Local settings of the current user (theme, language), kept as text in
    /// %APPDATA%\SELRABEX\TmpParams.xml. An unset parameter reads as null.
    /// </summary>
    public static class TmpParamManager
    {
        static readonly object f_lock = new object();

        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SELRABEX", "TmpParams.xml"); }
        }

        public static object GetParamValue(ParamType type)
        {
            lock (f_lock)
            {
                XElement param = Load().Elements("Param").FirstOrDefault(i => (string)i.Attribute("name") == type.ToString());
                return param == null ? null : param.Value;
            }
        }

        /// <summary>
        /// The value is stored as its invariant text; null removes the parameter.
        /// </summary>
        public static void SetParamValue(ParamType type, object value)
        {
            lock (f_lock)
            {
                XElement root = Load();
                root.Elements("Param").Where(i => (string)i.Attribute("name") == type.ToString()).Remove();
                if (value != null)
                    root.Add(new XElement("Param", new XAttribute("name", type.ToString()), PSConvert.Convert<string>(value, true)));
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                root.Save(FilePath);
            }
        }

        static XElement Load()
        {
            return File.Exists(FilePath) ? XElement.Load(FilePath) : new XElement("TmpParams");
        }
    }
}
