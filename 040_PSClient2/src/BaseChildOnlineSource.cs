/*
 * Keeps a filtered, size-capped view of a parent item sequence and republishes its changes as its
 * own collection events, so views can be chained. The parent must raise collection events and
 * implement IFirstLast. The constructor subscribes to the parent, and Close or Dispose
 * unsubscribes. A derived class supplies FilterRecord and must call Scan once its own state is
 * ready, because the base constructor builds no data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace PSClient2
{
    internal abstract class BaseChildOnlineSource : INotifyCollectionChanged, IEnumerable<TitlerItem>, IFirstLast, IDisposable
    {
        public IEnumerable<TitlerItem> Parent { get; private set; }

        ObservableCollection<TitlerItem> f_data;

        public TitlerItem First { get { return (f_data != null && f_data.Count > 0) ? f_data[0] : null; } }

        public TitlerItem Last { get { return (f_data != null && f_data.Count > 0) ? f_data[f_data.Count - 1] : null; } }

        /// <summary>
        /// Valid only after the first Scan, because Scan is what creates f_data.
        /// </summary>
        public int Count { get { return f_data.Count; } }

        protected BaseChildOnlineSource(IEnumerable<TitlerItem> parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            else if (!(parent is INotifyCollectionChanged) || !(parent is IFirstLast))
            {
                throw new ArgumentOutOfRangeException("parent");
            }
            Parent = parent;
            ((INotifyCollectionChanged)Parent).CollectionChanged += BaseChildOnlineSource_CollectionChanged;
        }

        /// <summary>
        /// Climbs to the highest ancestor that is itself a child source and rescans there. The
        /// Reset that rescan raises reaches each descendant through its handler, which rescans in
        /// turn.
        /// </summary>
        public void Invalidate()
        {
            if (Parent is BaseChildOnlineSource)
            {
                ((BaseChildOnlineSource)Parent).Invalidate();
            }
            else
            {
                Scan();
            }
        }

        public void Close()
        {
            if (Parent != null)
            {
                ((INotifyCollectionChanged)Parent).CollectionChanged -= BaseChildOnlineSource_CollectionChanged;
                Parent = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// A single added item that passes the filter is appended, and a single removal is ignored
        /// here. Any other change (reset, bulk add, replace, move) triggers a full rescan.
        /// </summary>
        private void BaseChildOnlineSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1 || e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count == 1)
            {
                var t = (e.Action == NotifyCollectionChangedAction.Add) ? (TitlerItem)e.NewItems[0] : (TitlerItem)e.OldItems[0];
                if (FilterRecord(t) && e.Action == NotifyCollectionChangedAction.Add)
                {
                    f_data.Add(t);
                    // Caps the view at 100 items: adding the 101st drops index 0, so listeners see
                    // an Add followed by a Remove.
                    if (f_data.Count > 100)
                    {
                        f_data.RemoveAt(0);
                    }
                }
            }
            else
            {
                Scan();
            }
        }

        protected void Scan()
        {
            // Rebuilds from the whole parent, then subscribes to the new collection and raises
            // Reset so listeners reload instead of tracking individual changes.
            f_data = new ObservableCollection<TitlerItem>(Parent.Where(i => FilterRecord(i)));
            f_data.CollectionChanged += f_data_CollectionChanged;
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected abstract bool FilterRecord(TitlerItem item);

        private void f_data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, args);
            }
        }

        public IEnumerator<TitlerItem> GetEnumerator()
        {
            return f_data.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return f_data.GetEnumerator();
        }
    }
}
