/*
 * Identifies one field as seen through one node of a joined table tree. The same field reached
 * through two aliases of a table therefore gives two distinct identities. The node's ID appears in
 * the text form: table Items, node 3 and field Name print as "Items[3].Name".
 */
using System;

namespace TORDENO.DataModel
{
	public sealed class JTTFieldIdent : IEquatable<JTTFieldIdent>
	{
		public JoinedTableTreeNode Node { get; private set; }
		public FieldDef FieldDef { get; private set; }

		public TableDef TableDef { get { return Node.TableDef; } }

		public JTTFieldIdent(JoinedTableTreeNode node, FieldDef field_def)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			if (field_def == null)
				throw new ArgumentNullException("field_def");

			// The field must belong to the node's table, otherwise the constructor throws.
			if (field_def.ActiveTableDef != node.TableDef)
				throw new ArgumentOutOfRangeException("field_def");

			Node = node;
			FieldDef = field_def;
		}

		public bool Equals(JTTFieldIdent other)
		{
			if (ReferenceEquals(other, null))
				return false;

			return Node == other.Node
					&& FieldDef == other.FieldDef;
		}

		public override bool Equals(object obj)
		{
			return obj is JTTFieldIdent && Equals((JTTFieldIdent)obj);
		}

		public override int GetHashCode()
		{
			// Adds both hashes, matching Equals, which compares Node and FieldDef.
			return Node.GetHashCode() + FieldDef.GetHashCode();
		}

		public static bool operator ==(JTTFieldIdent a, JTTFieldIdent b)
		{
			if (ReferenceEquals(a, null))
				return ReferenceEquals(b, null);

			return a.Equals(b);
		}

		public static bool operator !=(JTTFieldIdent a, JTTFieldIdent b)
		{
			if (a == null)
				return !ReferenceEquals(b, null);

			return !a.Equals(b);
		}

		public override string ToString()
		{
			return string.Format("{0}[{1}].{2}", TableDef.Name, Node.ID, FieldDef.Name);
		}
	}
}
