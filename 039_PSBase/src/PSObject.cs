/*
 * Serves as the base for named, configurable objects that save and restore their own public
 * properties as XML through reflection. SaveConfig writes a PSObject element with assembly and
 * type attributes, followed by one child element per property marked with
 * PSObjectConfigFieldAttribute. CreateFromConfig reads those attributes, instantiates the type and
 * calls LoadConfig, which fills the marked properties back in. Nested objects and collections of
 * objects recurse through the same pair, so a whole object tree can round-trip. Each instance also
 * holds the logger it took from PSStatic at construction, together with helpers that tag each
 * message with a level.
 */
using System;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PS3Intrf;

namespace PSBase
{
    public abstract class PSObject : IPSObject
    {
        #region Приватные методы

        /// <summary>
        /// Writes the exception type and message, then recurses into InnerException. A chain of
        /// three exceptions therefore yields three lines, with the second and third prefixed by a
        /// nested-exception label.
        /// </summary>
        private static void ExceptionToWriter(Exception ex, TextWriter writer)
        {
            writer.WriteLine("{0}: {1}", ex.GetType(), ex.Message);
            if (ex.InnerException != null)
            {
                writer.Write("Вложенное: ");
                ExceptionToWriter(ex.InnerException, writer);
            }
        }

        private static string ExceptionToString(Exception ex)
        {
            var sw = new StringWriter();
            ExceptionToWriter(ex, sw);
            return sw.ToString();
        }

        /// <summary>
        /// Returns the attribute's TagName when it is set, else the property name. The attribute is
        /// read without a null check, so callers pass only properties that already carry
        /// PSObjectConfigFieldAttribute.
        /// </summary>
        private static string GetTagName(PropertyInfo pi)
        {
            var attr = pi.GetCustomAttribute(typeof(PSObjectConfigFieldAttribute)) as PSObjectConfigFieldAttribute;
            if (!string.IsNullOrEmpty(attr.TagName))
                return attr.TagName;
            return pi.Name;
        }

        /// <summary>
        /// Maps a constructed generic type with one argument to ICollection&lt;T&gt; of that
        /// argument; for example, List&lt;Foo&gt; gives ICollection&lt;Foo&gt;. Any other type
        /// gives null. The method does not verify that the type implements the interface it
        /// returns.
        /// </summary>
        private static Type GetCollectionType(Type pt)
        {
            if (!pt.IsConstructedGenericType)
                return null;
            var args = pt.GetGenericArguments();
            if (args.Length != 1)
                return null;
            var item_type = args[0];
            return typeof(ICollection<>).MakeGenericType(new Type[] { item_type });
        }

        /// <summary>
        /// Invokes ICollection&lt;T&gt;.Clear found by reflection, so it works for any collection
        /// whose single generic argument is the item type. The value must not be null, because
        /// GetType is called on it.
        /// </summary>
        private static void ClearCollection(object value)
        {
            GetCollectionType(value.GetType()).GetMethod("Clear").Invoke(value, new object[] { });
        }

        /// <summary>
        /// Type.GetInterface looks interfaces up by name, so this name is what the IPSObject
        /// implementation tests below match against.
        /// </summary>
        protected static readonly string IPSOBJECT_TYPE_NAME = typeof(IPSObject).Name;

        /// <summary>
        /// True only for a generic type with one argument that is or implements IPSObject, where the type
        /// is ICollection&lt;T&gt; itself or implements it; List&lt;T&gt; of such items qualifies,
        /// a dictionary does not.
        /// </summary>
        private static bool IsPSObjectCollection(Type pt)
        {
            if (!pt.IsConstructedGenericType)
                return false;
            var args = pt.GetGenericArguments();
            if (args.Length != 1)
                return false;
            var item_type = args[0];
            if (!item_type.Equals(typeof(IPSObject)) && item_type.GetInterface(IPSOBJECT_TYPE_NAME) == null)
                return false;
            var coll_type = typeof(ICollection<>).MakeGenericType(new Type[] { item_type });
            return (pt.Equals(coll_type) || pt.GetInterfaces().Contains(coll_type));
        }

        #endregion
        #region Внешние методы

        /// <summary>
        /// Only the document root is passed on, so that root must itself be the PSObject element.
        /// </summary>
        public static IPSObject CreateFromConfig(string file_name)
        {
            return CreateFromConfig(XDocument.Load(file_name).Root);
        }

