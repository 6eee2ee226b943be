/*
 * Pipeline filter for transactions that carry a cashier reference. It gets the cash number from
 * PSCashCashierMap, attaches the matching cash record from the cache built at FilterStart, and
 * forwards the transaction keyed by that cash number.
 */
using TORDENO.DataModel;
using PSSDB;
using PSServerBase;
using PSServerIntrf;

namespace PSTestTransformers
{
    public sealed class PSCashierDistributor : PSTransformFilter
    {
        private PSDBCashCache f_cash_cache;

        public PSCashierDistributor() :
            base("PSCashierDistributor")
        {
        }

        protected override bool ProcessData(PSData input)
        {
            if (!(input.Data is PSDBTransaction))
            {
                // Packets that are not transactions are logged and not forwarded.
                LogError("Входной пакет не является операцией.");
                return true;
            }
            PSDBTransaction tr = (PSDBTransaction)input.Data;
            // Transactions with no cashier keep their existing CashNo, which still keys the
            // outgoing source ident.
            if (tr.Cashier.HasReference)
            {
                tr.CashNo = PSCashCashierMap.GetCashNo(tr.Cashier.TypedKey);
                tr.Cash.SetRecord(f_cash_cache.GetByCode(tr.CashNo));
            }
            SendData(new PSData(tr, new PSSourceIDIdent(tr.CashNo, this, input.ChannelIdent), input.SaveData));
            return true;
        }

        protected override void FilterStart()
        {
            f_cash_cache = new PSDBCashCache(PSBase.PSStatic.GetDatabase(true).Cashes);
        }

        protected override void FilterAskStop()
        {
        }

        protected override void FilterStop()
        {
            // The cache exists only between FilterStart and FilterStop, so ProcessData relies on
            // running inside that window.
            f_cash_cache = null;
        }
    }
}
