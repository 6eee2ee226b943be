/*
 * Flags a finished receipt whose average price per position is at or below a configured sum. Each
 * document gets a Context from CreateContext, and StartDocument zeroes its running total and
 * position count. ProcessTransaction passes each transaction through UpdatePosition to keep the
 * count, takes the receipt total from the Итог operation, and at КонецДокумента decides whether to
 * return a violation. FinishDocument does nothing.
 */
namespace PSStandartScenario
{
    using PSBase;
    using PSSDB;
    using PSServerBase;
    using LORSAVIO;

    [PSDBAutoCreate(true)]
    public sealed class PSSCNX5AverageCost : PSSCNDocDistributor
    {

        public PSSCNX5AverageCost() : base(nameof(PSSCNX5AverageCost), 1034, "Средняя стоимость позиции в чеке", 1, "Автоматические", "Средняя стоимость позиции в чеке меньше заданного значения")
        {
            // With these defaults, a receipt of two or more positions that averages 80 or less is
            // flagged.
            MinSum = 80;
            MinPositionCnt = 2;
        }

        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Минимальное кол-во позиций", null)]
        public int MinPositionCnt { get; set; }

        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.DecimalBox, "Средняя стоимость позиции", null)]
        public decimal MinSum { get; set; }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }

        private sealed class Context : PSSCNDocContext
        {
            decimal total = decimal.Zero;
            int posCnt = 0;
            public new PSSCNX5AverageCost Owner
            {
                get
                {
                    return (PSSCNX5AverageCost)base.Owner;
                }
            }

            public Context(PSSCNX5AverageCost owner, PSDBTransaction transaction) : base(owner, transaction)
            {
            }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                if (transaction.OperType == OperType.ПредварительныйИтог)
                {
                    return null;
                }

                UpdatePosition(transaction);

                if (transaction.OperType == OperType.Итог)
                {
                    // Total is used when it is positive, and a positive TotalDoc then overrides
                    // it; zero or negative values leave the earlier total unchanged.
                    if (transaction.Total.HasValue)
                    {
                        if (transaction.Total > decimal.Zero)
                        {
                            total = transaction.Total.Value;
                        }
                    }

                    if (transaction.TotalDoc.HasValue)
                    {
                        if (transaction.TotalDoc > decimal.Zero)
                        {
                            total = transaction.TotalDoc.Value;
                        }
                    }
                }
                else if (transaction.OperType == OperType.КонецДокумента && transaction.DocumentType != PSDBDocumentType.PliStorno)
                {
                    // PliStorno documents skip this check. If no usable Итог arrived, the
                    // document's TotalDoc is the fallback; if that is zero or negative, the next
                    // check fails and no violation is raised.
                    if (total == decimal.Zero)
                    {
                        if (transaction.TotalDoc.HasValue)
                        {
                            total = transaction.TotalDoc.Value;
                        }
                    }

                    if (total > decimal.Zero && posCnt > 0)
                    {
                        // Example: a total of 150 over 2 positions averages 75, which is at or
                        // below MinSum 80, so it is flagged; 300 over 3 averages 100 and passes. A
                        // receipt with fewer than MinPositionCnt positions is never flagged.
                        if (posCnt >= Owner.MinPositionCnt && total / posCnt <= Owner.MinSum)
                        {
                            return CreateViolation(vtype, transaction);
                        }
                    }
                    return null;
                }
                return null;
            }
            /// <summary>
            /// Keeps posCnt as lines added minus lines returned or removed. A weighed good counts
            /// as one line whatever its weight; any other good subtracts its quantity truncated to
            /// an integer, so 2.9 removes 2.
            /// </summary>
            void UpdatePosition(PSDBTransaction transaction)
            {
                if (transaction.OperType == OperType.ДобавлениеТовараВДокумент)
                {
                    posCnt++;
                    return;
                }

                if (transaction.OperType == OperType.Возврат)
                {
                    if (transaction.GoodType == PSDBGoodType.Gravimetric)
                    {
                        posCnt--;
                        return;
                    }

                    posCnt -= (int)transaction.Quantity.Value;
                    return;
                }

                if (transaction.OperType == OperType.УдалениеТовараИзДокумента)
                {
                    if (transaction.GoodType == PSDBGoodType.Gravimetric)
                    {
                        posCnt--;
                        return;
                    }

                    // For a storno of a non-barcode good, the count moves down by Quantity.
                    // Example: quantity 3 removes 3.
                    posCnt -= (int)transaction.Quantity.Value;
                    return;
                }
            }

            public override void StartDocument(PSDBTransaction transaction)
            {
                // Counting starts from zero at each document start.
                this.total = decimal.Zero;
                posCnt = 0;
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {

            }
        }
    }
}
