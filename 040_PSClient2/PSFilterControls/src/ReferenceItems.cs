using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;

namespace PSClient2
{
    /// <summary>
    /// What the reference pickers read from the items they offer and how they look records up: an
    /// item is a record of the model (keyed by its primary key) or any object with a code and a
    /// name property ("code"/"Code", "name"/"Name").
    /// </summary>
    public static class ReferenceItems
    {
        static object GetProperty(object item, string name)
        {
            var pi = item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
                  ?? item.GetType().GetProperty(char.ToUpperInvariant(name[0]) + name.Substring(1), BindingFlags.Public | BindingFlags.Instance);
            return pi != null && pi.GetIndexParameters().Length == 0 ? pi.GetValue(item) : null;
        }

        /// <summary>
        /// A record's key; otherwise the item's code; otherwise the item itself.
        /// </summary>
        public static object GetKey(object item)
        {
            if (item == null) return null;
            if (item is IDMKeyedRecord || item is Record) return DMVRecords.GetKey(item);
            return GetProperty(item, "code") ?? item;
        }

        public static object GetCode(object item)
        {
            if (item == null) return null;
            return GetProperty(item, "code") ?? GetKey(item);
        }

        public static string GetName(object item)
        {
            if (item == null) return "";
            var name = GetProperty(item, "name");
            return name != null ? name.ToString() : item.ToString();
        }

        /// <summary>
        /// The item as a picker shows it: its name, after its code when show_code is set.
        /// </summary>
        public static string GetText(object item, bool show_code)
        {
            if (item == null) return "";
            var code = show_code ? GetCode(item) : null;
            return code != null ? string.Format(CultureInfo.CurrentCulture, "{0} {1}", code, GetName(item)) : GetName(item);
        }

        /// <summary>
        /// The first item whose key equals key; keys of other types are compared as text, so a code
        /// read back as a long still finds its int item.
        /// </summary>
        public static object FindItem(IEnumerable items, object key)
        {
            if (items == null || key == null) return null;
            foreach (var item in items)
            {
                var item_key = GetKey(item);
                if (key.Equals(item_key)) return item;
                if (item_key != null && item_key.GetType() != key.GetType()
                    && string.Equals(Convert.ToString(item_key, CultureInfo.InvariantCulture), Convert.ToString(key, CultureInfo.InvariantCulture)))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// The field a record is found by when its code is typed: the table's code field, or its
        /// primary key.
        /// </summary>
        public static FieldDef GetCodeField(TableDef table_def)
        {
            return table_def.CodeField ?? table_def.PrimaryKey;
        }

        /// <summary>
        /// Value of a field of an entity record; a reference gives the key it points to.
        /// </summary>
        public static object GetFieldValue(object record, FieldDef field_def)
        {
            if (record == null) return null;
            var value = ((EntityFieldDef)field_def).Property.GetValue(record);
            return value is MasterReference ? ((MasterReference)value).Key : value;
        }

        /// <summary>
        /// The text typed for a field, converted to the field's type; null when the text is no value
        /// of that type.
        /// </summary>
        public static object ParseFieldValue(FieldDef field_def, string text)
        {
            if (field_def == null) throw new ArgumentNullException("field_def");
            if (string.IsNullOrWhiteSpace(text)) return null;
            var entity_field = field_def as EntityFieldDef;
            var type = entity_field != null ? entity_field.Property.PropertyType : typeof(string);
            type = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (type == typeof(Guid)) return new Guid(text.Trim());
                return Convert.ChangeType(text.Trim(), type, CultureInfo.CurrentCulture);
            }
            catch (FormatException) { return null; }
            catch (InvalidCastException) { return null; }
            catch (OverflowException) { return null; }
        }

        /// <summary>
        /// Filter "field = value" with the value read from text; null when the text is no value of
        /// the field's type.
        /// </summary>
        public static IDataFilter CreateFieldFilter(FieldDef field_def, string text)
        {
            var value = ParseFieldValue(field_def, text);
            return value != null ? new DataFilters.Equals(field_def.CreateIdent(), value) : null;
        }

        /// <summary>
        /// The query again with filter added to its own filter, sort order and post-processor.
        /// </summary>
        public static BaseEntityCompiledQuery Narrow(BaseEntityCompiledQuery query, IDataFilter filter)
        {
            if (query == null) throw new ArgumentNullException("query");
            var source = (SelectQuery)query.Source.Query;
            var parts = new List<object>();
            if (source.Filter != null) parts.Add(source.Filter);
            if (filter != null) parts.Add(filter);
            parts.AddRange(source.SortFields);
            if (source.PostProcessor != null) parts.Add(source.PostProcessor);
            return query.Table.TypedSelect(parts.ToArray());
        }

        /// <summary>
        /// The first record of query whose field has the value; null when there is none.
        /// </summary>
        public static object FindRecord(BaseEntityCompiledQuery query, FieldDef field_def, object value)
        {
            if (query == null || value == null) return null;
            return Narrow(query, new DataFilters.Equals(field_def.CreateIdent(), value)).Cast<object>().FirstOrDefault();
        }
    }
}
