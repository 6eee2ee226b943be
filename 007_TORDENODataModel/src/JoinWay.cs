using System;
using System.Collections.Generic;
using System.Linq;

namespace TORDENO.DataModel {
	/// <summary>
	/// Представляет собой путь объединения. Является, по сути, диаграммой Эйлера. Для того, чтобы построить оператор JOIN,
	/// достаточно перечислить таблицы и к какому полю их следует присоединять. Путь объединения перечисляет эти пары (таблица + поле),
	/// образуя цепочку присоединений, необходимую для доступа к полям, находящимся не в главной таблице. Фактически Join-пути образуют
	/// дерево, но поскольку промежуточные значения в запрос просятся выбирать не часто, 
	/// проще считать их неким путём, а не деревом, отсюда и название.
	/// </summary>
	public sealed class JoinWay : IEnumerable<TableDefIdent>, IEquatable<JoinWay>, IComparable<JoinWay> {
		private List<TableDefIdent> f_data = new List<TableDefIdent>();

		public int Length {
			get { return f_data.Count; }
		}

		public TableDefIdent From {
			// Returns null for an empty path, as Till does.
			get { return f_data.Count > 0 ? f_data[0] : null; }
		}

		public TableDefIdent Till {
			get { return f_data.Count > 0 ? f_data[f_data.Count-1] : null; }
		}

		public void Add(TableDefIdent ident) {
			if (ident == null)
				throw new ArgumentNullException("ident");

			if (f_data.Count > 0) {
				// A link is accepted only when its table is the very object the previous link's
				// reference field points to. A previous link without a reference field ends the
				// chain, so nothing more can be added.
				if (f_data[f_data.Count - 1].ReferenceFieldDef == null || (object)ident.TableDef != (object)f_data[f_data.Count - 1].ReferenceFieldDef.MasterTableDef)
					throw new ArgumentOutOfRangeException("ident");
			}

			f_data.Add(ident);
		}

		public void FixHeader() {
			if (f_data.Count == 0)
				throw new DataModelException("JoinWay пуст.");
			// Keeps the last link's table but drops its reference field, so any later Add throws.
			f_data[f_data.Count - 1] = new TableDefIdent(f_data[f_data.Count - 1].TableDef, (FieldDef)null);
		}

		#region IEnumerable<TableDefIdent> Members

		public IEnumerator<TableDefIdent> GetEnumerator() {
			return f_data.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return f_data.GetEnumerator();
		}

		#endregion

		#region Comparison Members

		#region IComparable<JoinWay> Members

		public int CompareTo(JoinWay other) {
			if (other == null)
				return 1;
			// Orders by length only: two different paths of equal length compare as 0 even though
			// Equals returns false.
			return this.Length - other.Length;
		}

		#endregion

		#region IEquatable<JoinWay> Members

		public bool Equals(JoinWay other) {
			if (other == null)
				return false;
			if (f_data.Count != other.f_data.Count)
				return false;
			for (int i = 0; i < f_data.Count; i++) {
				if (!f_data[i].Equals(other.f_data[i]))
					return false;
			}
			return true;
		}

		public static bool operator ==(JoinWay a, JoinWay b) {
			// The cast to object keeps this from calling the operator recursively.
			if ((object)a == null)
				return (object)b == null;
			return a.Equals(b);
		}

		public static bool operator !=(JoinWay a, JoinWay b) {
			return !(a==b);
		}


		public override bool Equals(object obj) {
			return (obj is JoinWay) && Equals((JoinWay)obj);
		}
		#endregion

		#endregion

		/// <summary>
		/// Возвращает хэш-код дерева.
		/// </summary>
		public override int GetHashCode() {
			// The sum ignores link order, but equal paths still hash alike because Equals compares
			// link by link.
			int h = f_data.Count.GetHashCode();
			foreach (TableDefIdent tdi in f_data) {
				h += tdi.GetHashCode();
			}
			return h;
		}

		public override string ToString() {
			return "[" + string.Join(",", f_data) + "]";
		}
	}
}
