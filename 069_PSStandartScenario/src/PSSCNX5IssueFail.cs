/*
 * Flags a document where late activity is followed by a payment. The activity must come more than
 * MinTimeout after the last item addition, return or price change, and must be a discount of at
 * least MinDiscount, a payment cancellation or an item deletion. Context keeps the last addition
 * in f_last_add and the late activity in f_last_activity. StartDocument and FinishDocument reset
 * both, so the whole pattern must occur inside one document. The violation points at the last
 * addition, not at the payment.
 */
using PSSDB;
using PSServerBase;
using LORSAVIO;
using System;
using PSBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5IssueFail : PSSCNDocDistributor
    {
        [PSControlGenerate(PSControlType.TimeSpan, "Минимальный таймаут")
        , PSBinaryConfigField]
        public TimeSpan MinTimeout { get; set; }

        [PSControlGenerate(PSControlType.DecimalBox, "Минимальный размер скидки")
        , PSBinaryConfigField]
        public decimal MinDiscount { get; set; }

        public PSSCNX5IssueFail()
            : base("PSSCNX5IssueFail", 1011, "Невыдача чека покупателю", 1, "Автоматические",
                "После расчета с покупателем кассир затягивает закрытие чека и выдачу чека покупателю." +
                " Когда покупатель уходит, кассир может, например, начислить скидки на товар в чеке и отменять товарные позиции. " +
                "В результате таких операций после закрытия чека образуются неучтенные денежные излишки.")
        {
            // Defaults: the quiet period is 20 seconds after the last addition, and only discounts
            // of at least 1 count.
            MinTimeout = TimeSpan.FromSeconds(20);
            MinDiscount = 1.0M;
        }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }


        sealed class Context : PSSCNDocContext
        {
            PSDBTransaction f_last_add;

            PSDBTransaction f_last_activity;

            new public PSSCNX5IssueFail Owner { get { return (PSSCNX5IssueFail)base.Owner; } }
            public Context(PSSCNX5IssueFail owner, PSDBTransaction transaction) : base(owner, transaction) { }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                if (transaction.OperType == OperType.ДобавлениеТовараВДокумент || transaction.OperType == OperType.Возврат || 
                    transaction.OperType == OperType.ИзменениеЦеныТовараВДокументе)
                {
                      // Any new addition restarts the quiet period and drops earlier late
                      // activity, so the activity must follow the final addition.
                      f_last_add = transaction;
                      f_last_activity = null;
                      return null;
                }
                if (f_last_add != null && transaction.Date - f_last_add.Date > Owner.MinTimeout)
                {
                    // Because && binds tighter than ||, MinDiscount applies only to the two
                    // discount operations, and payment cancellation or item deletion counts at any
                    // size. Example: with the last addition at t and MinDiscount 1, a discount of
                    // 0.5 at t+30 s is ignored, while a deletion at t+30 s is stored.
                    if ((transaction.OperType == OperType.НазначениеСкидкиНаДокумент || transaction.OperType == OperType.НазначениеСкидкиНаТовар)
                        && transaction.Discount >= Owner.MinDiscount || transaction.OperType == OperType.ОтменаОплаты
                        || transaction.OperType == OperType.УдалениеТовараИзДокумента
                        || transaction.OperType == OperType.УдалениеТовараИзДокумента)
                    {
                        f_last_activity = transaction;
                        return null;
                    }
                }
                // A payment completes the pattern only once late activity has been stored; a
                // payment without it changes nothing.
                if (f_last_activity != null && transaction.OperType == OperType.ОплатаВыплата)
                {
                    PSDBViolation retval = CreateViolation(vtype, f_last_add);
                    f_last_add = null;
                    f_last_activity = null;
                    return retval;
                }
                return null;
            }

            public override void StartDocument(PSDBTransaction transaction)
            {
                f_last_add = null;
                f_last_activity = null;
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {
                f_last_add = null;
                f_last_activity = null;
            }


        }
    }
}
