/*
 * Defines the in-memory model behind a database schema: named objects with an owner, a read-only
 * flag and change notifications, and keyed collections of them. It also defines the schema and
 * database roots and filter classes that turn predicates into SQL text. A DbNamedObjectCollection
 * sets itself as the owner of each child it holds, and it calls the owner's Before* hook before
 * each change and the Notify* hook after it. A Database walks its DatabaseDef to create or update
 * tables, foreign keys and indexes through an IDataProvider. The filters compose into trees. Each
 * node asks an IDataQueryContext for field names and parameter placeholders and reports which
 * table identities it touches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace TORDENO.DataModel
{
	/// <summary>
	/// Thrown when a change is attempted on an object whose own read-only flag is set. The message
	/// shows the object's ToString, which for named objects is its Name.
	/// </summary>
	public class DBObjectReadOnlyException : DBObjectEception
	{
		public DBObjectReadOnlyException(DBObject instance)
			: base(instance, String.Format("Объект {0} только для чтения.", instance))
		{
		}
	}
	public class DBObjectDublicatedException : DBObjectEception
	{
		public DBObjectDublicatedException(DBObject instance)
			: base(instance, String.Format("Объект {0} уже существует.", instance))
		{
		}
	}
	/// <summary>
	/// Carries the current owner so a caller can see which object already holds the instance it
	/// tried to adopt.
	/// </summary>
	public class DBObjectHasOwnerException : DBObjectEception
	{
		public DBObject Owner { get; private set; }
		public DBObjectHasOwnerException(DBObject instance, DBObject owner)
			: base(instance, String.Format("{0} уже принадлежит {1}.", instance, owner))
		{
			Owner = owner;
		}
	}
	public class DBObjectPropertyException : DBObjectEception
	{
		public string Property { get; private set; }
		public DBObjectPropertyException(DBObject instance, string property, string message, Exception inner_exception)
			: base(instance, message, inner_exception)
		{
			Property = property;
		}
		public DBObjectPropertyException(DBObject instance, string property, string message)
			: this(instance, property, message, null)
		{
		}
		/// <summary>
		/// The shortest overload builds a generic invalid-value message from the property name and
		/// the object.
		/// </summary>
		public DBObjectPropertyException(DBObject instance, string property)
			: this(instance, property, String.Format("Попытка присвоить недопустимое значение свойству {0} объекта {1}.", property, instance))
		{
		}
	}
	public class DBObjectPropertyOutOfRangeException : DBObjectPropertyException
	{
		public DBObjectPropertyOutOfRangeException(DBObject instance, string property)
			: base(instance, property, String.Format("Попытка присвоить значение выходящее из допустимого диапазона свойству {0} объекта {1}.", property, instance))
		{
		}
	}
	public class DBObjectPropertyNullException : DBObjectPropertyException
	{
		public DBObjectPropertyNullException(DBObject instance, string property)
			: base(instance, property, String.Format("Свойство {0} объекта {1}  не может быть null.", property, instance))
		{
		}
	}
	public class DBObjectInvalidChildException : DBObjectEception
	{
		public DBNamedObject Child { get; private set; }
		public DBObjectInvalidChildException(DBObject instance, DBNamedObject child, string message)
			: base(instance, message)
		{
			Child = child;
		}
	}
	#region DataFilter

	/// <summary>
	/// Base for a provider-specific executable form of a SelectQuery. Enumerating it runs the query
	/// through the subclass's InternalGetEnumerator.
	/// </summary>
	public abstract class CompiledQuery : IEnumerable<Record>
	{
		#region Поля и свойства

		public IDataProvider Provider { get; private set; }
		public SelectQuery Query { get; private set; }

		#endregion
		#region Создание и Уничтожение

		protected CompiledQuery(IDataProvider provider, SelectQuery query)
		{
			if(null == provider)
				throw new ArgumentNullException("provider");
			if(null == query)
				throw new ArgumentOutOfRangeException("query");

			Provider = provider;
			Query = query;
		}

		#endregion

		#region Обработка запроса

		/// <summary>
		/// Refreshes the query's post-processor before every enumeration, so each pass over the
		/// results starts from fresh post-processing state.
		/// </summary>
		public IEnumerator<Record> GetEnumerator()
		{
			if(Query.PostProcessor != null)
				Query.PostProcessor.Refresh();
			return InternalGetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return (System.Collections.IEnumerator)GetEnumerator();
		}

		protected abstract IEnumerator<Record> InternalGetEnumerator();

		public abstract void Cancel();

		/// <summary>
		/// Keeps a record unless its table definition has an AllowedKeys set that lacks the
		/// record's primary key. A null AllowedKeys lets every record through.
		/// </summary>
		internal bool FilterRecord(Record record)
		{
			return Query.Table.Defination.AllowedKeys?.Contains(record.PrimaryKey) ?? true;
		}
		#endregion
	}
	/// <summary>
	/// Tests for the existence of rows in a referencing table. The reference field lives in
	/// ActiveTableDef and points at MasterTableDef, the table of the outer query.
	/// </summary>
	public sealed class ContainsDataFilter : IDataFilter
	{
		#region Поля и свойства

		public FieldDef ReferenceFieldDef { get; private set; }
		public IDataFilter Filter { get; private set; }

		#endregion
		#region Создание и Уничтожение

		public ContainsDataFilter(FieldDef reference_field_def, IDataFilter filter)
		{
			if(null == reference_field_def)
				throw new ArgumentNullException("reference_field_def");
			// An optional inner filter may touch no tables, or only ActiveTableDef, because it is
			// evaluated inside the subquery over that table.
			if(!reference_field_def.IsReference)
				throw new ArgumentOutOfRangeException("reference_field_def");
			if(filter != null)
			{
				TableDefIdent[] idents = filter.GetIdents();
				if(idents.Length > 0)
				{
					if(idents.Length != 1 || idents[0].TableDef !=
						reference_field_def.ActiveTableDef) throw new ArgumentOutOfRangeException("filter");
				}
			}

			ReferenceFieldDef = reference_field_def;
			Filter = filter;
		}

		#endregion

		#region Обработка запроса

		/// <summary>
		/// Builds a correlated subquery. For a reference field Order in table Line pointing at
		/// table Head, the result is about EXISTS(SELECT Line.PK FROM Line WHERE Order=&lt;outer
		/// Head PK&gt; AND (inner)), with names as given by the context. The inner filter is
		/// generated without aliases, so its field names bind to the subquery table, and a blank
		/// inner filter drops the AND part.
		/// </summary>
		public string GenerateFilterString(IDataQueryContext context, bool use_alias)
		{
			System.Text.StringBuilder select = new System.Text.StringBuilder();
			select.AppendFormat("EXISTS(SELECT {0} FROM {1} WHERE {2}={3}",
				context.TransformName(ReferenceFieldDef.ActiveTableDef.PrimaryKey.Name),
				context.TransformName(ReferenceFieldDef.ActiveTableDef.Name),
				context.TransformName(ReferenceFieldDef.Name),
				context.GetFieldName(ReferenceFieldDef.MasterTableDef.PrimaryKey, true));
			string filter = null;
			if(Filter != null)
				filter = Filter.GenerateFilterString(context, false);
			if(!String.IsNullOrWhiteSpace(filter))
				select.AppendFormat(" AND ({0})", filter);
			select.Append(')');
			return select.ToString();
		}

		/// <summary>
		/// Reports the outer master table, not the subquery table, because that is where the EXISTS
		/// condition gets applied.
		/// </summary>
		public TableDefIdent[] GetIdents()
		{
			return new TableDefIdent[] { ReferenceFieldDef.MasterTableDef.CreateIdent() };
		}

		#endregion
	}
	#endregion

	/// <summary>
	/// Root of a live database. It has no owner, and it builds or migrates the physical schema
	/// described by its Defination through the provider.
	/// </summary>
	public abstract class Database : DBObject
	{
		#region Поля и свойства

		public DatabaseDef Defination { get; protected set; }
		public IDataProvider Provider { get; private set; }

		public DbNamedObjectCollection<Table> Tables { get; private set; }

		#endregion
		#region Создание и уничтожение

		protected Database(DatabaseDef defination, IDataProvider provider)
		{
			if(null == defination)
				throw new ArgumentNullException("defination");
			if(null == provider)
				throw new ArgumentNullException("provider");

			Defination = defination;
			Provider = provider;

			Tables = new DbNamedObjectCollection<Table>(this);
		}
		/// <summary>
		/// This overload leaves Defination null until a subclass assigns it. CreateDatabase needs
		/// it to be set.
		/// </summary>
		protected Database(IDataProvider provider)
		{
			if(null == provider)
				throw new ArgumentNullException("provider");

			Provider = provider;

			Tables = new DbNamedObjectCollection<Table>(this);
		}

		#endregion

		/// <summary>
		/// Accepts only a null owner and never stores one, so a database always stays a root of the
		/// ownership tree.
		/// </summary>
		public override void SetOwner(DBObject owner)
		{
			if(owner != null)
				throw new DBObjectEception(this, "БД не может иметь владельца.");
		}

		/// <summary>
		/// With check_exists false, the database and every table, foreign key and index are created
		/// without checks. With true, it creates only what the provider reports missing, and it
		/// migrates each existing table through UpdateTableStruct. Foreign keys and indexes come in
		/// a second pass, so every table exists before any constraint refers to it. Reference
		/// fields marked NoContraint never get a foreign key.
		/// </summary>
		public virtual void CreateDatabase(bool check_exists = false, string path_or_file = null, bool violation_default = false)
		{
			if(!check_exists || !Provider.DatabaseExists())
				Provider.CreateDatabase(path_or_file);

			foreach(TableDef td in Defination.TableDefs)
			{
				if(!check_exists)
					Provider.CreateTable(td);
				else
				{
					if(Provider.TableExists(td.Name))
					{
						UpdateTableStruct(td);
					}
					else
						Provider.CreateTable(td);
				}
			}

			foreach(TableDef td in Defination.TableDefs)
			{
				foreach(FieldDef fd in td.FieldDefs)
				{
					if(fd.IsReference && (!check_exists || !Provider.ForeignKeyExists(fd)))
					{
						if(!fd.NoContraint)
						{
							Provider.CreateForeignKey(fd);
						}
					}
				}
				foreach(IndexDef id in td.IndexDefs)
				{
					if(!check_exists || !Provider.IndexExists(id))
					{
						Provider.CreateIndex(id);
					}
				}
			}
		}
		/// <summary>
		/// Hook with no default behavior. Subclasses can adjust a query before it runs.
		/// </summary>
		public virtual void PrepareQuery(Query query)
		{
		}

		/// <summary>
		/// Migrates one existing table to match its definition. It drops indexes the definition
		/// lacks, drops columns the definition lacks, alters columns whose SQL type, length or
		/// nullability differ, and adds columns found only in the definition. All name matches
		/// ignore case.
		/// </summary>
		private void UpdateTableStruct(TableDef table_def)
		{
			foreach(string index in Provider.GetIndexes(table_def.Name).Where(i => !table_def.IndexDefs.ContainsKey(i)))
				Provider.DropIndex(table_def.Name, index);
			DataFieldInfo[] fields_info = Provider.GetFieldsInfo(table_def.Name);
			var f_fields_info_map = fields_info.ToDictionary(i => i.Name, StringComparer.InvariantCultureIgnoreCase);
			var fi_old = fields_info.Where(i => !table_def.FieldDefs.ContainsKey(i.Name));
			// Holds the definition fields with no column in the database yet. They are passed to
			// AddField below.
			var fi_type_changed = table_def.FieldDefs.OrderedList.Where(i => !f_fields_info_map.ContainsKey(i.Name));
			// Holds the fields that exist in both places but differ in SQL type, length or
			// AllowNulls. They are passed to ChangeField below.
			var fi_new = table_def.FieldDefs.OrderedList.Where(fd =>
			{
				DataFieldInfo db_fi;
				return f_fields_info_map.TryGetValue(fd.Name, out db_fi)
					? (!Provider.GetSqlType(fd, false).Equals(db_fi.SqlType, StringComparison.InvariantCultureIgnoreCase)
					|| db_fi.Length != fd.Length || db_fi.AllowNulls != fd.AllowNulls) : false;
			});
			foreach(var fi in fi_old)
				Provider.DropField(table_def.Name, fi.Name);
			foreach(var fd in fi_new)
				Provider.ChangeField(fd);
			foreach(var fd in fi_type_changed)
				Provider.AddField(fd);
		}
	}

	/// <summary>
	/// Schema root. It holds table definitions keyed by name, ignoring case, and an optional
	/// joined-table map that stays null until CreateJTM is called.
	/// </summary>
	public class DatabaseDef : DBDefObject
	{
		#region Поля и свойства

		public DbNamedObjectCollection<TableDef> TableDefs { get; private set; }
		public JoinedTableMap JTM { get; private set; }

		#endregion
		#region Создание и уничтожение

		public DatabaseDef(string name)
			: base(name)
		{
			TableDefs = new DbNamedObjectCollection<TableDef>(this);
			JTM = null;
		}

		#endregion

		/// <summary>
		/// Each call builds a new map from the current table definitions and replaces the previous
		/// one.
		/// </summary>
		public JoinedTableMap CreateJTM()
		{
			JTM = new JoinedTableMap(this);
			return JTM;
		}

		public override void SetOwner(DBObject owner)
		{
			if(owner != null)
				throw new DBObjectEception(this, "Определение БД не может иметь владельца.");
		}

		/// <summary>
		/// Accepts only the form Table.Field. For example, Orders.Date resolves if both names
		/// exist, ignoring case. A.B.C, .Date and Orders. all return false with fd null. A null
		/// path throws instead of returning false.
		/// </summary>
		public bool TryParseFieldPath(string path, out FieldDef fd)
		{
			if(null == path)
				throw new ArgumentNullException("path");
			fd = null;
			string[] parts = path.Split('.');
			if(parts.Length != 2 || String.IsNullOrWhiteSpace(parts[0]) || String.IsNullOrWhiteSpace(parts[1]))
				return false;
			TableDef td;
			if(!TableDefs.TryGetValue(parts[0], out td))
				return false;
			if(!td.FieldDefs.TryGetValue(parts[1], out fd))
				return false;
			return true;
		}
		public FieldDef ParseFieldPath(string path)
		{
			FieldDef fd;
			if(!TryParseFieldPath(path, out fd))
				throw new FormatException(String.Format("Неверное имя поля: {0}.", path));
			return fd;
		}

		/// <summary>
		/// Produces a metadata snapshot with one table entry per definition and its fields in
		/// declared order. Regenerate is set to false, and the description records the time of
		/// generation and the assembly version.
		/// </summary>
		public PSDBInfo CreateDBInfo()
		{
			PSDBInfo dbi = new PSDBInfo()
			{
				Description = String.Format("Сгенерировано по метаданным {0}, версия DataModel {1}.",
					DateTime.Now, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version),
				Regenerate = false
			};
			foreach(TableDef td in TableDefs)
			{
				PSTableInfo ti = new PSTableInfo(td.Name);
				ti.FriendlyName = td.FriendlyName;
				foreach(FieldDef fd in td.FieldDefs.OrderedList)
				{
					PSFieldInfo fi = new PSFieldInfo(fd.Name);
					fi.ColumnName = fd.ColumnName;
					fi.Comment = fd.Description;
					fi.FilterName = fd.FilterName;
					fi.IncludeToAggregate = fd.IncludeToAggregate;
					fi.IncludeToColumns = fd.IncludeToColumns;
					fi.IncludeToContainFilters = fd.IncludeToContainFilters;
					fi.IncludeToGrouping = fd.IncludeToGrouping;
					fi.IsUsed = fd.IsUsed;
					fi.SelectColumnName = fd.SelectColumnName;
					ti.Add(fi);
				}
				dbi.Add(ti);
			}
			return dbi;
		}
	}
	#region DataFilter

	/// <summary>
	/// Joins child filters with the operator a subclass supplies. GetIdents merges the children's
	/// table identities with duplicates removed.
	/// </summary>
	public abstract class MultiDataFilter : IDataFilter
	{
		private IDataFilter[] f_filters;

		protected abstract string Operator { get; }

		protected MultiDataFilter(IDataFilter[] filters)
		{
			if(null == filters)
				throw new ArgumentNullException("filters");
			f_filters = filters;
		}

		/// <summary>
		/// Parts that produce blank text are skipped. With no filters, or if every part is blank,
		/// the result is null.
		/// </summary>
		public string GenerateFilterString(IDataQueryContext context, bool use_alias)
		{
			string[] parts = f_filters.Select(i => i.GenerateFilterString(context, use_alias))
				.Where(i => !String.IsNullOrWhiteSpace(i)).ToArray();
			return (parts.Length > 0)
				? String.Format("({0})", String.Join(String.Format(" {0} ", Operator), parts))
				: null;
		}

		public TableDefIdent[] GetIdents()
		{
			HashSet<TableDefIdent> idents = new HashSet<TableDefIdent>();
			foreach(IDataFilter f in f_filters)
			{
				foreach(TableDefIdent i in f.GetIdents())
					idents.Add(i);
			}
			return idents.ToArray();
		}
	}
	/// <summary>
	/// Compares one field with a constant. The value is turned into a SQL value by the provider and
	/// registered with the context, and the text AddParameter returns goes on the right side, so
	/// the value is not written into the SQL directly.
	/// </summary>
	public abstract class BinaryDataFilter : IDataFilter
	{
		private FieldDefIdent f_field_ident;
		private object f_value;

		protected abstract string Operator { get; }

		protected BinaryDataFilter(FieldDefIdent field_def_ident, object value)
		{
			if(field_def_ident == null)
				throw new ArgumentNullException("field_def_ident");
			f_field_ident = field_def_ident;
			f_value = value;
		}

		public string GenerateFilterString(IDataQueryContext context, bool use_alias)
		{
			return String.Format("({0} {1} {2})", context.GetFieldName(f_field_ident, use_alias),
				Operator, context.AddParameter(context.Provider.ToSqlValue(f_field_ident.FieldDef, f_value)));
		}

		public TableDefIdent[] GetIdents()
		{
			return new TableDefIdent[] { f_field_ident.TableDefIdent };
		}
	}
	/// <summary>
	/// Prefixes a child filter with an operator. When the child yields blank text, the result is
	/// null, so an empty child removes the whole node.
	/// </summary>
	public abstract class UnaryDataFilter : IDataFilter
	{
		private IDataFilter f_filter;

		protected abstract string Operator { get; }

		protected UnaryDataFilter(IDataFilter filter)
		{
			if(null == filter)
				throw new ArgumentNullException("filter");
			f_filter = filter;
		}

		public string GenerateFilterString(IDataQueryContext context, bool use_alias)
		{
			string filter = f_filter.GenerateFilterString(context, use_alias);
			return !String.IsNullOrWhiteSpace(filter) ? String.Format("{0} ({1})", Operator, filter) : null;
		}

		public TableDefIdent[] GetIdents()
		{
			return f_filter.GetIdents();
		}
	}
	#endregion

	/// <summary>
	/// Column description reported by the provider. UpdateTableStruct compares its SqlType, Length
	/// and AllowNulls against field definitions.
	/// </summary>
	public sealed class DataFieldInfo
	{
		public string Name;
		public bool AllowNulls;
		public string SqlType;
		public SqlType[] SupportedTypes;
		public int Length;
		public int Position;

		/// <summary>
		/// Formats as name, type, length and nullability. One supported type prints as is, and
		/// several print as [T1|T2]. For example, Price with one type, length 10 and AllowNulls
		/// false gives Price T (10) NOT NULL.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Name);
			if(SupportedTypes != null)
			{
				sb.Append(' ');
				if(SupportedTypes.Length == 1)
					sb.Append(SupportedTypes[0]);
				else
					sb.Append(String.Format("[{0}]", String.Join("|", (object[])SupportedTypes)));
			}
			if(Length > 0)
				sb.Append(String.Format(" ({0})", Length));
			if(!AllowNulls)
				sb.Append(" NOT NULL");
			return sb.ToString();
		}
	}

	public abstract class DBNamedObject : DBObject
	{
		#region Поля и свойства

		private string f_name;

		/// <summary>
		/// An empty stored name is reported as null, so ToString and collection keys see null
		/// rather than an empty string.
		/// </summary>
		public virtual string Name { get { return String.IsNullOrEmpty(f_name) ? null : f_name; } }

		#endregion
		#region Создание и уничтожение

		public DBNamedObject(string name)
		{
			f_name = name;
		}

		#endregion

		/// <summary>
		/// Rejects blank names and respects this object's read-only flag. It does not re-key any
		/// collection that already holds the object.
		/// </summary>
		protected void SetName(string name)
		{
			if(String.IsNullOrWhiteSpace(name))
				throw new ArgumentNullException("name");
			CheckWritable();
			f_name = name;
		}

		public override string ToString()
		{
			return Name;
		}
	}
	/// <summary>
	/// Base of the model tree. An object gets at most one owner, can be frozen, and gets hook
	/// methods that collections call around their changes.
	/// </summary>
	public abstract class DBObject
	{
		#region Поля и свойства

		private DBObject f_owner;
		private Boolean f_readonly;

		public DBObject Owner { get { return f_owner; } }
		/// <summary>
		/// Read-only state is inherited. An object counts as read-only if its own flag is set or if
		/// any owner above it is read-only.
		/// </summary>
		public virtual Boolean IsReadOnly { get { return (Owner != null) ? (f_readonly || Owner.IsReadOnly) : f_readonly; } }

		#endregion
		#region Создание и уничтожение

		protected DBObject()
		{
			f_readonly = false;
			f_owner = null;
		}

		#endregion

		protected virtual void CheckOwner()
		{
			if(f_owner == null)
				throw new DBObjectEception(this, "У объекта не установлен владелец.");
		}
		/// <summary>
		/// The owner can be set only once. A second call throws DBObjectHasOwnerException, even
		/// with the same owner. A null owner leaves the object unowned.
		/// </summary>
		public virtual void SetOwner(DBObject owner)
		{
			if(f_owner != null)
				throw new DBObjectHasOwnerException(this, f_owner);
			else
				f_owner = owner;
		}

		/// <summary>
		/// Freezing is one-way, and nothing in this class clears the flag.
		/// </summary>
		public virtual void MakeReadOnly()
		{
			if(!f_readonly)
				f_readonly = true;
		}
		protected virtual void CheckWritable()
		{
			if(f_readonly)
				throw new DBObjectReadOnlyException(this);
		}

		public virtual void NotifyCollectionAdd(object collection, DBObject obj)
		{
		}
		public virtual void NotifyCollectionRemove(object collection, DBObject obj)
		{
		}
		public virtual void NotifyCollectionCleared(object collection)
		{
		}
		public virtual void NotifyChildChanged(DBObject obj)
		{
		}

		/// <summary>
		/// The Before* hooks run before a collection changes anything, so an override that throws
		/// cancels the change.
		/// </summary>
		public virtual void BeforeCollectionAdd(object collection, DBObject obj)
		{
		}
		public virtual void BeforeCollectionRemove(object collection, DBObject obj)
		{
		}
		public virtual void BeforeCollectionCleared(object collection)
		{
		}
		public virtual void BeforeChildChanged(DBObject obj)
		{
		}

		/// <summary>
		/// Tells only the direct owner. Passing the change further up the tree is left to the
		/// owner's NotifyChildChanged override.
		/// </summary>
		protected void NotifyChanged()
		{
			if(f_owner != null)
				f_owner.NotifyChildChanged(this);
		}
	}
	/// <summary>
	/// Adds a friendly name and a description to a named object. Both setters check writability and
	/// notify the owner only when the value actually changes.
	/// </summary>
	public abstract class DBDefObject : DBNamedObject
	{
		#region Поля и свойства

		protected string f_friendly_name;
		protected string f_description;

		public String FriendlyName
		{
			// Falls back to Name when no friendly name is set.
			get { return (f_friendly_name == null) ? Name : f_friendly_name; }
			set
			{
				CheckWritable();
				if(f_friendly_name != value)
				{
					// Whitespace-only values are stored as null, which clears the friendly name
					// and brings back the Name fallback.
					if(String.IsNullOrWhiteSpace(value))
						value = null;
					f_friendly_name = value;
					NotifyChanged();
				}
			}
		}
		public Boolean HasFriendlyName { get { return (f_friendly_name != null); } }

		public String Description
		{
			get { return f_description; }
			set
			{
				CheckWritable();
				if(f_description != value)
				{
					f_description = value;
					// A null description is stored as an empty string.
					if(f_description == null)
						f_description = "";
					NotifyChanged();
				}
			}
		}
		public Boolean HasDescription { get { return (f_description != null); } }

		#endregion
		#region Создание и уничтожение

		protected DBDefObject(String name)
			: base(name)
		{
			f_friendly_name = null;
			f_description = "";
		}

		#endregion
	}
	/// <summary>
	/// Ordered, name-keyed set of children. The list keeps insertion order and serves enumeration
	/// and indexing, while the map gives lookup by name ignoring case. Every mutation updates both,
	/// and it is bracketed by the owner's Before* and Notify* hooks. Adding sets the child's owner
	/// to this collection's owner, and names must be unique.
	/// </summary>
	public sealed class DbNamedObjectCollection<TChild> : IList<TChild> where TChild : DBNamedObject
	{
		#region Поля и свойства

		List<TChild> f_list;
		Dictionary<string, TChild> f_map;

		public DBObject Owner { get; private set; }
		/// <summary>
		/// Follows the owner, so freezing the owner or any of its ancestors blocks changes here.
		/// </summary>
		public Boolean IsReadOnly { get { return Owner.IsReadOnly; } }

		public IReadOnlyList<TChild> OrderedList { get { return f_list.AsReadOnly(); } }

		public int Count { get { return f_list.Count; } }

		public ICollection<string> Keys { get { return f_map.Keys; } }
		public ICollection<TChild> Values { get { return f_map.Values; } }
		/// <summary>
		/// A missing key throws KeyNotFoundException naming the key and the owner. Assignment by
		/// key or by index is not supported.
		/// </summary>
		public TChild this[string key]
		{
			get
			{
				TChild obj;
				if(!f_map.TryGetValue(key, out obj))
					throw new KeyNotFoundException(String.Format("Объект {0} не найден в {1}.", key, Owner));
				return obj;
			}
			set { throw new NotImplementedException("Вставка или изменение по ключу невозможно."); }
		}
		public TChild this[int index]
		{
			get { return f_list[index]; }
			set { throw new NotImplementedException("Вставка по индексу не поддерживается."); }
		}

		#endregion
		#region Создание и уничтожение

		public DbNamedObjectCollection(DBObject owner)
		{
			if(null == owner)
				throw new ArgumentNullException("owner");

			Owner = owner;

			f_list = new List<TChild>();
			f_map = new Dictionary<string, TChild>(StringComparer.InvariantCultureIgnoreCase);
		}

		#endregion

		public void Add(string key, TChild value)
		{
			throw new NotImplementedException("Добавление по ключу невозможно.");
		}

		public bool ContainsKey(string key)
		{
			return f_map.ContainsKey(key);
		}

		/// <summary>
		/// Looks the child up by key, then removes it from both the list and the map.
		/// </summary>
		public bool Remove(string key)
		{
			if(IsReadOnly)
				throw new DBObjectReadOnlyException(Owner);

			TChild value;
			if(!f_map.TryGetValue(key, out value))
				return false;

			Owner.BeforeCollectionRemove(this, value);
			f_list.Remove(value);
			f_map.Remove(value.Name);
			Owner.NotifyCollectionRemove(this, value);
			return true;
		}

		public bool TryGetValue(string key, out TChild value)
		{
			return f_map.TryGetValue(key, out value);
		}

		public void Add(KeyValuePair<string, TChild> item)
		{
			throw new NotImplementedException("Вставка или изменение по ключу невозможно.");
		}

		public void Clear()
		{
			if(IsReadOnly)
				throw new DBObjectReadOnlyException(Owner);

			Owner.BeforeCollectionCleared(this);
			f_list.Clear();
			f_map.Clear();
			Owner.NotifyCollectionCleared(this);
		}

		public bool Contains(KeyValuePair<string, TChild> item)
		{
			return f_map.Contains(item);
		}

		public void CopyTo(KeyValuePair<string, TChild>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<String, TChild>>)f_map).CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// The pair must match both the key and the child stored under it before anything is
		/// removed.
		/// </summary>
		public bool Remove(KeyValuePair<string, TChild> item)
		{
			if(IsReadOnly)
				throw new DBObjectReadOnlyException(Owner);

			if(!Contains(item))
				return false;

			Owner.BeforeCollectionRemove(this, item.Value);
			((ICollection<KeyValuePair<String, TChild>>)f_map).Remove(item);
			f_list.Remove(item.Value);
			Owner.NotifyCollectionRemove(this, item.Value);
			return true;
		}
		public IEnumerator<KeyValuePair<string, TChild>> GetPairEnumerator()
		{
			return f_map.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return f_list.GetEnumerator();
		}
		public IEnumerator<TChild> GetEnumerator()
		{
			return f_list.GetEnumerator();
		}

		public int IndexOf(TChild item)
		{
			return f_list.IndexOf(item);
		}

		/// <summary>
		/// The duplicate check runs before ownership is assigned, so a rejected item keeps no
		/// owner.
		/// </summary>
		public void Insert(int index, TChild item)
		{
			if(IsReadOnly)
				throw new DBObjectReadOnlyException(Owner);

			if(null == item)
				throw new ArgumentNullException("item");

			if(ContainsKey(item.Name))
				throw new DBObjectDublicatedException(item);

			Owner.BeforeCollectionAdd(this, item);
			item.SetOwner(Owner);
			f_list.Insert(index, item);
			f_map.Add(item.Name, item);
			Owner.NotifyCollectionAdd(this, item);
		}

		/// <summary>
		/// Validates the index, then removes the child through Remove(TChild) so the owner hooks
		/// still fire.
		/// </summary>
		public void RemoveAt(int index)
		{
			if(IsReadOnly)
				throw new DBObjectReadOnlyException(Owner);

			if(index < 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");

			TChild child = f_list[index];
			Remove(child);
		}

		/// <summary>
		/// Ownership is assigned before the duplicate check.
		/// </summary>
		public void Add(TChild item)
		{
			if(IsReadOnly)
				throw new DBObjectReadOnlyException(Owner);

			item.SetOwner(Owner);
			if(ContainsKey(item.Name))
				throw new DBObjectDublicatedException(item);

			Owner.BeforeCollectionAdd(this, item);
			f_list.Add(item);
			f_map.Add(item.Name, item);
			Owner.NotifyCollectionAdd(this, item);
		}

		/// <summary>
		/// Checks membership in the list, not by name. A different object with the same name is not
		/// reported as contained.
		/// </summary>
		public bool Contains(TChild item)
		{
			return f_list.Contains(item);
		}

		public void CopyTo(TChild[] array, int arrayIndex)
		{
			f_list.CopyTo(array, arrayIndex);
		}

		public bool Remove(TChild item)
		{
			if(IsReadOnly)
				throw new DBObjectReadOnlyException(Owner);

			if(!Contains(item))
				return false;

			Owner.BeforeCollectionRemove(this, item);
			f_list.Remove(item);
			f_map.Remove(item.Name);
			Owner.NotifyCollectionRemove(this, item);
			return true;
		}

		/// <summary>
		/// Freezes each child but not the collection's owner. The collection itself stays writable
		/// as long as the owner is writable.
		/// </summary>
		public void MakeReadOnly()
		{
			foreach(TChild child in f_list)
				child.MakeReadOnly();
		}
	}
}
