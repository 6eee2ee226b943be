using System;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Содержит информацию для оповещения от клиента о том, что таблица базы была изменена.
    /// </summary>
    [Serializable]
    public sealed class DMTableUpdateNotify
    {
        #region Public Properties

        /// <summary>
        /// Имя таблицы, в которой был совершен процесс обновления, удаления или добавления.
        /// </summary>
        public string TableName { get; private set; }
        
        /// <summary>
        /// Ключ обновленной, удаленной или добавленной записи.
        /// </summary>
        public Object Key { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Печать содержимого в текстовом формате.
        /// </summary>
        public override string ToString()
        {
            return string.Format( "{0} updated: Key={1}", TableName, Key );
        }

        #endregion Public Methods

        #region Constructors

        /// <summary>
        /// Инициализирует экземпляр  Сообщение об обновлении
        /// </summary>
        /// <param name="table_name">Имя таблицы по которой совершен процесс обновления, удаления или добавления.</param>
        /// <param name="key">Ключ обновленной, удаленной или добавленной записи.</param>
        public DMTableUpdateNotify( string table_name, Object key )
        {
            // The key may be null; only the table name is required.
            if( String.IsNullOrEmpty( table_name ) )
            {
                throw new ArgumentOutOfRangeException( "table_name" );
            }
            TableName = table_name;
            Key = key;
        }

        #endregion Constructors
    }
}
