/*
 * Detects a receipt whose last scanned good repeats one of the first few goods scanned in it. The
 * Context returned by CreateContext collects every good-adding transaction in order and checks the
 * list only when the document ends. StartDocument and FinishDocument do nothing, so the list lives
 * as long as the context.
 */
namespace PSStandartScenario
{
    using PSBase;
    using PSSDB;
    using PSServerBase;
    using LORSAVIO;
    using System.Collections.Generic;

    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5DoubleSale : PSSCNDocDistributor
    {
        public PSSCNX5DoubleSale() : base("PSSCNX5DoubleSale", 0x407, "Двойная продажа одного и того же товара", 1, "Автоматические", "Кассир умышленно сканирует один и тот же товар дважды. Первый раз товар пробивается и откладывается в сторону, а при закрытии чека продавец повторно пробивает отложенный товар. Происходит обсчёт покупателя.")
        {
            // By default the repeat must match the first or the second position.
            CountPositionsForCompare = 2;
        }

        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Количество первых позиций для сравнения, шт",null)]
        public int CountPositionsForCompare { get; set; }
        
        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }

        private sealed class Context : PSSCNDocContext
        {

            public new PSSCNX5DoubleSale Owner
            {
                get
                {
                    return (PSSCNX5DoubleSale)base.Owner;
                }
            }

            /// <summary>
            /// Goods added to the current document, in scan order; the violation is created on one
            /// of these entries.
            /// </summary>
            private List<PSDBTransaction> f_transactions = new List<PSDBTransaction>();

            public Context(PSSCNX5DoubleSale owner, PSDBTransaction transaction) : base(owner, transaction)
            {
            }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                if (transaction.OperType == OperType.ДобавлениеТовараВДокумент)
                {
                    f_transactions.Add(transaction);
                }
                else if (transaction.OperType == OperType.КонецДокумента)
                {
                    // A receipt with fewer than two goods cannot contain a repeat.
                    if (f_transactions.Count == 0)
                    {
                        return null;
                    }

                    if (f_transactions.Count == 1)
                    {
                        return null;
                    }

                    PSDBTransaction last_transaction = f_transactions[f_transactions.Count - 1];
                    // FindIndex returns the first position that holds the same good code; when the
                    // good was not scanned earlier, that position is the last entry itself.
                    int index_min = f_transactions.FindIndex(c => c.Good.TypedRecord.Code == last_transaction.Good.TypedRecord.Code);

                    if (index_min == f_transactions.Count - 1)
                    {
                        return null;
                    }

                    // Example with CountPositionsForCompare 2: A,B,C,A gives index 0 and A,B,C,B
                    // gives index 1, and both are flagged on the earlier scan; A,B,C,D,C gives
                    // index 2 and is not flagged.
                    if (index_min < Owner.CountPositionsForCompare)
                    {
                        PSDBViolation violation = CreateViolation(vtype, f_transactions[index_min]);
                        f_transactions = null;
                        return violation;
                    }
                }

                return null;
            }

            public override void StartDocument(PSDBTransaction transaction)
            {
                //do nothing
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {
                //do nothing
            }

        }
    }
}
