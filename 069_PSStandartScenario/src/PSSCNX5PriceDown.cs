/*
 * Flags a price change that sets a basket position's price below every price in its PriceLog, but
 * only when no logged price ever rose above the first one.
 */
using PSSDB;
using PSServerBase;
using System.Linq;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5PriceDown : PSSCNSimpleBasketAnalyzer
    {
        public PSSCNX5PriceDown()
            : base("PSSCNX5PriceDown", 1002, "Несанкционированное уменьшение цены товара", 1, "Автоматические",
                "При продаже товаров своим сообщникам кассир вводит цену товара вручную, " +
                "то есть дорогой товар продается по заведомо низкой цене.")
        {
        }

#region implemented
        protected override bool HasViolation(PSSCNBasketAnalyzerCtx context, PSDBTransaction transaction)
        {
            if (transaction.OperType != OperType.ИзменениеЦеныТовараВДокументе)
                return false;
            var pos = context.Basket[transaction.GetPosition(this)];
            if (pos == null)
                return false;
            // Example: with PriceLog 100, 90, a new price of 80 is flagged. With PriceLog 100, 120
            // it is not, because 120 exceeds the first entry.
            return transaction.Price < pos.PriceLog.Min() && !pos.PriceLog.Skip(1).Any(i => i > pos.PriceLog.First());
        }

#endregion
        
    }
}
