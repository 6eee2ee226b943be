/*
 * Holds one named, typed value inside a PSPacket and offers typed views of that value. A field has
 * no read-only flag of its own: every write goes through Value, which asks the owning packet
 * whether it is read-only, so freezing the packet freezes all of its fields. The typed getters
 * treat both null and DBNull as empty and then return a zero-like default. A copy is always bound
 * to a new owner packet through the same constructor checks.
 */
using System;
using PS3Intrf;

namespace PSBase
{
    [Serializable]
    public sealed class PSField : IPSField
    {
        #region Внутренние поля

        /// <summary>
        /// The owner packet is set once by the constructor, which rejects null, so IsReadOnly can
        /// dereference it without a check.
        /// </summary>
        private PSPacket f_packet;
        private string f_name;
        private PSFieldType f_type;
        private object f_value;

        #endregion
        #region Внешний интерфейс IPSField

        IPSPacket IPSField.Packet
        {
            get { return f_packet; }
        }

        public PSPacket Packet
        {
            get { return f_packet; }
        }

        public string Name
        {
            get { return f_name; }
        }

        public PSFieldType Type
        {
            get { return f_type; }
        }

        public bool IsReadOnly
        {
            get { return f_packet.IsReadOnly; }
        }

        private void CheckReadOnly()
        {
            if (IsReadOnly)
                throw new PSException(string.Format("{0} предназначен только для чтения.", this));
        }

        public object Value
        {
            get { return f_value; }
            set
            {
                CheckReadOnly();

                // This uses object ==, which compares references, so the early exit only skips
                // writing the very same instance; two separately boxed equal numbers still pass
                // through.
                if (value == f_value)
                    return;

                // Null becomes DBNull.Value. When the constructor passes null, the check above has
                // already returned because f_value starts as null, so such a field keeps null
                // rather than DBNull; IsEmpty accepts both.
                if (value == null)
                {
                    f_value = DBNull.Value;
                    return;
                }

                f_value = value;
                return;
            }
        }

        public bool IsEmpty
        {
            get { return f_value == null || (f_value is DBNull); }
        }

        public int AsInt32
        {
            get
            {
                if (!IsEmpty)
                    return Convert.ToInt32(f_value);
                return 0;
            }
            set { this.Value = value; }
        }

        public long AsInt64
        {
            get
            {
                if (!IsEmpty)
                    return Convert.ToInt64(f_value);
                return 0;
            }
            set { this.Value = value; }
        }

        public string AsString
        {
            get
            {
                if (!IsEmpty)
                    return f_value.ToString();
                return "";
            }
            set { this.Value = value; }
        }

        public decimal AsDecimal
        {
            get
            {
                if (!IsEmpty)
                    return Convert.ToDecimal(f_value);
                return 0M;
            }
            set { this.Value = value; }
        }

        public DateTime AsDateTime
        {
            get
            {
                if (!IsEmpty)
                    return Convert.ToDateTime(f_value);
                return DateTime.MinValue;
            }
            set { this.Value = value; }
        }

        /// <summary>
        /// Stored as an Int32 count of milliseconds, matching the setter's cast of
        /// TotalMilliseconds. For example, 1.5 seconds is stored as 1500 and read back as
        /// 00:00:01.5; fractions of a millisecond are dropped by the cast.
        /// </summary>
        public TimeSpan AsTimeSpan
        {
            get
            {
                if (!IsEmpty)
                    return TimeSpan.FromMilliseconds(AsInt32);
                return TimeSpan.Zero;
            }
            set { this.Value = (int)value.TotalMilliseconds; }
        }

        /// <summary>
        /// Uses the same millisecond encoding as AsTimeSpan, for callers that convert values
        /// without going through a field.
        /// </summary>
        public static int TimeSpanToInt(TimeSpan value)
        {
            return (int)(value.TotalMilliseconds);
        }

        public static TimeSpan IntToTimeSpan(int value)
        {
            return TimeSpan.FromMilliseconds(value);
        }

        /// <summary>
        /// The copy keeps the name, the type and the same stored object reference. Because it goes
        /// through the constructor, a read-only new owner makes the copy throw. The copy is not
        /// registered in new_owner's list or map; only PSPacket.Add does that.
        /// </summary>
        public PSField MakeCopy(PSPacket new_owner)
        {
            if (new_owner == null)
                throw new ArgumentNullException("new_owner");
            return new PSField(new_owner, this.f_name, this.f_value, this.f_type);
        }

        /// <summary>
        /// This interface version accepts only a concrete PSPacket, because the constructor needs
        /// one.
        /// </summary>
        IPSField IPSField.MakeCopy(IPSPacket new_owner)
        {
            if (new_owner == null)
                throw new ArgumentNullException("new_owner");
            if (!(new_owner is PSPacket))
                throw new ArgumentException("Владелец поля копии не является PSPacket.", "new_owner");
            return new PSField((PSPacket)new_owner, this.f_name, this.f_value, this.f_type);
        }

        #endregion

        #region Создание экземпляров поля

        internal PSField(PSPacket packet, string name, object value, PSFieldType type)
        {
            if (packet == null)
                throw new ArgumentNullException("packet");
            if (name == null)
                throw new ArgumentNullException("name");
            // Null is checked first so that it gives ArgumentNullException; blank or
            // whitespace-only names then get ArgumentException.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Имя поля не может быть пустым.", "name");

            f_packet = packet;
            this.f_name = name;
            this.f_type = type;
            // The value is assigned through the property so that the null handling and the owner's
            // read-only check both apply; a read-only packet makes construction throw.
            Value = value;
        }

        public override string ToString()
        {
            // Empty fields print as NULL; for example, a field Code holding 5 prints Code=5.
            return string.Format("{0}={1}", Name, IsEmpty? "NULL" : Value.ToString());
        }

        #endregion
    }
}
