/*
 * Builds a database definition by reflecting over a class derived from EntityDatabase. The
 * constructor reads the DMDatabase header and then turns each DMTableEntry property into an
 * EntityTableDef. It also records a TableDefProperty that pairs the definition, the property and
 * the record type. CreateJTM runs last. Table contents are scanned in two passes over all tables,
 * because references, lookups and columns need the fields of every table first. EntityDatabase
 * uses the TableDefProperty list to create and assign table instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace TORDENO.DataModel {
    /// <summary>
    /// Определяет БД.
    /// </summary>
    public class EntityDatabaseDef : DatabaseDef {
        /// <summary>
        /// Backing array of the read-only wrapper, filled once in ScanTables.
        /// </summary>
        TableDefProperty[] f_table_ref_properties;
        ReadOnlyCollection<TableDefProperty> f_table_ref_read_only_properties;

        /// <summary>
        /// Ссылки на определения таблиц.
        /// </summary>
        public IReadOnlyList<TableDefProperty> TableReferenceProperties {
            get { return f_table_ref_read_only_properties; }
        }

        /// <summary>
        /// Тип описываемой БД.
        /// </summary>
        public Type DatabaseType {
            get;
            private set;
        }

        /// <summary>
        /// Создание объекта
        /// </summary>
        public EntityDatabaseDef(Type database_type) : base(null) {
            if (database_type == null) {
                throw new ArgumentNullException(nameof(database_type));
            }

            DatabaseType = database_type;

            // IsSubclassOf rejects EntityDatabase itself as well as unrelated types, before any
            // attribute is read.
            if (!DatabaseType.IsSubclassOf(typeof(EntityDatabase))) {
                throw new DBObjectEception(this, "Класс БД должен быть потомком EntityDatabase.");
            }

            // Order matters: the name is set first, and CreateJTM runs only after every table
            // definition has been scanned.
            ScanHeader();
            ScanTables();
            CreateJTM();
        }

        void ScanTables() {
            // Non-public instance properties are included, so a private property marked
            // DMTableEntry also becomes a table.
            var properties = DatabaseType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var table_ref_list = new List<TableDefProperty>(properties.Length);

            foreach (var prop in properties) {
                var attr = prop.GetCustomAttribute<DMTableEntryAttribute>();

                if (attr != null) {
                    // A coarse check only. The exact table type for the record is checked below.
                    if (!prop.PropertyType.IsSubclassOf(typeof(Table))) {
                        throw new DBObjectEception(this, "Поля помеченные DMTableEntry должны быть унаследованы от EntityTable<TRecord>.");
                    }

                    // Example: a property of type EntityTable<Order> reports Order through
                    // StaticRecordType, so the expected table type is EntityTable<Order>.
                    var record_type = GetRecordType(prop.PropertyType);
                    var table_type = CreateTableType(record_type);

                    // A subclass of EntityTable<Order> also passes. A Table subclass whose type is
                    // not built on that closed type fails.
                    if (!prop.PropertyType.Equals(table_type) && !prop.PropertyType.IsSubclassOf(table_type)) {
                        // Тип таблицы в EntityTableDef отличается от
                        // типа свойства.
                        throw new DBObjectEception(this, "Поля помеченные DMTableEntry должны быть унаследованы от EntityTable<TRecord>.");
                    }

                    var tdef = new EntityTableDef(prop, record_type);
                    TableDefs.Add(tdef);

                    // Создаем TablePropertyDef
                    table_ref_list.Add(new TableDefProperty(tdef, prop, record_type));
                }
            }

            // Snapshot exposed read-only through TableReferenceProperties. Its struct elements are
            // returned by value.
            f_table_ref_properties = table_ref_list.ToArray();
            f_table_ref_read_only_properties = new ReadOnlyCollection<TableDefProperty>(f_table_ref_properties);

            // Сканируем поля, индексы и инструкции.
            // Внимание!.. Добавление в Columns и Column в поля мы делаем не здесь.
            // Чтобы это сделать необходимо однотипно просканировать все поля
            // всех таблиц. Мы сканируем во втором проходе.
            foreach (EntityTableDef tdef in TableDefs.OfType<EntityTableDef>()) {
                // First pass, per table: fields, indexes and instructions.
                tdef.ScanFields();
                tdef.ScanIndexes();
                tdef.ScanInstructions();
            }

            // Второй проход. Сканируем поля, инициализируем ссылки, сканируем колонки
            // и финализируем поля.
            foreach (EntityTableDef tdef in TableDefs.OfType<EntityTableDef>()) {
                // Second pass, started only when every table is registered. Reference fields look
                // up master tables by name, and FinalInit reads NameColumn from Columns, so
                // ScanColumns must precede FinalInitFields.
                tdef.ScanFields2();
                tdef.ScanLookups();
                tdef.ScanColumns();
                tdef.FinalInitFields();
            }
        }

        Type CreateTableType(Type record_type) {
            return typeof(EntityTable<>).MakeGenericType(record_type);
        }

        Type GetRecordType(Type type) {
            // FlattenHierarchy lets a StaticRecordType declared on a base class such as
            // EntityTable<T> be found from a derived property type.
            var prop = type.GetProperty("StaticRecordType", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);

            if (prop == null) {
                throw new DBObjectEception(this, "Свойство RecordType не найдено.");
            }

            // Null target because the property is static.
            return (Type) prop.GetValue(null);
        }

        void ScanHeader() {
            DMDatabaseAttribute attr = DatabaseType.GetCustomAttribute<DMDatabaseAttribute>();

            if (attr == null) {
                throw new DBObjectEception(this, "Не найден аттрибут DMDatabase.");
            }

            // A missing or empty Name in the attribute falls back to the class name.
            SetName(string.IsNullOrEmpty(attr.Name) ? DatabaseType.Name : attr.Name);

            if (!string.IsNullOrEmpty(attr.FriendlyName)) {
                FriendlyName = attr.FriendlyName;
            }

            if (!string.IsNullOrEmpty(attr.Description)) {
                Description = attr.Description;
            }
        }

        /// <summary>
        /// Структура помогает описывать ссылки на EntityTableDef,
        /// присутствующие в определении БД.
        /// </summary>
        public struct TableDefProperty {
            public EntityTableDef Defination {
                get;
                private set;
            }

            public PropertyInfo Property {
                get;
                private set;
            }

            public Type RecordType {
                get;
                private set;
            }

            public Table Table {
                get;
                private set;
            }

            /// <summary>
            /// The : this() call assigns every auto-property backing field first, so the setters
            /// may run inside a struct constructor. Table stays null.
            /// </summary>
            public TableDefProperty(EntityTableDef defination, PropertyInfo property, Type record_type) : this() {
                if (defination == null) {
                    throw new System.ArgumentNullException(nameof(defination));
                }

                if (property == null) {
                    throw new System.ArgumentNullException(nameof(property));
                }

                if (record_type == null) {
                    throw new System.ArgumentNullException(nameof(record_type));
                }

                Defination = defination;
                Property = property;
                RecordType = record_type;
            }
        }
    }
}
