/*
 * Reports a calculator-mode operation in a document when the next counted transaction comes at
 * least MinTimeout later, unless an add-goods operation arrives first. Each document gets its own
 * Context, whose ProcessTransaction keeps one pending calculator transaction; StartDocument and
 * FinishDocument clear it.
 */
using System;
using PSSDB;
using PSServerBase;
using PSBase;
using LORSAVIO;


namespace PSStandartScenario
{
    [PSDBAutoCreate(true)]
    public sealed class PSSCNX5Calculator : PSSCNDocDistributor
    {
        public PSSCNX5Calculator()
            : base("PSSCNX5Calculator", 1022, "Режим \"Калькулятор\"", 1, "Автоматические", "Кассир при открытом чеке переходит в режим \"Калькулятор\" и в течении установленного времени не приходят кассовые операции Добавление товара")
        {
            // At zero the check passes for any transaction not dated before the calculator event,
            // even an add.
            MinTimeout = TimeSpan.FromSeconds(0);
        }

        [PSBinaryConfigField() ,
            PSControlGenerate(PSControlType.TimeSpan, "Минимальный таймаут")]
        public TimeSpan MinTimeout
        { get; set; }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }

        sealed class Context : PSSCNDocContext
        {
            public new PSSCNX5Calculator Owner
            { get { return (PSSCNX5Calculator)base.Owner; } }
            /// <summary>
            /// Pending calculator transaction; the violation is raised against it, not against the
            /// later transaction.
            /// </summary>
            PSDBTransaction f_last_event = null;


            public Context(PSSCNX5Calculator owner, PSDBTransaction transaction)
                : base(owner, transaction)
            {
            }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                // These three types neither start, cancel nor time out a pending event.
                if (transaction.OperType == OperType.PSO_MASK_SPECIAL ||
                    transaction.OperType == (OperType)30012 ||
                    transaction.OperType == (OperType)6037)
                {
                    return null;
                }

                if (transaction.OperType == OperType.Калькулятор)
                {
                    // A newer calculator operation replaces the pending one, so the timeout counts
                    // from the latest.
                    f_last_event = transaction;
                    return null;
                }
                else
                    if (f_last_event != null)
                    {
                        // Example: calculator at 10:00:00, MinTimeout 5 s; a transaction at
                        // 10:00:07 (7 s >= 5 s) reports, one at 10:00:03 does not.
                        if (transaction.Date - f_last_event.Date >= Owner.MinTimeout)
                        {
                            var tr = f_last_event;
                            // Cleared first so each pending event reports at most once.
                            f_last_event = null;
                            return CreateViolation(vtype, tr);
                        }
                        else
                        {
                            // Only an early add cancels; other early transactions leave the event
                            // pending.
                            if (transaction.OperType == OperType.ДобавлениеТовараВДокумент)
                                f_last_event = null;
                        }
                    }
                return null;
            }

            public override void StartDocument(PSDBTransaction transaction)
            {
                f_last_event = null;
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {
                f_last_event = null;
            }
        }
    }
}
