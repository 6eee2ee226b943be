using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Общий интерфейс определения ссылок на записи в главной таблице.
    /// Данный тип реализует общие возможности ссылки на записи в главной таблице для строковых и числовых ключей.
    /// </summary>
    /// <typeparam name="TRecord">Тип записи в главной таблице.</typeparam>
    [Serializable]
    public sealed class EntityMasterReference<TField, TRecord> : MasterReference, INotifyPropertyChanged, IComparable<EntityMasterReference<TField, TRecord>>, IEquatable<EntityMasterReference<TField, TRecord>>, IComparable
        where TRecord : class
    {
        #region Поля объекта.

        /// <summary>
        /// Содержит признак того, что ссылка не сброшена.
        /// </summary>
        private bool f_has_reference;

        /// <summary>
        /// Содержит значение ключа, на который указывает ссылка.
        /// </summary>
        private TField f_key;

        /// <summary>
        /// Содержит, если не null, ссылочную запись.
        /// </summary>
        [NonSerialized]
        private TRecord f_record;

        /// <summary>
        /// Определяет отображаемое имя записи, или null, если оно отсутствует.
        /// </summary>
        [NonSerialized]
        private PropertyInfo f_name_property;

        /// <summary>
        /// Хранит хозяина ссылки.
        /// </summary>
        [NonSerialized]
        private object f_holder;

        #endregion Поля объекта.

        #region Свойства объекта.

        // Таблица, на записи которой указывает ссылка.
        public EntityTable<TRecord> MasterTable
        {
            get { return (EntityTable<TRecord>)base.MasterTable; }
        }

        // Признак того, что ссылка установлена.
        public override bool HasReference
        {
            get { return f_has_reference; }
        }

        /// <summary>
        /// Получает или устанавливает ключ связывания, инициализация ссылки прерывает её связывание с таблицей.
        /// </summary>
        public TField TypedKey
        {
            get { return f_key; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                f_key = value; // Запоминаем ключ связывания.
                // A key equal to default(TField), such as 0 or null, counts as no reference, so a
                // record whose real key is 0 cannot be referenced this way.
                f_has_reference = value != null && !value.Equals(default(TField)); // Отмечаемся, что ссылка установлена.
                // Dropping the cached record makes the next TypedRecord read reload it for the new
                // key.
                f_record = null; // Сбрасываем ссылочную запись.
                // Если есть подписчики на изменение свойства, обработаем событие.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("TypedKey"));
            }
        }

        // Получение или установка ключа, на который указывает ссылка.
        public override object Key
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return f_has_reference ? TypedKey : null; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { TypedKey = value != null ? (TField)Convert.ChangeType(value, typeof(TField)) : default(TField); }
        }

        // Реализация типизированной записи, на которую указывает ссылка.
        public TRecord TypedRecord
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                // With no reference, Reload leaves the record null, so every read retries the
                // lookup and returns null.
                if (f_record == null) Reload();
                return f_record;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { SetRecord(value); }
        }

        // Получает запись, на которую указывает ссылка.
        public override Record Record
        {
            // A new wrapper is built on every read, so two reads give different Record objects
            // over the same data.
            get { return new EntityRecord<TRecord>(MasterTable, TypedRecord); }
        }

        /// <summary>
        /// Получает дружественное имя, на которое указывает ссылка в главной таблице.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                // The name is read from the holder, not from the referenced record, so
                // NameProperty must be declared on the holder's type; without it the key text is
                // used.
                var __result = NameProperty != null ? NameProperty.GetValue(f_holder)?.ToString() : Key?.ToString();
                // Both an empty name and a missing reference show the "НЕ ЗАДАНО" placeholder.
                return string.IsNullOrWhiteSpace(__result) ? "НЕ ЗАДАНО" : __result;
            }
        }

        // Определение именующего свойства.
        public PropertyInfo NameProperty
        {
            get { return f_name_property; }
            internal set { f_name_property = value; }
        }

        #endregion Свойства объекта.

        #region События объекта.

        // Событие изменения свойств объекта.
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion События объекта.

        #region Секция открытых методов.

        // Инициализация ссылки значениями по умолчанию.
        public EntityMasterReference(BaseEntityTable table, EntityFieldDef field_def, object holder)
            : base(GetMasterTable(table, field_def))
        {
            // The holder is needed later to read the naming property for FriendlyName.
            if (holder == null) throw new ArgumentNullException("holder");
            f_holder = holder;
            f_key = default(TField); // Сброс ключа через специальное значение.
            f_has_reference = false; // Сброс ссылки.
            f_record = default(TRecord); // Сброс ссылочных данных.
            NameProperty = field_def.NameColumn?.Property; // Определение именующего свойства.
        }

        // Получение главной таблицы ссылки.
        private static EntityTable<TRecord> GetMasterTable(Table table, EntityFieldDef field_def)
        {
            if (table == null) throw new ArgumentNullException("table");
            if (field_def == null) throw new ArgumentNullException("field_def");
            // The field must belong to this table's definition and be a reference field; anything
            // else is treated as out of range.
            if (table.Defination != field_def.TableDef || !field_def.IsReference)
                throw new ArgumentOutOfRangeException("field_def");
            // The master table is looked up by name in the same database, and the cast fails if
            // its record type is not TRecord.
            return (EntityTable<TRecord>)table.Database.Tables[field_def.MasterTableDef.Name];
        }

        // Перезагрузка строки, на которую указывает ссылка.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Reload()
        {
            f_record = null;
            // The lookup by primary key expects at most one row; SingleOrDefault throws if more
            // match, and gives null if the row is gone.
            if (f_has_reference)
                f_record = MasterTable.Select(new DataFilters.Equals(MasterTable.GetFieldIdent(MasterTable.Defination.PrimaryKey, true), f_key)).SingleOrDefault();
        }

        // Устанавливает связь ссылки непосредственно на запись связывания, рвёт сохранённую ссылочную целостность.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SetRecord(TRecord record)
        {
            if (record != null)
            {
                EntityRecord<TRecord> er = new EntityRecord<TRecord>(MasterTable, record);
                if (er.PrimaryKey == null) throw new DataModelException("Запись не имеет первичного ключа.");
                // Unlike TypedKey, this setter marks the reference as set even when the key equals
                // default(TField), and it raises no PropertyChanged.
                f_key = (TField)Convert.ChangeType(er.PrimaryKey, typeof(TField));
                f_has_reference = true;
                f_record = record;
            }
            else
                Key = null;
        }

        // Возвращает строковое представление объекта.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override string ToString()
        {
            if (!HasReference) return "";
            return f_key.ToString();
        }

        // Сравнение ключей, равенство и хэш-код.
        public int CompareTo(EntityMasterReference<TField, TRecord> other)
        {
            if (other == null) throw new ArgumentNullException("other");
            // Equal references sort together before names are compared, so two unset references
            // compare as 0.
            if (Equals(other)) return 0;
            // FriendlyName never returns null, so ordering is always by display name.
            if (FriendlyName != null) return FriendlyName.CompareTo(other.FriendlyName);
            if (other.FriendlyName == null) return 0;
            return -1;
        }
        int IComparable.CompareTo(object obj)
        {
            if (obj is EntityMasterReference<TField, TRecord>) return CompareTo((EntityMasterReference<TField, TRecord>)obj);
            throw new ArgumentException(string.Format("Неверный тип аргумента {0}", "obj"));
        }
        public bool Equals(EntityMasterReference<TField, TRecord> other)
        {
            if (other == null) return false;
            // Two unset references are equal whatever key values they hold.
            if (!HasReference) return !other.HasReference;
            return TypedKey.Equals(other.TypedKey);
        }
        public override bool Equals(object obj)
        {
            return obj is EntityMasterReference<TField, TRecord> && Equals((EntityMasterReference<TField, TRecord>)obj);
        }
        public override int GetHashCode()
        {
            // Matches Equals: every unset reference hashes to 0, because Key is null when there is
            // no reference.
            return Key == null ? 0 : Key.GetHashCode();
        }

        // Восстановление ссылки.
        public override void Restore(DMRestoreContext ctx)
        {
            base.Restore(ctx);
            // Restores the fields marked NonSerialized, which are lost after deserialization.
            NameProperty = ((EntityFieldDef)ctx.FieldDef).NameColumn?.Property;
            f_holder = ctx.Holder;
        }

        #endregion Секция открытых методов.
    }
}
