/*
 * Describes a master record property that exposes rows of another table linked back through a
 * reference field. The constructor reads the DMNestedTable attribute once, fixing the name,
 * linking field and record types.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Определение вложеной таблицы.
    /// </summary>
    public sealed class EntityNestedTable : DBNamedObject
    {
        #region Свойства объекта.

        // Ключевое поле таблицы, на которое ссылается рассматриваемое.
        public EntityFieldDef ReferenceFieldDef { get; private set; }

        // Определение свойства таблицы в источнике.
        public PropertyInfo Property { get; private set; }

        // Определение типа таблицы-владельца.
        public Type MasterRecordType { get; private set; }

        // Определение типа вложенной записи.
        public Type NestedRecordType { get; private set; }

        // Определение таблицы-владельца.
        public EntityTableDef MasterTableDef
        {
            // The master is whichever table the reference field points to.
            get { return (EntityTableDef)ReferenceFieldDef.MasterTableDef; }
        }

        // Определение вложенной таблицы.
        public EntityTableDef NestedTableDef
        {
            // The nested table is the one owning the reference field.
            get { return (EntityTableDef)ReferenceFieldDef.TableDef; }
        }

        #endregion Свойства объекта.

        #region Секция открытых методов.

        // Создание определения таблицы по определению в типе записи.
        public EntityNestedTable(EntityTableDef table_def, PropertyInfo property)
            : base(null)
        {
            if (table_def == null) throw new ArgumentNullException("table_def");
            // The property must be declared directly on the master's record type; one inherited
            // from a base type is rejected.
            if (table_def == null || !table_def.RecordType.Equals(property.DeclaringType))
                throw new ArgumentOutOfRangeException("table_def");
            if (property == null) throw new ArgumentNullException("property");
            DMNestedTableAttribute atr = property.GetCustomAttribute<DMNestedTableAttribute>();
            if (atr == null) throw new ArgumentOutOfRangeException("property");
            // An empty attribute Name falls back to the property name.
            SetName(string.IsNullOrEmpty(atr.Name) ? property.Name : atr.Name);
            // The nested table and field must already be registered in the database definition.
            ReferenceFieldDef = (EntityFieldDef)table_def.DatabaseDef.TableDefs[atr.NestedTable].FieldDefs[atr.ReferenceField];
            Property = property;
            MasterRecordType = table_def.RecordType;
            NestedRecordType = ((EntityTableDef)ReferenceFieldDef.TableDef).RecordType;
        }

        #endregion Секция открытых методов.
    }
}
