/*
 * Builds a table definition by reflecting over a record type's attributes. The constructor only
 * reads the DMRecord header; fields, nested tables, lookups, columns, indexes and isolation level
 * are filled by separate internal scan methods. ScanColumns can only match fields and lookups that
 * ScanFields and ScanLookups have already registered. Lookups are appended to the base selection
 * fields and joins, and EntityRecord.Load reads lookup i from the column at the record's field
 * count plus i, so both lists must keep the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Определение таблицы сущности.
    /// </summary>
    public class EntityTableDef : TableDef
    {
        #region Свойства объекта.

        // Определение свойства таблицы в источнике.
        public PropertyInfo Property { get; private set; }

        // Определение типа записи.
        public Type RecordType { get; private set; }

        // Получение коллекции вложенных таблиц.
        public DbNamedObjectCollection<EntityNestedTable> NestedTables { get; private set; }

        // Получение коллекции столбцов таблицы.
        public DbNamedObjectCollection<EntityColumn> Columns { get; private set; }

        // Получение коллекции собирательных полей поиска.
        public DbNamedObjectCollection<EntityLookup> Lookups { get; private set; }

        #endregion Свойства объекта.

        #region Секция открытых методов.

        // Создание определения таблицы по определению в типе записи.
        public EntityTableDef(PropertyInfo property, Type record_type) : base(null)
        {
            if (property == null) throw new ArgumentNullException("property");
            if (record_type == null) throw new ArgumentNullException("record_type");
            Property = property;
            RecordType = record_type;
            NestedTables = new DbNamedObjectCollection<EntityNestedTable>(this);
            Columns = new DbNamedObjectCollection<EntityColumn>(this);
            Lookups = new DbNamedObjectCollection<EntityLookup>(this);
            // The header is read in the constructor, so a type without DMRecord fails at
            // construction, after the empty collections are created.
            ScanHeader();
        }

        // Возвращает группу полей для выборки в соответствии с выбранными дорогами.
        public override JTTFieldIdent[] GetSelectionFields(JoinedTableTree source)
        {
            // The base selection fields come first, in their own order.
            List<JTTFieldIdent> field_list = new List<JTTFieldIdent>(base.GetSelectionFields(source));
            // Lookup columns follow in Lookups.OrderedList order, matching the
            // record-count-plus-index positions EntityRecord.Load reads them from.
            field_list.AddRange(Lookups.OrderedList.Select(i => source.GetIdent(i)));
            return field_list.ToArray();
        }

        // Возвращает набор объединений, которые необходимо включить в запрос для корректного получения записей этой таблицы.
        public override JoinWay[] GetJoinWays()
        {
            List<JoinWay> join_ways = new List<JoinWay>(base.GetJoinWays());
            // Each lookup contributes the join way its value is fetched through, so the lookup
            // columns selected above can be resolved.
            join_ways.AddRange(Lookups.OrderedList.Select(i => i.Way));
            return join_ways.ToArray();
        }

        #endregion Секция открытых методов.

        #region Секция внутренних методов.

        // Инициализация полей.
        internal void ScanFields()
        {
            // Non-public instance properties are scanned too, so a private property marked
            // DMDataField becomes a field; static properties are skipped.
            PropertyInfo[] pi_list = RecordType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // The list is filled first so that every field is added to FieldDefs before any
            // Initialize call.
            List<EntityFieldDef> fd_list = new List<EntityFieldDef>(pi_list.Length);
            foreach (PropertyInfo i in pi_list)
            {
                DMDataFieldAttribute atr = i.GetCustomAttribute<DMDataFieldAttribute>();
                if (atr != null)
                {
                    EntityFieldDef fd = new EntityFieldDef(i);
                    // Primary key fields are pushed to the front: Id marked as key and Name give
                    // [Id, Name]. With two key properties A then B, the later one ends first,
                    // giving [B, A].
                    if (atr.IsPrimaryKey) fd_list.Insert(0, fd);
                    else fd_list.Add(fd);
                }
            }

            // Добавление полей в таблицу.
            foreach (FieldDef i in fd_list) FieldDefs.Add(i);

            // Инициализация полей.
            foreach (EntityFieldDef i in fd_list) i.Initialize();
        }

        // Сканирование вложенных таблиц.
        internal void ScanFields2()
        {
            // Nested tables are scanned separately from fields because each EntityNestedTable
            // resolves its reference field in another table's FieldDefs.
            PropertyInfo[] pi_list = RecordType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (PropertyInfo pi in pi_list)
                if (pi.GetCustomAttribute<DMNestedTableAttribute>() != null)
                {
                    EntityNestedTable ent = new EntityNestedTable(this, pi);
                    NestedTables.Add(ent);
                }
        }

        // Финальная инициализация полей.
        internal void FinalInitFields()
        {
            // Runs FinalInit on every field in registration order, primary key first as ScanFields
            // placed it.
            foreach (EntityFieldDef i in FieldDefs.OrderedList) i.FinalInit();
        }

        // Сканирование собирательных полей.
        internal void ScanLookups()
        {
            PropertyInfo[] pis = RecordType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (PropertyInfo pi in pis)
                if (pi.GetCustomAttribute<DMLookupAttribute>() != null)
                {
                    // The lookup is added to the collection before Initialize is called on it.
                    EntityLookup el = new EntityLookup(pi);
                    Lookups.Add(el);
                    el.Initialize();
                }
        }

        // Сканирование столбцов.
        internal void ScanColumns()
        {
            // Maps each property to its field so every property can be classified in one pass.
            Dictionary<PropertyInfo, EntityFieldDef> fields = FieldDefs.OrderedList.OfType<EntityFieldDef>().ToDictionary(i => i.Property);
            Dictionary<PropertyInfo, EntityLookup> lookups = Lookups.OrderedList.OfType<EntityLookup>().ToDictionary(i => i.Property);
            PropertyInfo[] properties = RecordType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (PropertyInfo pi in properties)
            {
                EntityFieldDef fd;
                // A data field takes precedence: such a property becomes a column bound to its
                // field.
                if (fields.TryGetValue(pi, out fd))
                    Columns.Add(new EntityColumn(pi, fd, null));
                else
                {
                    EntityLookup el;
                    // Otherwise a lookup property becomes a column bound to the lookup; a property
                    // that is neither and lacks DMColumn is not a column at all.
                    if (lookups.TryGetValue(pi, out el))
                        Columns.Add(new EntityColumn(pi, null, el));
                    else if (pi.GetCustomAttribute<DMColumnAttribute>() != null)
                        Columns.Add(new EntityColumn(pi, null, null));
                }
            }
        }

        // Сканирование индексов.
        internal void ScanIndexes()
        {
            // Inherited DMIndex attributes on base record types are included, each producing its
            // own index definition.
            IEnumerable<DMIndexAttribute> atrs = RecordType.GetCustomAttributes<DMIndexAttribute>(true);
            foreach (DMIndexAttribute atr in atrs) IndexDefs.Add(new EntityIndexDef(atr, RecordType));
        }

        // Сканирование инструкций базы данных.
        internal void ScanInstructions()
        {
            DefaultIsolationLevelAttribute atr = RecordType.GetCustomAttribute<DefaultIsolationLevelAttribute>();
            // Without the attribute the inherited DefaultIsolationLevel is left as it is.
            if (atr != null) DefaultIsolationLevel = atr.Level;
        }

        // Сканирование заголовка записи.
        private void ScanHeader()
        {
            DMRecordAttribute atr = RecordType.GetCustomAttribute<DMRecordAttribute>();
            if (atr == null) throw new DBObjectEception(this, "Запись должна быть помечена аттрибутом DMRecord.");
            // An empty Name falls back to the type name, so a type Order marked DMRecord with no
            // Name becomes table Order.
            SetName(string.IsNullOrEmpty(atr.Name) ? RecordType.Name : atr.Name);
            // FriendlyName and Description are only overwritten when the attribute supplies
            // non-empty text.
            if (!string.IsNullOrEmpty(atr.FriendlyName)) FriendlyName = atr.FriendlyName;
            if (!string.IsNullOrEmpty(atr.Description)) Description = atr.Description;
            ShowContainedFilter = atr.ShowContainedFilter;
        }

        #endregion Секция внутренних методов.
    }
}
