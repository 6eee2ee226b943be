/*
 * Contract for one database backend in the data model. It covers managing the database itself,
 * reading and changing the schema from TableDef, FieldDef and IndexDef definitions, and converting
 * values between model and SQL form per field. It also covers record writes, filtered deletes and
 * queries. Callers get connections and adapters from it rather than building their own, so that
 * backend-specific details stay behind this interface.
 */
using System.Data.Common;

namespace TORDENO.DataModel
{
    public interface IDataProvider
    {
        string DatabaseName { get; }
        bool IsFileAttached { get; }

        /// <summary>
        /// path_or_file is optional and defaults to null.
        /// </summary>
        void CreateDatabase( string path_or_file = null );
        string[] GetDatabases();
        bool DatabaseExists();
        void DropDatabase();
        void ShrinkDatabase();

        DataFieldInfo[] GetFieldsInfo( string table_name );
        
        DbConnection GetConnection();
        DbConnection OpenConnection();
        DbDataAdapter CreateAdapter();

        void CreateTable( TableDef defination );
        void CreateForeignKey( FieldDef fd );
        void CreateIndex( IndexDef id );

        bool TableExists( string name );
        bool ForeignKeyExists( FieldDef fd );
        bool IndexExists( IndexDef id );

        void DropTable( string name );
        void DropIndex( string table_name, string index_name );
        void RebuildIndex( string table_name, string index_name );

        void DropField( string table_name, string field_name );
        void ChangeField( FieldDef fd );
        void AddField( FieldDef fd );

        string[] GetTables();
        string[] GetIndexes( string table_name );
        string GetPKIndexName( string table_name );

        /// <summary>
        /// include_length chooses whether the returned type text carries the field's length.
        /// </summary>
        string GetSqlType( FieldDef fd, bool include_length );

        /// <summary>
        /// ToSqlValue and FromSqlValue convert in opposite directions for the same FieldDef: into
        /// the database form and back out of it.
        /// </summary>
        object ToSqlValue( FieldDef fd, object value );
        object FromSqlValue( FieldDef fd, object value );

        object Insert( Record record );
        bool Update( Record record );
        void InsertOrUpdate( Record record );

        /// <summary>
        /// Removes the rows of the table that match the filter and returns an int count.
        /// </summary>
        int Delete( Table table, IDataFilter filter );

        /// <summary>
        /// Two overloads: a SelectQuery yields a CompiledQuery, while a raw command string yields
        /// an open DbDataReader.
        /// </summary>
        CompiledQuery Select( SelectQuery query );

        object Aggregate( AggregateQuery query );
        DbDataReader Select( string cmd );

        /// <summary>
        /// Returns another provider bound to the given server host.
        /// </summary>
        IDataProvider CreateClientProvider( string server_host );

        /// <summary>
        /// The provider's settings as the config XML that PSObject.CreateFromConfig reads back (the
        /// providers are PSObjects).
        /// </summary>
        System.Xml.Linq.XElement SaveConfig();
    }
}
