/*
 * Implements the data provider for PostgreSQL through Npgsql. Each operation builds a fresh
 * connection from ConnectionString, or from its copy pointed at the "postgres" database when
 * creating, dropping or listing databases. It runs one command through Execute, which wraps any
 * failure in PGSQLProviderException carrying the SQL text. DDL is composed from TableDef, FieldDef
 * and IndexDef with every identifier passed through QuoteName, and values go through the
 * TypeConverter of their SqlType as parameters @p0, @p1 and so on. Select and Aggregate build FROM
 * with GetSource and WHERE from filters rendered through PGSQLQueryContext, which collects the
 * parameters; Select only compiles, it does not run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using Npgsql;

using PS3Intrf;
using PSBase;
using TORDENO.DataModel;

namespace DataProviders.PostgreSQL
{
	/// <summary>
	/// Поставщик данных PostgreSQL. Настраивается строкой подключения (ConnectionString) из конфигурации;
	/// каждая операция открывает своё подключение.
	/// </summary>
	public sealed class PGSQLProvider : PSObject, IDataProvider
	{
		/// <summary>
		/// База, к которой подключаются для работы с самими базами данных (создание, удаление, список).
		/// </summary>
		private const string MAINTENANCE_DATABASE = "postgres";

		#region Свойства

		/// <summary>
		/// Строка подключения Npgsql: Host, Port, Database, Username, Password.
		/// </summary>
		[PSObjectConfigField(true)]
		public string ConnectionString { get; set; }

		public string DatabaseName
		{
			// Parsed from ConnectionString on every read. The database calls use it against the
			// maintenance database, so the named database need not exist yet.
			get { return new NpgsqlConnectionStringBuilder(ConnectionString).Database; }
		}

		/// <summary>
		/// PostgreSQL не подключает файлы баз данных.
		/// </summary>
		public bool IsFileAttached
		{
			get { return false; }
		}

		#endregion

		public PGSQLProvider()
			: base("PGSQLProvider")
		{
		}

		#region Имена и типы

		/// <summary>
		/// Имена берутся в кавычки: так в них остаются зарезервированные слова (user, end, table...) и регистр.
		/// </summary>
		internal static string QuoteName(string name)
		{
			// Doubling an inner quote keeps the name from ending early, e.g. my"tab becomes
			// "my""tab". Quoted names keep their case in PostgreSQL, so "Users" created here is
			// not found by an unquoted users.
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		private static TypeConverter GetConverter(SqlType type)
		{
			// Linear search by SqlType; the first matching converter wins.
			var converter = TypeConverter.Converters.FirstOrDefault(i => i.Type == type);
			if (converter == null)
				throw new KeyNotFoundException(string.Format("PostgreSQL: Тип {0} не поддерживается.", type));
			return converter;
		}

		public string GetSqlType(FieldDef fd, bool include_length)
		{
			return GetConverter(fd.Type).GetSqlType(fd, include_length);
		}

		public object ToSqlValue(FieldDef fd, object value)
		{
			// Without a field definition the value passes as is, except null becomes DBNull, which
			// ADO.NET sends as SQL NULL.
			if (fd == null)
				return value ?? DBNull.Value;
			return GetConverter(fd.Type).ToSqlValue(fd, value);
		}

		public object FromSqlValue(FieldDef fd, object value)
		{
			// The reverse of ToSqlValue: DBNull read from the database comes back as null.
			if (fd == null)
				return value is DBNull ? null : value;
			return GetConverter(fd.Type).FromSqlValue(fd, value);
		}

		/// <summary>
		/// Тип столбца в объявлении: длина указывается, только если задана (без неё - строка без ограничения).
		/// </summary>
		private string GetColumnType(FieldDef fd)
		{
			// A Length of 0 or less leaves the length out of the declaration.
			return GetSqlType(fd, fd.Length > 0);
		}

		private NpgsqlParameter CreateParameter(string name, FieldDef fd, object value)
		{
			// The parameter type comes from the converter instead of being inferred from the
			// value, so a null value still gets a typed parameter.
			return new NpgsqlParameter(name, GetConverter(fd.Type).PGType) { Value = ToSqlValue(fd, value) };
		}

		#endregion
		#region Выполнение команд

		private NpgsqlConnection CreateConnection(bool maintenance)
		{
			// Only Database is switched for maintenance; host, port and credentials stay as
			// configured.
			var csb = new NpgsqlConnectionStringBuilder(ConnectionString);
			if (maintenance)
				csb.Database = MAINTENANCE_DATABASE;
			return new NpgsqlConnection(csb.ConnectionString);
		}

		/// <summary>
		/// Значения как параметры @p0, @p1...
		/// </summary>
		private static IEnumerable<NpgsqlParameter> Values(params object[] values)
		{
			// Values("a", null) yields p0 = "a" and p1 = DBNull; the SQL text refers to them as
			// @p0 and @p1, and their types are inferred from the values.
			return values.Select((v, i) => new NpgsqlParameter("p" + i, v ?? DBNull.Value));
		}

		/// <summary>
		/// Выполняет команду на новом подключении.
		/// </summary>
		private T Execute<T>(bool maintenance, string sql, Func<NpgsqlCommand, T> action, IEnumerable<NpgsqlParameter> parameters)
		{
			// Opening the connection, running the command and reading the results inside action
			// all fail into the same wrapped exception, with the original kept as inner.
			try
			{
				using (var con = CreateConnection(maintenance))
				{
					con.Open();
					using (var cmd = new NpgsqlCommand(sql, con))
					{
						// 0 removes the time limit, so long commands such as VACUUM FULL or
						// REINDEX are not cut off.
						cmd.CommandTimeout = 0;
						// Parameter sequences from callers are often lazy Selects; they are
						// evaluated here, inside the try, so conversion errors are wrapped too.
						cmd.Parameters.AddRange(parameters.ToArray());
						// action must read everything before returning because the connection is
						// disposed when the using ends; ReadStrings therefore copies the rows into
						// a list.
						return action(cmd);
					}
				}
			}
			catch (Exception ex)
			{
				throw new PGSQLProviderException(this, string.Format("PostgreSQL: Ошибка выполнения \"{0}\": {1}", sql, ex.Message), ex);
			}
		}

		private void Execute(string sql, params object[] values)
		{
			Execute(false, sql, cmd => cmd.ExecuteNonQuery(), Values(values));
		}

		private bool Exists(bool maintenance, string sql, params object[] values)
		{
			// For queries returning COUNT(*), which PostgreSQL gives as bigint; any count above
			// zero means found.
			return Convert.ToInt64(Execute(maintenance, sql, cmd => cmd.ExecuteScalar(), Values(values))) > 0;
		}

		private string[] ReadStrings(bool maintenance, string sql, params object[] values)
		{
			// Reads the first column of every row as a string.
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

		public void CreateDatabase(string path_or_file = null)
		{
			// path_or_file plays no part: the name comes from ConnectionString, and the command
			// runs on the maintenance database because the new one cannot be connected to yet.
			Execute(true, string.Format("CREATE DATABASE {0}", QuoteName(DatabaseName)), cmd => cmd.ExecuteNonQuery(), Values());
		}

		public string[] GetDatabases()
		{
			// Template databases are left out of the list.
			return ReadStrings(true, "SELECT datname FROM pg_database WHERE NOT datistemplate ORDER BY datname");
		}

		public bool DatabaseExists()
		{
			// The name is compared exactly as stored in pg_database.
			return Exists(true, "SELECT COUNT(*) FROM pg_database WHERE datname = @p0", DatabaseName);
		}

		/// <summary>
		/// Подключения к удаляемой базе (и из пула, и чужие) закрываются.
		/// </summary>
		public void DropDatabase()
		{
			// Idle pooled connections of this process are closed first; WITH (FORCE) then ends the
			// sessions still connected, so the drop is not refused.
			NpgsqlConnection.ClearAllPools();
			Execute(true, string.Format("DROP DATABASE {0} WITH (FORCE)", QuoteName(DatabaseName)), cmd => cmd.ExecuteNonQuery(), Values());
		}

		public void ShrinkDatabase()
		{
			// Runs on the configured database and rewrites every table in it, holding exclusive
			// locks while it does.
			Execute("VACUUM FULL");
		}

		public DbConnection GetConnection()
		{
			// Returned unopened; the caller opens and disposes it.
			return CreateConnection(false);
		}

		public DbConnection OpenConnection()
		{
			// The caller owns the open connection and must dispose it.
			var con = CreateConnection(false);
			con.Open();
			return con;
		}

		public DbDataAdapter CreateAdapter()
		{
			return new NpgsqlDataAdapter();
		}

		public IDataProvider CreateClientProvider(string server_host)
		{
			var csb = new NpgsqlConnectionStringBuilder(ConnectionString);
			csb.Host = server_host;
			// Copy of this configuration with only the host replaced.
			return new PGSQLProvider { ConnectionString = csb.ConnectionString };
		}

		#endregion
		#region Структура

		public DataFieldInfo[] GetFieldsInfo(string table_name)
		{
			// Only the current schema is searched, so same-named tables in other schemas are
			// ignored.
			return Execute(false, "SELECT column_name, data_type, is_nullable, character_maximum_length, ordinal_position " +
				"FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @p0 ORDER BY ordinal_position", cmd =>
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
							Length = r.IsDBNull(3) ? 0 : Convert.ToInt32(r.GetValue(3)),
							Position = Convert.ToInt32(r.GetValue(4)),
						});
				return list.ToArray();
			}, Values(table_name));
		}

		public void CreateTable(TableDef defination)
		{
			// Auto-increment columns get no NULL clause since identity columns are NOT NULL in
			// PostgreSQL; BY DEFAULT still accepts explicit values, which InsertOrUpdate sends.
			var columns = defination.FieldDefs.OrderedList.Select(i => string.Format("{0} {1}{2}", QuoteName(i.Name), GetColumnType(i),
				i.IsAutoInc ? " GENERATED BY DEFAULT AS IDENTITY" : (i.AllowNulls ? " NULL" : " NOT NULL"))).ToList();
			if (defination.PrimaryKey != null)
				columns.Add(string.Format("PRIMARY KEY ({0})", QuoteName(defination.PrimaryKey.Name)));
			Execute(string.Format("CREATE TABLE {0} ({1})", QuoteName(defination.Name), string.Join(", ", columns)));
		}

		private static string GetForeignKeyName(FieldDef fd)
		{
			// Table Orders with field ClientId gives FK_Orders_ClientId; ForeignKeyExists looks
			// the constraint up by the same name.
			return string.Format("FK_{0}_{1}", fd.TableDef.Name, fd.Name);
		}

		public void CreateForeignKey(FieldDef fd)
		{
			// The master table must have a primary key, since the reference points at it.
			Execute(string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3} ({4})",
				QuoteName(fd.TableDef.Name), QuoteName(GetForeignKeyName(fd)), QuoteName(fd.Name),
				QuoteName(fd.MasterTableDef.Name), QuoteName(fd.MasterTableDef.PrimaryKey.Name)));
		}

		public void CreateIndex(IndexDef id)
		{
			// A unique index IX on T over A and B descending gives CREATE UNIQUE INDEX "IX" ON "T"
			// ("A", "B" DESC).
			Execute(string.Format("CREATE {0}INDEX {1} ON {2} ({3})", id.IsUnique ? "UNIQUE " : "", QuoteName(id.Name), QuoteName(id.TableDef.Name),
				string.Join(", ", id.FieldDefs.Select(i => QuoteName(i.FieldDef.Name) + (i.Order == SortOrder.Descending ? " DESC" : "")))));
		}

		public bool TableExists(string name)
		{
			return Exists(false, "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = current_schema() AND table_type = 'BASE TABLE' AND table_name = @p0", name);
		}

		public bool ForeignKeyExists(FieldDef fd)
		{
			return Exists(false, "SELECT COUNT(*) FROM pg_constraint c JOIN pg_class t ON t.oid = c.conrelid JOIN pg_namespace n ON n.oid = t.relnamespace " +
				"WHERE c.contype = 'f' AND n.nspname = current_schema() AND t.relname = @p0 AND c.conname = @p1", fd.TableDef.Name, GetForeignKeyName(fd));
		}

		private const string SELECT_INDEXES = "SELECT i.relname FROM pg_index x JOIN pg_class i ON i.oid = x.indexrelid JOIN pg_class t ON t.oid = x.indrelid " +
			"JOIN pg_namespace n ON n.oid = t.relnamespace WHERE n.nspname = current_schema() AND t.relname = @p0";

		public bool IndexExists(IndexDef id)
		{
			// The index name is matched within the given table only.
			return ReadStrings(false, SELECT_INDEXES + " AND i.relname = @p1", id.TableDef.Name, id.Name).Length > 0;
		}

		public void DropTable(string name)
		{
			Execute(string.Format("DROP TABLE {0}", QuoteName(name)));
		}

		public void DropIndex(string table_name, string index_name)
		{
			// The index is found by its name alone through the search path.
			Execute(string.Format("DROP INDEX {0}", QuoteName(index_name)));
		}

		public void RebuildIndex(string table_name, string index_name)
		{
			Execute(string.Format("REINDEX INDEX {0}", QuoteName(index_name)));
		}

		public void DropField(string table_name, string field_name)
		{
			Execute(string.Format("ALTER TABLE {0} DROP COLUMN {1}", QuoteName(table_name), QuoteName(field_name)));
		}

		public void ChangeField(FieldDef fd)
		{
			var type = GetColumnType(fd);
			// One ALTER TABLE with two actions; USING casts the stored values to the new type and
			// the statement fails if any of them cannot convert. AllowNulls false gives SET NOT
			// NULL, true gives DROP NOT NULL.
			Execute(string.Format("ALTER TABLE {0} ALTER COLUMN {1} TYPE {2} USING {1}::{2}, ALTER COLUMN {1} {3} NOT NULL",
				QuoteName(fd.TableDef.Name), QuoteName(fd.Name), type, fd.AllowNulls ? "DROP" : "SET"));
		}

		/// <summary>
		/// Поле NOT NULL в заполненной таблице получает в имеющихся строках значение по-умолчанию своего типа.
		/// </summary>
		public void AddField(FieldDef fd)
		{
			// The column is added nullable first so a filled table accepts it; nullable fields are
			// done here.
			Execute(string.Format("ALTER TABLE {0} ADD COLUMN {1} {2} NULL", QuoteName(fd.TableDef.Name), QuoteName(fd.Name), GetColumnType(fd)));
			if (fd.AllowNulls)
				return;
			var value = fd.Type.GetDefaultValue();
			// The default is brought to the CLR type of the field's SqlType before the converter
			// sees it, e.g. an int default for a long field becomes a long.
			if (value != null && !fd.Type.Type.IsInstanceOfType(value))
				value = Convert.ChangeType(value, fd.Type.Type);
			// Every existing row is NULL in the new column, so all of them receive the default.
			Execute(false, string.Format("UPDATE {0} SET {1} = @p0 WHERE {1} IS NULL", QuoteName(fd.TableDef.Name), QuoteName(fd.Name)),
				cmd => cmd.ExecuteNonQuery(), new[] { CreateParameter("p0", fd, value) });
			// With a null default the rows stay NULL, and this step then fails on a non-empty
			// table.
			Execute(string.Format("ALTER TABLE {0} ALTER COLUMN {1} SET NOT NULL", QuoteName(fd.TableDef.Name), QuoteName(fd.Name)));
		}

		public string[] GetTables()
		{
			return ReadStrings(false, "SELECT table_name FROM information_schema.tables WHERE table_schema = current_schema() AND table_type = 'BASE TABLE' ORDER BY table_name");
		}

		/// <summary>
		/// Индекс первичного ключа в список не входит.
		/// </summary>
		public string[] GetIndexes(string table_name)
		{
			// The primary key index is left out by indisprimary.
			return ReadStrings(false, SELECT_INDEXES + " AND NOT x.indisprimary ORDER BY i.relname", table_name);
		}

		public string GetPKIndexName(string table_name)
		{
			// Null when the table has no primary key.
			return ReadStrings(false, SELECT_INDEXES + " AND x.indisprimary", table_name).SingleOrDefault();
		}

		#endregion
		#region Изменение данных

		public object Insert(Record record)
		{
			var td = record.Defination;
			// Auto-increment fields are skipped so the database generates their values.
			var fields = td.FieldDefs.OrderedList.Where(i => !i.IsAutoInc).ToArray();
			var sql = new StringBuilder();
			// Table T with auto-increment Id and fields A, B gives INSERT INTO "T" ("A", "B")
			// VALUES (@p0, @p1), plus RETURNING "Id" below.
			sql.AppendFormat("INSERT INTO {0} ({1}) VALUES ({2})", QuoteName(td.Name), string.Join(", ", fields.Select(i => QuoteName(i.Name))),
				string.Join(", ", fields.Select((i, n) => "@p" + n)));
			// A definition with two auto-increment fields throws InvalidOperationException here,
			// outside the wrapping in Execute.
			var auto_inc = td.FieldDefs.OrderedList.SingleOrDefault(i => i.IsAutoInc);
			if (auto_inc != null)
				sql.AppendFormat(" RETURNING {0}", QuoteName(auto_inc.Name));
			var parameters = fields.Select((i, n) => CreateParameter("p" + n, i, record[i.Index].Value));
			if (auto_inc == null)
			{
				Execute(false, sql.ToString(), cmd => cmd.ExecuteNonQuery(), parameters);
				// No generated key: the record's own primary key value is returned.
				return record.PrimaryKey;
			}
			// The generated value is converted back and written into the record, so the caller's
			// record carries its new key.
			record[auto_inc.Index].Value = FromSqlValue(auto_inc, Execute(false, sql.ToString(), cmd => cmd.ExecuteScalar(), parameters));
			return record[auto_inc.Index].Value;
		}

		private FieldDef GetPrimaryKey(Record record)
		{
			if (record.Defination.PrimaryKey == null)
				throw new PGSQLProviderException(this, string.Format("PostgreSQL: Таблица {0} не имеет первичного ключа.", record.Defination.Name));
			return record.Defination.PrimaryKey;
		}

		public bool Update(Record record)
		{
			var pk = GetPrimaryKey(record);
			// The key goes into WHERE as @pk and is never updated; auto-increment fields are not
			// written either.
			var fields = record.Defination.FieldDefs.OrderedList.Where(i => i != pk && !i.IsAutoInc).ToArray();
			var sql = string.Format("UPDATE {0} SET {1} WHERE {2} = @pk", QuoteName(record.Defination.Name),
				string.Join(", ", fields.Select((i, n) => QuoteName(i.Name) + " = @p" + n)), QuoteName(pk.Name));
			var parameters = fields.Select((i, n) => CreateParameter("p" + n, i, record[i.Index].Value))
				.Concat(new[] { CreateParameter("pk", pk, record[pk.Index].Value) });
			// False when no row has that primary key value.
			return Execute(false, sql, cmd => cmd.ExecuteNonQuery(), parameters) > 0;
		}

		/// <summary>
		/// Одна команда: вставка, а при совпадении первичного ключа - обновление.
		/// </summary>
		public void InsertOrUpdate(Record record)
		{
			// Without a primary key there is no conflict target, so this is a plain Insert.
			if (record.Defination.PrimaryKey == null)
			{
				Insert(record);
				return;
			}
			var pk = record.Defination.PrimaryKey;
			// Every field is sent, auto-increment ones included, so an existing row keeps its key.
			var fields = record.Defination.FieldDefs.OrderedList.ToArray();
			var others = fields.Where(i => i != pk).ToArray();
			// Fields Id (key) and A give ... ON CONFLICT ("Id") DO UPDATE SET "A" = EXCLUDED."A";
			// a table with only the key column gets DO NOTHING since its SET list would be empty.
			var sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}) ON CONFLICT ({3}) DO {4}", QuoteName(record.Defination.Name),
				string.Join(", ", fields.Select(i => QuoteName(i.Name))), string.Join(", ", fields.Select((i, n) => "@p" + n)), QuoteName(pk.Name),
				others.Length == 0 ? "NOTHING" : "UPDATE SET " + string.Join(", ", others.Select(i => string.Format("{0} = EXCLUDED.{0}", QuoteName(i.Name)))));
			Execute(false, sql, cmd => cmd.ExecuteNonQuery(), fields.Select((i, n) => CreateParameter("p" + n, i, record[i.Index].Value)));
		}

		/// <summary>
		/// Фильтр может касаться присоединённых таблиц, поэтому удаляемые строки выбираются подзапросом по первичному ключу.
		/// </summary>
		public int Delete(Table table, IDataFilter filter)
		{
			var td = table.Defination;
			string sql;
			// Without a query the filter is rendered with unqualified column names.
			var context = new PGSQLQueryContext(this, null);
			// No filter deletes every row.
			if (filter == null)
				sql = string.Format("DELETE FROM {0}", QuoteName(td.Name));
			else if (td.PrimaryKey == null)
				sql = string.Format("DELETE FROM {0} WHERE {1}", QuoteName(td.Name), filter.GenerateFilterString(context, false));
			else
			{
				// The query is prepared only to build the join tree the filter may need.
				var query = new SelectQuery(table) { Filter = filter, IncludeDefaultInstructions = false };
				query.Prepare();
				context = new PGSQLQueryContext(this, query);
				// Gives DELETE FROM "T" WHERE "Id" IN (SELECT alias."Id" FROM "T" alias ... WHERE
				// filter), with aliased names inside the subquery.
				sql = string.Format("DELETE FROM {0} WHERE {1} IN (SELECT {2} FROM {3} WHERE {4})", QuoteName(td.Name), QuoteName(td.PrimaryKey.Name),
					context.GetFieldName(new JTTFieldIdent(query.Source.Root, td.PrimaryKey), true), GetSource(context, query.Source),
					filter.GenerateFilterString(context, true));
			}
			// The parameters were collected while the filter was rendered above; the result is the
			// number of rows deleted.
			return Execute(false, sql, cmd => cmd.ExecuteNonQuery(), context.Parameters.Select(i => new NpgsqlParameter(i.Key, i.Value)));
		}

		#endregion
		#region Выборки

		/// <summary>
		/// FROM: корневая таблица запроса и присоединённые к ней (родитель всегда раньше потомка).
		/// </summary>
		private static string GetSource(IDataQueryContext context, JoinedTableTree source)
		{
			var sb = new StringBuilder();
			// Each table appears with its real name and then its alias.
			sb.AppendFormat("{0} {1}", context.GetTableName(source.Root, false), context.GetTableName(source.Root, true));
			// Each join matches the parent's key field to the child's key field; LEFT keeps parent
			// rows without a match.
			foreach (var node in source.Root.AllChildren)
				sb.AppendFormat(" {0} JOIN {1} {2} ON {3} = {4}", node.Type == JoinType.Left ? "LEFT" : "INNER",
					context.GetTableName(node, false), context.GetTableName(node, true),
					context.GetFieldName(new JTTFieldIdent(node.Parent, node.ParentKey), true), context.GetFieldName(new JTTFieldIdent(node, node.Key), true));
			return sb.ToString();
		}

		/// <summary>
		/// Столбцы выборки из таблицы группировки: поля группировки (с подстановками) и агрегаты, приведённые к типу поля.
		/// </summary>
		private void AddGroupColumns(PGSQLQueryContext context, SelectQuery query, List<string> columns, List<string> group_by)
		{
			// Fields are taken in definition order, which the loaded records expect.
			foreach (var fd in query.Table.Defination.FieldDefs.OrderedList)
			{
				var aggregate = fd as GroupAggregateFieldDef;
				var join = fd as GroupJoinFieldDef;
				var lookup = fd as GroupLookupFieldDef;
				if (aggregate != null)
					columns.Add(string.Format("CAST({0}({1}) AS {2})", aggregate.Function.ToString().ToUpperInvariant(), context.GetFieldName(fd, true), GetSqlType(fd, false)));
				else if (join != null)
					columns.Add(string.Format("CAST(SUM(CASE WHEN {0} = {1} THEN 1 ELSE 0 END) AS {2})", context.GetFieldName(fd, true),
						context.AddParameter(ToSqlValue(join.BaseDefination, join.Key)), GetSqlType(fd, false)));
				else
				{
					// A lookup field shows a column of the referenced table, found by locating
					// that table's node in the join tree; plain and lookup columns go to both
					// SELECT and GROUP BY.
					var name = (lookup != null)
						? context.GetFieldName(new JTTFieldIdent(query.Source.Root.Find(new TableDefIdent(lookup.ReferenceFieldDef)), lookup.LookupFieldDef), true)
						: context.GetFieldName(fd, true);
					columns.Add(name);
					group_by.Add(name);
				}
			}
		}

		public CompiledQuery Select(SelectQuery query)
		{
			var context = new PGSQLQueryContext(this, query);
			var columns = new List<string>();
			var group_by = new List<string>();
			if (query.Table is GroupTable)
				AddGroupColumns(context, query, columns, group_by);
			else
				columns.AddRange(query.Table.Defination.GetSelectionFields(query.Source).Select(i => context.GetFieldName(i, true)));

			// Parameters accumulate in the context in rendering order.
			string where = (query.Filter != null) ? query.Filter.GenerateFilterString(context, true) : null;
			var order = query.SortFields.Select(i => new
			{
				Name = context.GetFieldName(i.FieldDefIdent, true),
				Direction = (i.Order == SortOrder.Descending) ? " DESC" : (i.Order == SortOrder.Ascending) ? " ASC" : ""
			}).ToArray();

			bool distinct = query.Instructions.OfType<QueryInstructionDistinct>().Any();
			// При DISTINCT поля сортировки должны быть в выборке; лишние столбцы после полей записи при загрузке не читаются.
			if (distinct)
				columns.AddRange(order.Select(i => i.Name).Where(i => !columns.Contains(i)).Distinct().ToArray());
			// More than one Top instruction throws here.
			var top = query.Instructions.OfType<QueryInstructionTop>().SingleOrDefault();

			var sql = new StringBuilder();
			sql.AppendFormat("SELECT {0}{1} FROM {2}", distinct ? "DISTINCT " : "", string.Join(", ", columns), GetSource(context, query.Source));
			if (!string.IsNullOrWhiteSpace(where))
				sql.AppendFormat(" WHERE {0}", where);
			if (group_by.Count > 0)
				sql.AppendFormat(" GROUP BY {0}", string.Join(", ", group_by));
			if (order.Length > 0)
				sql.AppendFormat(" ORDER BY {0}", string.Join(", ", order.Select(i => i.Name + i.Direction)));
			if (top != null)
				sql.AppendFormat(" LIMIT {0}", top.Count);

			// Not run here: the compiled query keeps the SQL, connection string and parameters for
			// later execution.
			return new PGSQLCompiledQuery(this, query, ConnectionString, sql.ToString(), context.Parameters.ToArray());
		}

		public object Aggregate(AggregateQuery query)
		{
			var context = new PGSQLQueryContext(this, query);
			var sql = new StringBuilder();
			// The function name is inserted as given, e.g. MAX.
			sql.AppendFormat("SELECT {0}({1}) FROM {2}", query.Function, context.GetFieldName(query.FieldDef, true), GetSource(context, query.Source));
			string where = (query.Filter != null) ? query.Filter.GenerateFilterString(context, true) : null;
			if (!string.IsNullOrWhiteSpace(where))
				sql.AppendFormat(" WHERE {0}", where);
			var value = Execute(false, sql.ToString(), cmd => cmd.ExecuteScalar(), context.Parameters.Select(i => new NpgsqlParameter(i.Key, i.Value)));
			// A duration column holds milliseconds (bigint): its SUM, AVG, MIN and MAX are read back as a TimeSpan.
			if (query.FieldDef.Type == SqlTypes.TimeSpan && query.Function != "COUNT" && !(value is DBNull))
				value = TimeSpan.FromMilliseconds(Convert.ToDouble(value));
			// SUM, MIN, MAX or AVG over no rows give DBNull, returned as null.
			return value is DBNull ? null : value;
		}

		/// <summary>
		/// Читатель закрывает своё подключение при закрытии.
		/// </summary>
		public DbDataReader Select(string cmd)
		{
			// Opening fails with Npgsql's own exception, outside the wrapping below.
			var con = CreateConnection(false);
			con.Open();
			try
			{
				using (var command = new NpgsqlCommand(cmd, con))
				{
					command.CommandTimeout = 0;
					// With CloseConnection, disposing the reader closes the connection; disposing
					// the command leaves the reader open.
					return command.ExecuteReader(CommandBehavior.CloseConnection);
				}
			}
			catch (Exception ex)
			{
				// No reader was made, so nothing else would close this connection.
				con.Dispose();
				throw new PGSQLProviderException(this, string.Format("PostgreSQL: Ошибка выполнения \"{0}\": {1}", cmd, ex.Message), ex);
			}
		}

		#endregion
	}
}
