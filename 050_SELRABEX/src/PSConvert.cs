using System;
using System.ComponentModel;
using System.Globalization;

namespace SELRABEX
{
    /// <summary>
    /// Text and value conversions through the type's TypeConverter; invariant chooses the
    /// invariant culture instead of the current one, so written text reads back anywhere.
    /// </summary>
    public static class PSConvert
    {
        public static T Convert<T>(object value, bool invariant)
        {
            if (value == null || value is T)
                return (T)value;

            CultureInfo culture = GetCulture(invariant);
            if (typeof(T) == typeof(string))
                return (T)(object)TypeDescriptor.GetConverter(value.GetType()).ConvertToString(null, culture, value);

            return (T)Convert(value, typeof(T), invariant);
        }

        /// <summary>
        /// Text is parsed into the type; any other value is changed to it.
        /// </summary>
        public static object Convert(object value, Type type, bool invariant)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;

            CultureInfo culture = GetCulture(invariant);
            if (value is string)
                return TypeDescriptor.GetConverter(type).ConvertFromString(null, culture, (string)value);

            return System.Convert.ChangeType(value, type, culture);
        }

        static CultureInfo GetCulture(bool invariant)
        {
            return invariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
        }
    }
}
