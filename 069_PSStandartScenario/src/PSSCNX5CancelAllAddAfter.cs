using PSSDB;
using LORSAVIO;
using PSServerBase;
using System;
using System.Collections.Generic;
using PSBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5CancelAllAddAfter : PSSCNSimpleBasketAnalyzer
    {
        // The latest addition of each cash: one scenario serves the transactions of every cash.
        Dictionary<int, PSDBTransaction> f_last_add = new Dictionary<int, PSDBTransaction>();

        [PSControlGenerate(PSControlType.IntegerBox, "Минимальное число удаляемых товаров")
        , PSBinaryConfigField]
        public int MinChain { get; set; }

        [PSControlGenerate(PSControlType.TimeSpan, "Таймаут до начала отмены")
        , PSBinaryConfigField]
        public TimeSpan Timeout { get; set; }

        public PSSCNX5CancelAllAddAfter()
            : base("PSSCNX5CancelAllAddAfter", 1001, "Отмена всех товаров в чеке с последующим добавлением позиций в этот же чек", 1, "Автоматические",
                "Мошенничество строится на том, что покупатель забывает забрать чек, " +
                "или кассир умышленно тянет время, и покупатель уходит, не дождавшись чека. \r\n" +
                "После этого кассир отменяет все товарные позиций в чеке первого покупателя, " +
                "а затем закрывает чек на небольшую сумму или добавляет в этот чек товары следующего покупателя.\r\n" +
                "Таким образом, кассир присваивает деньги первого покупателя, как неучтенные излишки денежных средств.")
        {
            // By default three additions must precede the emptied basket, and there is no delay
            // requirement.
            MinChain = 3;
            Timeout = TimeSpan.Zero;
        }
#region implemented
        protected override bool HasViolation(PSSCNBasketAnalyzerCtx context, PSDBTransaction transaction)
        {
            // A sale fires only after at least MinChain additions and while the basket is empty,
            // when Timeout is zero or at least Timeout has passed since the previous addition.
            // With MinChain 3, three items added and all cancelled, the next sale is flagged.
            PSDBTransaction last_add;
            f_last_add.TryGetValue(transaction.CashNo, out last_add);
            bool violation = transaction.OperType == OperType.ДобавлениеТовараВДокумент && context.AddCount >= MinChain && context.Basket.Count == 0 &&
               (last_add == null || Timeout == TimeSpan.Zero || transaction.Date - last_add.Date >= Timeout);
            // Open, Close and DisableBasket end the chain. A sale or return becomes the latest
            // addition, after the check above.
            if (transaction.OperType == OperType.КонецДокумента ||
                transaction.OperType == OperType.НачалоДокумента ||
                transaction.OperType == OperType.АннулированиеДокумента)
                f_last_add.Remove(transaction.CashNo);
            else if (transaction.OperType == OperType.ДобавлениеТовараВДокумент || transaction.OperType == OperType.Возврат)
                f_last_add[transaction.CashNo] = transaction;
            return violation;

        }

#endregion
    }
}
