using TORDENO.DataModel;

namespace DataProviders.MSSQL
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Преобразователь типов
    /// </summary>
    internal abstract class TypeConverter
    {
        /// <summary>
        /// Keyed by SQL Server type name ignoring case, so "BIGINT" and "bigint" find the same
        /// entry; one name may map to several application types.
        /// </summary>
        static readonly Dictionary<string, SqlType[]> f_type_map = new Dictionary<string, SqlType[]>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Standard converters are added before special ones, so for a shared name such as "bigint"
        /// the standard type comes first in the array.
        /// </summary>
        static TypeConverter()
        {
            //создаем список конверторов
            List<TypeConverter> lf_converters = new List<TypeConverter>();
            lf_converters.AddRange(StandartConverter.StandartConverters);
            lf_converters.AddRange(SpecialConverter.SpecialConverters);

            //заполняем массив
            Converters = lf_converters.ToArray();

            //список соответствия
            foreach (var lf_converter in TypeConverter.Converters)
            {
                SqlType[] lf_types;
                // A duplicate SQL name grows the existing array by one instead of failing on Add;
                // "bigint" ends up with BigInteger then TimeSpan.
                if (!f_type_map.TryGetValue(lf_converter.SqlTypeName, out lf_types))
                {
                    lf_types = new[] { lf_converter.Type };
                    f_type_map.Add(lf_converter.SqlTypeName, lf_types);
                }
                else
                {
                    // Array.Resize copies into a new array, so the new reference must be stored
                    // back into the map.
                    Array.Resize(ref lf_types, lf_types.Length + 1);
                    lf_types[lf_types.Length - 1] = lf_converter.Type;
                    f_type_map[lf_converter.SqlTypeName] = lf_types;
                }
            }
        }

        /// <summary>
        /// Преобразователи
        /// </summary>
        public static readonly TypeConverter[] Converters;

        /// <summary>
        /// Тип данных
        /// </summary>
        public SqlType Type { get; private set; }
        /// <summary>
        /// Получает имя типа SQL
        /// </summary>
        public string SqlTypeName { get; private set; }

        /// <summary>
        /// Получает поддерживаемые типы данных для указанного типа mssql
        /// </summary>
        /// <param name="sql_type">тип mssql</param>
        /// <returns>поддерживаемые типы</returns>
        /// <exception cref="KeyNotFoundException">Тип не поддерживается.</exception>
        public static SqlType[] GetSupportedTypes(string sql_type)
        {
            SqlType[] lf_types;
            // Lookup is case-insensitive through the map's comparer; an unknown or null name does
            // not return null but throws.
            if (f_type_map.TryGetValue(sql_type, out lf_types))
            {
                return lf_types;
            }
            throw new KeyNotFoundException(string.Format("MSSQL: Тип mssql {0} не поддерживается.", sql_type));
        }


        protected TypeConverter(SqlType type, string sql_type_name)
        {
            this.Type = type;
            this.SqlTypeName = sql_type_name;
        }

        /// <summary>
        /// Получает тип данных для создания таблицы
        /// </summary>
        /// <param name="include_length">Включать длину в обявление.</param>
        /// <returns>таблица объявлений</returns>
        public abstract string GetSqlType(FieldDef fd, bool include_length);

        /// <summary>
        /// Получает значение для сохранения в SQL
        /// </summary>
        /// <param name="value">значение для преобразования</param>
        /// <returns>преобразованное значение</returns>
        public abstract object ToSqlValue(FieldDef fd, object value);

        /// <summary>
        /// Преобразование значения SQL 
        /// </summary>
        /// <param name="fd">объект описатель поля.</param>
        /// <param name="value">значение SQL</param>
        /// <returns>преобразованное значение</returns>
        public abstract object FromSqlValue(FieldDef fd, object value);
    }
}
