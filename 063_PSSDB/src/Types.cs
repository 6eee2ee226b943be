/*
 * Defines the record classes of the PSSDB data model on top of the TORDENO framework. Each record
 * keeps its field values in a wrapping framework Record. Defination, Table and Database are all
 * reached through that wrapper's table, so the wrapper must be set before they are used; the
 * constructor, Init or Restore sets it. Select and Delete build an equality filter on the
 * primary-key field. Insert, Update and InsertOrUpdate first raise the database's triggers when
 * they are enabled, then hand the wrapper to the table. Equality and hashing combine the table
 * definition with the key, and reference records add a unique name column exposed through
 * IPSNamedItem.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Security;
using TORDENO;
using TORDENO.DataModel;
using PS3Intrf;
using System.Data;
using System.ComponentModel;

namespace PSSDB
{
	[Serializable]
	public abstract class PSDBRecord : IEquatable<PSDBRecord>,
									   ICloneable,
									   IDMRestore,
									   IDMKeyedRecord,
                                       IDMInitRecord,
                                       IPSDBRecord
	{
		/// <summary>
		/// Marked NonSerialized, so after deserialization this field is null until Restore rebuilds
		/// it.
		/// </summary>
		[NonSerialized]
		private Record f_wrapper;

		#region PROPERTIES

		public Record Wrapper { get { return f_wrapper; } }

		/// <summary>
		/// Cast with "as", so this is null when the wrapper's table definition is not an
		/// EntityTableDef.
		/// </summary>
		public EntityTableDef Defination { get { return Wrapper.Table.Defination as EntityTableDef; } }

		public BaseEntityTable Table { get { return Wrapper.Table as BaseEntityTable; } }

		public bool IsColorRecord { get { return this is IDMColorRecord; } }

		public SELRABEXDatabase Database { get { return Table.Database as SELRABEXDatabase; } }

        [DMColumn("_key", friendly_name: "Ключ", visualization_level: DMVisualizationLevel.Administration)]
        public virtual object PrimaryKey
        {
            // Returns null for tables without a primary key; Equals and GetHashCode rely on that
            // null to fall back to object identity.
            get
            {
				if (Defination.PrimaryKey == null)
					return null;
				return Wrapper[ Defination.PrimaryKey.Index ].Value;
            }
            set
            {
                // Checked first because the next line dereferences Defination.PrimaryKey, which is
                // null for keyless tables.
                CheckPrimaryKey();
				Wrapper[ Defination.PrimaryKey.Index ].Value = value;
            }
        }

		/// <summary>
		/// Virtual so subclasses can change when a key is considered supported; the message names
		/// the runtime record type.
		/// </summary>
		protected virtual void CheckPrimaryKey()
		{
			if ( Defination.PrimaryKey == null )
				throw new DataModelException( string.Format( "Первичный ключ не поддерживается для {0}.", GetType() ) );
		}

		#endregion

		#region CONSTRUCTORS

		protected PSDBRecord( Record wrapper )
		{
			f_wrapper = wrapper;
		}

		#endregion

		#region ACCESS INTERFACE

		/// <summary>
		/// Attaches an already constructed record to a table. The table's RecordType must equal
		/// this object's exact runtime type, so a table for a base or derived record type is
		/// rejected with ArgumentOutOfRangeException. Any previous wrapper is replaced.
		/// </summary>
		public void Init( BaseEntityTable table )
		{
			if ( table == null )
				throw new ArgumentNullException( "table" );

			if ( table.RecordType != GetType() )
				throw new ArgumentOutOfRangeException( "table" );

			// The closed generic type is built at runtime from the concrete class; for a PSDBRole
			// instance this yields EntityRecord<PSDBRole>, constructed with (table, this).
			Type recordType = typeof( EntityRecord<> ).MakeGenericType( GetType() );
			f_wrapper = Activator.CreateInstance( recordType, table, this ) as Record;
		}

		/// <summary>
		/// Reloads this record's fields from the table by its current key. It returns false when no
		/// row matches and leaves the values untouched. SingleOrDefault throws if the filter
		/// matches more than one row.
		/// </summary>
		public virtual bool Select()
		{
			CheckPrimaryKey();

            TableDefIdent tdid = new TableDefIdent( Defination );
            Record record = Table.Select( new DataFilters.Equals( tdid.FieldDefIdents[ Defination.PrimaryKey.Index ], PrimaryKey ) ).SingleOrDefault();
			if ( record == null )
				return false;

            // Copies values by position, which works because the fetched record comes from the
            // same table and so has the same field layout.
            for ( int _i = 0; _i < Wrapper.Count; ++_i )
            {
                Wrapper[ _i ].Value = record[ _i ].Value;
            }
			
			return true;
		}

        /// <summary>
        /// The key is assigned before loading, so on a false result the record keeps the new key
        /// but its old other field values.
        /// </summary>
        public bool Select( object key )
        {
            if ( key == null )
                throw new ArgumentNullException( "key" );

            PrimaryKey = key;
            return Select();
        }

		public virtual object Insert()
		{
            // Triggers run before the write, so handlers see the record as it is about to be
            // stored; the null-conditional call skips tables that have no trigger set.
            if(Database.UseTriggers)
                Database.GetTriggers(Table)?.RaiseForRecord(this);
            return Table.Insert( Wrapper );
		}

		public virtual bool Update()
		{
            if(Database.UseTriggers)
                Database.GetTriggers(Table)?.RaiseForRecord(this);
            return Table.Update( Wrapper );
		}

        public virtual void InsertOrUpdate()
        {
            if(Database.UseTriggers)
                Database.GetTriggers(Table)?.RaiseForRecord(this);
            Table.InsertOrUpdate( Wrapper );
        }
        
        /// <summary>
        /// Removes every row whose key field equals PrimaryKey and reports true when at least one
        /// row was deleted. No triggers are raised on this path.
        /// </summary>
        public virtual bool Delete()
		{
			CheckPrimaryKey();

            TableDefIdent tdid = new TableDefIdent( Defination );
			return Table.Delete( new DataFilters.Equals( tdid.FieldDefIdents[ Defination.PrimaryKey.Index ], PrimaryKey ) ) > 0;
		}
	    #endregion

		#region EQUALITY AND COPY

        public virtual PSDBRecord CreateCopy()
        {
			Record copyWrapper = Wrapper.CreateCopy();
			// The copy's record object is read through reflection from the copied wrapper's
			// "Value" property; the result is null if that value is not a PSDBRecord.
			return copyWrapper.GetType().GetProperty("Value").GetValue( copyWrapper ) as PSDBRecord;
        }

		public object Clone()
		{
			return CreateCopy();
		}

		public override string ToString() { return Wrapper.ToString(); }

		/// <summary>
		/// Two keyed records are equal when both use the same table definition and their keys are
		/// equal. When this record's key is null, it compares by reference. When only the other key
		/// is null, key.Equals(null) gives false.
		/// </summary>
		public bool Equals( PSDBRecord other )
		{
			if ( other == null )
				return false;
            if ( PrimaryKey == null )
                return base.Equals( other );
			return Table.Defination == other.Table.Defination && PrimaryKey.Equals( other.PrimaryKey );
		}

		public override bool Equals( object obj )
		{
			if ( !( obj is PSDBRecord ) )
                return false;
			return Equals( obj as PSDBRecord );
		}

		/// <summary>
		/// Mirrors Equals: keyed records hash as key hash plus definition hash, so equal records
		/// give equal hashes; an overflowing sum wraps in the default unchecked context.
		/// </summary>
		public override int GetHashCode()
		{
            if ( PrimaryKey == null )
                return base.GetHashCode();
            return PrimaryKey.GetHashCode() + Table.Defination.GetHashCode();
		}

		#endregion
		#region RESTORE

		/// <summary>
		/// Rebuilds the wrapper after deserialization. The table is the single one in ctx.Database
		/// whose RecordType equals this runtime type, and Single throws if there are none or
		/// several. The table and the new wrapper are published in ctx before the referenced
		/// objects are visited, so nested restores can see them.
		/// </summary>
		public virtual void Restore( DMRestoreContext ctx )
		{
			var table = ( ctx.Database.Tables.OfType<BaseEntityTable>()
				.Single( i => i.RecordType.Equals( GetType() ) ) );
			ctx.Table = table;

			Type recordType = typeof( EntityRecord<> ).MakeGenericType( GetType() );
			f_wrapper = Activator.CreateInstance( recordType, table, this ) as Record;
			ctx.Record = f_wrapper;

			foreach ( var field in table.Defination.FieldDefs.OfType<EntityFieldDef>() )
			{
				// Only reference fields whose current value implements IDMRestore are recursed
				// into; other fields keep the values already copied into the wrapper.
				if ( field.IsReference )
				{
					var obj = field.Property.GetValue( this );
					if ( obj is IDMRestore )
					{
						// Each nested restore receives the field definition, the matching wrapper
						// field and this record as holder, on top of the table and record set
						// above.
						var ctx2 = ctx;
						ctx2.FieldDef = field;
						ctx2.Field = f_wrapper[ field.Index ];
						ctx2.Holder = this;
						( (IDMRestore)obj ).Restore( ctx2 );
					}
				}
			}
		}

		#endregion

        #region IDMKeyedRecord

        object IDMKeyedRecord.Key
        {
            get { return PrimaryKey; }
        }

        #endregion

        #region IDMInitRecord

        /// <summary>
        /// Empty hook for subclasses that need to set initial field values.
        /// </summary>
        public virtual void InitRecord() {}

        #endregion

        #region IPSDBRecord

        object IPSDBRecord.Wrapper
        {
            get { return Wrapper; }
        }

        object IPSDBRecord.Key
        {
            get { return PrimaryKey; }
        }

        #endregion
    }

	/// <summary>
	/// Base for simple lookup tables: it adds a required name column of at most 255 characters,
	/// covered by the unique "name" index.
	/// </summary>
	[Serializable]
	[DMIndex( "name", true )]
	public abstract class PSDBReferenceRecord : PSDBIntRecord, IPSNamedItem
	{
		[DMDataField( "name", friendly_name: "Наименование", length: 255, allow_nulls: false ), DMColumn]
		public string Name { get; set; }

		#region IPSNamedItem

		string IPSNamedItem.Name
		{
			get { return Name; }
			set { Name = value; }
		}

		string IPSNamedItem.FriendlyName
		{
			get { return Name; }
			set { Name = value; }
		}

		/// <summary>
		/// Lookup records have no description: reads return null and writes throw
		/// NotSupportedException.
		/// </summary>
		string IPSNamedItem.Description
		{
			get { return null; }
			set { throw new NotSupportedException(); }
		}

        #endregion

        #region CONSTRUCTOR

        public PSDBReferenceRecord( Record wrapper )
			: base( wrapper )
		{
        }

        /// <summary>
        /// Shows the name, so a record whose Name is unset prints as null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion
     }

	/// <summary>
	/// Each lookup class below only binds a table name and caption through DMRecord; columns and
	/// behaviour come from PSDBReferenceRecord.
	/// </summary>
	[Serializable]
	[DMRecord("document_type", "Типы документов")]
	public class PSDBDocumentTypeRecord : PSDBReferenceRecord
	{
		public PSDBDocumentTypeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	[Serializable]
	[DMRecord("cashier_type", "Типы кассиров")]
	public class PSDBCashierTypeRecord : PSDBReferenceRecord
	{
		public PSDBCashierTypeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	[Serializable]
	[DMRecord( "good_type", "Типы товаров" )]
	public class PSDBGoodTypeRecord : PSDBReferenceRecord
	{
		public PSDBGoodTypeRecord( Record wrapper )
			: base( wrapper )
		{
		}
	}

	[Serializable]
	[DMRecord("card_type", "Типы карт")]
	public class PSDBCardTypeRecord : PSDBReferenceRecord
	{
		public PSDBCardTypeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

    [Serializable]
    [DMRecord("card_operation_type", "Типы операций по карте")]
    public class PSDBCardOperationTypeRecord : PSDBReferenceRecord
    {
        public PSDBCardOperationTypeRecord(Record wrapper)
            : base(wrapper)
        { }
    }

    [Serializable]
    [DMRecord("input_kind", "Методы вводы")]
    public class PSDBInputKindRecord : PSDBReferenceRecord
    {
        public PSDBInputKindRecord(Record wrapper)
            : base(wrapper)
        { }
    }

	[Serializable]
	[DMRecord( "pay_type", "Типы оплаты" )]
	public class PSDBPayTypeRecord : PSDBReferenceRecord
	{
		public PSDBPayTypeRecord( Record wrapper )
			: base( wrapper )
		{
		}
	}

	[Serializable]
	[DMRecord("currency", "Валюта")]
	public class PSDBCurrencyTypeRecord : PSDBReferenceRecord
	{
		public PSDBCurrencyTypeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	[Serializable]
	[DMRecord("edit_type", "Редактирование")]
	public class PSDBEditTypeRecord : PSDBReferenceRecord
	{
		public PSDBEditTypeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	[Serializable]
	[DMRecord("service_code", "Код услуги")]
	public class PSDBServiceCodeRecord : PSDBReferenceRecord
	{
		public PSDBServiceCodeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}
	[Serializable]
	[DMRecord("box_type", "Тип упаковки")]
	public class PSDBBoxTypeRecord : PSDBReferenceRecord
	{
		public PSDBBoxTypeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	[Serializable]
	[DMRecord("promo_type", "Тип промо на товар")]
	public class PSDBPromoTypeRecord : PSDBReferenceRecord
	{
		public PSDBPromoTypeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	/// <summary>
	/// Mapped to table "cash_type" even though the class is named after a model ID.
	/// </summary>
	[Serializable]
	[DMRecord("cash_type", "ID модели")]
	public class PSDBModelIDRecord : PSDBReferenceRecord
	{
		public PSDBModelIDRecord(Record wrapper)
			: base(wrapper)
		{ }	
	}

	[Serializable]
	[DMRecord("mode_type", "Режимы")]
	public class PSDBModeTypeRecord : PSDBReferenceRecord
	{
		public PSDBModeTypeRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	[Serializable]
	[DMRecord("key_state", "Положения ключа")]
	public class PSDBKeyStateRecord : PSDBReferenceRecord
	{
		public PSDBKeyStateRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	[Serializable]
	[DMRecord("device", "Внешние устройства")]
	public class PSDBDeviceRecord : PSDBReferenceRecord
	{
		public PSDBDeviceRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

	[Serializable]
	[DMRecord("source", "Источник данных")] 
	public class PSDBSourceRecord : PSDBReferenceRecord
	{
		public PSDBSourceRecord(Record wrapper)
			: base(wrapper)
		{ }
	}

    [Serializable]
    [DMRecord("point_type", "Тип поста")]
    public class PSDBPointTypeRecord : PSDBReferenceRecord
    {
        public PSDBPointTypeRecord(Record wrapper)
            : base(wrapper)
        { }
    }

    [Serializable]
    [DMRecord("actdiff_type", "тип акта")]
    public class PSDBActDiffRecord : PSDBReferenceRecord
    {
        public PSDBActDiffRecord(Record wrapper)
            : base(wrapper)
        { }
    }
    [Serializable]
    [DMRecord("inspection_type", "Тип приемки")]
    public class PSDBInspectionTypeRecord : PSDBReferenceRecord
    {
        public PSDBInspectionTypeRecord(Record wrapper)
            : base(wrapper)
        { }
    }

	/// <summary>
	/// Catalog of reports on a GUID-keyed base; Name is the title users see, while FileName and
	/// Path are limited to 50 characters.
	/// </summary>
	[DMRecord( "report", "Отчеты" )]
	public class PSDBReport : PSDBGUIDRecord
	{
		[DMDataField( "file_name", friendly_name: "Отчет", length: 50, allow_nulls: false ), DMColumn]
		public string FileName { get; set; }

		[DMDataField( "path", friendly_name: "Путь", length: 50 ), DMColumn]
		public string Path { get; set; }

		[DMDataField( "name", friendly_name: "Наименование", length: 255, allow_nulls: false ), DMColumn]
		public string Name { get; set; } // наименование в справочнике отчетов. (По этому имени отчет будет виден пользователю)

        [DMDataField( "hide", friendly_name: "Видимость" ), DMColumn]
        public bool Hide { get; set; }

		[DMDataField( "group_name", friendly_name: "Группа", length: 50 ), DMColumn]
		public string GroupName { get; set; }

		[DMDataField( "address", friendly_name: "Адреса рассылки", length: 2048 ), DMColumn]
		public string Address { get; set; }

		/// <summary>
		/// Daily, weekly and monthly mailing are independent flags, so one report can be sent on
		/// several schedules to the addresses in Address.
		/// </summary>
		[DMDataField( "day", friendly_name: "Ежедневная рассылка" ), DMColumn]
		public bool IsDay { get; set; }

		[DMDataField( "week", friendly_name: "Еженедельная рассылка" ), DMColumn]
		public bool IsWeek { get; set; }

		[DMDataField( "month", friendly_name: "Ежемесячная рассылка" ), DMColumn]
		public bool IsMonth { get; set; }

		public PSDBReport( Record wrapper ) : base( wrapper ) { }
	}

    [DMRecord("role", "Роли")]
    [DMIndex("name", true)]
    public class PSDBRole : PSDBIntRecord, IPSNamedItem
    {
        /// <summary>
        /// Every new role starts with Code set to -1 and the name "Новая роль" until the caller
        /// assigns its own values.
        /// </summary>
        public PSDBRole(EntityRecord<PSDBRole> wrapper)
            : base(wrapper)
        {
            Code = -1;
            Name = "Новая роль";
        }

        [DMDataField("name", friendly_name: "Наименование", length: 255, allow_nulls: false), DMColumn]
        public string Name { get; set; }

        /// <summary>
        /// Nested table of users linked by the "role" column of the "user" table; the private
        /// setter leaves assignment to this class or reflection.
        /// </summary>
        [DMNestedTable("user", "role")]
        public EntityTable<PSDBUser> Users { get; private set; }

        #region IPSNamedItem

        /// <summary>
        /// FriendlyName is an alias of Name, so setting either one changes both.
        /// </summary>
        public string FriendlyName {
            get { return Name; }
            set { Name = value; } 
        }

        public string Description {
            get { return null; }
            set { throw new NotSupportedException(); } 
        }

        #endregion
    }

    /// <summary>
    /// Reads default to ReadUncommitted isolation, and rows are indexed by date.
    /// </summary>
    [Serializable, DefaultIsolationLevel(IsolationLevel.ReadUncommitted)]
    [DMRecord("shelf_status", "Состояние полки"), DMIndex("date")]
    public class PSDBShelfStatus : PSDBGUIDRecord
    {
        [DMDataField("date", friendly_name: "Дата", allow_nulls: false), DMColumn(string_format: "dd.MM.yyyy HH:mm:ss")]
        public DateTime Date { get; set; }

        [DMDataField("cash_no", friendly_name: "Касса", allow_nulls: false), DMColumn]
        public int CashNo { get; set; }

        [DMDataField("level", friendly_name: "Уровень, %"), DMColumn]
        public int Level { get; set; }

        /// <summary>
        /// Stored as an int, not a bool.
        /// </summary>
        [DMDataField("is_full", friendly_name: "Полка заполнена"), DMColumn]
        public int IsFull { get; set; }

        [DMDataField("good_code", friendly_name: "Код товара", length: 50), DMColumn]
		public string GoodCode { get; set; }

        [DMDataField("good_name", friendly_name: "Наименование товара", length: 255, allow_nulls: false), DMColumn]
		public string GoodName { get; set; }

        public PSDBShelfStatus(EntityRecord<PSDBShelfStatus> wrapper)
			: base(wrapper)
        {
        }
    }
}
