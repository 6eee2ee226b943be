using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SELRABEX
{
    /// <summary>
    /// Enum values and their [Description] texts, both ways. A value without [Description] is
    /// described by its name.
    /// </summary>
    public static class EnumUtils
    {
        public static string GetDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
                return value.ToString();

            DescriptionAttribute attr = field.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attr != null ? attr.Description : value.ToString();
        }

        /// <summary>
        /// The descriptions of all values of the enum type, in declaration order.
        /// </summary>
        public static string[] GetDescriptionArray(Type enum_type)
        {
            return Enum.GetValues(enum_type).Cast<Enum>().Select(GetDescription).ToArray();
        }

        /// <summary>
        /// The value whose description is given, or null when no value has it.
        /// </summary>
        public static object GetEnumByDescription(string description, Type enum_type)
        {
            return Enum.GetValues(enum_type).Cast<Enum>().FirstOrDefault(i => GetDescription(i) == description);
        }

        /// <summary>
        /// The number of the value whose description is given.
        /// </summary>
        public static int GetEnumValueByDescription(string description, Type enum_type)
        {
            object value = GetEnumByDescription(description, enum_type);
            if (value == null)
                throw new EPSUtils("Значение с описанием \"{0}\" не найдено в {1}.", description, enum_type.Name);
            return Convert.ToInt32(value);
        }
    }
}