        #endregion
        #region Внешний интерфейс IPSObject

        public string Name
        {
            get { return f_name; }
        }

        public virtual bool IsThreadSafe
        {
            get { return false; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion
        #region Виртуальные методы

        /// <summary>
        /// CreateFromConfig calls this after creating the instance. Checking the tag here makes a
        /// wrong element fail at once, rather than silently leaving every optional property at its
        /// current value.
        /// </summary>
        public virtual void LoadConfig(XElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Name.LocalName != "PSObject")
                throw new PSObjectException(this, string.Format("Ожидался тэг PSObject."));
            LoadProperties(element);
        }

        /// <summary>
        /// Applies the file's root to this existing instance. Unlike CreateFromConfig, it ignores
        /// the assembly and type attributes.
        /// </summary>
        public virtual void LoadConfig(string file_name)
        {
            XDocument doc = XDocument.Load(file_name);
            LoadConfig(doc.Root);
        }

        /// <summary>
        /// Resolves the type from the element's attributes, creates it with
        /// Activator.CreateInstance and lets the new instance read its own properties. Concrete
        /// types therefore need a public parameterless constructor that passes a name to the
        /// protected base constructor.
        /// </summary>
        public static IPSObject CreateFromConfig(XElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Name.LocalName != "PSObject")
                throw new PSException(string.Format("Ожидался тэг PSObject."));

            // Если задан атрибут "assembly" - то расположение сборки указано
            // явно. В противном случае ищем тип требуемой сборке.
            f_assembly = null;
            // f_assembly is static and reset just above, and the type is resolved before
            // LoadConfig runs. Nested CreateFromConfig calls made while properties load reset it
            // again for their own element.
            var assembly_name = element.Attribute("assembly");

            // SaveConfig writes only the assembly's file name into this attribute, so for saved
            // configurations LoadFrom receives that file name.
            if (assembly_name != null)
                f_assembly = Assembly.LoadFrom(assembly_name.Value);

            // Ищем требуемый тип.
            var type_name_attr = element.Attribute("type");
            if (type_name_attr == null)
                throw new PSException(string.Format("Не задан аттрибут type."));

            var type_name = type_name_attr.Value;
            // With an explicit assembly, the name is looked up there. Otherwise Type.GetType
            // searches the calling assembly and the core library for a name without assembly
            // qualification. The true argument makes an unknown type throw instead of returning
            // null.
            var type = (f_assembly != null)? f_assembly.GetType(type_name, true) : Type.GetType(type_name, true);

            // Создаём объект.
            Object obj = Activator.CreateInstance(type);

            // This check runs after construction, so the constructor of a type that is not
            // IPSObject has already executed when the error is thrown.
            if (!(obj is IPSObject))
                throw new PSException(string.Format("Тип {0} не является IPSObject.", type));

            IPSObject psobj = obj as IPSObject;
            psobj.LoadConfig(element);
            return psobj;
        }

        /// <summary>
        /// Writes the assembly file name (taken from CodeBase) and the full type name, which is the
        /// pair CreateFromConfig needs to recreate the object, then appends the property elements.
        /// </summary>
        public virtual XElement SaveConfig()
        {
            var root = new XElement("PSObject", 
                new XAttribute("assembly", System.IO.Path.GetFileName(GetType().Assembly.CodeBase)),
                new XAttribute("type", GetType().FullName));
            SaveProperties(root);
            return root;
        }

        public void SaveConfig(string file_name)
        {
            var doc = new XDocument(SaveConfig());
            doc.Save(file_name);
        }

        /// <summary>
        /// Uses the same filter as LoadProperties and SaveProperties: public instance properties
        /// marked with PSObjectConfigFieldAttribute, in reflection order.
        /// </summary>
        public PropertyInfo[] GetConfigProperties()
        {
            // В массиве будут лежать все свойства с регистратором, помечанные PSObjectConfigFieldAttribute.
            var res = new List<PropertyInfo>();

            // Находим все свойства регистратора.
            foreach (var pi in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pi.GetCustomAttribute(typeof(PSObjectConfigFieldAttribute)) as PSObjectConfigFieldAttribute == null)
                    continue; // Свойство не помечено атрибутом PSObjectConfigFieldAttribute.

                res.Add(pi);
            }

