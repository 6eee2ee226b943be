/*
 * Implements the data provider for SQL Server. It turns the model's table, field, index and query
 * definitions into SQL text and runs each statement on a new connection through Execute, which
 * wraps any failure in MSSQLProviderException. Work on whole databases goes through a connection
 * to master, and all other work goes to the configured database. Field values pass through the
 * TypeConverter matched to the field's SqlType in both directions. Select only builds the
 * statement text and its parameters into an MSSQLCompiledQuery, while Aggregate and the
 * data-changing methods run their statements at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

using PS3Intrf;
using PSBase;
using TORDENO.DataModel;

namespace DataProviders.MSSQL
{
	/// <summary>
	/// Поставщик данных MS SQL Server. Настраивается строкой подключения (ConnectionString) из конфигурации;
	/// каждая операция открывает своё подключение.
	/// </summary>
	public sealed class MSSQLProvider : PSObject, IDataProvider
	{
		/// <summary>
		/// База, к которой подключаются для работы с самими базами данных (создание, удаление, список).
		/// </summary>
		private const string MAINTENANCE_DATABASE = "master";

		#region Свойства

		/// <summary>
		/// Строка подключения SqlClient: Data Source, Initial Catalog, учётные данные, при необходимости AttachDBFilename.
		/// </summary>
		[PSObjectConfigField(true)]
		public string ConnectionString { get; set; }

		/// <summary>
		/// Parsed from ConnectionString again on every read, so it follows later changes to the
		/// string.
		/// </summary>
		public string DatabaseName
		{
			get { return new SqlConnectionStringBuilder(ConnectionString).InitialCatalog; }
		}

		public bool IsFileAttached
		{
			get { return !string.IsNullOrEmpty(new SqlConnectionStringBuilder(ConnectionString).AttachDBFilename); }
		}

		#endregion

		public MSSQLProvider()
			: base("MSSQLProvider")
		{
		}

		#region Имена и типы

		/// <summary>
		/// Closing brackets are doubled so a name stays one identifier, e.g. a]b becomes [a]]b].
		/// </summary>
		private static string QuoteName(string name)
		{
			return "[" + name.Replace("]", "]]") + "]";
		}

		private static TypeConverter GetConverter(SqlType type)
		{
			// The first converter registered for the type wins. An unknown type throws here, and
			// the exception reaches callers of GetSqlType, ToSqlValue and FromSqlValue.
			var converter = TypeConverter.Converters.FirstOrDefault(i => i.Type == type);
			if (converter == null)
				throw new KeyNotFoundException(string.Format("MSSQL: Тип {0} не поддерживается.", type));
			return converter;
		}

		public string GetSqlType(FieldDef fd, bool include_length)
		{
			return GetConverter(fd.Type).GetSqlType(fd, include_length);
		}

		public object ToSqlValue(FieldDef fd, object value)
		{
			// With no field definition the value passes unconverted, and null is turned into
			// DBNull.Value so it can be sent as a parameter.
			if (fd == null)
				return value ?? DBNull.Value;
			return GetConverter(fd.Type).ToSqlValue(fd, value);
		}

		public object FromSqlValue(FieldDef fd, object value)
		{
			// The reverse of ToSqlValue: with no field definition only DBNull is mapped back to
			// null.
			if (fd == null)
				return value is DBNull ? null : value;
			return GetConverter(fd.Type).FromSqlValue(fd, value);
		}

		/// <summary>
		/// Тип столбца в объявлении: поле переменной длины без заданной длины получает (max).
		/// </summary>
		private string GetColumnType(FieldDef fd)
		{
			// For instance, a variable-length field of Length 0 is declared as its type name
			// without length followed by (max). Types with the FixedLength flag always take the
			// converter's own declaration with length.
			if (fd.Length == 0 && !fd.Type.Caps.HasFlag(SqlTypeCaps.FixedLength))
				return GetSqlType(fd, false) + "(max)";
			return GetSqlType(fd, true);
		}

		/// <summary>
		/// Пустое значение двоичного поля передаётся с типом varbinary: без типа SqlClient передал бы его как nvarchar.
		/// </summary>
		private SqlParameter CreateParameter(string name, FieldDef fd, object value)
		{
			// fd must not be null here, because fd.Type is read on the next line.
			var parameter = new SqlParameter(name, ToSqlValue(fd, value));
			if (fd.Type == SqlTypes.Binary)
				parameter.SqlDbType = SqlDbType.VarBinary;
			return parameter;
		}

		#endregion
		#region Выполнение команд

		private SqlConnection CreateConnection(bool maintenance)
		{
			var csb = new SqlConnectionStringBuilder(ConnectionString);
			// The database named in the string may not exist yet (CreateDatabase) or must not be
			// in use (DropDatabase). Switching to master and dropping the file attachment keeps
			// the connection away from it.
			if (maintenance)
			{
				csb.InitialCatalog = MAINTENANCE_DATABASE;
				csb.AttachDBFilename = "";
			}
			return new SqlConnection(csb.ConnectionString);
		}

		/// <summary>
		/// Значения как параметры @p0, @p1...
		/// </summary>
		private static IEnumerable<SqlParameter> Values(params object[] values)
		{
			// For example, Values("a", null) gives @p0 = "a" and @p1 = DBNull.Value. SqlClient
			// infers each parameter's type from its value.
			return values.Select((v, i) => new SqlParameter("@p" + i, v ?? DBNull.Value));
		}

		/// <summary>
		/// Выполняет команду на новом подключении.
		/// </summary>
		private T Execute<T>(bool maintenance, string sql, Func<SqlCommand, T> action, IEnumerable<SqlParameter> parameters)
		{
			// The connection and command are disposed once action returns, so action must finish
			// all reading, including any data reader, inside itself.
			try
			{
				using (var con = CreateConnection(maintenance))
				{
					con.Open();
					using (var cmd = new SqlCommand(sql, con))
					{
						// A timeout of 0 lets a command run without a time limit, which long DDL
						// and shrink operations may need.
						cmd.CommandTimeout = 0;
						// A lazy parameter sequence, such as the ones built in Insert or Delete,
						// is enumerated only here, at execution time.
						cmd.Parameters.AddRange(parameters.ToArray());
						return action(cmd);
					}
				}
			}
			catch (Exception ex)
			{
				// The message carries the SQL text, and the original exception is kept as the
				// inner exception.
				throw new MSSQLProviderException(this, string.Format("MSSQL: Ошибка выполнения \"{0}\": {1}", sql, ex.Message), ex);
			}
		}

		private void Execute(string sql, params object[] values)
		{
			Execute(false, sql, cmd => cmd.ExecuteNonQuery(), Values(values));
		}

		private bool Exists(bool maintenance, string sql, params object[] values)
		{
			// Intended for COUNT(*) queries: any count above zero means the object exists.
			return Convert.ToInt64(Execute(maintenance, sql, cmd => cmd.ExecuteScalar(), Values(values))) > 0;
		}

		private string[] ReadStrings(bool maintenance, string sql, params object[] values)
		{
			// Reads the first column of each row as a string, so that column must hold non-null
			// text in every row.
			return Execute(maintenance, sql, cmd =>
			{
				var list = new List<string>();
				using (var r = cmd.ExecuteReader())
					while (r.Read())
						list.Add(r.GetString(0));
				return list.ToArray();
			}, Values(values));
		}

		#endregion
		#region База данных

		/// <summary>
		/// С путём (или AttachDBFilename в строке подключения) файл данных кладётся туда: в папку - как имя_базы.mdf;
		/// имеющийся файл подключается.
		/// </summary>
		public void CreateDatabase(string path_or_file = null)
		{
			// An explicit argument takes precedence over AttachDBFilename from the connection
			// string.
			var file = path_or_file ?? new SqlConnectionStringBuilder(ConnectionString).AttachDBFilename;
			if (string.IsNullOrEmpty(file))
			{
				// A database name cannot be passed as a parameter in DDL, so the server builds the
				// statement and quotes the name with QUOTENAME.
				Execute(true, "DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@p0); EXEC (@sql)",
					cmd => cmd.ExecuteNonQuery(), Values(DatabaseName));
				return;
			}
			// For a folder argument such as C:\Data and DatabaseName Shop, the file becomes
			// C:\Data\Shop.mdf.
			if (Directory.Exists(file))
				file = Path.Combine(file, DatabaseName + ".mdf");
			// Single quotes in the path are doubled by REPLACE so that the path fits inside the
			// N'...' literal. @p2 is true when the file already exists, which adds FOR ATTACH so
			// that file is used instead of a new one.
			Execute(true, "DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@p0) + N' ON (FILENAME = N''' + REPLACE(@p1, N'''', N'''''') + N''')'" +
				" + CASE WHEN @p2 = 1 THEN N' FOR ATTACH' ELSE N'' END; EXEC (@sql)",
				cmd => cmd.ExecuteNonQuery(), Values(DatabaseName, file, File.Exists(file)));
		}

		public string[] GetDatabases()
		{
			// Lists every database on the server, including system databases.
			return ReadStrings(true, "SELECT name FROM sys.databases ORDER BY name");
		}

		public bool DatabaseExists()
		{
			return Exists(true, "SELECT COUNT(*) FROM sys.databases WHERE name = @p0", DatabaseName);
		}

		/// <summary>
		/// Подключения к удаляемой базе (и из пула, и чужие) закрываются.
		/// </summary>
		public void DropDatabase()
		{
			// Pools are cleared first, so this process's idle pooled connections no longer hold
			// the database when the statement switches it to single-user mode.
			SqlConnection.ClearAllPools();
			Execute(true, "DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@p0) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE ' + QUOTENAME(@p0); EXEC (@sql)",
				cmd => cmd.ExecuteNonQuery(), Values(DatabaseName));
		}

		public void ShrinkDatabase()
		{
			// Database id 0 stands for the current database, which is the configured one here
			// because this is not a maintenance connection.
			Execute("DBCC SHRINKDATABASE (0)");
		}

		public DbConnection GetConnection()
		{
			// The connection is returned unopened, and the caller owns and disposes it.
			return CreateConnection(false);
		}

		public DbConnection OpenConnection()
		{
			var con = CreateConnection(false);
			con.Open();
			return con;
		}

		public DbDataAdapter CreateAdapter()
		{
			// The adapter has no commands or connection, and the caller assigns them.
			return new SqlDataAdapter();
		}

		/// <summary>
		/// Тот же сервер под именем узла server_host; имя экземпляра (\SQLEXPRESS) сохраняется.
		/// </summary>
		public IDataProvider CreateClientProvider(string server_host)
		{
			var csb = new SqlConnectionStringBuilder(ConnectionString);
			// For example, a DataSource of oldhost\SQLEXPRESS with server_host srv becomes
			// srv\SQLEXPRESS. Without a backslash the DataSource becomes server_host alone, and
			// all other settings are copied from this provider's string.
			int instance = csb.DataSource.IndexOf('\\');
			csb.DataSource = server_host + ((instance >= 0) ? csb.DataSource.Substring(instance) : "");
			return new MSSQLProvider { ConnectionString = csb.ConnectionString };
		}

		#endregion
		#region Структура

		public DataFieldInfo[] GetFieldsInfo(string table_name)
		{
			// A length is reported only for varchar and varbinary with a positive maximum. Other
			// types, and (max) columns, which the catalog lists as -1, give 0. Only tables in the
			// caller's default schema are searched.
			return Execute(false, "SELECT COLUMN_NAME, DATA_TYPE, IS_NULLABLE, " +
				"CASE WHEN DATA_TYPE IN ('varchar', 'varbinary') AND CHARACTER_MAXIMUM_LENGTH > 0 THEN CHARACTER_MAXIMUM_LENGTH ELSE 0 END, ORDINAL_POSITION " +
				"FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = SCHEMA_NAME() AND TABLE_NAME = @p0 ORDER BY ORDINAL_POSITION", cmd =>
			{
				var list = new List<DataFieldInfo>();
				using (var r = cmd.ExecuteReader())
					while (r.Read())
						list.Add(new DataFieldInfo
						{
							Name = r.GetString(0),
							SqlType = r.GetString(1),
							SupportedTypes = TypeConverter.GetSupportedTypes(r.GetString(1)),
							AllowNulls = r.GetString(2) == "YES",
							Length = Convert.ToInt32(r.GetValue(3)),
							Position = Convert.ToInt32(r.GetValue(4)),
						});
				return list.ToArray();
			}, Values(table_name));
		}

		public void CreateTable(TableDef defination)
		{
			// An auto-increment, non-null field Id is declared as [Id], its column type,
			// IDENTITY(1,1) and NOT NULL.
			var columns = defination.FieldDefs.OrderedList.Select(i => string.Format("{0} {1}{2}{3}", QuoteName(i.Name), GetColumnType(i),
				i.IsAutoInc ? " IDENTITY(1,1)" : "", i.AllowNulls ? " NULL" : " NOT NULL")).ToList();
			// A single-column primary key is declared without a constraint name, so the server
			// names it. GetPKIndexName later finds it by is_primary_key.
			if (defination.PrimaryKey != null)
				columns.Add(string.Format("PRIMARY KEY ({0})", QuoteName(defination.PrimaryKey.Name)));
			Execute(string.Format("CREATE TABLE {0} ({1})", QuoteName(defination.Name), string.Join(", ", columns)));
		}

		private static string GetForeignKeyName(FieldDef fd)
		{
			// The same name is used by CreateForeignKey and ForeignKeyExists. Field MasterId of
			// table Orders gives FK_Orders_MasterId.
			return string.Format("FK_{0}_{1}", fd.TableDef.Name, fd.Name);
		}

		public void CreateForeignKey(FieldDef fd)
		{
			// The master table must have a primary key, because the constraint references that
			// key's column.
			Execute(string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3} ({4})",
				QuoteName(fd.TableDef.Name), QuoteName(GetForeignKeyName(fd)), QuoteName(fd.Name),
				QuoteName(fd.MasterTableDef.Name), QuoteName(fd.MasterTableDef.PrimaryKey.Name)));
		}

		public void CreateIndex(IndexDef id)
		{
			// A unique index IX on table T over A ascending and B descending gives CREATE UNIQUE
			// INDEX [IX] ON [T] ([A], [B] DESC).
			Execute(string.Format("CREATE {0}INDEX {1} ON {2} ({3})", id.IsUnique ? "UNIQUE " : "", QuoteName(id.Name), QuoteName(id.TableDef.Name),
				string.Join(", ", id.FieldDefs.Select(i => QuoteName(i.FieldDef.Name) + (i.Order == SortOrder.Descending ? " DESC" : "")))));
		}

		public bool TableExists(string name)
		{
			// Views are excluded, so only base tables in the default schema count.
			return Exists(false, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = SCHEMA_NAME() AND TABLE_TYPE = 'BASE TABLE' AND TABLE_NAME = @p0", name);
		}

		public bool ForeignKeyExists(FieldDef fd)
		{
			// The constraint is matched by name on that table only.
			return Exists(false, "SELECT COUNT(*) FROM sys.foreign_keys WHERE parent_object_id = OBJECT_ID(QUOTENAME(@p0)) AND name = @p1",
				fd.TableDef.Name, GetForeignKeyName(fd));
		}

		/// <summary>
		/// sys.indexes holds a nameless row for a table without a clustered index, and the name
		/// filter skips it. The callers below append further AND conditions.
		/// </summary>
		private const string SELECT_INDEXES = "SELECT name FROM sys.indexes WHERE object_id = OBJECT_ID(QUOTENAME(@p0)) AND name IS NOT NULL";

		public bool IndexExists(IndexDef id)
		{
			return ReadStrings(false, SELECT_INDEXES + " AND name = @p1", id.TableDef.Name, id.Name).Length > 0;
		}

		public void DropTable(string name)
		{
			Execute(string.Format("DROP TABLE {0}", QuoteName(name)));
		}

		public void DropIndex(string table_name, string index_name)
		{
			Execute(string.Format("DROP INDEX {0} ON {1}", QuoteName(index_name), QuoteName(table_name)));
		}

		public void RebuildIndex(string table_name, string index_name)
		{
			Execute(string.Format("ALTER INDEX {0} ON {1} REBUILD", QuoteName(index_name), QuoteName(table_name)));
		}

		public void DropField(string table_name, string field_name)
		{
			Execute(string.Format("ALTER TABLE {0} DROP COLUMN {1}", QuoteName(table_name), QuoteName(field_name)));
		}

		public void ChangeField(FieldDef fd)
		{
			// Uses the same type declaration as CreateTable, so an unsized variable-length field
			// becomes (max) here too.
			Execute(string.Format("ALTER TABLE {0} ALTER COLUMN {1} {2} {3}", QuoteName(fd.TableDef.Name), QuoteName(fd.Name), GetColumnType(fd),
				fd.AllowNulls ? "NULL" : "NOT NULL"));
		}

		/// <summary>
		/// Поле NOT NULL в заполненной таблице получает в имеющихся строках значение по-умолчанию своего типа.
		/// </summary>
		public void AddField(FieldDef fd)
		{
			// The column is added as NULL first, because adding a NOT NULL column without a
			// default fails on a table that already has rows.
			Execute(string.Format("ALTER TABLE {0} ADD {1} {2} NULL", QuoteName(fd.TableDef.Name), QuoteName(fd.Name), GetColumnType(fd)));
			if (fd.AllowNulls)
				return;
			var value = fd.Type.GetDefaultValue();
			// The type's default value is converted to the field's CLR type when it is of another
			// type, e.g. an int 0 for a long field becomes 0L.
			if (value != null && !fd.Type.Type.IsInstanceOfType(value))
				value = Convert.ChangeType(value, fd.Type.Type);
			// CreateParameter is used so a binary default is sent as varbinary. Every existing row
			// is still NULL here, so each one receives the value.
			Execute(false, string.Format("UPDATE {0} SET {1} = @p0 WHERE {1} IS NULL", QuoteName(fd.TableDef.Name), QuoteName(fd.Name)),
				cmd => cmd.ExecuteNonQuery(), new[] { CreateParameter("@p0", fd, value) });
			// After the fill the column can be tightened to NOT NULL without failing on existing
			// rows.
			Execute(string.Format("ALTER TABLE {0} ALTER COLUMN {1} {2} NOT NULL", QuoteName(fd.TableDef.Name), QuoteName(fd.Name), GetColumnType(fd)));
		}

		public string[] GetTables()
		{
			return ReadStrings(false, "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = SCHEMA_NAME() AND TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME");
		}

		/// <summary>
		/// Индекс первичного ключа в список не входит.
		/// </summary>
		public string[] GetIndexes(string table_name)
		{
			return ReadStrings(false, SELECT_INDEXES + " AND is_primary_key = 0 ORDER BY name", table_name);
		}

		public string GetPKIndexName(string table_name)
		{
			// Gives null for a table without a primary key. A table has at most one primary-key
			// index, so SingleOrDefault does not throw for that reason.
			return ReadStrings(false, SELECT_INDEXES + " AND is_primary_key = 1", table_name).SingleOrDefault();
		}

		#endregion
		#region Изменение данных

		public object Insert(Record record)
		{
			var td = record.Defination;
			var fields = td.FieldDefs.OrderedList.Where(i => !i.IsAutoInc).ToArray();
			// At most one auto-increment field is allowed, because SingleOrDefault throws on two
			// or more.
			var auto_inc = td.FieldDefs.OrderedList.SingleOrDefault(i => i.IsAutoInc);
			// For table T with auto-increment Id and field Name this gives INSERT INTO [T]
			// ([Name]) OUTPUT INSERTED.[Id] VALUES (@p0). The numbering counts only the fields
			// actually inserted.
			var sql = string.Format("INSERT INTO {0} ({1}){2} VALUES ({3})", QuoteName(td.Name), string.Join(", ", fields.Select(i => QuoteName(i.Name))),
				(auto_inc != null) ? " OUTPUT INSERTED." + QuoteName(auto_inc.Name) : "", string.Join(", ", fields.Select((i, n) => "@p" + n)));
			var parameters = fields.Select((i, n) => CreateParameter("@p" + n, i, record[i.Index].Value));
			if (auto_inc == null)
			{
				Execute(false, sql, cmd => cmd.ExecuteNonQuery(), parameters);
				// Without an auto-increment field, the key is the one the record already holds.
				return record.PrimaryKey;
			}
			// The value generated by the server comes back as the scalar from OUTPUT, is
			// converted, and is written into the record before being returned.
			record[auto_inc.Index].Value = FromSqlValue(auto_inc, Execute(false, sql, cmd => cmd.ExecuteScalar(), parameters));
			return record[auto_inc.Index].Value;
		}

		public bool Update(Record record)
		{
			var pk = record.Defination.PrimaryKey;
			if (pk == null)
				throw new MSSQLProviderException(this, string.Format("MSSQL: Таблица {0} не имеет первичного ключа.", record.Defination.Name));
			// Neither the key nor auto-increment fields are assigned, and the key is matched
			// through @pk.
			var fields = record.Defination.FieldDefs.OrderedList.Where(i => i != pk && !i.IsAutoInc).ToArray();
			var sql = string.Format("UPDATE {0} SET {1} WHERE {2} = @pk", QuoteName(record.Defination.Name),
				string.Join(", ", fields.Select((i, n) => QuoteName(i.Name) + " = @p" + n)), QuoteName(pk.Name));
			var parameters = fields.Select((i, n) => CreateParameter("@p" + n, i, record[i.Index].Value))
				.Concat(new[] { CreateParameter("@pk", pk, record[pk.Index].Value) });
			// ExecuteNonQuery returns the affected row count, so false means no row had that key.
			return Execute(false, sql, cmd => cmd.ExecuteNonQuery(), parameters) > 0;
		}

		/// <summary>
		/// Обновление по первичному ключу, а если такой строки нет - вставка.
		/// </summary>
		public void InsertOrUpdate(Record record)
		{
			// Update is not attempted without a primary key, because it would throw. A false
			// result from Update, meaning no row matched, leads to an insert.
			if (record.Defination.PrimaryKey == null || !Update(record))
				Insert(record);
		}

		/// <summary>
		/// Фильтр может касаться присоединённых таблиц, поэтому удаляемые строки выбираются подзапросом по первичному ключу.
		/// </summary>
		public int Delete(Table table, IDataFilter filter)
		{
			var td = table.Defination;
			string sql;
			// This context has no query and serves only the two cases that use no joins.
			var context = new MSSQLQueryContext(this, null);
			if (filter == null)
				sql = string.Format("DELETE FROM {0}", QuoteName(td.Name));
			else if (td.PrimaryKey == null)
				sql = string.Format("DELETE FROM {0} WHERE {1}", QuoteName(td.Name), filter.GenerateFilterString(context, false));
			else
			{
				var query = new SelectQuery(table) { Filter = filter, IncludeDefaultInstructions = false };
				// The query is prepared before its Source is used for the FROM clause and for the
				// subquery's key column.
				query.Prepare();
				context = new MSSQLQueryContext(this, query);
				// The result is DELETE FROM [T] WHERE [Id] IN (SELECT key FROM root-and-joins
				// WHERE filter).
				sql = string.Format("DELETE FROM {0} WHERE {1} IN (SELECT {2} FROM {3} WHERE {4})", QuoteName(td.Name), QuoteName(td.PrimaryKey.Name),
					context.GetFieldName(new JTTFieldIdent(query.Source.Root, td.PrimaryKey), true), GetSource(context, query.Source),
					filter.GenerateFilterString(context, true));
			}
			// Parameters are read only after the filter text has been generated, since generating
			// it adds them to the context.
			return Execute(false, sql, cmd => cmd.ExecuteNonQuery(), context.Parameters.Select(i => new SqlParameter(i.Key, i.Value)));
		}

		#endregion
		#region Выборки

		/// <summary>
		/// FROM: корневая таблица запроса и присоединённые к ней (родитель всегда раньше потомка).
		/// </summary>
		private static string GetSource(IDataQueryContext context, JoinedTableTree source)
		{
			var sb = new StringBuilder();
			sb.AppendFormat("{0} {1}", context.GetTableName(source.Root, false), context.GetTableName(source.Root, true));
			// Each join links the parent's ParentKey field to the node's Key field. JoinType.Left
			// gives LEFT, and every other type gives INNER.
			foreach (var node in source.Root.AllChildren)
				sb.AppendFormat(" {0} JOIN {1} {2} ON {3} = {4}", node.Type == JoinType.Left ? "LEFT" : "INNER",
					context.GetTableName(node, false), context.GetTableName(node, true),
					context.GetFieldName(new JTTFieldIdent(node.Parent, node.ParentKey), true), context.GetFieldName(new JTTFieldIdent(node, node.Key), true));
			return sb.ToString();
		}

		/// <summary>
		/// Столбцы выборки из таблицы группировки: поля группировки (с подстановками) и агрегаты.
		/// </summary>
		private void AddGroupColumns(MSSQLQueryContext context, SelectQuery query, List<string> columns, List<string> group_by)
		{
			foreach (var fd in query.Table.Defination.FieldDefs.OrderedList)
			{
				var aggregate = fd as GroupAggregateFieldDef;
				var join = fd as GroupJoinFieldDef;
				var lookup = fd as GroupLookupFieldDef;
				// An aggregate field becomes its function name in upper case applied to the field,
				// e.g. SUM([x]).
				if (aggregate != null)
					columns.Add(string.Format("{0}({1})", aggregate.Function.ToString().ToUpperInvariant(), context.GetFieldName(fd, true)));
				else if (join != null)
					columns.Add(string.Format("SUM(CASE WHEN {0} = {1} THEN 1 ELSE 0 END)", context.GetFieldName(fd, true),
						context.AddParameter(ToSqlValue(join.BaseDefination, join.Key))));
				else
				{
					// A lookup field selects the lookup column of the joined table found through
					// its reference field. Plain group fields select themselves, and both kinds
					// are added to GROUP BY as well.
					var name = (lookup != null)
						? context.GetFieldName(new JTTFieldIdent(query.Source.Root.Find(new TableDefIdent(lookup.ReferenceFieldDef)), lookup.LookupFieldDef), true)
						: context.GetFieldName(fd, true);
					columns.Add(name);
					group_by.Add(name);
				}
			}
		}

		/// <summary>
		/// Only builds the statement. The returned MSSQLCompiledQuery carries the SQL, its
		/// parameters and the connection string.
		/// </summary>
		public CompiledQuery Select(SelectQuery query)
		{
			var context = new MSSQLQueryContext(this, query);
			var columns = new List<string>();
			var group_by = new List<string>();
			if (query.Table is GroupTable)
				AddGroupColumns(context, query, columns, group_by);
			else
				columns.AddRange(query.Table.Defination.GetSelectionFields(query.Source).Select(i => context.GetFieldName(i, true)));

			string where = (query.Filter != null) ? query.Filter.GenerateFilterString(context, true) : null;
			// Descending gives DESC and Ascending gives ASC. Any other order adds nothing, leaving
			// the server's default order.
			var order = query.SortFields.Select(i => new
			{
				Name = context.GetFieldName(i.FieldDefIdent, true),
				Direction = (i.Order == SortOrder.Descending) ? " DESC" : (i.Order == SortOrder.Ascending) ? " ASC" : ""
			}).ToArray();

			bool distinct = query.Instructions.OfType<QueryInstructionDistinct>().Any();
			// При DISTINCT поля сортировки должны быть в выборке; лишние столбцы после полей записи при загрузке не читаются.
			if (distinct)
				columns.AddRange(order.Select(i => i.Name).Where(i => !columns.Contains(i)).Distinct().ToArray());
			// At most one Top instruction is allowed, because SingleOrDefault throws on more.
			var top = query.Instructions.OfType<QueryInstructionTop>().SingleOrDefault();

			var sql = new StringBuilder();
			// The full form is SELECT DISTINCT TOP (n) columns FROM source WHERE filter GROUP BY
			// fields ORDER BY fields, and each optional part appears only when present.
			sql.AppendFormat("SELECT {0}{1}{2} FROM {3}", distinct ? "DISTINCT " : "", (top != null) ? string.Format("TOP ({0}) ", top.Count) : "",
				string.Join(", ", columns), GetSource(context, query.Source));
			if (!string.IsNullOrWhiteSpace(where))
				sql.AppendFormat(" WHERE {0}", where);
			// GROUP BY appears only for group tables that have non-aggregate fields.
			if (group_by.Count > 0)
				sql.AppendFormat(" GROUP BY {0}", string.Join(", ", group_by));
			if (order.Length > 0)
				sql.AppendFormat(" ORDER BY {0}", string.Join(", ", order.Select(i => i.Name + i.Direction)));

			return new MSSQLCompiledQuery(this, query, ConnectionString, sql.ToString(), context.Parameters.ToArray());
		}

		public object Aggregate(AggregateQuery query)
		{
			var context = new MSSQLQueryContext(this, query);
			var sql = new StringBuilder();
			// The function name is inserted as given, such as SUM or COUNT.
			sql.AppendFormat("SELECT {0}({1}) FROM {2}", query.Function, context.GetFieldName(query.FieldDef, true), GetSource(context, query.Source));
			string where = (query.Filter != null) ? query.Filter.GenerateFilterString(context, true) : null;
			if (!string.IsNullOrWhiteSpace(where))
				sql.AppendFormat(" WHERE {0}", where);
			var value = Execute(false, sql.ToString(), cmd => cmd.ExecuteScalar(), context.Parameters.Select(i => new SqlParameter(i.Key, i.Value)));
			// A duration column holds milliseconds (bigint): its SUM, AVG, MIN and MAX are read back as a TimeSpan.
			if (query.FieldDef.Type == SqlTypes.TimeSpan && query.Function != "COUNT" && !(value is DBNull))
				value = TimeSpan.FromMilliseconds(Convert.ToDouble(value));
			// A NULL result, such as SUM over no rows, is returned as null.
			return value is DBNull ? null : value;
		}

		/// <summary>
		/// Читатель закрывает своё подключение при закрытии.
		/// </summary>
		public DbDataReader Select(string cmd)
		{
			var con = CreateConnection(false);
			con.Open();
			try
			{
				using (var command = new SqlCommand(cmd, con))
				{
					command.CommandTimeout = 0;
					// Disposing the command leaves the reader and its connection open, and
					// CloseConnection passes ownership of the connection to the reader.
					return command.ExecuteReader(CommandBehavior.CloseConnection);
				}
			}
			catch (Exception ex)
			{
				// On failure no reader owns the connection, so it is disposed here.
				con.Dispose();
				throw new MSSQLProviderException(this, string.Format("MSSQL: Ошибка выполнения \"{0}\": {1}", cmd, ex.Message), ex);
			}
		}

		#endregion
	}
}
