using System;
using System.Linq;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Определение записи сущности.
    /// Эта таблица может содержать таблицы поиска.
    /// </summary>
    public abstract class BaseEntityRecord : Record
    {
        #region Свойства объекта.

        // Возвращает чистое значение записи.
        public abstract object UntypedValue { get; }

        // Типизированное определение записи.
        public new EntityTableDef Defination
        {
            get { return (EntityTableDef)base.Defination; }
        }

        #endregion Свойства объекта.

        #region Секция открытых методов.

        // Создание строчки из определения таблицы сущности.
        protected BaseEntityRecord(BaseEntityTable table) : base(table) { }

        // Создание фейковой записи.
        protected BaseEntityRecord(EntityTableDef table_def) : base(table_def) { }

        #endregion Секция открытых методов.
    }

    /// <summary>
    /// Реализация записи сущности.
    /// </summary>
    /// <typeparam name="TRecord">Тип записи с данными.</typeparam>
    public sealed class EntityRecord<TRecord> : BaseEntityRecord
        where TRecord : class
    {
        #region Свойства объекта.

        // Таблица, к которой принадлежит запись.
        public new EntityTable<TRecord> Table
        {
            get { return (EntityTable<TRecord>)Owner; }
        }

        // Получение реализации записи для чтения и записи.
        public TRecord Value { get; private set; }

        // Возвращает чистое значение записи.
        public override object UntypedValue
        {
            get { return Value; }
        }

        #endregion Свойства объекта.

        #region Секция открытых методов.

        // Создание строчки из определения таблицы сущности.
        public EntityRecord(EntityTable<TRecord> table, TRecord value = null)
            : base(table)
        {
            if (value != null)
                Value = value;
            else
            {
                // TRecord needs a constructor that takes the EntityRecord, because this instance
                // is passed to it.
                Value = (TRecord)Activator.CreateInstance(typeof(TRecord), this);
                // Master references and nested tables are filled in before InitRecord, so the
                // record's own init can use them.
                InitMasterReferences();
                InitNestedTables();
                if (Value is IDMInitRecord) (Value as IDMInitRecord).InitRecord();
            }
        }

        // Создание фейковой записи.
        public EntityRecord(EntityTableDef table_def, TRecord value)
            : base(table_def)
        {
            if (value == null) throw new ArgumentNullException("value");
            // A subclass of the defined record type is also accepted.
            if (!typeof(TRecord).Equals(Defination.RecordType) && !typeof(TRecord).IsSubclassOf(Defination.RecordType))
                throw new DBObjectEception(this, string.Format("Неправильное определение таблицы для {0}.", typeof(TRecord)));
            Value = value;
        }

        // Инициализация ссылок на таблицы-мастера.
        private void InitMasterReferences()
        {
            // Создаём ссылки на таблицы-мастера.
            foreach (EntityFieldDef efd in Defination.FieldDefs.Where(i => i.IsReference).OfType<EntityFieldDef>())
                efd.Property.SetValue(Value, Activator.CreateInstance(efd.Property.PropertyType, Table, efd, Value));

            // Если используется отложенная инициализация строки, подставляем её здесь.
            if (Table.ReferencedRecord != null) this[Table.ReferenceFieldDef.Index].Value = Table.ReferencedRecord.PrimaryKey;
        }

        // Инициализация вложенных таблиц.
        private void InitNestedTables()
        {
            // Создаём вложенные таблицы.
            foreach (EntityNestedTable ent in Defination.NestedTables)
            {
                // Each nested table is bound to this record through its reference field.
                BaseEntityTable bet = (BaseEntityTable)Activator.CreateInstance(typeof(EntityTable<>).MakeGenericType(ent.NestedRecordType), ent.NestedTableDef, ent.ReferenceFieldDef, this);
                // The nested table shares the database of the owning table.
                bet.SetOwner(Table.Database);
                ent.Property.SetValue(Value, bet);
            }
        }

        // Отклонение попытки установки хозяина не EntityTable<TRecord>.
        public override void SetOwner(DBObject owner)
        {
            if (owner != null && !(owner is EntityTable<TRecord>))
                throw new DBObjectEception(this, string.Format("Попытка установки хозяина не EntityTable<{0}>.", typeof(TRecord)));
            base.SetOwner(owner);
        }

        // Типизированное создание поля.
        protected override Field CreateField(FieldDef fd)
        {
            if (!(fd is EntityFieldDef)) throw new ArgumentException("EntityRecord поддерживает только определения полей EntityFieldDef.", "fd");
            return new EntityField<TRecord>((EntityFieldDef)fd);
        }

        // Переопределение загрузки с поддержкой выделенных полей поиска.
        public override void Load(System.Data.IDataRecord record, IDataProvider provider)
        {
            base.Load(record, provider);
            // Lookup values follow the regular fields in the data record, so column count plus the
            // lookup index gives the column; with 5 fields, lookup 0 is read from column 5.
            int lookup_count = Count;
            for (int i = 0; i < Table.Defination.Lookups.Count; i++)
            {
                object value = record.GetValue(lookup_count + i);
                // DBNull is turned into null so the lookup property can be set.
                if (value is DBNull) value = null;
                // This order must match the order in which GetSelectionFields appends lookups.
                Table.Defination.Lookups[i].Property.SetValue(Value, value);
            }
        }

        #endregion Секция открытых методов.
    }
}
