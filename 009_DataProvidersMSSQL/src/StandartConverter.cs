/*
 * Converts the plain column types, each bound to one SQL Server type name in StandartConverters,
 * for example Decimal to "money". TypeConverter's static constructor registers all of these ahead
 * of the special converters. On writing, null becomes DBNull and strings are cut to the field
 * length. On reading, DBNull becomes null, and every other value in either direction passes
 * through unchanged.
 */
using TORDENO.DataModel;

namespace DataProviders.MSSQL
{
    using System;
    using System.Text;

    /// <summary>
    /// Класс для конвертации стандартных типов
    /// </summary>
    internal sealed class StandartConverter : TypeConverter
    {
        /// <summary>
        /// Стандартные преобразователи
        /// </summary>
        public static readonly StandartConverter[] StandartConverters = new[] {
            new StandartConverter(SqlTypes.BigInteger, "bigint"),
            new StandartConverter(SqlTypes.Binary, "varbinary"),
            new StandartConverter(SqlTypes.DateTime, "datetime"),
            new StandartConverter(SqlTypes.Decimal, "money"),
            new StandartConverter(SqlTypes.Guid, "uniqueidentifier"),
            new StandartConverter(SqlTypes.Integer, "int"),
            new StandartConverter(SqlTypes.String, "varchar"),
            new StandartConverter(SqlTypes.Text, "text"),
            new StandartConverter(SqlTypes.Boolean, "bit"),
            new StandartConverter(SqlTypes.Xml, "xml"),
        };

        public StandartConverter(SqlType type, string sql_type_name)
            : base(type, sql_type_name)
        {
        }
        /// <summary>
        /// The length goes in parentheses after the name only when include_length is true and the
        /// type lacks FixedLength; for example, varchar with a Length of 100 gives "varchar(100)".
        /// </summary>
        public override string GetSqlType(FieldDef fd, bool include_length)
        {
            var lf_result = new StringBuilder();
            lf_result.Append(SqlTypeName);

            //проверка длины
            if (include_length && !Type.Caps.HasFlag(SqlTypeCaps.FixedLength))
            {
                //это переменная длина, выделяем память
                lf_result.AppendFormat("({0})", fd.Length);
            }

            //возвращаем результат
            return lf_result.ToString();
        }
        /// <summary>
        /// When fd is null, no cutting is done and only the null-to-DBNull mapping applies.
        /// </summary>
        public override object ToSqlValue(FieldDef fd, object value)
        {
            if (value == null)
            {
                value = DBNull.Value;
            }
            else
            {
                // обрезаем только строки
                if (fd != null && fd.Type == SqlTypes.String)
                {
                    // ToString is used only to measure the text; the original object is returned
                    // unless the text is too long.
                    var l_val = value.ToString();
                    // A field of length 0 is a column without a length: nothing is cut.
                    if (fd.Length > 0 && l_val.Length > fd.Length)
                    {
                        // For example, with Length 5, "abcdefgh" becomes "abcde".
                        l_val = l_val.Substring(0, fd.Length);
                        value = l_val;
                    }
                }

            }
            return value;
        }
        /// <summary>
        /// Values other than DBNull come back as read and are not cast to the field's type.
        /// </summary>
        public override object FromSqlValue(FieldDef fd, object value)
        {
            if (value is System.DBNull)
            {
                value = null;
            }
            return value;
        }
    }
}
