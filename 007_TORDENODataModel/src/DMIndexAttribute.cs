using System;

namespace TORDENO.DataModel
{
    /// <summary>
    ///  Атрибут для индекса.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class DMIndexAttribute : DMDataDefObjectAttribute
    {

        /// <summary>
        /// Является ли индекс уникальным.
        /// </summary>
        public bool IsUnique { get; private set; }

        /// <summary>
        ///  Имена полей, объединенных индексом.
        /// </summary>
        public string[] Fields { get; private set; }

        /// <summary>
        ///  Инициализация атрибута для индекса.
        /// </summary>
        /// <param name="fields">Имена полей, объединенных индексом, через ";".</param>
        /// <param name="is_unique">Является ли индекс уникальным.</param>
        /// <param name="name">Имя индекса.</param>
        /// <param name="friendly_name">Отображаемое имя для пользовательского интерфейса.</param>
        /// <param name="description">Описание индекса.</param>
        public DMIndexAttribute( string fields, bool is_unique = false, string name = null, string friendly_name = null, string description = null )
            : base( name, friendly_name, description )
        {
            if( string.IsNullOrWhiteSpace( fields ) )
            {
                throw new ArgumentNullException( "fields" );
            }
            IsUnique = is_unique;
            // The list is split on ';' with no trimming and empty entries kept, so "A;;B" yields
            // three names including an empty one, and "A; B" yields " B" with its leading space.
            Fields = fields.Split( new char[] { ';' } );
            // Split always returns at least one element, so after the whitespace check above this
            // guard never fires.
            if( Fields.Length == 0 )
            {
                throw new ArgumentException( "Список полей индекса не может быть пустым.", "fields" );
            }
        }
    }
}
