using System;
using System.Collections;
using System.Collections.Generic;

namespace PSServerBase
{
	/// <summary>
	/// Array indexed from 0 that grows on demand: reading past the end gives null, writing past
	/// the end extends it. Count and the enumeration take the non-null slots only.
	/// </summary>
	public sealed class PSAutoArray<T> : IEnumerable<T> where T : class
	{
		private readonly List<T> f_items = new List<T>();

		public T this[int index]
		{
			get
			{
				if (index < 0)
					throw new ArgumentOutOfRangeException("index");
				return index < f_items.Count ? f_items[index] : null;
			}
			set
			{
				if (index < 0)
					throw new ArgumentOutOfRangeException("index");
				while (f_items.Count <= index)
					f_items.Add(null);
				f_items[index] = value;
			}
		}

		/// <summary>
		/// Number of non-null slots.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;
				foreach (T item in f_items)
					if (item != null)
						count++;
				return count;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (T item in f_items)
				if (item != null)
					yield return item;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
