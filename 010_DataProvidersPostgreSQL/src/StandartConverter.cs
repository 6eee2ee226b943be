using NpgsqlTypes;
using TORDENO.DataModel;
using System;

namespace DataProviders.PostgreSQL
{
	/// <summary>
	/// Стандартный конвертер для типов данных, не требующих особого подхода.
	/// </summary>
	internal sealed class StandartConverter : TypeConverter
	{
		public StandartConverter(SqlType type, string sql_type_name, NpgsqlDbType pg_sql_type) : base(type, sql_type_name, pg_sql_type) { }

		public override string GetSqlType(FieldDef fd, bool include_length)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append(this.SqlTypeName);
			// Binary gets no length even when requested, since "bytea" takes no size.
			if (include_length && !this.Type.Caps.HasFlag(SqlTypeCaps.FixedLength) && this.Type != SqlTypes.Binary)
			{
				// Length comes from the field, e.g. a String field of 50 gives "character
				// varying(50)".
				sb.AppendFormat("({0})", fd.Length);
			}

			return sb.ToString();
		}

		public override object ToSqlValue(FieldDef fd, object value)
		{
			// Null is sent as DBNull so the driver writes SQL NULL.
			if (value == null)
			{
				value = DBNull.Value;
			}
			else if (fd?.Type == SqlTypes.String)
			{
				string strVal = value.ToString();
				// Strings longer than the field are cut to its length, e.g. 60 chars in a 50-char
				// field keep the first 50; shorter ones pass through unchanged. A null field skips
				// this check, and so does a field of length 0 (a column without a length).
				if (fd.Length > 0 && strVal.Length > fd.Length)
				{
					strVal = strVal.Substring(0, fd.Length);
					value = strVal;
				}
			}

			return value;
		}

		public override object FromSqlValue(FieldDef fd, object value)
		{
			// DBNull read from the server becomes null for the application; other values pass
			// through as read.
			if (value is DBNull)
			{
				value = null;
			}

			return value;
		}


		#region Converters
		public static readonly StandartConverter[] StandartConverters = new StandartConverter[]
		{
			new StandartConverter(SqlTypes.BigInteger, "bigint", NpgsqlDbType.Bigint),
			new StandartConverter(SqlTypes.Binary, "bytea", NpgsqlDbType.Bytea),
			new StandartConverter(SqlTypes.DateTime, "timestamp without time zone", NpgsqlDbType.Timestamp),
			new StandartConverter(SqlTypes.Decimal, "numeric", NpgsqlDbType.Numeric),
			new StandartConverter(SqlTypes.Guid, "uuid", NpgsqlDbType.Uuid),
			new StandartConverter(SqlTypes.Integer, "integer", NpgsqlDbType.Integer),
			new StandartConverter(SqlTypes.String, "character varying", NpgsqlDbType.Varchar),
			new StandartConverter(SqlTypes.Text, "text", NpgsqlDbType.Text),
			new StandartConverter(SqlTypes.Boolean, "boolean", NpgsqlDbType.Boolean),
			new StandartConverter(SqlTypes.Xml, "xml", NpgsqlDbType.Xml)
		};
		#endregion
	}
}
