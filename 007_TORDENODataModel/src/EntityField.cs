/*
 * Exposes one property of a record object as a Field, through the EntityFieldDef's PropertyInfo
 * applied to the wrapped record's Value. For reference properties the property holds a
 * MasterReference, and the field reads and writes its Key. Other values are converted to the
 * property's underlying type on write. The owner must be an EntityRecord<TRecord>, which keeps the
 * Record cast valid.
 */
using System;

namespace TORDENO.DataModel {
    /// <summary>
    /// Представляет собой поле, записи типа EntityRecord.
    /// </summary>
    public sealed class EntityField<TRecord> : Field where TRecord : class {
        /// <summary>
        /// Описывает типизированное поле.
        /// </summary>
        public new EntityFieldDef Defination {
            get { return (EntityFieldDef) base.Defination; }
        }

        /// <summary>
        /// Записи.
        /// </summary>
        public new EntityRecord<TRecord> Record {
            get { return (EntityRecord<TRecord>) base.Record; }
        }

        /// <summary>
        /// Значение поля.
        /// </summary>
        public override object Value {
            get {
                // The property is read on every access. Nothing is cached.
                var value = Defination.Property.GetValue(Record.Value);

                // Для ссылки возвращаем ключ.
                if (value is MasterReference) {
                    value = (value as MasterReference).Key;
                }

                return value;
            }
            set {
                CheckWritable();

                object v = value;

                // DBNull, as handed out by data readers, becomes null before reaching the property
                // or the Key.
                if (v is DBNull) {
                    v = null;
                }

                // A reference write mutates the existing MasterReference, so the property must
                // already hold one. Otherwise the value is converted to ActualPropertyType: a long
                // 5 written to an int? property becomes int 5. Null skips conversion.
                if (Defination.IsReference) {
                    // Для ссылки устанавливаем ключ.
                    var mr = (MasterReference) Defination.Property.GetValue(Record.Value);
                    mr.Key = v;
                }
                else {
                    // Просто конвертируем объект
                    // в соответствующий тип и устанавливаем его.
                    Defination.Property.SetValue(Record.Value,
                        v == null ? null : System.Convert.ChangeType(v, Defination.ActualPropertyType));
                }
            }
        }

        /// <summary>
        /// Создание объекта.
        /// </summary>
        /// <param name="fd"></param>
        public EntityField(EntityFieldDef fd) : base(fd) {
        }

        /// <summary>
        /// Rejecting other owners keeps the EntityRecord&lt;TRecord&gt; cast in Record from failing
        /// later.
        /// </summary>
        public override void SetOwner(DBObject owner) {
            if (!(owner is EntityRecord<TRecord>)) {
                throw new DBObjectEception(this, string.Format("Владельцем может быть только EntityRecord<{0}>", typeof(TRecord)));
            }

            base.SetOwner(owner);
        }

        public override long GetBytes(long fieldOffset, byte[] buffer, int bufferoffset, int length) {
            throw new NotImplementedException();
        }

        public override long GetChars(long fieldOffset, char[] buffer, int bufferoffset, int length) {
            throw new NotImplementedException();
        }
    }
}
