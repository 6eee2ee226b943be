/*
 * Applies property values from an XML file to WPF elements, matched by their Name. The constructor
 * reads each Control entry into an array of Setter values keyed by name. ProcessControl looks up
 * an element's Name and sets each listed property in file order, converting the text with the
 * property type's TypeConverter. Current loads the default file lazily under a lock, and
 * SProcessControl does nothing when no file exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace PSClient2
{
    internal sealed class ElementConfig
    {
        public static readonly string DEFAULT_CONFIG_FILE = "PSElementConfig.xml";

        private static object f_current_lock = new object();
        private static ElementConfig f_current;

        private struct Setter
        {
            public string PropertyName;
            public object Value;

            public Setter(string property_name, object value)
            {
                if (String.IsNullOrWhiteSpace(property_name))
                    throw new ArgumentOutOfRangeException("property_name");

                if (value == null) throw new ArgumentNullException("value");
                PropertyName = property_name;
                Value = value;
            }

            /// <summary>
            /// Takes the text of the Setter element as the value. The Property attribute must be
            /// present; if it is missing, reading its Value throws NullReferenceException.
            /// </summary>
            public Setter(XElement el)
                : this(el.Attribute("Property").Value, el.Value)
            {
            }

            public void Set(object obj)
            {
                if (obj == null) throw new ArgumentNullException("obj");

                if (Value == null) return;

                // Looks up a public property by exact name on the runtime type, so a property
                // listed for a control must exist on that control's actual class.
                PropertyInfo pi = obj.GetType().GetProperty(PropertyName);
                if (pi == null)
                    throw new KeyNotFoundException(
                        String.Format("ElementConfig: Свойство {0} не найдено.", PropertyName));

                // For example, the text "Red" for a Brush property goes through BrushConverter,
                // and "12" for a double property becomes 12.0.
                try
                {
                    //чтобы не писать кучу ToColor, ToHorAlignment и т.п.
                    // An object or string property (Header, Content) takes the text as it is; the base
                    // TypeConverter of object can't convert from a string.
                    pi.SetValue(obj, pi.PropertyType.IsInstanceOfType(Value) ? Value : TypeDescriptor.GetConverter(pi.PropertyType).ConvertFrom(Value));
                }
                catch (Exception err)
                {
                    // Conversion and setter errors are rethrown carrying only the original
                    // message. The missing-property error above is thrown outside the try and
                    // keeps its own type.
                    throw new InvalidOperationException(
                        String.Format("ElementConfig: Ошибка задания свойства: {0}", err.Message));
                }
            }
        }

        private Dictionary<string, Setter[]> f_elements;

        public static ElementConfig Current
        {
            get
            {
                lock (f_current_lock)
                {
                    // A missing file leaves f_current null, so each call checks the disk again
                    // until the file appears. Once loaded, the config is not reloaded. The path is
                    // relative, so it resolves against the current working directory.
                    if (f_current == null &&
                        File.Exists(DEFAULT_CONFIG_FILE))
                        f_current = new ElementConfig(DEFAULT_CONFIG_FILE);

                    return f_current;
                }
            }
        }

        public ElementConfig(string config_file)
        {
            XElement root;
            // DTDs are refused and no resolver is set, so the file cannot pull in external
            // entities.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(config_file, settings))
                root = XDocument.Load(reader).Root;
            if (root.Name != "ElementConfig")
                throw new FormatException("ElementConfig: Корневой тэг должен быть ElementConfig.");

            f_elements = new Dictionary<string, Setter[]>();

            foreach (XElement rec in root.Elements("Control"))
            {
                // A Control entry without a Name attribute throws NullReferenceException here, and
                // an empty or blank name throws FormatException below.
                string name = rec.Attribute("Name").Value;
                if (String.IsNullOrWhiteSpace(name))
                    throw new FormatException("ElemntConfig: Неверное имя элемента управления.");

                // Names must be unique across the file, and a repeated name aborts loading
                // entirely.
                if (f_elements.ContainsKey(name))
                    throw new Exception(String.Format("ElementConfig: Элемент {0} уже определен.", name));

                List<Setter> list = new List<Setter>();

                foreach (XElement sel in rec.Elements("Setter"))
                {
                    Setter set = new Setter(sel);
                    list.Add(set);
                }

                f_elements.Add(name, list.ToArray());
            }
        }

        public void ProcessControl(FrameworkElement fe)
        {
            if (fe == null) throw new ArgumentNullException("fe");
            // Unnamed elements cannot match any entry, so they are skipped.
            if (String.IsNullOrEmpty(fe.Name)) return;

            Setter[] sets;
            if (f_elements.TryGetValue(fe.Name, out sets))
                foreach (Setter s in sets) s.Set(fe);
        }

        public static void SProcessControl(FrameworkElement fe)
        {
            ElementConfig config = Current;
            if (config == null) return;
            config.ProcessControl(fe);
        }
    }
}
