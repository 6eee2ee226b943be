/*
 * Flags the deletion of a good that was just added or returned in a quantity of at least
 * MinQuantity, matched by Good.TypedKey. The reported transaction is the addition. Context keeps
 * only the latest addition or return in f_last_add, and only when its quantity is large. Other
 * operations in between leave it in place, and document start and finish clear it. When PieceOnly
 * is set, only Piece or Paybale goods count.
 */
using PSSDB;
using LORSAVIO;
using PSServerBase;
using System;
using PSBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5QuantityChangeMistake : PSSCNDocDistributor
    {
        [PSControlGenerate(PSControlType.CheckBox, "Применять только для штучного товара")
        , PSBinaryConfigField]
        public bool PieceOnly { get; set; }

        [PSControlGenerate(PSControlType.DecimalBox, "Минимальное количество")
        , PSBinaryConfigField]
        public decimal MinQuantity { get; set; }

        public PSSCNX5QuantityChangeMistake()
            : base("PSSCNX5QuantityChangeMistake", 1009, "Отмена большого количества товара", 1, "Автоматические",
                "При вводе количества товара кассир допускает ошибку – например, вместо 3-х штук вводит 33 штуки. " +
                "Заметив ошибку, кассир данную операцию отменяет, но при этом забывает ввести правильное количество, и переходит к обработке следующего товара. " +
                "В результате этот товар отпускается бесплатно.")
        {
            // Defaults: a quantity of 10 or more counts for any good type, so adding 33 and then
            // deleting it is flagged, while adding 3 is not.
            MinQuantity = 10;
            PieceOnly = false;
        }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }


        sealed class Context : PSSCNDocContext
        {
            PSDBTransaction f_last_add;

            new public PSSCNX5QuantityChangeMistake Owner { get { return (PSSCNX5QuantityChangeMistake)base.Owner; } }
            public Context(PSSCNX5QuantityChangeMistake owner, PSDBTransaction transaction) : base(owner, transaction) { }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                if (transaction.OperType == OperType.ДобавлениеТовараВДокумент || transaction.OperType == OperType.Возврат)
                {
                    // A small addition clears the stored one, so only the most recent addition can
                    // match. Adding 33 of A, then 2 of B, then deleting A gives no violation.
                    if (transaction.Quantity >= Owner.MinQuantity)
                        f_last_add = transaction;
                    else
                        f_last_add = null;
                    return null;
                }
                if (f_last_add != null)
                {
                    // A deletion may come several operations after the addition, as long as no
                    // other addition or return intervenes.
                    if (transaction.OperType == OperType.УдалениеТовараИзДокумента || transaction.OperType == OperType.УдалениеТовараИзДокумента)
                    {
                        if (transaction.Good.TypedKey == f_last_add.Good.TypedKey)
                        {
                            // The type test uses the deleting transaction's GoodType, not that of
                            // the stored addition.
                            if (!Owner.PieceOnly || transaction.GoodType == PSDBGoodType.Piece || transaction.GoodType == PSDBGoodType.Paybale)
                            {
                                PSDBViolation retval = CreateViolation(vtype, f_last_add);
                                // Clearing the stored addition means each large addition is
                                // reported at most once.
                                f_last_add = null;
                                return retval;
                            }
                        }
                    }
                }
                return null;
            }

            public override void StartDocument(PSDBTransaction transaction)
            {
                f_last_add = null;
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {
                f_last_add = null;
            }
        }
    }
}