            return res.ToArray();
        }

        /// <summary>
        /// Properties without the attribute are left untouched. Missing elements are skipped unless
        /// the property is marked required, in which case loading throws (see LoadProperty).
        /// </summary>
        public virtual void LoadProperties(XElement root)
        {
            // Заполним поля регистратора из конфигурации.
            foreach (var pi in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var config_field = pi.GetCustomAttribute(typeof(PSObjectConfigFieldAttribute)) as PSObjectConfigFieldAttribute;

                if (config_field == null)
                    continue; // Свойство не помечено атрибутом PSObjectConfigFieldAttribute.

                LoadProperty(root, pi, config_field);
            }
        }

        /// <summary>
        /// Mirrors LoadProperties except for the ProviderObject skip below. Because such a property
        /// is never written, a later load leaves it at its current value, or throws if the property
        /// is marked required.
        /// </summary>
        private void SaveProperties(XElement res)
        {
            foreach (var pi in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var config_field = pi.GetCustomAttribute(typeof(PSObjectConfigFieldAttribute)) as PSObjectConfigFieldAttribute;

                if (config_field == null)
                    continue; // Свойство не помечено атрибутом PSObjectConfigFieldAttribute.

                // Свойство ProviderObject в RegDataClient не нужно сохранять для каждого экземпляра класса
                // (она не столь маленького размера, чтобы так её дублировать), и поэтому мы ее пропускаем.
                if (pi.Name.Equals("ProviderObject") && pi.ReflectedType.Name.Contains("Client"))
                    continue;

                res.Add(SaveProperty(pi));
            }
        }

        /// <summary>
        /// Every element carries is_null; a null value is written as is_null=true with no content.
        /// Otherwise the value takes one of three shapes: a nested PSObject element for a PSObject
        /// value, PSObject children for a collection of IPSObject, or text formatted with
        /// PSNumberFormat.Provider, which LoadPropertyValue parses back with the same provider.
        /// </summary>
        protected virtual XElement SaveProperty(PropertyInfo pi)
        {
            var pt = pi.PropertyType;
            var value = pi.GetValue(this);
            var prop = new XElement(GetTagName(pi), new XAttribute("is_null", value == null));
            if (value == null)
                return prop;

            if (typeof(PSObject).IsInstanceOfType(value))
                prop.Add((value as PSObject).SaveConfig());
            else if (IsPSObjectCollection(pt))
            {
                // анализируем коллекцию и пишем данные
                SaveCollection(prop, pi, value);
            }
            else
                prop.Value = Convert.ToString(value, PSNumberFormat.Provider);
            return prop;
        }

        /// <summary>
        /// Adds each item's own PSObject element directly under dest, the property element, which
        /// is where LoadCollection reads the items back.
        /// </summary>
        private XElement SaveCollection(XElement dest, PropertyInfo pi, object value)
        {
            var result = new XElement(GetTagName(pi));
            foreach (var obj in (value as IEnumerable))
                dest.Add((obj as IPSObject).SaveConfig());

            return result;
        }

        /// <summary>
        /// A missing element is ignored for optional properties, which keep their current value,
        /// and is an error for required ones. An element that is present counts as found even when
        /// it says is_null=true.
        /// </summary>
        private void LoadProperty(XElement root, PropertyInfo pi, PSObjectConfigFieldAttribute attr)
        {
            bool req = attr.IsRequired;
            var tag_name = GetTagName(pi);

            var element = root.Element(tag_name);
            if (element != null)
            {
                LoadPropertyValue(pi, element);
                return;
            }

            if (req)
                throw new PSObjectException(this, string.Format("Обязательное свойство {0} не найдено.", tag_name));
        }

