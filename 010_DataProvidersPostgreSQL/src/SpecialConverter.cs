/*
 * Converts model types whose values need custom handling, giving each direction to a lambda
 * supplied at construction. TypeConverter's static constructor adds SpecialConverters to the
 * shared Converters list after the standard ones.
 */
using System;

using TORDENO.DataModel;
using NpgsqlTypes;
using System.Text;

namespace DataProviders.PostgreSQL
{
	/// <summary>
	/// Конвертер для типов данных, требующих особого подхода.
	/// </summary>
	internal sealed class SpecialConverter : TypeConverter
	{
		public Func<FieldDef, object, object> ToSqlValueConverter { get; private set; }
		public Func<FieldDef, object, object> FromSqlValueConverter { get; private set; }


		public SpecialConverter(SqlType type, string sql_type_name, NpgsqlDbType pg_sql_type,
			Func<FieldDef, object, object> to_sql_value_converter,
			Func<FieldDef, object, object> from_sql_value_converter)
			: base(type, sql_type_name, pg_sql_type)
		{
			this.ToSqlValueConverter = to_sql_value_converter;
			this.FromSqlValueConverter = from_sql_value_converter;
		}

		public override string GetSqlType(FieldDef fd, bool include_length)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(this.SqlTypeName);
			// Unlike the standard converter, no type is exempted here; only the FixedLength
			// capability suppresses the length.
			if ((include_length && !this.Type.Caps.HasFlag(SqlTypeCaps.FixedLength)))
			{
				sb.AppendFormat("({0})", fd.Length);
			}

			return sb.ToString();
		}

		public override object ToSqlValue(FieldDef fd, object value)
		{
			// The lambda gets the raw value, which may be null or DBNull. A null result becomes
			// DBNull.Value, so the parameter is sent as SQL NULL.
			object result = this.ToSqlValueConverter(fd, value);
			if (result == null)
			{
				result = DBNull.Value;
			}

			return result;
		}

		public override object FromSqlValue(FieldDef fd, object value)
		{
			// Only a DBNull result is mapped to null here.
			object result = this.FromSqlValueConverter(fd, value);
			if (result is DBNull)
			{
				result = null;
			}

			return result;
		}


		#region Converters
		/// <summary>
		/// TimeSpan is stored as a bigint count of milliseconds, truncated toward zero: 1.5 s gives
		/// 1500, and 0.4 ms gives 0. Reading casts the value to long.
		/// </summary>
		public static readonly SpecialConverter[] SpecialConverters = new SpecialConverter[]
		{
			new SpecialConverter(SqlTypes.TimeSpan, "bigint", NpgsqlDbType.Bigint,
				(fd, value) => (value == null || value is DBNull) ? null : (object)(long)(((TimeSpan)value).TotalMilliseconds),
				(fd, value) => (value is DBNull) ? null : (object)TimeSpan.FromMilliseconds((long)value))
		};
		#endregion
	}
}
