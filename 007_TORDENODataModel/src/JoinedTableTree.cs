/*
 * Wraps a root JoinedTableTreeNode and hands out node IDs from one counter, starting at 0 for the
 * root. Joins are placed by the root's TryAdd search, and Get follows a JoinWay down from the
 * root. GetIdent and ChooseIdent turn fields into JTTFieldIdent values. Enumeration yields the
 * root, then all descendants depth-first with parents before children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TORDENO.DataModel
{
	public sealed class JoinedTableTree : IEnumerable<JoinedTableTreeNode>
	{
		int			f_id;

		/// <summary>
		/// Корневой элемент дерева.
		/// </summary>
		public JoinedTableTreeNode Root { get; private set; }
		public TableDef RootTableDef { get { return Root.TableDef; } }

		#region Инициализация
		public JoinedTableTree(TableDef table_def)
		{
			Root = new JoinedTableTreeNode(table_def, f_id++);
		}
		#endregion

		public bool TryJoin(FieldDef key1, FieldDef key2, JoinType type=JoinType.Auto)
		{
			// The ID is consumed even when the join fails, so IDs are unique but can have gaps.
			return Root.TryAdd(key1, key2, type, f_id++) != null;
		}

		public bool TryJoin(TableDefIdent tdi, JoinType type=JoinType.Auto)
		{
			if (tdi == null)
				throw new ArgumentNullException("tdi");

			if (tdi.IsRoot)
				return false;

			// A non-root ident joins its reference field to the primary key of its master table.
			return TryJoin(
				tdi.ReferenceFieldDef, 
				tdi.ReferenceFieldDef.MasterTableDef.PrimaryKey,
				type
				);
		}

		public void Join(FieldDef key1, FieldDef key2, JoinType type = JoinType.Auto)
		{
			Root.Add(key1, key2, type, f_id++);
		}

		public void Join(TableDefIdent tdi, JoinType type = JoinType.Auto)
		{
			if (tdi == null)
				throw new ArgumentNullException("tdi");

			if (tdi.IsRoot)
				throw new ArgumentOutOfRangeException("tdi");

			Root.Add(
				tdi.ReferenceFieldDef, 
				tdi.ReferenceFieldDef.MasterTableDef.PrimaryKey,
				type, f_id++);
		}

		public bool TryJoinRange(TableDefIdent[] tidents, out TableDefIdent[] not_joined)
		{
			if (tidents == null)
				throw new ArgumentNullException("tidents");

			// Uses the same retry scheme as JoinedTableMap.TryAddRange, so order does not matter.
			// When a pass joins nothing, the remaining idents go out in not_joined and the joins
			// already made stay. On success not_joined is null.
			var ht = new HashSet<TableDefIdent>(tidents);

			while (ht.Count > 0) {
				TableDefIdent t = null;

				foreach (TableDefIdent i in ht) {
					if (TryJoin(i, JoinType.Auto)) {
						t = i;
						break;
					}
				}

				if (t != null)
					ht.Remove(t);
				else {
					not_joined = ht.ToArray();
					return false;
				}
			}

			not_joined = null;
			return true;
		}


		public JoinedTableTreeNode Get(JoinWay way)
		{
			var cn = Root;

			foreach (var tdi in way) {
				// Each element of the way must match the current node's table before the walk
				// steps down. It moves to the child joined through that element's reference field
				// on the target's primary key, and SingleOrDefault throws if two such children
				// exist.
				if (cn == null || cn.TableDef != tdi.TableDef)
					ThrowNodeNotFound(way);

				if (!tdi.IsRoot) {
					var fn = cn.Children.SingleOrDefault(
						i => i.ParentKey == tdi.ReferenceFieldDef
							 && i.Key == i.TableDef.PrimaryKey
						);

					if (fn == null)
						ThrowNodeNotFound(way);

					cn = fn;
				}
			}

			return cn;
		}

		public JTTFieldIdent GetIdent(FieldDefIdent field_ident)
		{
			var ident = Root.FindIdent(field_ident);

			if (ident == null)
				throw new DataModelException(string.Format(
					"Не удалось найти определение для {0} в {1}.",
					field_ident,
					this
					));

			return ident;
		}

		public JTTFieldIdent GetIdent(EntityLookup lookup)
		{
			if (lookup == null)
				throw new ArgumentNullException("lookup");

			return new JTTFieldIdent(
				Get(lookup.Way),
				lookup.TargetField.FieldDef
				);
		}

		public JTTFieldIdent ChooseIdent(FieldDef field_def)
		{
			// When several nodes hold the field's table, the first in depth-first order wins, so
			// the root is preferred.
			var ident = Root.FindIdents(field_def).FirstOrDefault();

			if (ident == null)
				throw new DataModelException(string.Format(
					"Не удалось найти узел для {0} в {1}.",
					field_def,
					this
					));

			return ident;
		}

		public JTTFieldIdent ChooseIdent(FieldDefIdent field_ident)
		{
			// An exact node match for the ident is tried first, then any node that holds the
			// field's table.
			var ident = Root.FindIdent(field_ident);

			if (ident == null)
				ident = ChooseIdent(field_ident.FieldDef);

			if (ident == null)
				throw new DataModelException(string.Format(
					"Не удалось найти узел для {0} в {1}.",
					field_ident,
					this
					));

			return ident;
		}

		public int NewID()
		{
			return f_id++;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public IEnumerator<JoinedTableTreeNode> GetEnumerator()
		{

			yield return Root;

			foreach (var n in Root.AllChildren)
				yield return n;
		}

		public override string ToString()
		{
			return Root.ToString();
		}

		static void ThrowNodeNotFound(JoinWay way)
		{
			throw new KeyNotFoundException(string.Format("Не найден узел для пути {0}.", way));
		}
	}
}
