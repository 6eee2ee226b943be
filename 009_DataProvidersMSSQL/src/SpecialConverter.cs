/*
 * Converts the TimeSpan type to and from a SQL Server bigint that holds whole milliseconds, using
 * a pair of delegates that are kept per instance. TypeConverter's static constructor registers
 * SpecialConverters after the standard converters, so "bigint" maps to both BigInteger and
 * TimeSpan. On writing, the to-delegate runs first and a null result becomes DBNull. On reading,
 * the from-delegate runs first and a DBNull result becomes null.
 */
using TORDENO.DataModel;

namespace DataProviders.MSSQL
{
    using System;
    using System.Text;

    /// <summary>
    /// Класс для конвертации специальных типов
    /// </summary>
    internal sealed class SpecialConverter : TypeConverter
    {
        /// <summary>
        /// Специальные преобразователи
        /// </summary>
        public static readonly SpecialConverter[] SpecialConverters = new[] {
            new SpecialConverter(SqlTypes.TimeSpan, "bigint", (fd, value) => value == null || value is DBNull ? null : (object)(long)((TimeSpan)value).TotalMilliseconds, (fd, value) => value is DBNull ? null : (object)TimeSpan.FromMilliseconds((double)(long)value)),
        };

        /// <summary>
        /// Получает функцию преобразования в значение SQL.
        /// </summary>
        public Func<FieldDef, object, object> ToSqlValueConverter { get; private set; }
        /// <summary>
        /// Получает функцию преобразования из значения SQL.
        /// </summary>
        public Func<FieldDef, object, object> FromSqlValueConverter { get; private set; }

        public SpecialConverter(SqlType type, string sql_type_name, Func<FieldDef, object, object> to_sql_value_converter, Func<FieldDef, object, object> from_sql_value_converter)
            : base(type, sql_type_name)
        {
            ToSqlValueConverter = to_sql_value_converter;
            FromSqlValueConverter = from_sql_value_converter;
        }
        /// <summary>
        /// A length is added only when it is asked for and the type is not fixed-length; for
        /// example, with a Length of 50 the result is the type name followed by "(50)".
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
        public override object ToSqlValue(FieldDef fd, object value)
        {
            // For the TimeSpan entry, 2.5 seconds gives TotalMilliseconds 2500.0, which is stored
            // as 2500L; the cast to long drops any part below a millisecond.
            var lf_result = ToSqlValueConverter(fd, value);
            if (lf_result == null)
            {
                lf_result = DBNull.Value;
            }
            return lf_result;
        }
        public override object FromSqlValue(FieldDef fd, object value)
        {
            // For the TimeSpan entry, a stored 2500L is read back as a TimeSpan of 2.5 seconds.
            var lf_result = FromSqlValueConverter(fd, value);
            if (lf_result is DBNull)
            {
                lf_result = null;
            }
            return lf_result;
        }
    }
}
