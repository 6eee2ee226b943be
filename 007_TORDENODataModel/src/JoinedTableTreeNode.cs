/*
 * Represents one aliased table in a join tree, and each non-root node records how it joins its
 * parent: parent key, own key and join type. A node is created only by attaching it to a parent,
 * which keeps the child list and Level consistent. TryAdd searches the subtree for a node owning
 * one of two keys and makes the join there. Find checks only the node and its direct children,
 * while FindMany and AllChildren walk the whole subtree depth-first. ToString prints the subtree
 * as SQL-like join text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;

namespace TORDENO.DataModel
{
	public sealed class JoinedTableTreeNode
	{
		List<JoinedTableTreeNode>			f_children;
		ReadOnlyCollection<JoinedTableTreeNode>		f_children_readonly;

		public JoinType Type { get; private set; } // Тип объединения с родительской таблицей
		public JoinedTableTreeNode Parent { get; private set; } // Родительская таблица
		public TableDef TableDef { get; private set; } // Таблица, соответствующая узлу
		public FieldDef ParentKey { get; private set; }
		public FieldDef Key { get; private set; }
		/// <summary>
		/// Уникальный идентификатор алиаса таблицы.
		/// </summary>
		public int ID { get; private set; }

		public int Level { get; private set; }
		public IReadOnlyList<JoinedTableTreeNode> Children {
			get { return f_children_readonly; }
		}

		/// <summary>
		/// Pre-order: each child comes before its own descendants.
		/// </summary>
		public IEnumerable<JoinedTableTreeNode> AllChildren {
			get {
				foreach (var j in f_children) {
					yield return j;

					foreach (var c in j.AllChildren)
						yield return c;
				}
			}
		}

		public bool IsRoot {
			get { return Parent == null; }
		}

		public JoinedTableTreeNode(TableDef table_def, int id)
		{
			if (table_def == null)
				throw new ArgumentNullException("table_def");

			TableDef = table_def;

			Type = JoinType.Root;
			Parent = null;
			ParentKey = null;
			Key = null;
			ID = id;
			Level = 0;

			InitCollections();
		}

		public JoinedTableTreeNode(JoinedTableTreeNode parent, JoinType type, FieldDef parent_key, FieldDef key, int id)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");

			// Only values from Auto up to, but not including, Root are accepted here, because a
			// root node comes from the other constructor.
			if (type < JoinType.Auto || type > JoinType.Root || type == JoinType.Root)
				throw new ArgumentOutOfRangeException("type");

			if (parent_key == null)
				throw new ArgumentNullException("parent_key");

			if (parent_key.ActiveTableDef != parent.TableDef)
				throw new ArgumentOutOfRangeException("parent_key");

			if (key == null)
				throw new ArgumentNullException("key");

			if (key == parent_key)
				throw new ArgumentOutOfRangeException("key");

			// Auto becomes Left when the joined key is a primary key, otherwise Inner.
			if (type == JoinType.Auto) {
				if (key.IsPrimaryKey)
					type = JoinType.Left;
				else
					type = JoinType.Inner;
			}

			// The same key pair cannot be joined twice under one parent.
			if (parent.f_children.Any(i => i.Key == key && i.ParentKey == parent_key))
				throw new DataModelException("Такой JoinedTableTreeNode уже добавлен.");

			Level = parent.Level + 1;
			parent.f_children.Add(this);

			ID = id;

			Key = key;
			// The node's table is the one that owns key, the side being joined in.
			TableDef = key.ActiveTableDef;

			Parent = parent;
			ParentKey = parent_key;
			Type = type;

			InitCollections();
		}

		public bool Equals(FieldDef key1, FieldDef key2)
		{
			// The order of the keys does not matter: Equals(a, b) and Equals(b, a) both match a
			// node joined on a to b.
			return (key1 == ParentKey && key2 == Key)
				|| (key2 == ParentKey && key1 == Key);
		}

		public bool Equals(TableDefIdent ident)
		{
			if (ident == null)
				return false;

			if (IsRoot)
				return ident.IsRoot && ident.TableDef == TableDef;

			// A non-root node matches an ident whose reference field joins to its master's primary
			// key.
			return !ident.IsRoot
				&& Equals(ident.ReferenceFieldDef, ident.ReferenceFieldDef.MasterTableDef.PrimaryKey);
		}

		public JoinedTableTreeNode Find(Predicate<JoinedTableTreeNode> predicate)
		{
			if (predicate(this))
				return this;

			JoinedTableTreeNode[] fl = (from i in f_children where predicate(i) select i).ToArray();

			// More than one match among the node and its direct children throws instead of
			// choosing one.
			if (fl.Length == 0)
				return null;
			else if (fl.Length > 1)
				throw new DataModelException("JoinedTableTreeNode.Find: Условию удовлетворяет более одного элемента дерева.");
			else
				return fl[0];
		}

		public JoinedTableTreeNode Find(FieldDef key1, FieldDef key2)
		{
			return Find(i => i.Equals(key1, key2));
		}

		public JoinedTableTreeNode Find(TableDefIdent ident)
		{
			return Find(i => i.Equals(ident));
		}

		public IEnumerable<JoinedTableTreeNode> FindMany(Predicate<JoinedTableTreeNode> predicate)
		{
			if (predicate(this))
				yield return this;

			foreach (var n in f_children.SelectMany(i => i.FindMany(predicate)))
				yield return n;
		}

		public IEnumerable<JoinedTableTreeNode> FindMany(TableDef table_def)
		{
			if (table_def == null)
				throw new ArgumentNullException("table_def");

			return FindMany(i => i.TableDef == table_def);
		}

		public JTTFieldIdent FindIdent(FieldDefIdent ident)
		{
			if (ident == null)
				throw new ArgumentNullException("ident");

			var node = Find(ident.TableDefIdent);

			if (node == null)
				return null;

			// A node is matched by its join, so its table can still differ from the field's table,
			// and then no ident is made.
			if (node.TableDef != ident.FieldDef.ActiveTableDef)
				return null;

			return new JTTFieldIdent(node, ident.FieldDef);
		}

		public IEnumerable<JTTFieldIdent> FindIdents(FieldDef field_def)
		{
			if (field_def == null)
				throw new ArgumentNullException("field_def");

			// Evaluated lazily, with one ident per node that holds the field's table, so a table
			// joined twice gives two idents.
			return (from n in FindMany(i => i.TableDef == field_def.ActiveTableDef)
				   select new JTTFieldIdent(n, field_def));
		}


		void InitCollections()
		{
			f_children = new List<JoinedTableTreeNode>();
			f_children_readonly = f_children.AsReadOnly();
		}


		public JoinedTableTreeNode TryAdd(FieldDef key1, FieldDef key2, JoinType type, int id)
		{
			if (key1 == null)
				throw new ArgumentNullException("key1");

			if (key2 == null)
				throw new ArgumentNullException("key2");

			if (key1 == key2)
				throw new ArgumentOutOfRangeException("key2");

			// If this node or one of its direct children already is that join, it is returned and
			// no new node is made.
			if (Equals(key1, key2))
				return this;

			var child = (from i in f_children
						 where i.Equals(key1, key2)
						 select i).FirstOrDefault();
			if (child != null)
				return child;

			// The key on this node's table becomes the parent key. For a node of table A, key1 =
			// A.ref and key2 = B's primary key give a new child for B joined on A.ref = B.pk, with
			// Auto turned into Left. Otherwise children are searched depth-first, and null means
			// no node in the subtree owns either key's table.
			if (key1.ActiveTableDef == TableDef)
				return new JoinedTableTreeNode(this, type, key1, key2, id);

			if (key2.ActiveTableDef == TableDef)
				return new JoinedTableTreeNode(this, type, key2, key1, id);
			
			foreach (var i in f_children) {
				var n = i.TryAdd(key1, key2, type, id);

				if (n != null)
					return n;
			}

			return null;
		}

		public JoinedTableTreeNode Add(FieldDef key1, FieldDef key2, JoinType type, int id)
		{
			JoinedTableTreeNode n = TryAdd(key1, key2, type, id);

			if (n == null)
				throw new DataModelException(string.Format(
					"Невозможно добавить {0}.{1}={2}{3} к {4}.",
					key1.TableDef.Name,
					key1.Name,
					key2.TableDef.Name,
					key2.Name,
					this
					));

			return n;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			if (IsRoot)
				sb.Append(TableDef.Name);
			else {
				if (Type == JoinType.Inner)
					sb.Append("INNER");
				else if (Type == JoinType.Left)
					sb.Append("LEFT");

				sb.Append(" JOIN ");

				sb.Append(TableDef.Name);

				sb.AppendFormat(" ON {0}.{1}={2}.{3}", Parent.TableDef.Name, ParentKey.Name, TableDef.Name, Key.Name);
			}

			// Children follow in pre-order, each preceded by a space.
			foreach (var n in f_children) {
				sb.Append(' ');
				sb.Append(n.ToString());
			}

			return sb.ToString();
		}
	}
}
