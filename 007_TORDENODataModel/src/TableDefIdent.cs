using System;
using System.Collections;
using System.Collections.Generic;

namespace TORDENO.DataModel
{
	/// <summary>
	/// Identifies a table at one place of a join: the table itself and the reference field of that
	/// table through which the join goes on to its master. Without a reference field the ident is
	/// a root. Two idents are equal when they share the table and the reference field.
	/// </summary>
	public sealed class TableDefIdent : IEquatable<TableDefIdent>
	{
		public TableDef TableDef { get; private set; }
		public FieldDef ReferenceFieldDef { get; private set; }
		public FieldDefIdentCollection FieldDefIdents { get; private set; }

		public bool IsRoot
		{
			get { return ReferenceFieldDef == null; }
		}

		public TableDefIdent(TableDef table_def, FieldDef reference_field_def = null)
		{
			if (table_def == null)
				throw new ArgumentNullException("table_def");

			if (reference_field_def != null && !reference_field_def.IsReference)
				throw new ArgumentOutOfRangeException("reference_field_def");

			TableDef = table_def;
			ReferenceFieldDef = reference_field_def;
			FieldDefIdents = new FieldDefIdentCollection(this);
		}

		/// <summary>
		/// The ident of the table that holds the reference field.
		/// </summary>
		public TableDefIdent(FieldDef reference_field_def)
			: this(CheckReference(reference_field_def).TableDef, reference_field_def)
		{
		}

		static FieldDef CheckReference(FieldDef reference_field_def)
		{
			if (reference_field_def == null)
				throw new ArgumentNullException("reference_field_def");

			return reference_field_def;
		}

		public bool Equals(TableDefIdent other)
		{
			if (ReferenceEquals(other, null))
				return false;

			return TableDef == other.TableDef
					&& ReferenceFieldDef == other.ReferenceFieldDef;
		}

		public override bool Equals(object obj)
		{
			return obj is TableDefIdent && Equals((TableDefIdent)obj);
		}

		public override int GetHashCode()
		{
			return TableDef.GetHashCode() + (ReferenceFieldDef == null ? 0 : ReferenceFieldDef.GetHashCode());
		}

		public override string ToString()
		{
			if (IsRoot)
				return TableDef.Name;

			return string.Format("{0}.{1}", TableDef.Name, ReferenceFieldDef.Name);
		}
	}

	/// <summary>
	/// The field idents of one table ident, in the order of the table's fields; by position
	/// (FieldDef.Index) or by field name.
	/// </summary>
	public sealed class FieldDefIdentCollection : IReadOnlyList<FieldDefIdent>
	{
		TableDefIdent f_owner;

		internal FieldDefIdentCollection(TableDefIdent owner)
		{
			f_owner = owner;
		}

		public int Count
		{
			get { return f_owner.TableDef.FieldDefs.Count; }
		}

		public FieldDefIdent this[int index]
		{
			get { return new FieldDefIdent(f_owner, f_owner.TableDef.FieldDefs[index]); }
		}

		public FieldDefIdent this[string name]
		{
			get { return new FieldDefIdent(f_owner, f_owner.TableDef.FieldDefs[name]); }
		}

		public IEnumerator<FieldDefIdent> GetEnumerator()
		{
			foreach (FieldDef fd in f_owner.TableDef.FieldDefs.OrderedList)
				yield return new FieldDefIdent(f_owner, fd);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Identifies a field of a table at one place of a join.
	/// </summary>
	public sealed class FieldDefIdent : IEquatable<FieldDefIdent>
	{
		public TableDefIdent TableDefIdent { get; private set; }
		public FieldDef FieldDef { get; private set; }

		public FieldDefIdent(TableDefIdent table_def_ident, FieldDef field_def)
		{
			if (table_def_ident == null)
				throw new ArgumentNullException("table_def_ident");

			if (field_def == null)
				throw new ArgumentNullException("field_def");

			TableDefIdent = table_def_ident;
			FieldDef = field_def;
		}

		public bool Equals(FieldDefIdent other)
		{
			if (ReferenceEquals(other, null))
				return false;

			return FieldDef == other.FieldDef
					&& TableDefIdent.Equals(other.TableDefIdent);
		}

		public override bool Equals(object obj)
		{
			return obj is FieldDefIdent && Equals((FieldDefIdent)obj);
		}

		public override int GetHashCode()
		{
			return TableDefIdent.GetHashCode() + FieldDef.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", TableDefIdent, FieldDef.Name);
		}
	}
}
