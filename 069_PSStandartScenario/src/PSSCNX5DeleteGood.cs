/*
 * Reports removals of goods from a document in one of two modes chosen by ControlPosition. Off:
 * every operation of type 7 or 27 whose absolute Total exceeds MinPrice is reported at once. On:
 * the Context tracks the last add and the last such removal and, at КонецДокумента, reports the
 * removal if it hit the last added position more than MinTimeout after the add. StartDocument and
 * FinishDocument reset nothing; each new Context starts with both fields null.
 */
using System;
using PSSDB;
using PSServerBase;
using PSBase;
using LORSAVIO;

namespace PSStandartScenario
{
    [PSDBAutoCreate(true)]
    public sealed class PSSCNX5DeleteGood : PSSCNDocDistributor
    {
        public PSSCNX5DeleteGood()
            : base("PSSCNX5DeleteGood", 1024, "Удаление товара из чека", 1, "Автоматические", "Удаление товара из чека")
        {
            // Compared with the absolute Total, so a negative total counts by its size.
            MinPrice = 1000;
            MinTimeout = TimeSpan.FromSeconds(10);
            ControlPosition = false;
        }

        [PSBinaryConfigField(), PSControlGenerate(PSControlType.IntegerBox, "Минимальная сумма")]
        public int MinPrice
        { get; set; }

        [PSBinaryConfigField(), PSControlGenerate(PSControlType.CheckBox, "Контроль сторно последней позиции")]
        public bool ControlPosition
        { get; set; }


        [PSBinaryConfigField(), PSControlGenerate(PSControlType.TimeSpan, "Минимальный таймаут")]
        public TimeSpan MinTimeout
        { get; set; }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }

        sealed class Context : PSSCNDocContext
        {
            public new PSSCNX5DeleteGood Owner
            { get { return (PSSCNX5DeleteGood)base.Owner; } }

            /// <summary>
            /// Last add operation; its Position and Date are the reference for the end-of-document
            /// check.
            /// </summary>
            PSDBTransaction f_last_add = null;
            /// <summary>
            /// Last removal seen since the last add; an add resets it to null.
            /// </summary>
            PSDBTransaction f_last_storno = null;

            public Context(PSSCNX5DeleteGood owner, PSDBTransaction transaction)
                : base(owner, transaction)
            {
            }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                if (!Owner.ControlPosition)
                {
                    // Strictly greater: with MinPrice 1000, a total of -1500 reports and a total
                    // of 1000 does not.
                    if ((transaction.OperType == (OperType)7
                    || transaction.OperType == (OperType)27)
                    &&  Math.Abs(transaction.Total.Value) > Owner.MinPrice)
                    {
                        return CreateViolation(vtype, transaction);
                    }
                }
                else
                {
                    if (transaction.OperType == OperType.ДобавлениеТовараВДокумент)
                    {
                        f_last_add = transaction;
                        // A new add supersedes any earlier removal, so only a removal after the
                        // latest add is checked.
                        f_last_storno = null;
                        return null;
                    }
                    else
                        if (transaction.OperType == (OperType)7
                            || transaction.OperType == (OperType)27)
                        {
                            f_last_storno = transaction;
                            return null;
                        }
                        else
                            if (transaction.OperType == OperType.КонецДокумента
                                && f_last_storno != null
                                && f_last_storno.Position == f_last_add.Position
                                && (f_last_storno.Date - f_last_add.Date) > Owner.MinTimeout)
                            {
                                // Example: add at position 3 at 10:00:00, removal of position 3 at
                                // 10:00:15, MinTimeout 10 s; at document end 15 s > 10 s, so the
                                // removal is reported.
                                return CreateViolation(vtype, f_last_storno);
                            }
                }
                return null;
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
