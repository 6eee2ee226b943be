/*
 * Describes one column of a table definition: its SQL type, length, key, auto-increment,
 * nullability, reference and display settings. The Type setter adjusts length and clears
 * unsupported flags so they fit the new type's capabilities. Length, IsAutoInc, IsPrimaryKey and
 * MasterTableDef reject values the current type does not allow, so Type has to be set before them.
 * Change-tracked setters hand the new value to ExceptionTools and call NotifyChanged. Display
 * names fall back to FriendlyName, and CreateIdent relies on Index and the owning TableDef.
 */
using System;
using System.Data.SqlClient;

namespace TORDENO.DataModel
{
	public class FieldDef : DBDefObject
	{
		private SqlType f_type;
		private int f_length;
		private bool f_auto_inc;
		private bool f_is_primary_key;
		private bool f_allow_nulls;
		private bool f_is_code_field;
		private bool f_is_name_field;
		private TableDef f_master_table_def;
		private bool f_exclude_from_way_search;
		private bool f_is_date_field;
		private bool f_no_constraint;
		private bool? f_IncludeToFilters;
		private bool? f_IncludeToContainFilters;
		private bool? f_IncludeToGrouping;
		private bool? f_IncludeToAggregate;
		private bool? f_IncludeToColumns;
		private string f_FilterName;
		private string f_ColumnName;
		private string f_SelectColumnName;
		private string f_special_filter;
        private bool? f_is_used;
        private bool? f_is_secondary;

		/// <summary>
		/// Индекс в описании таблицы
		/// </summary>
		public int Index { get; internal set; }

		public TableDef TableDef
		{
			get
			{
				return (TableDef)Owner;
			}
		}

		public bool IsReference
		{
			get
			{
				// A field counts as a reference exactly when a master table is assigned; the
				// Reference type capability alone does not make it one.
				return f_master_table_def!=null;
			}
		}

		/// <summary>
		/// Таблица, к которой относиться поле-ссылка.
		/// При условии, что тип поля допускает ссылки.
		/// </summary>
		public TableDef MasterTableDef
		{
			get
			{
				return f_master_table_def;
			}
			set
			{
				CheckWritable();

				if(f_master_table_def!=value)
				{
					// Any actual change, including clearing the master table, requires a type
					// whose capabilities include Reference.
					if(!Type.Caps.HasFlag(SqlTypeCaps.Reference))
					{
						throw new DBObjectPropertyException(this,"MasterTable");
					}
					ExceptionTools.PropertySafeCall(()=>
					{
						NotifyChanged();
					},()=>f_master_table_def,
					v=>f_master_table_def=value,
					value);
				}
			}
		}

		/// <summary>
		/// Тип поля
		/// </summary>
		public SqlType Type
		{
			get
			{
				return f_type;
			}
			set
			{
				if(IsReadOnly)
				{
					throw new DBObjectReadOnlyException(this);
				}

				if(f_type!=value)
				{
					if(value==null)
					{
						throw new DBObjectPropertyNullException(this,"Type");
					}
					// The four PropertyRef pairs passed after the lambda cover each field it may
					// modify: type, length, auto-increment and primary key.
					ExceptionTools.SafeCall(()=>
					{
						// Fixed-length types force Length to 0, and variable-length types get 50
						// when no positive length is set. For example, a field with a
						// variable-length type and length 0 ends up with Length 50, and switching
						// it to a fixed-length type resets Length to 0.
						if(value.Caps.HasFlag(SqlTypeCaps.FixedLength) && f_length!=0)
						{
							f_length=0;
						}
						else if(!value.Caps.HasFlag(SqlTypeCaps.FixedLength) &&
							f_length<=0)
						{
							f_length=50;
						}

						// Auto-increment and primary key flags are cleared when the new type lacks
						// the matching capability.
						if(!value.Caps.HasFlag(SqlTypeCaps.AutoInc))
						{
							if(f_auto_inc)
							{
								f_auto_inc=false;
							}
						}
						if(!value.Caps.HasFlag(SqlTypeCaps.PrimaryKey))
						{
							if(f_is_primary_key)
							{
								f_is_primary_key=false;
							}
						}

						f_type=value;

						NotifyChanged();
					},
					new PropertyRef<SqlType>(()=>f_type,v=>f_type=v),
					new PropertyRef<int>(()=>f_length,v=>f_length=v),
					new PropertyRef<bool>(()=>f_auto_inc,v=>f_auto_inc=v),
					new PropertyRef<bool>(()=>f_is_primary_key,v=>f_is_primary_key=v));
				}
			}
		}

