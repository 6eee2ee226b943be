using System;

namespace TORDENO.DataModel
{
    /// <summary>
    ///  Атрибут для свойста, обозначающего поле данных.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DMDataFieldAttribute : DMDataDefObjectAttribute
    {
        /// <summary>
        ///  Тип поля SQL.
        /// </summary>
        public SqlType Type { get; private set; }

        /// <summary>
        ///  Максимальная длина поля.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        ///  Может ли поле содержать null.
        /// </summary>
        public bool AllowNulls { get; private set; }

        /// <summary>
        ///  Используется ли поле в программе.
        /// </summary>
        public bool? IsUsed { get; set; }
		
		/// <summary>
        ///  Является ли поле вторичным по отношению к набору данных
        /// </summary>
        public bool? IsSecondary { get; set; }

        /// <summary>
        ///  Является ли поле первичным ключом.
        /// </summary>
        public bool IsPrimaryKey { get; private set; }

        /// <summary>
        ///  Является ли поле автоинкрементным.
        /// </summary>
        public bool IsAutoInc { get; private set; }

        /// <summary>
        ///  Является ли поле кодом.
        ///  Используется системой в EntityLookup.
        /// </summary>
        public bool IsCodeField { get; private set; }

        /// <summary>
        ///  Является ли поле названием.
        ///  Используется системой в EntityLookup.
        /// </summary>
        public bool IsNameField { get; private set; }

        /// <summary>
        ///  Является ли поле даты.
        ///  Используется системой в EntityLookup.
        /// </summary>
        public bool IsDateField { get; private set; }

        /// <summary>
        /// Включать ли поле в динамический фильтр.
        /// </summary>
        public bool? IncludeToFilters { get; private set; }

        /// <summary>
        /// Включать ли поле в динамический фильтр при фильтрации по вхождению.
        /// </summary>
        public bool? IncludeToContainFilters { get; private set; }

        /// <summary>
        /// Включать ли поле в группировку динамического отчета.
        /// </summary>
        public bool? IncludeToGrouping { get; private set; }

        /// <summary>
        /// Включать ли поле в агрегацию динамического отчета.
        /// </summary>
        public bool? IncludeToAggregate { get; private set; }

        /// <summary>
        /// Включать ли поле в набор колонок динамического отчета.
        /// </summary>
        public bool? IncludeToColumns { get; private set; }

        /// <summary>
        /// Имя фильтра на клиенте.
        /// </summary>
        public string FilterName { get; private set; }

        /// <summary>
        /// Имя колонки на клиенте.
        /// </summary>
        public string ColumnName { get; private set; }
		
		/// <summary>
		///  Полное имя поля с точкой. 
		/// 
		///  Является псевдонимом.
		/// 
		///  Используется для того, чтобы можно было переопределить
		///  имя поля, которое относится к имени таблицы.
		///  Например, можно использовать для кастомированых 
		///  глобальных имен KEY=>SYS_MESSAGES.MESSAGE_ID
		/// </summary>
		public string SelectColumnName { get; private set; }

        /// <summary>
        /// Инициализация атрибута для поля данных
        /// </summary>
        /// <param name="name">Имя поля в базе данных.</param>
        /// <param name="friendly_name">Отображаемое имя поля.</param>
        /// <param name="description">Описание поля.</param>
        /// <param name="length">Максимальная длина поля.</param>
        /// <param name="allow_nulls">Разрешены ли null.</param>
        /// <param name="is_primary_key">Является ли поле первичным ключом.</param>
        /// <param name="is_auto_inc">Является ли поле автоинкрементным.</param>
        /// <param name="is_code_field">Является ли поле кодом.</param>
        /// <param name="is_name_field">Является ли поле названием.</param>
        /// <param name="is_date_field">Является ли поле датой.</param>
        /// <param name="IncludeToFilters">Включать ли поле в динамический фильтр.</param>
        /// <param name="IncludeToContainFilters">Включать ли поле в динамический фильтр при фильтрации по вхождению.</param>
        /// <param name="IncludeToGrouping">Включать ли поле в группировку динамического отчета.</param>
        /// <param name="IncludeToAggregate">Включать ли поле в агрегацию динамического отчета.</param>
        /// <param name="IncludeToColumns">Включать ли поле в набор колонок динамического отчета.</param>
        /// <param name="FilterName">Имя фильтра на клиенте.</param>
        /// <param name="ColumnName">Имя колонки на клиенте.</param>
        public DMDataFieldAttribute( string name = null, string friendly_name = null, string description = null,
            int length = 0, bool allow_nulls = true, bool is_primary_key = false, bool is_auto_inc = false,
            bool is_code_field = false, bool is_name_field = false, bool is_date_field = false,
            NBOOL IncludeToFilters = NBOOL.Null,// Ограничения для динамических фильтров
            NBOOL IncludeToContainFilters = NBOOL.Null,
            NBOOL IncludeToGrouping = NBOOL.Null,// Ограничения для динамических отчетов
            NBOOL IncludeToAggregate = NBOOL.Null,
            NBOOL IncludeToColumns = NBOOL.Null,
            string FilterName = null, string ColumnName = null,//Ограничения для UI
			string SelectColumnName = null, // Псевдоним. Используется для того, чтобы можно
			                                // было переопределить имя поля, которое относится
			                                // к имени таблицы. Например, для кастомных 
			                                // глобальных имен KEY=>SYS_MESSAGES.MESSAGE_ID
            string special_filter = null, // Имя спецфильтра, который создал идентификатор
            SqlTypeCode type = SqlTypeCode.Auto, NBOOL is_used = NBOOL.Null,
			NBOOL is_secondary = NBOOL.Null)
            : base( name, friendly_name, description )
        {
            Length = length;
            AllowNulls = allow_nulls;
            IsPrimaryKey = is_primary_key;
            IsAutoInc = is_auto_inc;
            IsCodeField = is_code_field;
            IsNameField = is_name_field;
            IsDateField = is_date_field;
            // With SqlTypeCode.Auto the Type property stays null, so the SQL type must be resolved
            // elsewhere, not from this attribute.
            if( type != SqlTypeCode.Auto )
            {
                Type = SqlTypes.GetType( type );
            }
            // Each NBOOL maps to a three-state bool?, where null means "not set" rather than
            // false, so callers can tell an explicit false from an omitted argument.
            this.IncludeToFilters = ConvertNBOOL( IncludeToFilters );
            this.IncludeToContainFilters = ConvertNBOOL( IncludeToContainFilters );
            this.IncludeToGrouping = ConvertNBOOL( IncludeToGrouping );
            this.IncludeToAggregate = ConvertNBOOL( IncludeToAggregate );
            this.IncludeToColumns = ConvertNBOOL( IncludeToColumns );
            this.FilterName = FilterName;
            this.ColumnName = ColumnName;
            this.SelectColumnName = SelectColumnName;
            this.SpecialFilter = special_filter;
            // IsUsed and IsSecondary keep a public setter, so unlike the other flags they can be
            // changed after construction.
            IsUsed = ConvertNBOOL(is_used);
			IsSecondary = ConvertNBOOL(is_secondary);
        }

        /// <summary>
        ///  Конвертация таких значений, как NBOOL, в bool?.
        /// </summary>
        /// <param name="value">NBOOL.</param>
        /// <returns>bool?.</returns>
        private static bool? ConvertNBOOL( NBOOL value )
        {
            // Attribute arguments cannot be of type bool?, which is why the constructor takes
            // NBOOL and converts it here.
            switch( value )
            {
                case NBOOL.False:
                    return false;
                case NBOOL.True:
                    return true;
                case NBOOL.Null:
                    return null;
                default:
                    // Reached only when a value outside the three defined members is cast to
                    // NBOOL.
                    throw new Exception( "Invalid NBOOL value." );
            }
        }

        /// <summary>
        /// Спецификация фильтра.
        /// </summary>
        public string SpecialFilter { get; private set; }
    }
}
