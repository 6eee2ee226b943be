/*
 * Describes a device plug-in read from an XML file whose DeviceInfo root must hold SupportedTypes,
 * Name, Assembly and Editor elements. Scan builds one instance per *.xml file in a folder, sorted
 * by Name. CreateElement loads the named assembly and instantiates the editor type as a WPF
 * element. Two instances are equal when their Assembly strings match, so name and supported types
 * play no part in equality or hashing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Xml.Linq;
using System.Reflection;

using PSDeviceIntrf;
using PSSDB;

namespace PSClient2
{
    public class DeviceInfo : IEquatable<DeviceInfo>
    {
        private Guid[] f_supported_types;
        public string Name { get; private set; }
        public string Assembly { get; private set; }
        public string EditorTypeName { get; private set; }

        public IReadOnlyList<Guid> SupprtedTypes { get { return Array.AsReadOnly(f_supported_types); } }

        public bool IsVideoSupported { get { return f_supported_types.Contains(PSVideoIntrf.PSVideoType.ID); } }
        public bool IsPeopleCounterSupported { get { return f_supported_types.Contains(PSPeopleCounter.PSPeopleCounterType.ID); } }

        public DeviceInfo(string file_name)
        {
            if (file_name == null)
            {
                throw new ArgumentNullException("file_name");
            }

            var doc = XDocument.Load(file_name);
            if (doc.Root == null || doc.Root.Name != "DeviceInfo")
            {
                throw new FormatException("Ожидался DeviceInfo.");
            }
            var types_element = doc.Root.Element("SupportedTypes");
            if (types_element == null)
            {
                throw new FormatException("SupportedTypes не найден.");
            }
            // Each Type child must hold a GUID string, or Guid.Parse throws FormatException. An
            // empty SupportedTypes gives an empty array, which makes both Is...Supported
            // properties false.
            f_supported_types = types_element.Elements("Type").Select(i => Guid.Parse(i.Value)).ToArray();

            var name = doc.Root.Element("Name");
            if (name == null)
            {
                throw new FormatException("Name не найден.");
            }
            this.Name = name.Value;

            var assembly = doc.Root.Element("Assembly");
            if (assembly == null)
            {
                throw new FormatException("Assembly не найден.");
            }
            this.Assembly = assembly.Value;

            var editor = doc.Root.Element("Editor");
            if (editor == null)
            {
                throw new FormatException("Editor не найден.");
            }
            this.EditorTypeName = editor.Value;
        }

        public FrameworkElement CreateElement()
        {
            // Passing true to GetType makes a missing type throw instead of returning null. The
            // cast fails unless the editor type derives from FrameworkElement, and Activator needs
            // a public parameterless constructor.
            return (FrameworkElement)Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(Assembly).GetType(EditorTypeName, true));
        }

        public override string ToString()
        {
            return Name;
        }

        public static DeviceInfo[] Scan(string path)
        {
            // Any constructor call can throw, so one malformed file makes the whole scan fail
            // rather than being skipped.
            return (from i in Directory.GetFiles(path, "*.xml") select new DeviceInfo(i)).OrderBy(i => i.Name).ToArray();
        }

        public bool Equals(DeviceInfo other)
        {
            // This is ordinal string equality on the Assembly text exactly as written in the XML,
            // so two files naming one assembly with differently written paths are not equal.
            return other != null && Assembly == other.Assembly;
        }

        public override bool Equals(object obj)
        {
            return obj is DeviceInfo && Equals((DeviceInfo)obj);
        }

        public override int GetHashCode()
        {
            return Assembly.GetHashCode();
        }
    }
}