		/// <summary>
		/// Длина поля
		/// </summary>
		public int Length
		{
			get
			{
				return f_length;
			}
			set
			{
				if(IsReadOnly)
				{
					throw new DBObjectReadOnlyException(this);
				}

				if(f_length!=value)
				{
					// Fixed-length types accept only 0. Other types accept 0 or any positive
					// length, so -1 throws an out-of-range exception.
					if(f_type.Caps.HasFlag(SqlTypeCaps.FixedLength))
					{
						if(value!=0)
						{
							throw new DBObjectPropertyException(this,"Length");
						}
					}
					else
					{
						if(value<0)
						{
							throw new DBObjectPropertyOutOfRangeException(this,"Length");
						}
					}

					ExceptionTools.PropertySafeCall(()=>
					{
						NotifyChanged();
					},()=>f_length,v=>f_length=v,value);
				}
			}
		}

		/// <summary>
		/// Может ли поле содержать NULL
		/// </summary>
		public bool AllowNulls
		{
			get
			{
				return f_allow_nulls;
			}
			set
			{
				CheckWritable();

				if(f_allow_nulls!=value)
				{
					ExceptionTools.PropertySafeCall(()=>
					{
						NotifyChanged();
					},()=>f_allow_nulls,v=>f_allow_nulls=v,value);
				}
			}
		}

        /// <summary>
        /// Stored directly with no NotifyChanged call, unlike the change-tracked properties above;
        /// null is kept as a third state distinct from false.
        /// </summary>
        public bool? IsUsed
        {
            get
            {
                return f_is_used;
            }
            set
            {
                CheckWritable();
                f_is_used = value;
            }
        }

        public bool? IsSecondary
        {
            get
            {
                return f_is_secondary;
            }
            set
            {
                CheckWritable();
                f_is_secondary = value;
            }
        }

		/// <summary>
		/// Является ли поле AUTOINC
		/// </summary>
		public bool IsAutoInc
		{
			get
			{
				return f_auto_inc;
			}
			set
			{
				if(IsReadOnly)
				{
					throw new DBObjectReadOnlyException(this);
				}

				if(f_auto_inc!=value)
				{
					// Only turning the flag on is checked against the type; turning it off needs
					// only a writable object.
					if(!Type.Caps.HasFlag(SqlTypeCaps.AutoInc) &
						value)
					{
						throw new DBObjectPropertyException(this,"IsAutoInc");
					}
					ExceptionTools.PropertySafeCall(()=>
					{
						NotifyChanged();
					},()=>f_auto_inc,v=>f_auto_inc=v,value);
				}
			}
		}

		/// <summary>
		/// Является ли поле первичным ключем
		/// </summary>
		public bool IsPrimaryKey
		{
			get
			{
				return f_is_primary_key;
			}
			set
			{
				if(IsReadOnly)
				{
					throw new DBObjectReadOnlyException(this);
				}

				if(f_is_primary_key!=value)
				{
					// Same rule as IsAutoInc: only enabling requires the PrimaryKey capability.
					if(!Type.Caps.HasFlag(SqlTypeCaps.PrimaryKey) &
						value)
					{
						throw new DBObjectPropertyException(this,"IsPrimaryKey");
					}
					ExceptionTools.SafeCall(()=>
					{
						f_is_primary_key=value;
						NotifyChanged();
					},
					new PropertyRef<bool>(()=>f_is_primary_key,v=>f_is_primary_key=v));
				}
			}
		}

		/// <summary>
		/// Исключить из поиска по неполному справочнику
		/// </summary>
		public bool ExcludeFromWaySearch
		{
			get
			{
				return f_exclude_from_way_search;
			}
			set
			{
				CheckWritable();
				f_exclude_from_way_search = value;
			}
		}

		/// <summary>
		/// Код
		/// </summary>
		public bool IsCodeField
		{
			get
			{
				return f_is_code_field;
			}
			set
			{
				CheckWritable();

				if(f_is_code_field!=value)
				{
					ExceptionTools.SafeCall(()=>
					{
						f_is_code_field=value;
						NotifyChanged();
					},
					new PropertyRef<bool>(()=>f_is_code_field,v=>f_is_code_field=v));
				}
			}
		}

		/// <summary>
		/// Является ли поле названием
		/// </summary>
		public bool IsNameField
		{
			get
			{
				return f_is_name_field;
			}
			set
			{
				CheckWritable();

				if(f_is_name_field!=value)
				{
					ExceptionTools.SafeCall(()=>
					{
						f_is_name_field=value;
						NotifyChanged();
					},
					new PropertyRef<bool>(()=>f_is_name_field,v=>f_is_name_field=v));
				}
			}
		}

