/*
 * Writes the records of a Database into a binary stream that DBReader can read back. The stream
 * starts with a header: the signature bytes, a ushort FORMAT and an add-on string. After the
 * header comes a run of tagged parts. A TABLE_INFO part describing a table is written the first
 * time one of its records is written. Each RECORD part holds a ushort table index and, per field,
 * a presence flag and value. Close ends the stream with the EOF tag. Write identifies each record
 * by table index and primary key in f_written_records, so repeated writes are skipped. It can also
 * write master records first and referencing (nested) records afterwards, filtered by
 * IncludedTables and ExcludedTables, with f_pending_records stopping master cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace TORDENO.DataModel
{
    /// <summary>
    ///  Класс для записи базы данных в бинарный файл.
    /// </summary>
    public sealed class DBWriter : IDisposable
    {
        /// <summary>
        /// The 16-byte signature at the start of every file; DBReader rejects a stream that does
        /// not start with these bytes.
        /// </summary>
        public static readonly Guid SIGN = Guid.Parse("1C5BC546-FD52-4F25-8EC9-FD0378275CD6");
        /// <summary>
        /// Written as a two-byte ushort; DBReader accepts only 1.
        /// </summary>
        public const ushort FORMAT = 1;

        /// <summary>
        /// Part tags: each part of the body begins with one of these bytes, and DBReader branches
        /// on it.
        /// </summary>
        internal const byte EOF = 0xFF;
        internal const byte RECORD = 1;
        internal const byte TABLE_INFO = 2;

        /// <summary>
        /// Identity of a written record: the table's index plus its primary key value.
        /// </summary>
        internal struct RecordIdent : IEquatable<RecordIdent>
        {
            public int TableIndex;
            public object Key;

            public RecordIdent( int table_index, object key )
            {
                TableIndex = table_index;
                Key = key;
            }

            public bool Equals( RecordIdent other )
            {
                // Keys compare with Equals on the boxed values, so the type matters: an int key 5
                // and a long key 5 are different idents, and a reference value must have the same
                // type as the master's primary key to be recognised as already written.
                return TableIndex == other.TableIndex && Key.Equals( other.Key );
            }

            public override bool Equals(object obj)
            {
                return Equals( (RecordIdent) obj );
            }

            public override int GetHashCode()
            {
                // XOR of both hashes; equal idents always give equal hashes because Equals
                // compares exactly these two parts.
                return TableIndex.GetHashCode() ^ Key.GetHashCode();
            }

            public override string ToString()
            {
                return string.Format( "{0}(table={1})", Key, TableIndex );
            }
        }

        /// <summary>
        /// Describes one field in a TABLE_INFO part; only the name and the SqlType name are
        /// serialized, and Index is set from the position on load.
        /// </summary>
        internal struct FieldInfo
        {
            public string Name;
            public int Index;
            public SqlType Type;

            public void Save( BinaryWriter writer )
            {
                writer.Write( Name );
                writer.Write( Type.Name );
            }

            public void Load( BinaryReader reader )
            {
                Name = reader.ReadString();
                string type_name = reader.ReadString();
                // The type is resolved by name among SqlTypes.Types; an unknown name throws, and
                // SingleOrDefault also throws if two types share the name.
                Type = SqlTypes.Types.SingleOrDefault( i => i.Name == type_name );
                if( Type == null )
                {
                    throw new InvalidOperationException( string.Format( "DBWriter.FieldInfo: Тип данных {0} не найден.", type_name ) );
                }
            }
        }

        /// <summary>
        /// Table description written once per table; RefFields is computed only from definitions
        /// and is never serialized, so it stays null after Load.
        /// </summary>
        internal struct TableInfo
        {
            public string Name;
            public int Index;
            public int KeyIndex;
            public FieldInfo[] Fields;
            public FieldDef[] RefFields;

            public TableInfo( TableDef td )
            {
                // A primary key is required because each record is identified by it.
                if( td.PrimaryKey == null )
                {
                    throw new InvalidOperationException( string.Format( "У таблицы {0} отсутствует ключевое поле.", td.Name ) );
                }
                this.Name = td.Name;
                // The index is the table's position in the database definition, the same value
                // GetTableIndex falls back to.
                this.Index = td.DatabaseDef.TableDefs.IndexOf( td );
                this.KeyIndex = td.PrimaryKey.Index;
                this.Fields = new FieldInfo[td.FieldDefs.OrderedList.Count];
                int i = 0;
                foreach( var fd in td.FieldDefs.OrderedList )
                {
                    var fdi = new FieldInfo
                    {
                        Name = fd.Name,
                        Index = i,
                        Type = fd.Type
                    };
                    Fields[i++] = fdi;
                }
                // Every field in any table of the database whose master table is this one;
                // DoWriteNestedRecords uses them to find child records.
                RefFields = td.DatabaseDef.TableDefs.OrderedList.SelectMany(
                                    t => t.FieldDefs.OrderedList.Where( f => f.MasterTableDef == td ) ).ToArray();
            }

            public void Save( BinaryWriter writer )
            {
                writer.Write( Name );
                // Index, key index and field count go out as ushort, matching the ReadUInt16 calls
                // in Load.
                writer.Write( (ushort) Index );
                writer.Write( (ushort) KeyIndex );
                writer.Write( (ushort) Fields.Length );
                foreach( var fi in Fields )
                {
                    fi.Save( writer );
                }
            }

            public void Load( BinaryReader reader )
            {
                Name = reader.ReadString();
                Index = reader.ReadUInt16();
                KeyIndex = reader.ReadUInt16();
                int fields_count = reader.ReadUInt16();
                Fields = new FieldInfo[fields_count];
                for( int i = 0; i < fields_count; i++ )
                {
                    Fields[i] = new FieldInfo();
                    Fields[i].Load( reader );
                    Fields[i].Index = i;
                }
            }
        }

        /// <summary>
        /// База данных.
        /// </summary>
        public Database DB { get; private set; }

        /// <summary>
        /// Запись данных.
        /// </summary>
        public BinaryWriter Writer { get; private set; }

        /// <summary>
        /// Set by WriteHead so that the header is written once; Write and Close check it and write
        /// the header themselves when needed.
        /// </summary>
        private bool f_was_head_written = false;

        /// <summary>
        /// Владеет ли объект записью.
        /// </summary>
        public bool IsWriterOwned { get; private set; }

        /// <summary>
        /// Записывать ли мастер-записи.
        /// </summary>
        public bool WriteMasterRecords { get; set; }

        /// <summary>
        /// Записывать ли дочерние записи.
        /// </summary>
        public bool WriteNestedRecords { get; set; }

        /// <summary>
        /// Множество записываемых таблиц. Если null --- то записываются все таблицы.
        /// </summary>
        public ISet<TableDef> IncludedTables { get; set; }

        /// <summary>
        /// Множб=ество исключённых таблиц (перекрывает параметр IncludedTables).
        /// </summary>
        public ISet<TableDef> ExcludedTables { get; set; }

        /// <summary>
        ///  Создает объект записи данных.
        /// </summary>
        /// <param name="db">База данных.</param>
        /// <param name="writer">Записы данных.</param>
        /// <param name="is_writer_owned"></param>
        public DBWriter( Database db, BinaryWriter writer, bool is_writer_owned = true )
        {
            if( db == null )
            {
                throw new ArgumentNullException( "db" );
            }
            if( writer == null )
            {
                throw new ArgumentNullException( "writer" );
            }
            DB = db;
            Writer = writer;
            // With both flags off, Write stores only the record it is given.
            WriteMasterRecords = false;
            WriteNestedRecords = false;
            IncludedTables = null;
            ExcludedTables = null;
            IsWriterOwned = is_writer_owned;
        }

        /// <summary>
        ///  Создает объект записи данных.
        /// </summary>
        /// <param name="db">База данных.</param>
        /// <param name="writer">Поток для записи данных.</param>
        /// <param name="is_writer_owned"></param>
        public DBWriter( Database db, Stream stream, bool is_writer_owned = true )
            : this(
                db,
                new BinaryWriter( stream, Encoding.UTF8, !is_writer_owned ) )
        {
        }

        /// <summary>
        ///  Создает объект записи данных.
        /// </summary>
        /// <param name="db">База данных.</param>
        /// <param name="writer">Поток для записи данных.</param>
        public DBWriter( Database db, string file_name )
            : this(
                db,
                new FileStream( file_name, FileMode.Create, FileAccess.Write, FileShare.None ),
                true )
        {
        }

        /// <summary>
        /// Записывает заголовок в файл данных.
        /// </summary>
        /// <param name="addon_info">Дополнительная информация.</param>
        public void WriteHead( string addon_info = null )
        {
            Check();
            if( f_was_head_written )
            {
                throw new InvalidOperationException( "DBWriter: Head was already written." );
            }
            f_was_head_written = true;

            // The Guid's 16 bytes, without a length prefix; DBReader reads exactly 16.
            Writer.Write( SIGN.ToByteArray() );
            Writer.Write( FORMAT );
            if( addon_info == null )
            {
                // BinaryWriter.Write(string) throws on null, so a missing add-on info is stored as
                // an empty string.
                addon_info = "";
            }
            Writer.Write( addon_info );
        }

        /// <summary>
        /// Idents already emitted as RECORD parts; Write returns early for them.
        /// </summary>
        private HashSet<RecordIdent> f_written_records = new HashSet<RecordIdent>();
        /// <summary>
        /// Idents whose master records are being written in the current chain; DoWriteMasterRecords
        /// skips them, which ends reference cycles.
        /// </summary>
        private HashSet<RecordIdent> f_pending_records = new HashSet<RecordIdent>();
        /// <summary>
        /// Tables whose TABLE_INFO part has been emitted, with the description used for RefFields
        /// and indexes.
        /// </summary>
        private Dictionary<TableDef, TableInfo> f_tables = new Dictionary<TableDef, TableInfo>();

        /// <summary>
        /// Сохраняет запись. Каждая запись однозначно определяется таблицей и первичным ключом.
        /// </summary>
        /// <param name="record">Запись.</param>
        public bool Write( Record record )
        {
            Check();
            if( record == null )
            {
                throw new ArgumentNullException( "record" );
            }
            // A record must come from this writer's Database, because the table indexes and
            // lookups used below belong to it.
            if( record.Table.Database != DB )
            {
                throw new InvalidOperationException( "DBWriter: record does not belong to database." );
            }
            if( !f_was_head_written )
            {
                WriteHead();
            }

            // Throws ArgumentOutOfRangeException when the record has no primary key.
            var ident = CreateRecordIdent( record );
            if( f_written_records.Contains( ident ) )
            {
                return false;
            }
            // запись мастер записи
            if( WriteMasterRecords )
            {
                // Masters are written first, so on import a child never comes before the records
                // it references; a record whose masters are being written is skipped in a cycle.
                bool added = f_pending_records.Add( ident );
                try
                {
                    DoWriteMasterRecords( record );
                }
                finally
                {
                    // The mark is removed only when this call added it, so an ident already
                    // pending in an outer call stays pending.
                    if( added )
                    {
                        f_pending_records.Remove( ident );
                    }
                }
            }
            // запись инфо о таблице
            TableInfo ti;
            // The table's description is emitted after the masters, so every master table's
            // TABLE_INFO and RECORD parts already precede this table's first record.
            if( !f_tables.TryGetValue( record.Table.Defination, out ti ) )
            {
                ti = new TableInfo( record.Table.Defination );
                Writer.Write( TABLE_INFO );
                ti.Save( Writer );
                f_tables[record.Table.Defination] = ti;
            }

            // The master step can write this very record through nested writing. Example with both
            // flags on: writing child C first writes master M, and M's nested step writes C. Back
            // here C is already in the file, so the method stops and returns true.
            if( f_written_records.Contains( ident ) )
            {
                return true;
            }

            // запись самой записи
            Writer.Write( RECORD );
            // DBReader uses this index to find the TABLE_INFO part read earlier.
            Writer.Write( (ushort) ti.Index );
            // Every field is written in index order, the key included, each with its presence
            // flag.
            for( int i = 0; i < record.Table.Defination.FieldDefs.Count; i++ )
            {
                WriteFieldData( record[i] );
            }

            // The record counts as written only after its bytes are out; children reached in the
            // nested step then see it as written and do not return to it.
            f_written_records.Add( ident );

            // запись дочерних записей
            if( WriteNestedRecords )
            {
                // Children are written after their master, which keeps the masters-first order on
                // import. They start a master chain of their own, so a record pending above still
                // goes before a child that references it.
                var pending = f_pending_records;
                f_pending_records = new HashSet<RecordIdent>();
                try
                {
                    DoWriteNestedRecords( record );
                }
                finally
                {
                    // Restores the outer pending set even when a nested write throws.
                    f_pending_records = pending;
                }
            }
            return true;
        }

        public void Close()
        {
            if( Writer == null )
            {
                return;
            }
            // A writer closed without records still produces a readable stream: a header followed
            // by EOF.
            if( !f_was_head_written )
            {
                WriteHead();
            }

            Writer.Write( EOF );
            if( IsWriterOwned )
            {
                Writer.Close();
            }
            // Clearing Writer makes a second Close a no-op, and later Write or WriteHead calls
            // fail in Check with ObjectDisposedException.
            Writer = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Builds the ident that f_written_records uses, keyed by the record's table index and its
        /// primary key value.
        /// </summary>
        internal RecordIdent CreateRecordIdent( Record record )
        {
            if( record.PrimaryKey == null )
            {
                throw new ArgumentOutOfRangeException( "record", "DBWriter: Запись без первичного ключа." );
            }
            return new RecordIdent( GetTableIndex( record.Table.Defination ), record.PrimaryKey );
        }

        /// <summary>
        /// Ident of the master record that a reference field points to: the master table's index
        /// and the field's value used as its key.
        /// </summary>
        internal RecordIdent CreateReferenceRecordIdent( Field f )
        {
            var td = f.Defination.MasterTableDef;
            return new RecordIdent( GetTableIndex( td ), f.Value );
        }

        /// <summary>
        /// Writes, depending on the table filters, the master record of every reference field that
        /// holds a value and is neither written nor pending, each before the record that refers to
        /// it.
        /// </summary>
        private void DoWriteMasterRecords( Record record )
        {
            // для каждой мастер-ссылки
            foreach( var fd in record.Table.Defination.FieldDefs.OrderedList.Where( i => i.IsReference ) )
            {
                var f = record[fd.Index];
                // если мастер-запись существует
                if( f.HasValue )
                {
                    var ri = CreateReferenceRecordIdent( f );
                    // если запись еще не сохранялась
                    if( !f_written_records.Contains( ri ) && !f_pending_records.Contains( ri ) )
                    {
                        // The master table is looked up by name in the live Database, since only
                        // definitions are linked by the field.
                        var master_table = DB.Tables[fd.MasterTableDef.Name];
                        // проверка, нело-ли указан список сохраняемых таблиц
                        // и не входит-ли мастер-таблица в этот список
                        if( IncludedTables == null || IncludedTables.Contains( master_table.Defination ) )
                        {
                            // проверка, не относится-ли мастер-таблица к исключаемым
                            if( ExcludedTables == null || !ExcludedTables.Contains( master_table.Defination ) )
                            {
                                // поиск мастер-записи и её сохранение
                                var master_record = master_table.GetByKey( f.Value );
                                if( master_record == null )
                                {
                                    // A dangling reference aborts Write; masters already written
                                    // earlier in this loop stay in the stream.
                                    throw new KeyNotFoundException( string.Format( "Запись с ключем {0} не найдена в таблице {1}.", f.Value, master_table.Name ) );
                                }
                                // A recursive Write, which in turn writes that master's own
                                // masters first when the flag is on.
                                Write( master_record );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes every record of an allowed table whose reference field equals this record's
        /// primary key.
        /// </summary>
        private void DoWriteNestedRecords( Record record )
        {
            var key = record.PrimaryKey;
            if( key == null )
            {
                throw new InvalidOperationException( "DBWriter: Primary key is null." );
            }

            // The table description was stored during the same Write before this step runs, so
            // this lookup finds it.
            foreach( var fd in f_tables[record.Defination].RefFields )
            {
                // если разрешена запись таблицы
                if( IncludedTables == null || IncludedTables.Contains( fd.TableDef ) )
                {
                    // если таблица не запрещена
                    if( ExcludedTables == null || !ExcludedTables.Contains( fd.TableDef ) )
                    {
                        var table = DB.Tables[fd.TableDef.Name];
                        // Children are selected by equality of the referencing field with the key
                        // and ordered by the table's automatic sorters.
                        foreach( var r in table.Select( new DataFilters.Equals( fd.CreateIdent(), key ),
                                                        table.Defination.GetAutoSorters() ) )
                        {
                            // Children that are already written make Write return false and are
                            // not repeated.
                            Write( r );
                        }
                    }
                }
            }
        }

        private void Check()
        {
            if( Writer == null )
            {
                throw new ObjectDisposedException( "DBWriter" );
            }
        }

        /// <summary>
        /// Returns the cached description's index when the table has been described, otherwise the
        /// table's position in the definition; both give the same number.
        /// </summary>
        private int GetTableIndex( TableDef td )
        {
            TableInfo ti;
            if( f_tables.TryGetValue( td, out ti ) )
            {
                return ti.Index;
            }
            return td.DatabaseDef.TableDefs.IndexOf( td );
        }

        /// <summary>
        /// Encoders per SQL type, mirrored by DBReader's decoders. Numeric, boolean, date and
        /// string values pass through Convert, so any convertible value is accepted. Guid and
        /// TimeSpan are cast, so they need exactly that type.
        /// </summary>
        private static Dictionary<SqlType, SqlWriter> f_sql_writers = new Dictionary<SqlType, SqlWriter>();
        static DBWriter()
        {
            f_sql_writers[SqlTypes.BigInteger] = ( writer, value ) => writer.Write( Convert.ToInt64(value) );
            f_sql_writers[SqlTypes.Binary] = ( writer, value ) =>
            {
                // An Int32 length goes first so that the reader knows how many bytes follow.
                var data = (byte[]) value;
                writer.Write( data.Length );
                writer.Write( data );
            };
            f_sql_writers[SqlTypes.Boolean] = ( writer, value ) => writer.Write( Convert.ToBoolean(value) );
            // ToBinary keeps the DateTime's Kind along with its ticks.
            f_sql_writers[SqlTypes.DateTime] = ( writer, value ) => writer.Write( Convert.ToDateTime(value).ToBinary() );
            f_sql_writers[SqlTypes.Decimal] = ( writer, value ) => writer.Write( Convert.ToDecimal(value) );
            f_sql_writers[SqlTypes.Guid] = ( writer, value ) => writer.Write( ((Guid)value).ToByteArray() );
            f_sql_writers[SqlTypes.Integer] = ( writer, value ) => writer.Write( Convert.ToInt32(value) );
            f_sql_writers[SqlTypes.String] = ( writer, value ) => writer.Write( Convert.ToString(value) );
            f_sql_writers[SqlTypes.Text] = ( writer, value ) => writer.Write( Convert.ToString(value) );
            f_sql_writers[SqlTypes.TimeSpan] = ( writer, value ) => writer.Write( ((TimeSpan)value).Ticks);
        }

        /// <summary>
        /// Writes a presence flag and then the value only when the field has one; a type with no
        /// entry in f_sql_writers throws KeyNotFoundException.
        /// </summary>
        private void WriteFieldData( Field field )
        {
            Writer.Write( field.HasValue );
            if( field.HasValue )
            {
                f_sql_writers[field.Defination.Type]( Writer, field.Value );
            }
        }

        /// <summary>
        /// Signature of the per-type encoders in f_sql_writers.
        /// </summary>
        private delegate void SqlWriter( BinaryWriter writer, object value );
    }
}
