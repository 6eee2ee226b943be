/*
 * Keeps one shared, observable feed of live event records for the titler, capped at
 * MAX_RECORDS_FOR_CASH items per cash desk. ProcessObject filters incoming objects and wraps
 * accepted records in TitlerItem. Add appends each one and trims the oldest item of that desk.
 * Every change to the inner collection is raised again with this object as sender. f_cashes holds
 * the per-desk counts and must stay in step with f_data, which is why Clear empties both.
 */
namespace PSClient2
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    using PSClientBase;

    using PSSDB;

    internal sealed class GlobalOnlineSource : INotifyCollectionChanged, System.Collections.Generic.IEnumerable<TitlerItem>, System.Collections.IEnumerable, IObjectProcessor, IFirstLast
    {
        public const int MAX_RECORDS_FOR_CASH = 100;

        /// <summary>
        /// The shared instance is created by the static constructor. The public constructor can
        /// still create separate instances.
        /// </summary>
        public static GlobalOnlineSource Current { get; private set; }

        static GlobalOnlineSource()
        {
            Current = new GlobalOnlineSource();
        }

        public TitlerItem First { get { return f_data.Count > 0 ? f_data[0] : null; } }
        public TitlerItem Last { get { return f_data.Count > 0 ? f_data[f_data.Count - 1] : null; } }

        Dictionary<Guid, int> f_cashes = new Dictionary<Guid, int>();
        ObservableCollection<TitlerItem> f_data = new ObservableCollection<TitlerItem>();

        public GlobalOnlineSource()
        {
            f_data.CollectionChanged += new NotifyCollectionChangedEventHandler(f_data_CollectionChanged);
        }

        #region IObjectProcessor Members

        /// <summary>
        /// Обрабатывает получение PSDBRecord.
        /// </summary>
        /// <param name="obj"></param>
        public void ProcessObject(object obj)
        {
            // Accepts only event records that are not documents and have non-empty text.
            // Transactions whose operation is marked hidden for the titler are dropped.
            if (obj is PSDBRecord && obj is PS3Intrf.IPSDBEvent && !(obj is PSDBDocument) && !string.IsNullOrEmpty(obj.ToString()))
            {
                if (obj is PSDBTransaction && PSClientStatic.ClientContent.GetOper((obj as PSDBTransaction).Oper.TypedKey).IsHiddenTitler)
                    return;

                TitlerItem gcsi = new TitlerItem((PSDBRecord)obj);
                Add(gcsi);
            }
        }

        #endregion

        public void Clear()
        {
            f_data.Clear();
            f_cashes.Clear();
        }

        private void f_data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(e);
        }

        private void Add(TitlerItem gcsi)
        {
            // Violations are skipped entirely when live violations are turned off, so they never
            // count towards a desk's limit.
            if (gcsi.Record is PSDBViolation && !PSClientStatic.DBParamManager.ShowViolationsLive) return;

            f_data.Add(gcsi);

            int c;
            f_cashes.TryGetValue(gcsi.Record.CashID, out c);
            c++;

            // A desk with no entry counts as 0 before the increment. When the 101st item for a
            // desk arrives, that desk's first item in the list, the oldest, is removed and the
            // count returns to 100.
            if (c > MAX_RECORDS_FOR_CASH)
            {
                var gd = f_data.FirstOrDefault(i => i.Record.CashID.Equals(gcsi.Record.CashID));
                if (gd != null)
                {
                    f_data.Remove(gd);
                    c--;
                }
            }

            f_cashes[gcsi.Record.CashID] = c;
        }

        #region IEnumerable<TitlerItem> Members

        public IEnumerator<TitlerItem> GetEnumerator()
        {
            return f_data.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return f_data.GetEnumerator();
        }
        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, args);
        }

        #endregion
    }
}
