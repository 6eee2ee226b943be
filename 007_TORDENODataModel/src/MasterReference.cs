/*
 * Base for a reference from a record to a row of a master table, where subclasses supply the key,
 * the record and reloading. The constructor needs a master table with a primary key. ToString
 * prints, for table T, key field Id and key 5, "T.Id=5".
 */
using System;

namespace TORDENO.DataModel
{
	[Serializable]
	public abstract class MasterReference : IDMRestore
	{
		public abstract bool HasReference { get; }
		public abstract object Key { get; set; }
		public abstract Record Record { get; }

		[NonSerialized]
		Table		f_master_table;

		public Table MasterTable { get { return f_master_table; } }

		public abstract void Reload();

		protected MasterReference(Table master_table)
		{
			if (master_table == null)
				throw new ArgumentNullException("master_table");

			if (master_table.Defination.PrimaryKey == null)
				throw new ArgumentOutOfRangeException("master_table");

			f_master_table = master_table;
		}

		public override string ToString()
		{
			return string.Format("{0}.{1}={2}", MasterTable.Name, MasterTable.Defination.PrimaryKey.Name, Key);
		}
		/// <summary>
		/// f_master_table is marked NonSerialized, so Restore binds it again by looking up the name
		/// of ctx.FieldDef's master table.
		/// </summary>
		public virtual void Restore(DMRestoreContext ctx)
		{
			f_master_table = ctx.Database.Tables[ctx.FieldDef.MasterTableDef.Name];
		}
	}
}