		/// <summary>
		/// Является ли поле датой или временем
		/// </summary>
		public bool IsDateField
		{
			get
			{
				return f_is_date_field;
			}
			set
			{
				CheckWritable();

				if(f_is_date_field!=value)
				{
					ExceptionTools.SafeCall(()=>
					{
						f_is_date_field=value;
						NotifyChanged();
					},
					new PropertyRef<bool>(()=>f_is_date_field,v=>f_is_date_field=v));
				}
			}
		}

		/// <summary>
		/// Нет констрэйнта
		/// </summary>
		public bool NoContraint
		{
			get
			{
				return f_no_constraint;
			}
			set
			{
				CheckWritable();
				f_no_constraint=value;
			}
		}

		/// <summary>
		/// Table that holds the field's data. By default this is the owner, but group field
		/// definitions override it to resolve to their source table, which GroupTable uses to
		/// validate added fields.
		/// </summary>
		public virtual TableDef ActiveTableDef
		{
			get
			{
				return TableDef;
			}
		}

		/// <summary>
		/// Stored without NotifyChanged; null is kept as a third state distinct from false, as in
		/// the other nullable switches below.
		/// </summary>
		public bool? IncludeToFilters
		{
			get
			{
				return f_IncludeToFilters;
			}
			set
			{
				CheckWritable();
				f_IncludeToFilters = value;
			}
		}
		public bool? IncludeToContainFilters
		{
			get
			{
				return f_IncludeToContainFilters;
			}
			set
			{
				CheckWritable();
				f_IncludeToContainFilters = value;
			}
		}
		public bool? IncludeToGrouping
		{
			get
			{
				return f_IncludeToGrouping;
			}
			set
			{
				CheckWritable();
				f_IncludeToGrouping = value;
			}
		}
		public bool? IncludeToAggregate
		{
			get
			{
				return f_IncludeToAggregate;
			}
			set
			{
				CheckWritable();
				f_IncludeToAggregate = value;
			}
		}
		public bool? IncludeToColumns
		{
			get
			{
				return f_IncludeToColumns;
			}
			set
			{
				CheckWritable();
				f_IncludeToColumns = value;
			}
		}
		public string FilterName
		{
			get
			{
				// Falls back to FriendlyName while unset, so assigning null restores the fallback;
				// ColumnName and SelectColumnName below work the same way.
				if (f_FilterName == null)
					return FriendlyName;
				return f_FilterName;
			}
			set
			{
				CheckWritable();
				f_FilterName = value;
			}
		}
		public string ColumnName
		{
			get
			{
				if (f_ColumnName == null)
					return FriendlyName;
				return f_ColumnName;
			}
			set
			{
				CheckWritable();
				f_ColumnName = value;
			}
		}
		public string SelectColumnName
		{
			get
			{
				if (f_SelectColumnName == null)
					return FriendlyName;
				return f_SelectColumnName;
			}
			set
			{
				CheckWritable();
				f_SelectColumnName = value;
			}
		}
		public string SpecialFilter
		{
			get
			{
				return f_special_filter;
			}
			set
			{
				CheckWritable();
				if (f_special_filter != value)
				{
					// Blank or whitespace-only filters are stored as null, so HasSpecialFilter is
					// true only for a filter with visible text.
					if (string.IsNullOrWhiteSpace(value))
						value = null;
					f_special_filter = value;
					NotifyChanged();
				}
			}
		}
		public bool HasSpecialFilter
		{
			get
			{
				return f_special_filter != null;
			}
		}

		#region Constructors

		public FieldDef(string name,SqlType type,int length=0):
			base(name)
		{
			// Goes through the Type setter so the length default applies: with a variable-length
			// type and length 0 the field gets Length 50. A nonzero length then goes through the
			// Length setter, which throws for fixed-length types.
			Type=type;
			if(length!=0)
			{
				Length=length;
			}
			// -1 means no position in a table definition has been assigned yet, so CreateIdent
			// cannot work until Index is set.
			Index=-1;
			f_master_table_def=null;
		}

		protected FieldDef():
			base(null)
		{
			// Type stays unset here, and it must be assigned before the type-dependent setters are
			// used.
			Index=-1;
		}

		#endregion Constructors

		public override void SetOwner(DBObject owner)
		{
			// A null owner is accepted so the definition can be detached; any other owner must be
			// a TableDef.
			if(owner!=null && !(owner is TableDef))
			{
				throw new DBObjectEception(this,"Владелец должен быть TableDef.");
			}
			base.SetOwner(owner);
		}

		public FieldDefIdent CreateIdent()
		{
			// Builds the owning table's ident and picks the field ident at this field's Index, so
			// the field must be owned and its Index must match its position in that ident's
			// FieldDefIdents.
			return TableDef.CreateIdent().FieldDefIdents[Index];
		}

	}
}
