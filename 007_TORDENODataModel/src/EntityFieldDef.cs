/*
 * Defines a table field from a property marked with DMDataFieldAttribute and maps its CLR type to
 * a SqlType. The constructor reads only the name, descriptive texts and the special filter.
 * Initialize needs TableDef and its DatabaseDef to be set. It resolves the SQL type, the master
 * table for DMMasterReference properties, nullability and flags. FinalInit then binds the optional
 * name column once the table's columns exist. Reference properties must be
 * EntityMasterReference<TField, TRecord> with TRecord equal to the referenced table's record type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TORDENO.DataModel {
    /// <summary>
    /// Определяет поле. Размещенное вместе со свойством.
    /// </summary>
    public sealed class EntityFieldDef : FieldDef {
        /// <summary>
        /// Keyed by CLR type, with Text left out, so Text is chosen only through an explicit
        /// attr.Type. ToDictionary fails type initialization if two remaining SqlTypes share a CLR
        /// type.
        /// </summary>
        static readonly Dictionary<Type, SqlType> f_sql_type_map =
                                                      SqlTypes
                                                          .Types
                                                          .Where(i => i != SqlTypes.Text)
                                                          .ToDictionary(i => i.Type);

        EntityColumn f_name_column;

        /// <summary>
        /// Свойство.
        /// </summary>
        public PropertyInfo Property {
            get;
            private set;
        }

        /// <summary>
        /// Свойство не учитывая nullable.
        /// </summary>
        public Type ActualPropertyType {
            get {
                // Example: int? gives int, while string and int pass through unchanged.
                var type = Nullable.GetUnderlyingType(Property.PropertyType);

                if (type == null) {
                    type = Property.PropertyType;
                }

                return type;
            }
        }

        /// <summary>
        /// Поддерживает ли тип свойства NULL.
        /// </summary>
        public bool TypeSupportsNulls {
            get {
                // True for reference types and Nullable<T>. False for int, DateTime or an enum.
                return !Property.PropertyType.IsValueType ||
                       Property.PropertyType.IsConstructedGenericType &&
                       Property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>);
            }
        }

        /// <summary>
        /// Колонка. Для созданных вручную полей - NULL.
        /// </summary>
        public EntityColumn Column {
            get;
            internal set;
        }

        /// <summary>
        /// Колонка, содержащая имя записи на которую ссылается this.
        /// Может быть NULL.
        /// </summary>
        public EntityColumn NameColumn {
            get {
                return f_name_column;
            }
            set {
                CheckWritable();

                if (f_name_column != value) {
                    // The column must belong to the same table definition. Setting the current
                    // value again, or null, skips this check.
                    if (value != null && value.TableDef != this.TableDef) {
                        throw new InvalidOperationException(string.Format("{0}: {1} не принадлежит {2}.", "NameColumn", value,
                                                                          this.TableDef));
                    }

                    f_name_column = value;
                }
            }
        }

        /// <summary>
        /// Создание объета
        /// </summary>
        /// <param name="property"></param>
        public EntityFieldDef(PropertyInfo property) {
            if (property == null) {
                throw new System.ArgumentNullException(nameof(property));
            }

            Property = property;
            // DMMasterReferenceAttribute instances are found here too, since Initialize tests the
            // result for that type.
            DMDataFieldAttribute attr = Property.GetCustomAttribute<DMDataFieldAttribute>();

            if (attr == null) {
                throw new DBObjectEception(this, "Поле должно быть помечено аттрибутом DMDataField или MasterReference.");
            }

            SetName(string.IsNullOrEmpty(attr.Name) ? Property.Name : attr.Name);

            if (!string.IsNullOrEmpty(attr.FriendlyName)) {
                FriendlyName = attr.FriendlyName;
            }

            if (!string.IsNullOrEmpty(attr.Description)) {
                Description = attr.Description;
            }

            // Copied eagerly. Type, length, flags and references wait for Initialize.
            SpecialFilter = attr.SpecialFilter;
        }

        internal void Initialize() {
            var attr = Property.GetCustomAttribute<DMDataFieldAttribute>();

            if (attr is DMMasterReferenceAttribute) {
                CheckMasterReferenceType(attr);
                Type = GetMasterReferenceType(attr);
                // The master table is found by name in the database's TableDefs, so every table
                // must already be registered.
                MasterTableDef = TableDef.DatabaseDef.TableDefs[(attr as DMMasterReferenceAttribute).Table];
                ExcludeFromWaySearch = (attr as DMMasterReferenceAttribute).ExludeFromWaySearch;
                NoContraint = (attr as DMMasterReferenceAttribute).NoConstraint;
            }
            else {
                Type = GetTypeFromAttr(attr);
            }

            // Property types that cannot hold null, such as a plain int, always end up NOT NULL
            // here.
            Length = attr.Length;
            // allow_nulls defaults to true, so for a property that cannot hold null the default
            // gives a NOT NULL field.
            AllowNulls = attr.AllowNulls && TypeSupportsNulls;

            IsUsed = attr.IsUsed;

            // A key, name, code or date field without an explicit IsUsed counts as used.
            if (!IsUsed.HasValue) {
                if (attr.IsPrimaryKey || attr.IsNameField || attr.IsCodeField || attr.IsDateField) {
                    IsUsed = true;
                }
            }

            IsSecondary = attr.IsSecondary;
            IsPrimaryKey = attr.IsPrimaryKey;
            IsAutoInc = attr.IsAutoInc;
            IsCodeField = attr.IsCodeField;
            IsNameField = attr.IsNameField;
            IsDateField = attr.IsDateField;

            IncludeToFilters = attr.IncludeToFilters;
            IncludeToContainFilters = attr.IncludeToContainFilters;
            IncludeToGrouping = attr.IncludeToGrouping;
            IncludeToAggregate = attr.IncludeToAggregate;
            IncludeToColumns = attr.IncludeToColumns;

            FilterName = attr.FilterName;
            ColumnName = attr.ColumnName;

            if (AllowNulls && !TypeSupportsNulls) {
                throw new InvalidOperationException(string.Format("{0}.{1}: Заданный тип свойства {2} {3} не поддерживает NULL, однако поле помечено как поддерживающее NULL.",
                    TableDef.Name, Name, Property.Name, Property.PropertyType));
            }
        }

        internal void FinalInit() {
            if (IsReference) {
                DMMasterReferenceAttribute attr = Property.GetCustomAttribute<DMMasterReferenceAttribute>();

                // Resolved by name from the owning table's Columns, which must already be scanned.
                // An absent or empty NameColumn leaves it null.
                if (!string.IsNullOrEmpty(attr?.NameColumn)) {
                    NameColumn = ((EntityTableDef) TableDef).Columns[attr.NameColumn];
                }
            }
        }

        SqlType GetMasterReferenceType(DMDataFieldAttribute attr) {
            if (attr.Type != null) {
                return attr.Type;
            }

            // The key type is the first generic argument. CheckMasterReferenceType has already
            // guaranteed the generic shape. Example: EntityMasterReference<int, Customer> gives
            // int, then the SqlType mapped to int.
            Type argument = Property.PropertyType.GenericTypeArguments[0];
            SqlType type;

            if (!f_sql_type_map.TryGetValue(argument, out type)) {
                throw new DBObjectEception(this, string.Format("Не найден тип SQL для {0}.", argument));
            }

            return type;
        }

        void CheckMasterReferenceType(DMDataFieldAttribute attr) {
            // The lookup by table name also runs here, so an unknown name fails before the type
            // check.
            var table = TableDef.DatabaseDef.TableDefs[(attr as DMMasterReferenceAttribute).Table];

            if (!(table is EntityTableDef)) {
                throw new DBObjectEception(this, "DMMasterReference поле должно ссылаться на EntityTableDef.");
            }

            var proptype = Property.PropertyType;

            // All three conditions are required: a constructed generic type, the
            // EntityMasterReference<,> definition, and a record argument equal to the target
            // table's RecordType.
            if (!proptype.IsConstructedGenericType ||
                !proptype.GetGenericTypeDefinition().Equals(typeof(EntityMasterReference<,>))
                || !proptype.GenericTypeArguments[1].Equals(((EntityTableDef) table).RecordType)) {
                throw new DBObjectEception(this, string.Format("Поле {1}.{2}, помеченное DMMasterReference должно быть EntityMasterReference<TField,{0}>.", ((EntityTableDef) TableDef).RecordType, Property.DeclaringType, Property.Name));
            }
        }

        SqlType GetTypeFromAttr(DMDataFieldAttribute attr) {
            if (attr.Type != null) {
                return attr.Type;
            }

            SqlType type;

            // Uses the type without Nullable, so int? maps like int. The error message still shows
            // the declared type.
            if (!f_sql_type_map.TryGetValue(ActualPropertyType, out type)) {
                throw new DBObjectEception(this, string.Format("Не найден тип SQL для {0}.", Property.PropertyType));
            }

            return type;
        }
    }
}
