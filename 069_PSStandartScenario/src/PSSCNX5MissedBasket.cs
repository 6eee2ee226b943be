/*
 * Flags a sale whose basket holds exactly one position with a total of at most MaxTotal when a
 * subtotal or payment is reached. Context checks Basket first and then passes the transaction to
 * the base ProcessTransaction. It reports at most once per context, guarded by f_generated.
 */
using PSSDB;
using PSServerBase;
using LORSAVIO;
using System;
using System.Linq;
using PSBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5MissedBasket : PSSCNBasketAnalyzer
    {
        [PSControlGenerate(PSControlType.DecimalBox, "Максимальная стоимость контрольного товара")
        , PSBinaryConfigField]
        public decimal MaxTotal { get; set; }

        public PSSCNX5MissedBasket()
            : base("PSSCNX5MissedBasket", 1004, "Умышленный пропуск товара", 1, "Автоматические",
                  "Действуя в сговоре со своим сообщником, кассир отпускает ему все товары, фактически, бесплатно, " +
                  "то есть не сканирую их. \r\n" +
                  "В чек же включается всего один какой-нибудь очень дешевый товар, например, пакет-майка.")
        {
            // With the default of 2, a basket with one position totalling 1.50 is flagged, and one
            // totalling 2.50 is not.
            MaxTotal = 2m;
        }


        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }


        sealed class Context : PSSCNBasketAnalyzerCtx
        {
            new public PSSCNX5MissedBasket Owner { get { return (PSSCNX5MissedBasket)base.Owner; } }
            public Context(PSSCNX5MissedBasket owner, PSDBTransaction transaction) : base(owner, transaction) { }

            /// <summary>
            /// This is set on the first violation and never reset in this class, so later subtotals
            /// and payments in the same context report nothing.
            /// </summary>
            bool f_generated;

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                PSDBViolation retval = null;
                if (!f_generated)
                    if (transaction.OperType == OperType.ПредварительныйИтог || transaction.OperType == OperType.ОплатаВыплата)
                        if (Basket.Count == 1 && Basket.First().Total <= Owner.MaxTotal && transaction.DocumentType == PSDBDocumentType.Sale)
                        {
                            retval = CreateViolation(vtype, transaction);
                            f_generated = true;
                        }
                // The base call runs after the check, so the basket tested is the one as it stood
                // before this transaction. The base result is discarded.
                base.ProcessTransaction(vtype, transaction, sender);
                return retval;
            }

            public override void StartDocument(PSDBTransaction transaction)
            {
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {
            }
        }
    }
}
