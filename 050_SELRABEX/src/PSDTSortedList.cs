using System;
using System.Collections.Generic;

namespace SELRABEX
{
    /// <summary>
    /// Entries kept in time order (several may share one time) and searched for the entry nearest a moment.
    /// A search in an empty list first asks for data of that moment through NeedData.
    /// </summary>
    public class PSDTSortedList<T>
    {
        private readonly List<KeyValuePair<DateTime, T>> f_list = new List<KeyValuePair<DateTime, T>>();

        public event PSDTNeedDataEvent<T> NeedData;

        public int Count
        {
            get { return f_list.Count; }
        }

        /// <summary>
        /// An entry goes after the entries of the same time.
        /// </summary>
        public void Add(DateTime dt, T data)
        {
            f_list.Insert(UpperBound(dt), new KeyValuePair<DateTime, T>(dt, data));
        }

        public void Clear()
        {
            f_list.Clear();
        }

        /// <summary>
        /// The entry nearest dt; delta is dt minus its time. False (and delta MaxValue) when there is none.
        /// </summary>
        public bool Search(DateTime dt, out KeyValuePair<DateTime, T> res, out TimeSpan delta)
        {
            int n = Nearest(dt);
            res = n < 0 ? default(KeyValuePair<DateTime, T>) : f_list[n];
            delta = n < 0 ? TimeSpan.MaxValue : dt - res.Key;
            return n >= 0;
        }

        /// <summary>
        /// Up to before entries ahead of the entry nearest dt and up to after entries from it on; idx is that
        /// entry's index in the result. Null when the list holds nothing.
        /// </summary>
        public IList<KeyValuePair<DateTime, T>> SearchInterval(DateTime dt, int before, int after, out TimeSpan delta, out int idx)
        {
            int n = Nearest(dt);
            if (n < 0)
            {
                delta = TimeSpan.MaxValue;
                idx = -1;
                return null;
            }
            int start = Math.Max(0, n - before);
            int end = Math.Min(f_list.Count, n + Math.Max(after, 1));
            delta = dt - f_list[n].Key;
            idx = n - start;
            return f_list.GetRange(start, end - start);
        }

        private int Nearest(DateTime dt)
        {
            if (f_list.Count == 0 && NeedData != null)
                NeedData(this, new PSDTDataArgs<T>(new DateRange(dt, dt)));
            if (f_list.Count == 0)
                return -1;
            int i = UpperBound(dt);
            if (i == 0)
                return 0;
            if (i == f_list.Count || dt - f_list[i - 1].Key <= f_list[i].Key - dt)
                return i - 1;
            return i;
        }

        /// <summary>
        /// Index of the first entry later than dt.
        /// </summary>
        private int UpperBound(DateTime dt)
        {
            int lo = 0, hi = f_list.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (f_list[mid].Key <= dt)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
        }
    }
}
