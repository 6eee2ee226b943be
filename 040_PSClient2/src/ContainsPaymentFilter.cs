/*
 * Builds the two bounds of a decimal range filter on payment, each through
 * Transactions.ContainsFilter keyed on the transaction's Document: the lower bound keeps Payment
 * >= value, the upper bound keeps Payment <= value.
 */
using System;
using TORDENO.DataModel;
using PSSDB;
using PSClientBase;

namespace PSClient2
{
    internal sealed class ContainsPaymentFilter : DecimalRangeFilter
    {
        private ContainsPaymentFilter()
            : base("DOCUMENT_CONTAINS_PAYMENT", "Содержит платеж")
        {
        }

        protected override IDataFilter CreateFilter1(object v)
        {
            return PSClientStatic.Database.Transactions.ContainsFilter(i => i.Document, i => i.Payment >= Convert.ToDecimal(v));
        }

        protected override IDataFilter CreateFilter2(object v)
        {
            return PSClientStatic.Database.Transactions.ContainsFilter(i => i.Document, i => i.Payment <= Convert.ToDecimal(v));
        }
    }
}