        /// <summary>
        /// Decodes by the declared property type, mirroring SaveProperty. It checks is_null first,
        /// then IPSObject (a nested PSObject child), then a collection, TimeSpan, an enum, and
        /// finally Convert.ChangeType for everything else. A Nullable type converts to its
        /// underlying type, so int? with the text 42 becomes 42. A missing is_null attribute means
        /// the value is not null.
        /// </summary>
        protected virtual void LoadPropertyValue(PropertyInfo pi, XElement element)
        {
            var null_attr = element.Attribute("is_null");
            // bool.Parse ignores case, so it accepts the lowercase true and false that XAttribute
            // writes for a bool.
            if ((null_attr != null) && bool.Parse(null_attr.Value))
            {
                pi.SetValue(this, null);
                return;
            }

            var pt = pi.PropertyType;
            object val;
            // If the property element has no PSObject child, CreateFromConfig receives null and
            // throws ArgumentNullException.
            if (pt.Equals(typeof(IPSObject)) || pt.GetInterface(IPSOBJECT_TYPE_NAME) != null)
                val = CreateFromConfig(element.Element("PSObject"));
            else if (IsPSObjectCollection(pt))
            {
                // Collections are filled in place and never assigned. The property getter must
                // therefore return an existing, non-null instance, and its previous items are
                // cleared first.
                LoadCollection(pi.GetValue(this), element);
                return;
            }
            else if (pt == typeof(TimeSpan))
                val = TimeSpan.Parse(element.Value);
            else if (pt.IsEnum)
                val = Enum.Parse(pt, element.Value);
            else
                val = Convert.ChangeType(element.Value, Nullable.GetUnderlyingType(pt) ?? pt, PSNumberFormat.Provider);
            pi.SetValue(this, val);
        }

        /// <summary>
        /// Each item is added through ICollection&lt;T&gt;.Add of the runtime type. Child elements
        /// that are not PSObject elements are ignored.
        /// </summary>
        private void LoadCollection(object value, XElement element)
        {
            ClearCollection(value);
            var add_method = GetCollectionType(value.GetType()).GetMethod("Add");
            foreach (var e in element.Elements("PSObject"))
                add_method.Invoke(value, new object[] { CreateFromConfig(e) });
        }

        public override string ToString()
        {
            return string.Format("{0}({1})", Name, GetType());
        }

        #endregion
        #region Внутренний интерфейс

        /// <summary>
        /// The name must not be blank. The captured logger is the shared MultiLogger that
        /// PSStatic.AddLogger extends.
        /// </summary>
        protected PSObject(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException(string.Format("Имя PSObject не может быть пустым."), "name");

            f_name = name;
            f_logger = PSStatic.Logger;
        }

        #endregion
        #region Внутренние поля

        /// <summary>
        /// The levels run from 0 for errors to 3 for debug, and are passed unchanged to
        /// ILogger.Log.
        /// </summary>
        public const int LOG_LEVEL_ERROR = 0;
        public const int LOG_LEVEL_WARNING = 1;
        public const int LOG_LEVEL_MESSAGE = 2;
        public const int LOG_LEVEL_DEBUG = 3;
        public const int MAX_LOG_LEVEL = LOG_LEVEL_DEBUG;

        protected string f_name;
        /// <summary>
        /// Holds the assembly from the latest CreateFromConfig call, or null if that call's element
        /// had no assembly attribute.
        /// </summary>
        protected static Assembly f_assembly;
        private ILogger f_logger;

        #endregion
        #region Логгирование

        public ILogger Logger
        {
            get { return f_logger; }
        }

        /// <summary>
        /// Messages are dropped when there is no logger or the message is null. The object's Name
        /// is passed as the source.
        /// </summary>
        protected void LevelLog(string message, int level)
        {
            if ((f_logger != null) && (message != null))
                f_logger.Log(this.Name, message, level);
        }

        protected void LogError(string message)
        {
            LevelLog(message, LOG_LEVEL_ERROR);
        }

        /// <summary>
        /// Formatting happens before LevelLog's logger check, so a malformed format string throws
        /// even when no logger is set.
        /// </summary>
        protected void LogError(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        /// <summary>
        /// Logs the whole inner-exception chain produced by ExceptionToString, without stack
        /// traces.
        /// </summary>
        protected void LogError(Exception ex)
        {
            LogError(ExceptionToString(ex));
        }

        protected void LogWarning(string message)
        {
            LevelLog(message, LOG_LEVEL_WARNING);
        }

        protected void LogWarning(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        protected void Log(string message)
        {
            LevelLog(message, LOG_LEVEL_MESSAGE);
        }

        protected void Log(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        protected void LogDebug(string message)
        {
            LevelLog(message, LOG_LEVEL_DEBUG);
        }

        protected void LogDebug(string format, params object[] args)
        {
            LogDebug(string.Format(format, args));
        }

        #endregion
    }
}
