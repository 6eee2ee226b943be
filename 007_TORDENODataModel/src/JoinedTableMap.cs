/*
 * Builds and queries a forest of JoinedTableDownTree objects that describe how tables reach each
 * other through reference fields. The DatabaseDef constructor makes one tree per table that has no
 * reference field, and offers every searchable reference to each of those trees. The other
 * constructors start empty and add TableDefIdent items one by one. AutoGenerateJoins uses the
 * database's JTM to extend a JoinedTableTree with the joins along the smallest way it finds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TORDENO.DataModel
{
	public sealed class JoinedTableMap
	{
		List<JoinedTableDownTree>		f_roots;

		public int RootCount {
			get { return f_roots.Count; }
		}

		public JoinedTableMap(DatabaseDef database_def)
		{
			if (database_def == null)
				throw new ArgumentNullException("database_def");

			var refs = new List<TableDefIdent>();

			foreach (TableDef td in database_def.TableDefs.OrderedList) {
				// Reference fields flagged ExcludeFromWaySearch are not offered as links for the
				// way search.
				foreach (FieldDef fd in (from i in td.FieldDefs.OrderedList where i.IsReference && !i.ExcludeFromWaySearch select i)) {
					var tdi = new TableDefIdent(fd);
					refs.Add(tdi);
				}
			}

			// A table becomes a root only if it has no reference field at all, and excluded fields
			// count here too.
			var tda = from td in database_def.TableDefs.OrderedList
					  where !(from fd in td.FieldDefs.OrderedList where fd.IsReference select fd).Any()
					  select td;

			f_roots = new List<JoinedTableDownTree>(
				tda.Select(i => {
					var dt = new JoinedTableDownTree();
					dt.TryAdd(new TableDefIdent(i, (FieldDef)null));
					// The result is ignored, so references that cannot be placed under this root
					// are left out of its tree.
					dt.TryAddRange(refs);
					return dt;
				})
			);
		}

		public JoinedTableMap(IEnumerable<TableDefIdent> idents)
			: this()
		{
			AddRange(idents);
		}

		public JoinedTableMap()
			: base()
		{
			f_roots = new List<JoinedTableDownTree>();
		}

		public bool TryAddRange(IEnumerable<TableDefIdent> idents)
		{
			if (idents == null)
				throw new ArgumentNullException("idents");

			// Duplicates collapse in the set. Each pass adds the first ident that fits and then
			// starts over, so a child given before its parent succeeds once the parent is in. If a
			// whole pass adds nothing, the method returns false, and the idents already added
			// stay.
			var ht = new HashSet<TableDefIdent>(idents);

			while (ht.Count > 0) {
				TableDefIdent t = null;

				foreach (TableDefIdent i in ht) {
					if (TryAdd(i)) {
						t = i;
						break;
					}
				}

				if (t != null)
					ht.Remove(t);
				else
					return false;
			}

			return true;
		}

		/// <summary>
		/// Unordered, one-by-one items addition.
		/// </summary>
		/// <param name="idents"></param>
		public void AddRange(IEnumerable<TableDefIdent> idents)
		{
			if (!TryAddRange(idents))
				throw new ArgumentOutOfRangeException("idents",
				                                      "Невозможно создать подходящую цепочку TableDefIdent.");
		}


		public bool TryAdd(TableDefIdent ident)
		{
			if (ident == null)
				throw new ArgumentNullException("ident");

			// A root ident always succeeds, and a new tree is made only when no tree has that root
			// yet.
			if (ident.IsRoot) {
				if (!(from i in f_roots where ident.Equals(i.Root.Ident) select i).Any()) {
					var dt = new JoinedTableDownTree();
					dt.Add(ident);
					f_roots.Add(dt);
				}

				return true;
			}
			else {
				foreach (JoinedTableDownTree dt in f_roots) {
					if (dt.TryAdd(ident))
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Adds ident to a JoinedTableDownTree to which it logically belongs.
		/// </summary>
		/// <param name="ident"></param>
		public void Add(TableDefIdent ident)
		{
			if (!TryAdd(ident))
				throw new ArgumentOutOfRangeException("ident", "Невозможно добавить элемент в цепочку.");
		}

		public JoinWay[] FindWays(TableDefIdent from, TableDefIdent till)
		{
			List<JoinWay> l = new List<JoinWay>();

			foreach (JoinedTableDownTree dt in f_roots) {
				var li = dt.FindWays(from, till);
				l.AddRange(li);
			}

			// The sort uses JoinWay's own ordering, which Min in AutoGenerateJoins also relies on.
			l.Sort();

			return l.ToArray();
		}

		public FieldDefIdent TryGetIdent(FieldDefIdent ident)
		{
			if (ident == null)
				throw new ArgumentNullException("ident");

			foreach (JoinedTableDownTree dt in f_roots) {
				FieldDefIdent i = dt.TryGetIdent(ident);

				if (i != null)
					return i;
			}

			return null;
		}

		public FieldDefIdent GetIdent(FieldDefIdent ident)
		{
			FieldDefIdent i = TryGetIdent(ident);
			
			if (i == null)
				throw new DataModelException("JoinedTableMap: Невозможно найти соответствие для FieldDefIdent.");

			return i;
		}

		public void AutoGenerateJoins(JoinedTableTree source, IEnumerable<TableDefIdent> tidents)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			if (tidents == null)
				throw new ArgumentNullException("tidents");

			var ddef = source.RootTableDef.DatabaseDef;
			if (ddef.JTM == null)
				throw new DataModelException("JTM не инициализирован.");

			foreach (var ident in tidents) {
				JoinWay way = null;

				foreach (JoinedTableTreeNode node in source) {
					var jtt_ident = node.TableDef.CreateIdent();
					var ways = ddef.JTM.FindWays(ident, jtt_ident);
					// If there is no way from the ident to the node's table, the opposite
					// direction is searched.
					if (ways.Length == 0) ways = ddef.JTM.FindWays(jtt_ident, ident);

					if (ways.Length > 0) {
						way = ways.Min();

						IEnumerable<TableDefIdent> wl = way;
						// The way is turned so that it starts at the node. When it ends at the
						// node's table, it is reversed and its first element dropped; otherwise
						// its last element is dropped. Each remaining ident joins its reference
						// field to the master's primary key under the previous node, with IDs
						// drawn from source.
						if (way.Till.TableDef == node.TableDef)
							wl = wl.Reverse().Skip(1);
						else
							wl = wl.Take(way.Length - 1);

						var nd = node;
						foreach (var fi in wl) {
							nd = nd.Add(
									key1: fi.ReferenceFieldDef,
									key2: fi.ReferenceFieldDef.MasterTableDef.PrimaryKey,
									type: JoinType.Auto
									,
									id: source.NewID());
						}

						// Only the first node in enumeration order that has a way gets joins, and
						// an ident with no way to any node is skipped silently.
						break;
					}
				}
			}
		}
	}
}
