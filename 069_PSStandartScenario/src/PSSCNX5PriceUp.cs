/*
 * Flags a price change on a basket position whose new price is higher than every price in its
 * PriceLog. Other operations are ignored.
 */
using PSSDB;
using PSServerBase;
using System.Linq;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5PriceUp : PSSCNSimpleBasketAnalyzer
    {
        public PSSCNX5PriceUp()
            : base("PSSCNX5PriceUp", 1003, "Несанкционированное увеличение цены товара", 1, "Автоматические",
                   "Вместо корректной цены товара, считываемой сканером штрих кодов, кассир вводит завышенную цену товара вручную и умышленно затягивает печать чека. " +
                   "Покупатель может уйти, не дождавшись чека, а кассир, исправив стоимость товара, " +
                   "кладет к себе в карман, а денежную разницу, как неучтенные излишки денежных средств.")
        {
        }

#region implemented
        protected override bool HasViolation(PSSCNBasketAnalyzerCtx context, PSDBTransaction transaction)
        {
            if (transaction.OperType != OperType.ИзменениеЦеныТовараВДокументе)
                return false;
            // The basket entry found through GetPosition may be null, and then the check ends with
            // no violation.
            var pos = context.Basket[transaction.GetPosition(this)];
            if (pos == null)
                return false;

            // Example: with PriceLog 50, 60, a new price of 70 is flagged, while 60 is not, since
            // the comparison is strict.
            return (transaction.Price > pos.PriceLog.Max());
        }
#endregion
   }
}
