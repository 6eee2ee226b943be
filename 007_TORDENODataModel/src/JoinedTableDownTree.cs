/*
 * Arranges table idents as a tree for building join paths. The root is an ident without a
 * reference field, and each child is an ident whose reference field points at its parent's table.
 * TryAddRange attaches idents in whatever order they fit. FindWays walks upward from nodes
 * matching the source to the first ancestor with the target's table. TryGetIdent maps a field
 * ident onto the single matching table node in the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace TORDENO.DataModel
{
	public sealed class JoinedTableDownTreeNode
	{
		private List<JoinedTableDownTreeNode> f_children;
		private ReadOnlyCollection<JoinedTableDownTreeNode> f_children_readonly;

		public TableDefIdent Ident { get; private set; }
		public JoinedTableDownTreeNode Parent { get; private set; }
		public int Level{get; private set;}

		public IEnumerable<JoinedTableDownTreeNode> Tree
		{
			get
			{
				// Pre-order, depth-first: a node, then each child's subtree in insertion order.
				yield return this;
				foreach(var i in f_children)
				{
					foreach(var j in i.Tree)
					{
						yield return j;
					}
				}
			}
		}

		public IReadOnlyList<JoinedTableDownTreeNode> Children
		{
			get
			{
				return f_children_readonly;
			}
		}

		public JoinedTableDownTreeNode(JoinedTableDownTreeNode parent,TableDefIdent ident,int level)
		{
			if(ident==null)
			{
				throw new ArgumentNullException("ident");
			}

			f_children=new List<JoinedTableDownTreeNode>();
			f_children_readonly=new ReadOnlyCollection<JoinedTableDownTreeNode>(f_children);

			Parent=parent;
			Ident=ident;
			Level=level;
		}

		public bool Add(TableDefIdent ident)
		{
			if(ident == null)
			{
				throw new ArgumentNullException("ident");
			}
			if(ident.Equals(Ident))
			{
				return true;
			}
			// Only the root may lack a reference field, so such an ident cannot be placed below
			// it.
			if(ident.ReferenceFieldDef == null)
			{
				return false;
			}

			if(Ident.Equals(ident))
			{
				return true;
			}

			// A direct child is one whose reference field points at this node's table. Equal
			// idents are added only once, and a repeat still reports success.
			if(ident.ReferenceFieldDef.MasterTableDef == Ident.TableDef)
			{
				if(!f_children.Any(i=>i.Ident.Equals(ident)))
				{
					f_children.Add(new JoinedTableDownTreeNode(this,ident,Level+1));
				}
				return true;
			}

			// Otherwise the first child subtree that accepts the ident wins, so an ident that fits
			// several branches is placed in only one.
			foreach(var i in f_children)
			{
				if(i.Add(ident))
				{
					return true;
				}
			}

			return false;
		}

		public JoinWay FindWay(TableDefIdent till)
		{
			var way=new JoinWay();

			// Collects idents from this node upward until a table matches. For example, from C
			// under B under root A, with till A, the way is C, B, A. Returns null when the root is
			// passed without a match.
			for(var i=this;i!=null;i=i.Parent)
			{
				way.Add(i.Ident);
				if(i.Ident.TableDef==till.TableDef)
				{
					return way;
				}
			}

			return null;
		}

		public override string ToString()
		{
			return Ident.ToString();
		}
	}

	public sealed class JoinedTableDownTree: IEnumerable<JoinedTableDownTreeNode>
	{
		private JoinedTableDownTreeNode f_root;

		public JoinedTableDownTreeNode Root
		{
			get
			{
				return f_root;
			}
		}

		public JoinedTableDownTree()
		{
		}

		public JoinedTableDownTree(IEnumerable<TableDefIdent> idents)
		{
			AddRange(idents);
		}

		public bool TryAddRange(IEnumerable<TableDefIdent> idents)
		{
			if(idents==null)
			{
				throw new ArgumentNullException("idents");
			}

			// The set drops duplicate idents, and each pass adds any one that fits now, so parents
			// may come after children in the input. A pass with no fit returns false and leaves
			// the idents already added in the tree. Empty input returns true.
			var temp=new HashSet<TableDefIdent>(idents);
			while(temp.Count>0)
			{
				var tried=(TableDefIdent)null;

				foreach(var i in temp)
				{
					if(TryAdd(i))
					{
						tried=i;
						break;
					}
				}

				if(tried!=null)
				{
					temp.Remove(tried);
				}
				else
				{
					return false;
				}
			}

			return true;
		}

		public void AddRange(IEnumerable<TableDefIdent> idents)
		{
			if(!TryAddRange(idents))
			{
				throw new ArgumentOutOfRangeException("idents","Невозможно создать подходящую цепочку TableDefIdent.");
			}
		}

		public bool TryAdd(TableDefIdent ident)
		{
			if(ident==null)
			{
				throw new ArgumentNullException("ident");
			}
			if(f_root!=null)
			{
				return f_root.Add(ident);
			}
			else
			{
				// The first ident becomes the root and must have no reference field.
				if(ident.ReferenceFieldDef!=null)
				{
					return false;
				}

				f_root=new JoinedTableDownTreeNode(null,ident,0);

				return true;
			}
		}

		public void Add(TableDefIdent ident)
		{
			if(!TryAdd(ident))
			{
				throw new ArgumentOutOfRangeException("ident","Невозможно добавить элемент в цепочку.");
			}
		}

		/// <summary>
		/// Возвращает цепочку преобразования таблицы источника from в таблицу назначения till
		/// </summary>
		public JoinWay[] FindWays(TableDefIdent from,TableDefIdent till)
		{
			if(from==null)
			{
				throw new ArgumentNullException("from");
			}
			if(till==null)
			{
				throw new ArgumentNullException("till");
			}

			var ofrom=new List<JoinedTableDownTreeNode>();
			var locs=new List<JoinWay>();

			// Exact ident matches are preferred; only if none exist are nodes of the same table
			// used as starting points. Equal ways are kept once and sorted by JoinWay's own
			// ordering.
			ofrom.AddRange(this.Where(i=>i.Ident.Equals(from)));
			if(ofrom.Count==0)
			{
				ofrom.AddRange(this.Where(i=>i.Ident.TableDef==from.TableDef));
			}

			foreach(var i in ofrom)
			{
				var way=i.FindWay(till);
				if(way!=null)
				{
					if(!locs.Contains(way))
					{
						locs.Add(way);
					}
				}
			}

			locs.Sort();

			return locs.ToArray();
		}

		/// <summary>
		/// Возвращает эквивалент искомого идента или null, если в дереве такого нет
		/// </summary>
		public FieldDefIdent TryGetIdent(FieldDefIdent ident)
		{
			if(ident==null)
			{
				throw new ArgumentNullException("ident");
			}

			var table_ident=ident.TableDefIdent;

			// An exact table ident already in the tree makes the input itself valid.
			if(this.Any(i=>i.Ident.Equals(table_ident)))
			{
				return ident;
			}

			// Пробегаемся по всем определениям таблиц и если нужная таблица
			// встречается один раз, то проверяем ее на то, что
			// в ней есть нужное поле

			var idents=this.Select(i=>i.Ident).Where(i=>i.TableDef==table_ident.TableDef).ToArray();

			if(idents.Length==0)
			{
				return null;
			}

			if(idents.Length>1)
			{
				// Для данного идента найдено больше одной вариации
				return null;
			}

			// Exactly one node has the table, so its field ident at the same Index is the
			// equivalent.
			return idents[0].FieldDefIdents[ident.FieldDef.Index];
		}

		public FieldDefIdent GetIdent(FieldDefIdent ident)
		{
			var r=TryGetIdent(ident);
			if(r==null)
			{
				throw new DataModelException("JoinedTableManager: Невозможно найти соответствие для FielDefIdent.");
			}

			return r;
		}

		#region IEnumerable

		public IEnumerator<JoinedTableDownTreeNode> GetEnumerator()
		{
			// A tree with no root yields nothing.
			if(f_root==null)
			{
				yield break;
			}

			foreach(var i in f_root.Tree)
			{
				yield return i;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion IEnumerable
	}
}
