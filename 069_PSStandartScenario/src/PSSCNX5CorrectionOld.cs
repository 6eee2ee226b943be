/*
 * Reports a message transaction whose text contains either key word when the next counted
 * transaction in the document comes at least MinTimeout later. Each document gets its own Context,
 * whose ProcessTransaction keeps one pending message; StartDocument and FinishDocument clear it,
 * and so does any counted transaction that arrives sooner.
 */
using System;
using System.Linq;
using PSSDB;
using PSServerBase;
using PSBase;
using LORSAVIO;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5CorrectionOld : PSSCNDocDistributor
    {
        /// <summary>
        /// Matched as case-sensitive substrings of the message text; one hit is enough.
        /// </summary>
        readonly string[] text_keys = new string[] { "алкогольная", "табачная" };

        public PSSCNX5CorrectionOld()
            : base("PSSCNX5CorrectionOld", 1023, "Режим \"18 лет\"", 1, "Автоматические", "Появляется сообщение о подтверждении возраста покупателя при покупке алкоголя. Кассир без подтверждения продолжает пробивать товары. Товары проходят мимо кассы")
        {
            // Default gap of 30 seconds before the next transaction counts as a violation.
            MinTimeout = TimeSpan.FromSeconds(30);
        }

        [PSBinaryConfigField(), PSControlGenerate(PSControlType.TimeSpan, "Минимальный таймаут")]
        public TimeSpan MinTimeout
        { get; set; }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }

        sealed class Context : PSSCNDocContext
        {
            public new PSSCNX5CorrectionOld Owner
            { get { return (PSSCNX5CorrectionOld)base.Owner; } }
            PSDBTransaction f_last_event = null;


            public Context(PSSCNX5CorrectionOld owner, PSDBTransaction transaction)
                : base(owner, transaction)
            {
            }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                // These three types are ignored and do not cancel or time out a pending message.
                if (transaction.OperType == OperType.PSO_MASK_SPECIAL ||
                    transaction.OperType == (OperType)30012 ||
                    transaction.OperType == (OperType)6037)
                {
                    return null;
                }

                // A newer matching message replaces the pending one.
                if (transaction.OperType == OperType.Сообщение
                    && Owner.text_keys.Any(transaction.Text.Contains))
                {
                    f_last_event = transaction;
                    return null;
                }
                else
                    if (f_last_event != null)
                    {
                        // Example: matching message at 12:00:00, MinTimeout 30 s; a next
                        // transaction at 12:00:40 (40 s >= 30 s) reports the message, while one at
                        // 12:00:10 cancels it.
                        if (transaction.Date - f_last_event.Date >= Owner.MinTimeout)
                        {
                            var tr = f_last_event;
                            // Cleared first so each message reports at most once.
                            f_last_event = null;
                            return CreateViolation(vtype, tr);
                        }
                        else
                        {
                            // Any counted transaction inside the timeout drops the pending
                            // message.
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
