using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Класс, содержащий стандартные типы данных для БД.
    /// </summary>
    public static class SqlTypes {
		/// <summary>
        /// Возвращает SqlType по коду.
        /// </summary>
        public static SqlType GetType(SqlTypeCode code)
        {
            // Indexes f_types by the numeric code, so SqlTypeCode values must follow the order of
            // that array, starting at 0; an out-of-range code throws.
            return f_types[(int)code];
        }

        /// <summary>
        /// Стандартный SqlType. Целочисленное значение на 32 бита со знаком, является первичным ключем, индексированным, авто-инкрементным.
        /// </summary>
        public static readonly SqlType Integer;

        /// <summary>
        /// Стандартный SqlType. Целочисленное значение на 64 бита со знаком, является первичным ключем, индексированным, авто-инкрементным.
        /// </summary>
        public static readonly SqlType BigInteger;

		/// <summary>
		/// Стандартный SqlType. Строка переменной длины.
		/// </summary>
        public static readonly SqlType String;

		/// <summary>
		/// Стандартный SqlType. Текст неограниченной длины.
		/// </summary>
        public static readonly SqlType Text;

		/// <summary>
		/// Стандартный SqlType. 128-битное десичное значение с плавующей точкой (28/29 значащих цифр).
		/// </summary>
        public static readonly SqlType Decimal;

		/// <summary>
		/// Стандартный SqlType. Дата и время со стандартной точностью.
		/// </summary>
        public static readonly SqlType DateTime;

		/// <summary>
		/// Стандартный SqlType. Промежуток времени со стандартной точностью.
		/// </summary>
        public static readonly SqlType TimeSpan;

		/// <summary>
		/// Стандартный SqlType. Глобальный уникальынй идектификатор в 128 битном представлении.
		/// </summary>
        public static readonly SqlType Guid;

		/// <summary>
		/// Стандартный SqlType. Прозрачный набор байтов.
		/// </summary>
        public static readonly SqlType Binary;

		/// <summary>
		/// Стандартный SqlType. true или false.
		/// </summary>
        public static readonly SqlType Boolean;

        public static readonly SqlType Xml;

		/// <summary>
		/// Список стандартных SqlType.
		/// </summary>
        public static readonly ReadOnlyCollection<SqlType> Types;

		private static readonly SqlType[] f_types;

		#region Статический конструктор
		/// <summary>
		/// Статический конструктор, инициализирующий стандартные SqlType.
		/// </summary>
		static SqlTypes() {
            Integer = new SqlType(typeof(int), "int"
                , SqlTypeCaps.PrimaryKey | SqlTypeCaps.AutoInc | SqlTypeCaps.Index | SqlTypeCaps.FixedLength | SqlTypeCaps.Reference
                , () => 0u);
			BigInteger = new SqlType(typeof(long), "bigint"
                , SqlTypeCaps.PrimaryKey | SqlTypeCaps.AutoInc | SqlTypeCaps.Index | SqlTypeCaps.FixedLength | SqlTypeCaps.Reference
                , () => 0L);
			String = new SqlType(typeof(string), "string"
                , SqlTypeCaps.PrimaryKey | SqlTypeCaps.Index | SqlTypeCaps.Reference
				, () => "", 4086);
			Text = new SqlType(typeof(string), "text"
                , SqlTypeCaps.FixedLength
				, () => "");
			Decimal = new SqlType(typeof(decimal), "decimal"
				, SqlTypeCaps.Index | SqlTypeCaps.FixedLength
				, () => decimal.Zero);
			DateTime = new SqlType(typeof(System.DateTime), "datetime"
				, SqlTypeCaps.Index | SqlTypeCaps.FixedLength
				, () => System.DateTime.Now);
			TimeSpan = new SqlType(typeof(System.TimeSpan), "timespan"
				, SqlTypeCaps.Index | SqlTypeCaps.FixedLength
				, () => System.TimeSpan.Zero);
			Guid = new SqlType(typeof(System.Guid), "uniqueidentifier"
				, SqlTypeCaps.PrimaryKey | SqlTypeCaps.Index | SqlTypeCaps.FixedLength | SqlTypeCaps.Reference
				, () => System.Guid.NewGuid());
			Binary = new SqlType(typeof(byte[]), "binary"
				, SqlTypeCaps.Index
				, () => new byte[0], 4086);
			Boolean = new SqlType(typeof(bool), "bool"
				, SqlTypeCaps.FixedLength
				, () => false);
			// Default is null, so GetDefaultValue returns null for Xml instead of throwing.
			Xml = new SqlType(typeof(XDocument), "xml"
				, SqlTypeCaps.FixedLength
				, () => null);
			// Order here sets the meaning of each SqlTypeCode value used by GetType; new types go
			// at the end to keep existing codes valid.
			f_types = new SqlType[] {
				Integer, BigInteger, String, Text, Decimal, DateTime, TimeSpan, Guid, Binary, Boolean, Xml
			};
			// Exposes the same array read-only; the wrapper reflects f_types rather than holding a
			// copy.
			Types = Array.AsReadOnly(f_types);
		}
		#endregion
	}
}
