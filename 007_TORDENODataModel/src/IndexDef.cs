/*
 * Describes a table index as an ordered list of field and sort-order pairs with a uniqueness flag.
 * The list is copied from the constructor arguments and can grow through AddFieldInfo, which
 * rejects a field already present. Callers see the list only through a read-only wrapper. An
 * unnamed index gets a name built from its table and fields, and its owner must be a TableDef.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Collections.ObjectModel;

namespace TORDENO.DataModel
{
	public struct SortFieldInfo
	{
		public SortFieldInfo(FieldDef field_def,SortOrder order):
			this()
		{
			if(field_def==null)
			{
				throw new ArgumentNullException("field_def");
			}
			FieldDef=field_def;
			Order=order;
		}

		public FieldDef FieldDef { get; private set; }
		public SortOrder Order { get; private set; }
	}

	public class IndexDef : DBDefObject
	{
		private List<SortFieldInfo> f_field_defs;
		private ReadOnlyCollection<SortFieldInfo> f_read_only_field_defs;
		private bool f_is_unique;

		public ICollection<SortFieldInfo> FieldDefs
		{
			get
			{
				return f_read_only_field_defs;
			}
		}

		public TableDef TableDef
		{
			get
			{
				return (TableDef)Owner;
			}
		}

		public bool IsUnique
		{
			get
			{
				return f_is_unique;
			}
			set
			{
				CheckWritable();
				f_is_unique = value;
				NotifyChanged();
			}
		}

		public override string Name
		{
			get
			{
				if(!string.IsNullOrEmpty(base.Name))
				{
					return base.Name;
				}
				// For example, table Orders indexed on Date then Id yields
				// _AUTO_IX_Orders_BY_Date_Id. This needs an owner, since TableDef supplies the
				// table name.
				return GenerateAutoName();
			}
		}

		public IndexDef(string name,
			bool is_constraint,
			params SortFieldInfo[] field_defs)
			: base(name)
		{
			if(field_defs==null)
			{
				throw new ArgumentNullException("field_defs");
			}
			f_field_defs = new List<SortFieldInfo>(field_defs);
			f_read_only_field_defs = new ReadOnlyCollection<SortFieldInfo>(f_field_defs);
			// Set through the property, so construction already checks writability and raises a
			// change notification.
			IsUnique = is_constraint;
		}

		public void AddFieldInfo(SortFieldInfo value)
		{
			CheckWritable();
			if(f_field_defs.Any(i=>i.FieldDef==value.FieldDef))
			{
				throw new ArgumentException(string.Format(
					"Индекс {0} уже содержит поле {1}.",this,value.FieldDef));
			}
			f_field_defs.Add(value);
			NotifyChanged();
		}

		private string GenerateAutoName()
		{
			StringBuilder sb=new StringBuilder();
			sb.Append("_AUTO_IX_");
			sb.Append(TableDef.Name);
			sb.Append("_BY");
			foreach(var i in f_field_defs)
			{
				sb.AppendFormat("_{0}",i.FieldDef.Name);
			}

			return sb.ToString();
		}

		public override void SetOwner(DBObject owner)
		{
			// Unlike FieldDef, a null owner is rejected here as well.
			if(!(owner is TableDef))
			{
				throw new DBObjectEception(this,"Владелец IndexDef должен быть TableDef.");
			}
			base.SetOwner(owner);
		}
	}
}
