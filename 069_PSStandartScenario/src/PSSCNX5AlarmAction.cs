/*
 * Raises a violation when a transaction on a cash carries the configured operation key, with two
 * optional limits on repeats. PSSCNX5AlarmAction holds the settings and gives each cash its own
 * Context through CreateStreamContext. That context's Run loop waits for transactions, keeps its
 * own last-violation time and document flags, and returns the first matching transaction that
 * passes both limits. Any exception during a pass is swallowed and the loop waits again, so the
 * limits apply per cash.
 */
using PSBase;
using PSSDB;
using PSServerBase;
using LORSAVIO;
using System;

namespace PSStandartScenario
{

    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5AlarmAction : PSSCNStream
    {

        public PSSCNX5AlarmAction() : base("PSSCNX5AlarmAction", 0x408, "Подозрительная операция", 1, "Автоматические", "Возникновение указанного события")
        {
            // With these defaults only the per-document limit is active; with Interval 0, a match
            // is held back only if it is stamped at or before the last violation's time.
            OperCode = 32;
            DocControl = true;
            Interval = 0;
        }

        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.ReferenceCombo, "Контролируемая операция", "oper")]
        public int OperCode { get; set; }

        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Минимальный интервал реагирования, сек.", null)]
        public int Interval { get; set; }
        
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.CheckBox, "Не повторять в документе", null)]
        public bool DocControl { get; set; }
        
        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        private sealed class Context : PSSCNStreamContext
        {

            /// <summary>
            /// MinValue makes the first match on a cash always fire, because its gap from this
            /// value is far beyond any Interval.
            /// </summary>
            private DateTime f_last_violation = DateTime.MinValue;
            /// <summary>
            /// True between a document start and its end on this cash; it is tracked only while
            /// DocControl is on.
            /// </summary>
            private bool f_has_doc = false;
            private bool f_was_alarm = false;

            public new PSSCNX5AlarmAction Owner
            {
                get { return (PSSCNX5AlarmAction)base.Owner; }
            }

            public Context(PSSCNX5AlarmAction owner, PSDBCash cash) : base(owner, cash)
            {
            }

            protected override PSDBViolation Run()
            {
                while (true)
                {
                    try
                    {
                        if (!Owner.IsStarted) return null;
                        this.Wait();

                        // Both start and end clear f_was_alarm, so each new document may alarm
                        // once, and so may the stretch between documents.
                        if(Owner.DocControl)
                        {
                            if (Transaction.OperType == OperType.НачалоДокумента)
                            {
                                f_has_doc = true;
                                f_was_alarm = false;
                            }
                            else if (Transaction.OperType == OperType.КонецДокумента)
                            {
                                f_has_doc = false;
                                f_was_alarm = false;
                            }
                        }

                        if (Transaction.Oper.TypedKey == Owner.OperCode)
                        {
                            // True means the match is within Interval seconds of the last
                            // violation and is held back. Example: with Interval 60 and a last
                            // violation at 10:00:00, a match at 10:00:30 gives 30 <= 60 and is
                            // skipped, while one at 10:01:01 fires. A date earlier than the last
                            // violation gives a negative gap and is also skipped.
                            bool bFirst = (Transaction.Date - f_last_violation).TotalSeconds <= Owner.Interval;
                            if(Owner.DocControl)
                            {
                                // Inside an open document only the first match may alarm; outside
                                // any document the per-document limit does not apply.
                                if (!f_has_doc || !f_was_alarm)
                                {
                                    if (!bFirst)
                                    {
                                        f_was_alarm = true;
                                        f_last_violation = Transaction.Date;
                                        return CreateViolation(ViolationType, Transaction);
                                    }
                                }
                            }
                            else
                            {
                                if (!bFirst)
                                {
                                    f_last_violation = Transaction.Date;
                                    return CreateViolation(ViolationType, Transaction);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

        }
    }
}
