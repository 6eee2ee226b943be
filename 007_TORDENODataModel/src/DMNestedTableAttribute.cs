using System;

namespace TORDENO.DataModel
{
    /// <summary>
    ///  Атрибут, указывающий имя синтетической таблицы
    ///  и способ ссылки на поля записей этой таблицы.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class DMNestedTableAttribute : DMDataObjectAttribute
    {
        /// <summary>
        ///     Имя синтетической таблицы.
        /// </summary>
        public string NestedTable { get; private set; }

        /// <summary>
        ///  Способ ссылки на поля записей этой таблицы.
        /// </summary>
        public string ReferenceField { get; private set; }

        /// <summary>
        ///  Иницализация атрибута таблицы записей.
        /// </summary>
        /// <param name="nested_table">Имя синтетической таблицы.</param>
        /// <param name="reference_field">Способ ссылки на поля записей.</param>
        /// <param name="name">Имя свойства.</param>
        public DMNestedTableAttribute( string nested_table, string reference_field, string name = null  )
            : base( name )
        {
            // Both names are required; unlike DMMasterReferenceAttribute, a whitespace-only string
            // passes this check.
            if( string.IsNullOrEmpty( nested_table ) )
            {
                throw new ArgumentNullException( "nested_table" );
            }
            if( string.IsNullOrEmpty( reference_field ) )
            {
                throw new ArgumentNullException( "reference_field" );
            }
            NestedTable = nested_table;
            ReferenceField = reference_field;
        }
    }
}
