using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SELRABEX
{
    /// <summary>
    /// A public property of one object that carries the attribute TAttr, with its value read and
    /// written on that object.
    /// </summary>
    public sealed class PSPropertyInfo<TObj, TAttr> where TAttr : Attribute
    {
        PropertyInfo f_property;
        TObj f_target;

        public string Name { get { return f_property.Name; } }
        public Type PropertyType { get { return f_property.PropertyType; } }
        public TAttr Attribute { get; private set; }

        public object Value
        {
            get { return f_property.GetValue(f_target, null); }
            set { f_property.SetValue(f_target, value, null); }
        }

        PSPropertyInfo(TObj target, PropertyInfo property, TAttr attribute)
        {
            f_target = target;
            f_property = property;
            Attribute = attribute;
        }

        public static IEnumerable<PSPropertyInfo<TObj, TAttr>> GetProperties(TObj target)
        {
            foreach (PropertyInfo pi in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                TAttr attr = pi.GetCustomAttributes(typeof(TAttr), true).OfType<TAttr>().FirstOrDefault();
                if (attr != null)
                    yield return new PSPropertyInfo<TObj, TAttr>(target, pi, attr);
            }
        }
    }
}
