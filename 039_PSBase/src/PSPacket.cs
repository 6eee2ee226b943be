/*
 * Holds an ordered set of PSField values, looked up by name, that can be frozen. Fields live both
 * in a list, which fixes the order for enumeration and integer indexing, and in a case-insensitive
 * dictionary for lookup by name; Add is the only path that fills both. At most one field each can
 * carry the event number, source ID or timestamp role, and the matching properties read and write
 * through that field. The read-only flag is checked by Add and the role setters, and by every
 * field's Value setter, so a frozen packet rejects both new fields and value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PS3Intrf;

namespace PSBase
{
    [Serializable]
    public sealed class PSPacket : IPSPacket, ICloneable, IEnumerable<IPSField>
    {
        #region Внутренние методы

        private void CheckReadOnly()
        {
            if (f_read_only)
                throw new PSException(string.Format("{0} предназначен только для чтения.", this));
        }

        #endregion
        #region Внешний интерфейс IPSPacket

        /// <summary>
        /// Reads through the field's AsInt32, so an empty event field reads as 0, while a packet
        /// without an event field throws.
        /// </summary>
        public int Event
        {
            get
            {
                if (f_event_field == null)
                    throw new PSException("Пакет не имеет поле номера события.");
                return f_event_field.AsInt32;
            }
            set
            {
                // This runs before the missing-field check, so a read-only packet reports that it
                // is read-only first; the field's own setter repeats the same check.
                CheckReadOnly();
                if (f_event_field == null)
                    throw new PSException("Пакет не имеет поле номера события.");
                f_event_field.AsInt32 = value;
            }
        }

        public int SouceID
        {
            get
            {
                if (f_source_field == null)
                    throw new PSException("Пакет не имеет поле источника события.");
                // Unlike Event, conversion failures are swallowed here: a source value that
                // Convert.ToInt32 cannot handle, such as the text abc, reads as 0.
                try
                {
                    return f_source_field.AsInt32;
                }
                catch { return 0; }
            }
            set
            {
                CheckReadOnly();
                if (f_source_field == null)
                    throw new PSException("Пакет не имеет поле источника события.");
                f_source_field.AsInt32 = value;
            }
        }

        public DateTime DateTime
        {
            get
            {
                if (f_date_time_field == null)
                    throw new PSException("Пакет не имеет поле даты события.");
                return f_date_time_field.AsDateTime;
            }
            set
            {
                CheckReadOnly();
                if (f_date_time_field == null)
                    throw new PSException("Пакет не имеет поле даты события.");
                f_date_time_field.AsDateTime = value;
            }
        }

        public int Count
        {
            get { return f_list.Count; }
        }

        /// <summary>
        /// The dictionary ignores case using invariant-culture rules, so packet["code"] finds a
        /// field added as Code. An unknown name throws instead of returning null.
        /// </summary>
        public PSField this[string ident]
        {
            get
            {
                if (ident == null)
                    throw new ArgumentNullException("ident");
                PSField res;
                if (!f_map.TryGetValue(ident, out res))
                    throw new KeyNotFoundException(string.Format("Поле {0} не найдено в пакете.", ident));
                return res;
            }
        }

        IPSField IPSPacket.this[string ident]
        {
            get { return this[ident]; }
        }

        /// <summary>
        /// Indexes follow the order in which Add stored the fields.
        /// </summary>
        public PSField this[int index]
        {
            get
            {
                if ((index < 0) || (index >= f_list.Count))
                    throw new ArgumentOutOfRangeException("index", string.Format("В пакете не доступно поле с индексом {0}.", index));
                return f_list[index];
            }
        }

        IPSField IPSPacket.this[int index]
        {
            get { return this[index]; }
        }

        /// <summary>
        /// Every check runs before anything is stored, so a rejected call leaves the packet
        /// unchanged. Names must be unique ignoring case, and each special role may be used once.
        /// The PSField constructor can still throw, for example on a blank name, but it runs before
        /// the list and map are touched.
        /// </summary>
        public PSField Add(string name, object value = null, PSFieldType type = PSFieldType.Normal)
        {
            CheckReadOnly();

            if (name == null)
                throw new ArgumentNullException("name");
            if (f_map.ContainsKey(name))
                throw new ArgumentException(string.Format("Поле {0} уже существует в пакете.", name), "name");

            if (type == PSFieldType.Event && f_event_field != null)
                throw new ArgumentException("Пакет уже имеет поле номера события.", "type");
            if (type == PSFieldType.SourceID && f_source_field != null)
                throw new ArgumentException("Пакет уже имеет поле источника события.", "type");
            if (type == PSFieldType.DateTime && f_date_time_field != null)
                throw new ArgumentException("Пакет уже имеет поле даты события.", "type");

            PSField res = new PSField(this, name, value, type);
            f_list.Add(res);
            f_map[res.Name] = res;
            if (type == PSFieldType.Event)
                f_event_field = res;
            else if (type == PSFieldType.SourceID)
                f_source_field = res;
            else if (type == PSFieldType.DateTime)
                f_date_time_field = res;
            return res;
        }

        IPSField IPSPacket.Add(string name, object value, PSFieldType type)
        {
            return Add(name, value, type);
        }

        public bool IsReadOnly
        {
            get { return f_read_only; }
            // The setter has no guard, so a read-only packet can be made writable again.
            set { f_read_only = value; }
        }

        /// <summary>
        /// The IPSPacket constructor re-adds each field by name, value and type while the copy is
        /// still writable; the object initializer freezes it only afterwards. The field values are
        /// the same object references as in the source.
        /// </summary>
        public PSPacket MakeCopy(bool make_read_only = false)
        {
            return new PSPacket(this) { IsReadOnly = make_read_only };
        }

        IPSPacket IPSPacket.MakeCopy(bool make_read_only)
        {
            return MakeCopy(make_read_only);
        }

        #endregion
        #region Внешний методы

        /// <summary>
        /// The ICloneable copy is always writable, because MakeCopy defaults make_read_only to
        /// false.
        /// </summary>
        public object Clone()
        {
            return MakeCopy();
        }

        public IEnumerator<IPSField> GetEnumerator()
        {
            return f_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return f_list.GetEnumerator();
        }

        #endregion

        #region Внутренние поля

        private bool f_read_only;
        private List<PSField> f_list;
        /// <summary>
        /// A case-insensitive index over the same PSField objects that f_list holds.
        /// </summary>
        private Dictionary<string, PSField> f_map;
        /// <summary>
        /// Each special-role field is also in f_list and f_map; null means the packet has no field
        /// with that role.
        /// </summary>
        private PSField f_event_field;
        private PSField f_source_field;
        private PSField f_date_time_field;

        #endregion

        #region Создание экземпляров пакета

        public PSPacket()
        {
            f_date_time_field = null;
            f_event_field = null;
            f_list = new List<PSField>();
            f_map = new Dictionary<string, PSField>(StringComparer.InvariantCultureIgnoreCase);
            f_read_only = false;
            f_source_field = null;
        }

        /// <summary>
        /// Source fields pass through Add, so duplicate names (ignoring case) or repeated roles in
        /// the source throw exactly as they would when building the packet by hand.
        /// </summary>
        public PSPacket(IPSPacket packet)
            : this()
        {
            if (packet == null)
                throw new ArgumentNullException("packet");
            foreach (var field in packet)
                Add(field.Name, field.Value, field.Type);
        }

        public override string ToString()
        {
            // Fields print in list order, for example [Code=5;Name=NULL].
            return "[" + string.Join(";", this.f_list.Select(i => i.ToString())) + "]";
        }

        /// <summary>
        /// Uses the same case-insensitive match as the string indexer, so callers can test for a
        /// field before a lookup that would throw.
        /// </summary>
        public bool ContainsField(string ident)
        {
            if (ident == null)
                throw new ArgumentNullException("ident");
            return f_map.ContainsKey(ident);
        }

        #endregion
    }
}
