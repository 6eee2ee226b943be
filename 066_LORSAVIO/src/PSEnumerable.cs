using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace LORSAVIO {
	/// <summary>
	/// Общие функции для перечислений.
	/// </summary>
	public static class PSEnumerable {

		/// <summary>
		/// Проверка отсортирован по порядку.
		/// </summary>
		/// <typeparam name="T">Тип сравнения.</typeparam>
		/// <param name="src">Источник последовательности.</param>
		/// <param name="order">Порядок сортировки.</param>
		/// <param name="comparer">Сравниватель.</param>
		/// <returns>TRUE если отсортировано, иначе FALSE.</returns>
		public static bool IsSorted<T> (this IEnumerable<T> src, SortOrder order = SortOrder.Ascending, IComparer<T> comparer = null) {
			using (var enumerator = src.GetEnumerator()) {
				// An empty or single-element sequence counts as sorted.
				if (!enumerator.MoveNext()) { return true; }
				if (comparer == null) { comparer = Comparer<T>.Default; }
				var prev = enumerator.Current;
				while (enumerator.MoveNext()) {
					var compare = comparer.Compare(prev, enumerator.Current);
					prev = enumerator.Current;
					// Equal neighbours are allowed in either order, so {1, 1, 2} is ascending and
					// {2, 2, 1} is descending.
					if (compare != 0) {
						switch (order) {
							case SortOrder.Ascending: if (compare > 0) { return false; } break;
							case SortOrder.Descending: if (compare < 0) { return false; } break;
							// An unsupported order throws only once two neighbours differ. For
							// all-equal input it returns true.
							default: throw new ArgumentOutOfRangeException("order");
						}
					}
				}
				return true;
			}
		}
	}
}
