/*
 * Flags a non-return receipt that closes with a total above zero but not above MinSum. A context
 * lives per document. StartDocument clears the running total, subtotal operations update it, and
 * the end-of-document operation makes the decision.
 */
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;

namespace PSStandartScenario
{
    /// <summary>
    /// Класс сценария закрытия документа с минимальной суммой
    /// </summary>
    [PSDBAutoCreateAttribute( true )]
    public sealed class PSSCNX5OpenDrawer : PSSCNDocDistributor
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public PSSCNX5OpenDrawer()
            : base( "PSSCNX5OpenDrawer", 1017, "Минимальный чек", 1, "Автоматические", "Закрытие документа с минимальной суммой." )
        {
            // The default threshold is 100; the test is inclusive, so a receipt of exactly 100 is
            // flagged.
            MinSum = 100;
        }

        /// <summary>
        /// Контекст транзакции
        /// </summary>
        private sealed class Context : PSSCNDocContext
        {
            /// <summary>
            /// Last positive total seen in this document; zero until a subtotal or the end supplies
            /// one.
            /// </summary>
            private decimal total;

            public PSSCNX5OpenDrawer Owner { get { return (PSSCNX5OpenDrawer)base.Owner; } }

            public Context( PSSCNX5OpenDrawer owner, PSDBTransaction transaction )
                : base( owner, transaction )
            {
            }

            public override PSDBViolation ProcessTransaction( PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender )
            {
                if( transaction.OperType == OperType.ЗакрытиеСмены )
                {
                    return null;
                }
                if( transaction.OperType == OperType.Итог )
                {
                    // Only positive values are taken, so a zero or negative subtotal keeps the
                    // earlier figure.
                    if( transaction.Total.HasValue )
                    {
                        if( transaction.Total.Value > 0m )
                            total = transaction.Total.Value;
                    }

                    // This is checked after Total, so a positive TotalDoc wins when both are
                    // present.
                    if( transaction.TotalDoc.HasValue )
                    {
                        if( transaction.TotalDoc.Value > 0m )
                            total = transaction.TotalDoc.Value;
                    }
                }

                else if( transaction.OperType == OperType.КонецДокумента && transaction.DocumentType != PSDBDocumentType.Return )
                {
                    // Falls back to the end transaction's TotalDoc only when no subtotal gave a
                    // positive value, and that value is taken even if it is zero or negative.
                    if( total == 0 )
                    {
                        if( transaction.TotalDoc.HasValue )
                            total = transaction.TotalDoc.Value;
                    }

                    // Example with MinSum 100: 85 and 100 are flagged, while 0 and 100.01 are not.
                    // Zero is excluded, so receipts with no known total are skipped.
                    if( total > 0m && total <= Owner.MinSum )
                    {
                        return CreateViolation( vtype, transaction );
                    }
                    return null;
                }

                return null;
            }

            public override void StartDocument( PSDBTransaction transaction )
            {
                // Resetting here keeps one receipt's total from leaking into the next.
                total = 0m;
            }

            public override void FinishDocument( PSDBTransaction transaction )
            {
            }

        }

        /// <summary>
        /// Минимальная сумма чека
        /// </summary>
        [PSControlGenerate( PSControlType.DecimalBox, "Сумма контроля" )]
        [PSBinaryConfigField]
        public decimal MinSum
        {
            get;
            set;
        }

        /// <см cref="PSBase.IPSPlugin.CreateContext"/>
        protected override PSSCNDocContext CreateContext( PSDBTransaction transaction )
        {
            return new Context( this, transaction );
        }
    }
}
