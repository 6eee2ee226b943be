/*
 * Holds one row of a table as an array of Field objects, one per field definition and in the same
 * order, so a field's position equals its definition's Index. Values are read and written by
 * position, by identifier or through the primary key. They can be copied between records of the
 * same definition and loaded from an IDataRecord through a provider's conversion. The record also
 * exposes itself as a read-only IDataRecord, turning each field's Value into the requested type
 * with Convert. Its owner can only be a Table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace TORDENO.DataModel
{
    public abstract class Record : DBObject, IEnumerable<Field>, IDataRecord
    {
        #region Поля текущего синтаксиса
        protected Field[] f_fields;
        #endregion
        #region Конструкторы текущего синтаксиса
        /// <summary>
        /// Создает запись на основании определения таблицы, к которой она относится.
        /// </summary>
        /// <param name="table">Определение таблицы, записью которой является этот объект.</param>
        protected Record(Table table)
        {
            #region Защита
            if (table == null) throw new ArgumentNullException("table");
            #endregion
            SetOwner(table);
            Defination = table.Defination;
            // Runs after Defination is set because CreateFields reads it; each field gets this
            // record as its owner.
            f_fields = CreateFields();
        }

        protected Record(TableDef defination)
        {
            #region Защита
            if (defination == null) throw new ArgumentNullException("defination");
            #endregion
            // Unlike the Table constructor, this one sets no owner and builds no fields.
            Defination = defination;
        }
        #endregion
        #region Свойства текущего синтаксиса
        public Table Table { get { return (Table)Owner; } }

        public TableDef Defination { get; private set; }

        public object PrimaryKey
        {
            get
            {
                // Returns null when the definition has no primary key, whereas setting the key in
                // that case throws.
                if (Defination.PrimaryKey == null) return null;
                return f_fields[Defination.PrimaryKey.Index].Value;
            }
            set
            {
                if (Defination.PrimaryKey == null) throw new DBObjectEception(this, "Данная таблица не имеет первичного ключа.");
                f_fields[Defination.PrimaryKey.Index].Value = value;
            }
        }

        public int Count { get { return f_fields.Length; } }

        public bool IsColorRecord { get { return false; } }
        #endregion
        #region Индексаторы текущего синтаксиса
        public Field this[int index] { get { return f_fields[index]; } }

        public Field this[string ident]
        {
            get
            {
                #region Защита
                if (ident == null) throw new ArgumentNullException("ident");
                #endregion
                FieldDef def;
                // Looks the identifier up among the definition's fields and returns the field at
                // that definition's Index. An unknown identifier throws KeyNotFoundException
                // naming the record.
                if (Defination.FieldDefs.TryGetValue(ident, out def)) return this[def.Index];
                throw new KeyNotFoundException(string.Format("Ключ {0} не найден в {1}.", ident, this));
            }
        }
        #endregion
        #region Методы текущего синтаксиса

        protected abstract Field CreateField(FieldDef fd);

        public override void SetOwner(DBObject owner)
        {
            // Null passes through to the base. Any other owner must be a Table, which the Table
            // property relies on when it casts Owner.
            if (owner != null && !(owner is Table))
                throw new DBObjectEception(this, "Попытка установки хозяина не Table.");
            base.SetOwner(owner);
        }

        public virtual void CopyTo(Record dest)
        {
            #region Защита
            if (dest == null) throw new ArgumentNullException("dest");
            // Both records must share one table definition so positions match field for field.
            // Values are then copied by index, not by identifier.
            if (this.Table.Defination != dest.Table.Defination) throw new ArgumentOutOfRangeException();
            #endregion
            for (int index = 0; index < Count; index++)
                dest[index].Value = this[index].Value;
        }

        public virtual Record CreateCopy()
        {
            // The copy comes from the owning table's CreateRecord and then receives this record's
            // values through CopyTo.
            var new_record = this.Table.CreateRecord();
            this.CopyTo(new_record);
            return new_record;
        }

        private Field[] CreateFields()
        {
            return Defination.FieldDefs.Select((i) => { Field f = CreateField(i); f.SetOwner(this); return f; } ).ToArray();
        }

        public virtual void Load(IDataRecord record, IDataProvider provider)
        {
            #region Защита
            if (record == null) throw new ArgumentNullException("record");
            #endregion
            // Columns are matched by position: the source record's column at each index must line
            // up with the definition's field at that index. Each value passes through
            // provider.FromSqlValue before it is stored.
            for (int index = 0; index < Count; index++)
                this[index].Value = provider.FromSqlValue(Table.Defination.FieldDefs[index], 
                    record.GetValue(index));
        }

        public override string ToString()
        {
            // Joins each field's text with commas inside brackets, so two fields printing 1 and
            // abc give "[1,abc]".
            return "[" + string.Join(",", this.Select((i) => i.ToString())) + "]";
        }
        #endregion
        #region Методы унаследованные от IEnumerable<Field>
        public IEnumerator<Field> GetEnumerator()
        {
            return ((IEnumerable<Field>)f_fields).GetEnumerator();
        }
        #endregion
        #region Методы унаследованные от IEnumerable
        IEnumerator IEnumerable.GetEnumerator()
        {
            return f_fields.GetEnumerator();
        }
        #endregion
        #region Методы унаследованные от IDataRecord
        int IDataRecord.FieldCount
        {
            get { return f_fields.Length; }
        }

        /// <summary>
        /// The typed getters pass Value to Convert, so a null value comes back as Convert's result
        /// for null rather than throwing: 0 from GetInt32, false from GetBoolean, an empty string
        /// from GetString.
        /// </summary>
        bool IDataRecord.GetBoolean(int i)
        {
            return Convert.ToBoolean(this[i].Value);
        }

        byte IDataRecord.GetByte(int i)
        {
            return Convert.ToByte(this[i].Value);
        }

        Int64 IDataRecord.GetBytes(int i, Int64 fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return this[i].GetBytes(fieldOffset, buffer, bufferoffset, length);
        }

        char IDataRecord.GetChar(int i)
        {
            return Convert.ToChar(this[i].Value);
        }

        Int64 IDataRecord.GetChars(int i, Int64 fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return this[i].GetChars(fieldoffset, buffer, bufferoffset, length);
        }

        IDataReader IDataRecord.GetData(int i)
        {
            throw new NotSupportedException();
        }

        string IDataRecord.GetDataTypeName(int i)
        {
            // Returns the SqlType name, such as "int", rather than a provider's type name.
            return this[i].Defination.Type.Name;
        }

        DateTime IDataRecord.GetDateTime(int i)
        {
            return Convert.ToDateTime(this[i].Value);
        }

        decimal IDataRecord.GetDecimal(int i)
        {
            return Convert.ToDecimal(this[i].Value);
        }

        double IDataRecord.GetDouble(int i)
        {
            return Convert.ToDouble(this[i].Value);
        }

        Type IDataRecord.GetFieldType(int i)
        {
            return this[i].Defination.Type.Type;
        }

        float IDataRecord.GetFloat(int i)
        {
            return Convert.ToSingle(this[i].Value);
        }

        Guid IDataRecord.GetGuid(int i)
        {
            var val = this[i].Value;
            // Null gives Guid.Empty and a boxed Guid is returned as is. Anything else is parsed
            // from its string form, which throws FormatException if that text is not a Guid.
            if (val == null) return Guid.Empty;
            if (val is Guid) return (Guid)val;
            return Guid.Parse(val.ToString());
        }

        short IDataRecord.GetInt16(int i)
        {
            return Convert.ToInt16(this[i].Value);
        }

        int IDataRecord.GetInt32(int i)
        {
            return Convert.ToInt32(this[i].Value);
        }

        Int64 IDataRecord.GetInt64(int i)
        {
            return Convert.ToInt64(this[i].Value);
        }

        string IDataRecord.GetName(int i)
        {
            return Defination.FieldDefs[i].Name;
        }

        int IDataRecord.GetOrdinal(string name)
        {
            return Defination.FieldDefs[name].Index;
        }

        string IDataRecord.GetString(int i)
        {
            return Convert.ToString(this[i].Value);
        }

        object IDataRecord.GetValue(int i)
        {
            return this[i].Value;
        }

        int IDataRecord.GetValues(object[] values)
        {
            // Copies no more than the shorter of the record and the array: with 5 fields and a
            // 3-slot array, slots 0 to 2 are filled and 3 is returned. A null array returns 0.
            if (values == null) return 0;
            int ints = Math.Min(Count, values.Length);
            for (int i = 0; i < ints; i++)
                values[i] = this[i].Value;
            return ints;
        }

        bool IDataRecord.IsDBNull(int i)
        {
            // A field counts as DB null when it has no value.
            return !this[i].HasValue;
        }

        object IDataRecord.this[string name]
        {
            get { return this[name].Value; }
        }

        object IDataRecord.this[int i]
        {
            get { return this[i].Value; }
        }
        #endregion
    }
}
