/*
 * Holds the result of grouping a base table. Its definition is a new GroupTableDef built from the
 * base table's definition, and it is owned by the base table's database. Each Add method checks
 * that the given field resolves through ActiveTableDef to the base table's definition. It then
 * wraps the field in the matching group field kind and appends it to the group definition's field
 * list. Only AddGroupFieldDef also records the new field in GroupFields. Records are created as
 * DMDataRecord instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TORDENO.DataModel
{
	/// <summary>
	/// Реализует таблицу с результатом группировки данных
	/// </summary>
	public sealed class GroupTable:
		Table
	{
		private List<FieldDef> f_group_fields;
		private ReadOnlyCollection<FieldDef> f_group_fields_readonly;

		public IReadOnlyList<FieldDef> GroupFields
		{
			get
			{
				return f_group_fields_readonly;
			}
		}

		public Table BaseTable { get; private set; }

		public GroupTable(Table base_table):
			base(new GroupTableDef(base_table.Defination))
		{
			SetOwner(base_table.Database);
			f_group_fields=new List<FieldDef>();
			// The read-only wrapper is made once and reflects later additions to the list.
			f_group_fields_readonly=f_group_fields.AsReadOnly();
			BaseTable=base_table;
		}

		/// <summary>
		/// Добавляет в описание поле группировки.
		/// Поле дублируется и привязывается к новому описанию.
		/// </summary>
		public GroupFieldDef AddGroupFieldDef(FieldDef fd)
		{
			if(fd==null)
			{
				throw new ArgumentNullException("fd");
			}
			// Group copies of base fields also pass, since their ActiveTableDef resolves back to
			// the source table.
			if(fd.ActiveTableDef!=BaseTable.Defination)
			{
				throw new ArgumentOutOfRangeException("fd");
			}

			CheckWritable();

			var field_def=new GroupFieldDef(fd);

			Defination.FieldDefs.Add(field_def);
			f_group_fields.Add(field_def);

			return field_def;
		}

		public GroupLookupFieldDef AddGroupLookup(FieldDef rfd,FieldDef lfd)
		{
			if(rfd==null)
			{
				throw new ArgumentNullException("rfd");
			}
			if(lfd==null)
			{
				throw new ArgumentNullException("lfd");
			}
			// Only the reference field is tied to the base table here; GroupLookupFieldDef itself
			// checks that lfd belongs to rfd's master table.
			if(rfd.ActiveTableDef!=BaseTable.Defination)
			{
				throw new ArgumentOutOfRangeException("rfd");
			}

			var field_def=new GroupLookupFieldDef(rfd,lfd);

			Defination.FieldDefs.Add(field_def);

			return field_def;
		}

		public GroupAggregateFieldDef AddAggregate(FieldDef fd,
			DMAggregateFunction function,
			string name=null,
			string friendly_name=null)
		{
			if(fd==null)
			{
				throw new ArgumentNullException("fd");
			}
			if(fd.ActiveTableDef!=BaseTable.Defination)
			{
				throw new ArgumentOutOfRangeException("fd");
			}

			CheckWritable();

			var field_def=new GroupAggregateFieldDef(fd,function,name,friendly_name);

			Defination.FieldDefs.Add(field_def);

			return field_def;
		}

		public GroupJoinFieldDef AddJoin(FieldDef fd,
			object key,
			string name=null,
			string friendly_name=null)
		{
			if(fd==null)
			{
				throw new ArgumentNullException("fd");
			}
			if(fd.ActiveTableDef!=BaseTable.Defination)
			{
				throw new ArgumentOutOfRangeException("fd");
			}

			CheckWritable();

			var field_def=new GroupJoinFieldDef(fd,key,name,friendly_name);

			Defination.FieldDefs.Add(field_def);

			return field_def;
		}

		public override Record CreateRecord()
		{
			return new DMDataRecord(this);
		}
	}
}
