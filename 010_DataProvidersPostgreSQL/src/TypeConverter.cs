using System;
using System.Collections.Generic;
using System.Linq;

using TORDENO.DataModel;
using NpgsqlTypes;

namespace DataProviders.PostgreSQL
{
	/// <summary>
	/// Конвертер базового типа данных, поддерживаемого провайдером.
	/// </summary>
	internal abstract class TypeConverter
	{
		private static readonly Dictionary<string, SqlType[]> f_type_map;

		/// <summary>
		/// Converter order sets the order of types per server name: standard ones first, then
		/// special ones, so "bigint" maps to BigInteger before TimeSpan.
		/// </summary>
		static TypeConverter()
		{
			// Server type names are matched without regard to case, so "BIGINT" and "bigint" find
			// the same entry.
			f_type_map = new Dictionary<string, SqlType[]>(StringComparer.InvariantCultureIgnoreCase);

			List<TypeConverter> converters = new List<TypeConverter>();
			converters.AddRange(StandartConverter.StandartConverters);
			converters.AddRange(SpecialConverter.SpecialConverters);
			Converters = converters.ToArray();

			/** 
			 * Обработаем типы pgsql (так как у нас их может быть несколько).
			 */
			foreach (TypeConverter tc in Converters)
			{
				SqlType[] tc_arr;
				// Several application types may share one server type; each extra converter grows
				// the array by one, e.g. "bigint" ends as [BigInteger, TimeSpan].
				if (!f_type_map.TryGetValue(tc.SqlTypeName, out tc_arr))
				{
					tc_arr = new SqlType[] { tc.Type };
					f_type_map.Add(tc.SqlTypeName, tc_arr);
				}
				else
				{
					Array.Resize(ref tc_arr, tc_arr.Length + 1);
					tc_arr[tc_arr.Length - 1] = tc.Type;
					// Array.Resize makes a new array, so the entry must be stored again or the
					// added type would be lost.
					f_type_map[tc.SqlTypeName] = tc_arr;
				}
			}
		}

		/// <summary>
		/// Тип данных SELRABEX.
		/// </summary>
		public SqlType Type { get; private set; }

		/// <summary>
		/// Тип данных pgsql.
		/// </summary>
		public string SqlTypeName { get; private set; }

		/// <summary>
		/// Тип данных pgsql, используемый при внедрении в запрос.
		/// </summary>
		public NpgsqlDbType PGType { get; private set; }

		/// <summary>
		/// Доступные конвертеры типов.
		/// </summary>
		public static readonly TypeConverter[] Converters;

		/// <summary>
		/// Получить SQL-тип, соответствующий SELRABEX-типу.
		/// </summary>
		/// <param name="fd">Поле.</param>
		/// <param name="include_length">Указать ли длину?</param>
		/// <returns>SQL-тип.</returns>
		public abstract string GetSqlType(FieldDef fd, bool include_length);

		/// <summary>
		/// Преобразовать значение из selrabex в sql.
		/// </summary>
		/// <param name="fd">Поле.</param>
		/// <param name="value">Значение.</param>
		/// <returns>Преобразованное значение.</returns>
		public abstract object ToSqlValue(FieldDef fd, object value);

		/// <summary>
		/// Преобразовать значение из sql в selrabex.
		/// </summary>
		/// <param name="fd">Поле.</param>
		/// <param name="value">Значение.</param>
		/// <returns>Преобразованное значение.</returns>
		public abstract object FromSqlValue(FieldDef fd, object value);

		/// <summary>
		/// Вернуть поддерживаемые типы для SQL-типа.
		/// </summary>
		/// <param name="sql_type">SQL тип.</param>
		/// <returns>Массив поддерживаемых типов.</returns>
		public static SqlType[] GetSupportedTypes(string sql_type)
		{
			SqlType[] types;
			if (f_type_map.TryGetValue(sql_type, out types))
			{
				return types;
			}

			// An unknown server type is reported by throwing, never by returning an empty array.
			throw new KeyNotFoundException(string.Format("PostgreSQL: Тип pgsql {0} не поддерживается.", sql_type));
		}

		#region Constructors
		/// <summary>
		/// Инициализация.
		/// </summary>
		/// <param name="type">Тип данных SELRABEX.</param>
		/// <param name="sql_type_name">Тип данных pgsql.</param>
		/// <param name="pg_sql_type">Тип данных pgsql, используемый при внедрении в запрос.</param>
		protected TypeConverter(SqlType type, string sql_type_name, NpgsqlDbType pg_sql_type)
		{
			Type = type;
			SqlTypeName = sql_type_name;
			PGType = pg_sql_type;
		}
		#endregion
	}
}
