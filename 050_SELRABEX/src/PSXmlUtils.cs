/*
 * Extension helpers that read and write XML configuration. SetAttribute updates an existing
 * attribute or creates and appends one. CreateVMIValueElement and VMIValueFromElement form a round
 * trip: the value's runtime type name goes in a "type" attribute and its PSConvert text goes in
 * the inner text. The GetOption helpers read a child node's inner text through an XPath and either
 * fall back to a default or throw EPSUtils. ReadInnerOptionProps fills the properties that
 * PSPropertyInfo yields for an object, taking values from same-named child elements or from each
 * PSXmlConfigAttribute's DefaultValue.
 */
using System;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Reflection;

namespace SELRABEX
{
    public static class PSXmlUtils
    {
        /// <summary>
        /// Задает аттрибут узла по имени и значению.
        /// </summary>
        /// <param name="node">Узел.</param>
        /// <param name="name">Имя аттрибута.</param>
        /// <param name="value">Значение аттрибута.</param>
        /// <returns>Возвращает аттрибут с заданным именем и значением.</returns>
        public static XmlAttribute SetAttribute(this XmlNode node, string name, string value)
        {
            // Reuses the attribute when it is already present; only a missing one is created and
            // appended.
            XmlAttribute attr = node.Attributes[name];
            if (attr == null)
            {
                // An attribute has to come from the node's owning document before it can be
                // attached to the node.
                attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
            }
            attr.Value = value;
            return attr;
        }

        public static XmlAttribute SetAttribute(this XmlNode node, string name, object value)
        {
            // Converts the value to text through PSConvert, with true as its flag, then hands off
            // to the string overload.
            return node.SetAttribute(name, PSConvert.Convert<String>(value, true));
        }

        /// <summary>
        /// Создает элемент типа VMIValue.
        /// </summary>
        /// <param name="doc">XML-документ.</param>
        /// <param name="value">Значение элемента.</param>
        public static XmlElement CreateVMIValueElement(this XmlDocument doc, object value)
        {
            // Inside this method result.SetAttribute is the XmlElement instance method, because
            // instance methods take precedence over the extension above.
            XmlElement result = doc.CreateElement("VMIValue");
            if (value == null)
            {
                // Null is stored as the literal type "null" with no inner text, and
                // VMIValueFromElement turns it back into null.
                result.SetAttribute("type", "null");
            }
            else
            {
                // Type.ToString gives the full name, e.g. "System.Int32", but no assembly, so
                // Type.GetType on read must resolve it from that name alone.
                result.SetAttribute("type", value.GetType().ToString());
                result.InnerText = PSConvert.Convert<String>(value, true);
            }
            return result;
        }

        public static Object VMIValueFromElement(this XmlNode node)
        {
            // These checks run before the "type" attribute is read, so a wrong node fails with a
            // descriptive EPSUtils.
            if (node.NodeType != XmlNodeType.Element)
                throw new EPSUtils("VMIValueFromElement: node должен быть элеметом.");

            if (node.Name != "VMIValue")
                throw new EPSUtils("VMIValueFromElement: node не VMIValue.");

            // The "type" value written by CreateVMIValueElement selects both the null case and the
            // type to convert to.
            String typename = node.Attributes["type"].Value;
            if (typename == "null")
                return null;

            Type it = Type.GetType(typename);
            if (it == null)
                throw new EPSUtils(String.Format("VMIValueFromElement: Тип {0} неизвестен.", typename));

            // The inner text is converted back through PSConvert to the resolved type, matching
            // the conversion used when writing.
            return PSConvert.Convert(node.InnerText, it, true);
        }

        /// <summary>
        /// tag_name is an XPath relative to root. A null def_value makes the option required, so a
        /// missing node throws EPSUtils; any other def_value is returned instead.
        /// </summary>
        public static string GetOptionInner(this XmlNode root, string tag_name, string def_value)
        {
            XmlNode node;
            node = root.SelectSingleNode(tag_name);
            if (node == null)
            {
                if (def_value == null)
                    throw new EPSUtils("Опция {0} не была найдена в {1}.", tag_name, root.Name);
                else
                    return def_value;
            }
            else
                return node.InnerText;
        }

        /// <summary>
        /// A missing node returns defa_value, even when it is null. Otherwise Convert.ChangeType
        /// parses the text with the current culture, e.g. "&lt;Port&gt;8080&lt;/Port&gt;" with T
        /// int gives 8080, and it throws on text it cannot convert.
        /// </summary>
        public static T GetOptionValueInner<T>(this XmlNode root, string tag_name, T defa_value)
        {
            XmlNode node;
            node = root.SelectSingleNode(tag_name);
            if (node == null)
                return defa_value;
            else
                return (T)Convert.ChangeType(node.InnerText, typeof(T));
        }

        /// <summary>
        /// Strict form: a missing node throws EPSUtils that names the option and the root element.
        /// </summary>
        public static T GetOptionValueInner<T>(this XmlNode root, string tag_name)
        {
            XmlNode node;
            node = root.SelectSingleNode(tag_name);
            if (node == null)
                throw new EPSUtils("Опция {0} не была найдена в {1}.", tag_name, root.Name);
            else
                return (T)Convert.ChangeType(node.InnerText, typeof(T));
        }

        public static void ReadInnerOptionProps(this XmlNode root, Object target)
        {
            foreach (PSPropertyInfo<Object, PSXmlConfigAttribute> prop in PSPropertyInfo<Object, PSXmlConfigAttribute>.GetProperties(target))
            {
                Type ptype = prop.PropertyType;

                // The property name serves as the XPath, so a property named Port reads the <Port>
                // child of root.
                XmlNode option = root.SelectSingleNode(prop.Name);

                // The XML text wins, and the attribute's DefaultValue is used next. When neither
                // exists, the property keeps its current value.
                if (option != null)
                    prop.Value = PSConvert.Convert(option.InnerText, ptype, true);
                else if (prop.Attribute.DefaultValue != null)
                    prop.Value = PSConvert.Convert(prop.Attribute.DefaultValue, ptype, true);
            }
        }
    }

    /// <summary>
    /// Gives a property an optional default that ReadInnerOptionProps converts and applies when the
    /// XML has no matching element.
    /// </summary>
    public class PSXmlConfigAttribute : Attribute
    {
        public Object DefaultValue { get; private set; }

        public PSXmlConfigAttribute(Object default_value)
        {
            DefaultValue = default_value;
        }

        /// <summary>
        /// With no default, a missing element leaves the property unchanged.
        /// </summary>
        public PSXmlConfigAttribute()
        {
            DefaultValue = null;
        }
    }
}
