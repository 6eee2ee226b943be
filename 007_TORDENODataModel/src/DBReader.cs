/*
 * Reads back, as Record objects of a Database, the binary stream that DBWriter produces. ReadHead
 * checks a 16-byte signature, a ushort version that must be 1 and an add-on info string, and Read
 * calls it on first use. After that, Read loops over tagged parts. Table-info parts are stored in
 * f_tables under their table index. A record part is decoded with the table info last stored for
 * its index. The EOF tag gives null. Close disposes the BinaryReader only when owned and clears
 * Reader, after which ReadHead throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TORDENO.DataModel
{
    public sealed class DBReader : IDisposable
    {
        /// <summary>
        /// Set before the header bytes are checked, so a header that fails validation still counts
        /// as read.
        /// </summary>
        private bool f_head_read = false;
        /// <summary>
        /// Table descriptions from TABLE_INFO parts, keyed by the index written in the part; a
        /// later part with the same index replaces the earlier one.
        /// </summary>
        private SortedList<int, DBWriter.TableInfo> f_tables = new SortedList<int, DBWriter.TableInfo>();

        /// <summary>
        /// База данных.
        /// </summary>
        public Database DB { get; private set; }

        /// <summary>
        /// Запись данных.
        /// </summary>
        public BinaryReader Reader { get; private set; }

        /// <summary>
        /// Владеет ли объект записью.
        /// </summary>
        public bool IsReaderOwned { get; private set; }

        /// <summary>
        /// Доп. информация о содержимом.
        /// </summary>
        public string AddonInfo { get; private set; }

        /// <summary>
        ///  Создает объект чтения данных.
        /// </summary>
        /// <param name="db">База данных.</param>
        /// <param name="writer">Записы данных.</param>
        /// <param name="is_reader_owned"></param>
        public DBReader( Database db, BinaryReader reader, bool is_reader_owned = true)
        {
            if( db == null )
            {
                throw new ArgumentNullException("db");
            }
            if( reader == null )
            {
                throw new ArgumentNullException("reader");
            }
            DB = db;
            Reader = reader;
            // The Stream constructor arrives here with the default true, so for it the ownership
            // choice only decides, through the BinaryReader leaveOpen argument, whether closing
            // the reader also closes the stream.
            IsReaderOwned = is_reader_owned;
        }

        /// <summary>
        ///  Создает объект чтения данных.
        /// </summary>
        /// <param name="db">База данных.</param>
        /// <param name="writer">Поток для чтения данных.</param>
        /// <param name="is_reader_owned"></param>
        public DBReader( Database db, Stream stream, bool is_reader_owned = true )
            : this(
                db,
                new BinaryReader( stream, Encoding.UTF8, !is_reader_owned ) )
        {
        }

        /// <summary>
        ///  Создает объект чтения данных.
        /// </summary>
        /// <param name="db">База данных.</param>
        /// <param name="writer">Поток для чтения данных.</param>
        public DBReader( Database db, string file_name )
            : this(
                db,
                new FileStream( file_name, FileMode.Open, FileAccess.Read, FileShare.Read ),
                true )
        {
        }

        /// <summary>
        ///  Читает заголовок файла данных.
        /// </summary>
        public void ReadHead()
        {
            Check();
            if( f_head_read )
            {
                throw new InvalidOperationException( "DBReader: Head was already read." );
            }
            f_head_read = true;

            // The signature is 16 raw bytes, turned into a Guid the same way DBWriter produced
            // them with ToByteArray.
            var sign = new Guid( Reader.ReadBytes(16) );
            if( sign != DBWriter.SIGN )
            {
                throw new FormatException( "Неверный заголовок файла." );
            }
            // Only version 1 is accepted, the value DBWriter writes as FORMAT.
            ushort version = Reader.ReadUInt16();
            if( version != 1 )
            {
                throw new FormatException( "Несовместимая версия файла." );
            }
            // A length-prefixed UTF-8 string; DBWriter writes an empty string rather than null, so
            // files from it give "" here when no info was given.
            AddonInfo = Reader.ReadString();
        }

        /// <summary>
        ///  Читает следующую запись, если она не существует, то возвращает значение 'null'.
        /// </summary>
        /// <returns></returns>
        public Record Read()
        {
            if( !f_head_read )
            {
                ReadHead();
            }

            // Table-info parts come before the first record of their table, so they are consumed
            // here until a record or the end tag appears.
            for (; ; )
            {
                // A stream that ends without the EOF tag makes ReadByte throw
                // EndOfStreamException.
                byte part_type = Reader.ReadByte();
                switch( part_type )
                {
                    case DBWriter.RECORD:
                        return ReadRecord();
                    case DBWriter.TABLE_INFO:
                        LoadTable();
                        break;
                    case DBWriter.EOF:
                        return null;
                    default:
                        throw new FormatException( "Неверный формат файла." );
                }
            }
        }

        public void Close()
        {
            if( Reader == null )
            {
                return;
            }
            if( IsReaderOwned )
            {
                Reader.Close();
            }
            Reader = null;
        }

        public void Dispose()
        {
            Close();
        }

        private void Check()
        {
            if( Reader == null )
            {
                throw new ObjectDisposedException( "DBReader" );
            }
        }

        private void LoadTable()
        {
            var ti = new DBWriter.TableInfo();
            ti.Load( Reader );
            f_tables[ti.Index] = ti;
        }

        private Record ReadRecord()
        {
            // The writer stores the index as a ushort; an index with no earlier table-info part
            // makes the SortedList indexer throw KeyNotFoundException.
            int table_index = Reader.ReadUInt16();
            var ti = f_tables[table_index];
            // The table is found by the name stored in the file, not by its index, so records
            // still land in the right table if the schema orders tables differently.
            var table = DB.Tables[ti.Name];
            var rec = table.CreateRecord();
            for( int i = 0; i < ti.Fields.Length; i++ )
            {
                // Every stored value is read even when the field is unknown, so the stream
                // position stays aligned with the next field.
                object value = ReadFieldData( ti.Fields[i].Type );
                FieldDef fd;
                // Fields are matched by name; names absent from the current definition are
                // dropped, and fields absent from the file keep what CreateRecord gave them.
                if( table.Defination.FieldDefs.TryGetValue( ti.Fields[i].Name, out fd ) )
                {
                    rec[fd.Index].Value = value;
                }
            }
            return rec;
        }

        /// <summary>
        /// Decoders per SQL type, mirroring DBWriter's writers; Text shares the String decoder, and
        /// Binary reads an Int32 length before its bytes.
        /// </summary>
        private static Dictionary<SqlType, Func<BinaryReader, object>> f_sql_readers = new Dictionary<SqlType, Func<BinaryReader, object>>();
        static DBReader()
        {
            f_sql_readers[SqlTypes.BigInteger] = reader => reader.ReadInt64();
            f_sql_readers[SqlTypes.Binary] = reader =>
            {
                int len = reader.ReadInt32();
                return reader.ReadBytes(len);
            };
            f_sql_readers[SqlTypes.Boolean] = reader => reader.ReadBoolean();
            // FromBinary restores the value, including its Kind, from the Int64 that ToBinary
            // produced on the writing side.
            f_sql_readers[SqlTypes.DateTime] = reader => DateTime.FromBinary(reader.ReadInt64());
            f_sql_readers[SqlTypes.Decimal] = reader => reader.ReadDecimal();
            f_sql_readers[SqlTypes.Guid] = reader => new Guid( reader.ReadBytes(16) );
            f_sql_readers[SqlTypes.Integer] = reader => reader.ReadInt32();
            f_sql_readers[SqlTypes.String] = reader => reader.ReadString();
            f_sql_readers[SqlTypes.Text] = f_sql_readers[SqlTypes.String];
            f_sql_readers[SqlTypes.TimeSpan] = reader => TimeSpan.FromTicks( reader.ReadInt64() );
        }

        private object ReadFieldData( SqlType type )
        {
            // Each value is preceded by a presence flag; false means the field had no value and
            // null is returned without reading further.
            if( Reader.ReadBoolean() )
            {
                return f_sql_readers[type]( Reader );
            }
            return null;
        }
    }
}
