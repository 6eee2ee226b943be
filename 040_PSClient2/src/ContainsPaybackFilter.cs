/*
 * Builds the two bounds of a decimal range filter on payback, each through
 * Transactions.ContainsFilter keyed on the transaction's Document: the lower bound keeps Payback
 * >= value, the upper bound keeps Payback <= value.
 */
using System;
using TORDENO.DataModel;
using PSSDB;
using PSClientBase;

namespace PSClient2
{
    internal sealed class ContainsPaybackFilter : DecimalRangeFilter
    {
        private ContainsPaybackFilter()
            : base("DOCUMENT_CONTAINS_PAYBACK", "Содержит сдачу")
        {
        }

        protected override IDataFilter CreateFilter1(object v)
        {
            return PSClientStatic.Database.Transactions.ContainsFilter(i => i.Document, i => i.Payback >= Convert.ToDecimal(v));
        }

        protected override IDataFilter CreateFilter2(object v)
        {
            return PSClientStatic.Database.Transactions.ContainsFilter(i => i.Document, i => i.Payback <= Convert.ToDecimal(v));
        }
    }
}
