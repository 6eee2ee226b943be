using System;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Атрибут для свойства, обозначающего ссылку на запись мастер-таблицы.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DMMasterReferenceAttribute : DMDataFieldAttribute
    {
        /// <summary>
        ///  Имя мастер-таблицы.
        /// </summary>
        public string Table { get; private set; }

        /// <summary>
        /// When set, this reference is left out of the path search in EntityLookup.
        /// </summary>
        public bool ExludeFromWaySearch { get; private set; }

        /// <summary>
        /// When set, no explicit reference constraint is added for this field.
        /// </summary>
        public bool NoConstraint { get; private set; }

        /// <summary>
        /// Default name column in the master table; the client uses it and the system itself does
        /// not apply it.
        /// </summary>
        public string NameColumn { get; set; }

        /// <summary>
        ///  Инициализация атрибута для мастер-ссылки.
        /// </summary>
        /// <param name="table">Имя мастер-таблицы.</param>
        /// <param name="name">Имя поля в базе данных.</param>
        /// <param name="friendly_name">Отображаемое имя поля.</param>
        /// <param name="description">Описание поля.</param>
        /// <param name="length">Максимальная длина поля.</param>
        /// <param name="allow_nulls">Разрешены ли null.</param>
        /// <param name="is_primary_key">Является ли поле первичным ключом.</param>
        /// <param name="is_auto_inc">Является ли поле автоинкрементным.</param>
        /// <param name="exclude_from_way_search">Исключить ли ссылку из пути в EntityLookup.</param>
        /// <param name="no_constraint">Не добавлять ли явное ограничение ссылки.</param>
        /// <param name="IncludeToFilters">Включать ли поле в динамический фильтр.</param>
        /// <param name="IncludeToContainFilters">Включать ли поле в динамический фильтр при фильтрации по вхождению.</param>
        /// <param name="IncludeToGrouping">Включать ли поле в группировку динамического отчета.</param>
        /// <param name="IncludeToAggregate">Включать ли поле в агрегацию динамического отчета.</param>
        /// <param name="IncludeToColumns">Включать ли поле в набор колонок динамического отчета.</param>
        /// <param name="FilterName">Имя фильтра на клиенте.</param>
        /// <param name="ColumnName">Имя колонки на клиенте.</param>
        public DMMasterReferenceAttribute( string table, string name = null, string friendly_name = null, string description = null,
            int length = 0, bool allow_nulls = true, bool is_primary_key = false, bool is_auto_inc = false,
            bool exclude_from_way_search = false, bool no_constraint = false,
            NBOOL IncludeToFilters = NBOOL.Null,// Ограничения для динамических фильтров
            NBOOL IncludeToContainFilters = NBOOL.Null,// Ограничения для динамических фильтров
            NBOOL IncludeToGrouping = NBOOL.Null,// Ограничения для динамических отчетов
            NBOOL IncludeToAggregate = NBOOL.Null,// Ограничения для динамических отчетов
            NBOOL IncludeToColumns = NBOOL.Null,// Ограничения для динамических отчетов
            string FilterName = null, string ColumnName = null, // Ограничения для UI
			string SelectColumnName = null, // Псевдоним. Используется для того, чтобы можно было переопределить
			                                // имя поля, которое относится к имени таблицы. Например, 
			                                // для кастомных глобальных имен KEY=>SYS_MESSAGES.MESSAGE_ID
            string special_filter = null, // Имя спецфильтра, который создал идентификатор
            SqlTypeCode type = SqlTypeCode.Auto, NBOOL is_used = NBOOL.Null, NBOOL is_secondary = NBOOL.Null,
            string name_column = null ) // Имя кода по умолчанию ссылочного столбца в мастере (не применяется в системе, нужен клиенту)
            : base( name, friendly_name, description, length, allow_nulls, is_primary_key, is_auto_inc, false, false, false,
                    IncludeToFilters, IncludeToContainFilters, IncludeToGrouping, IncludeToAggregate, IncludeToColumns,
                    FilterName, ColumnName, SelectColumnName, special_filter, type, is_used, is_secondary)
        {
            // Whitespace-only names are rejected as well as null and empty ones, because a master
            // reference with no target table has no meaning.
            if( string.IsNullOrWhiteSpace( table ) )
            {
                throw new ArgumentNullException( "table" );
            }
            this.Table = table;
            this.ExludeFromWaySearch = exclude_from_way_search;
            this.NoConstraint = no_constraint;
            this.NameColumn = name_column;
        }
    }
}
