/*
 * A child source whose filter is a caller-supplied predicate. The predicate is stored before Scan
 * because Scan calls FilterRecord, which would otherwise invoke a null delegate.
 */
using System;
using System.Collections.Generic;

namespace PSClient2
{
    internal sealed class FilterOnlineSource : BaseChildOnlineSource
    {
        public FilterOnlineSource(IEnumerable<TitlerItem> parent, Predicate<TitlerItem> filter) : base(parent)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            f_filter = filter;
            Scan();
        }

        Predicate<TitlerItem> f_filter;

        protected override bool FilterRecord(TitlerItem item)
        {
            return f_filter(item);
        }
    }
}
