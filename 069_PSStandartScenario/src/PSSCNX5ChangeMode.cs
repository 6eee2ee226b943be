/*
 * Watches one cash register's stream and reports entry into the EditStrings mode. Run loops until
 * the owner stops, waiting for each Transaction, and the first ВходВРежим decides the result.
 */
using PSSDB;
using PSServerBase;
using PSBase;
using LORSAVIO;

namespace PSStandartScenario
{
    [PSDBAutoCreate(true)]
    public sealed class PSSCNX5ChangeMode : PSSCNStream
    {
        public PSSCNX5ChangeMode()
            : base("PSSCNX5ChangeMode", 1029, "[Приемка] Редактирование в открытом документе", 1, "Автоматические", "Вход в режим редактирования строк в документе типа Буфер")
        {
        }

        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        sealed class Context : PSSCNStreamContext
        {
            public new PSSCNX5ChangeMode Owner
            { get { return (PSSCNX5ChangeMode)base.Owner; } }

            public Context(PSSCNX5ChangeMode owner, PSDBCash cash)
                : base(owner, cash)
            {
            }

            protected override PSDBViolation Run()
            {
                while (true)
                {
                    // Any failure in an iteration is discarded and the loop continues with the
                    // next wait.
                    try
                    {
                        if (!Owner.IsStarted)
                            return null;

                        Wait();

                        // Transactions other than ВходВРежим fall through and the loop waits
                        // again.
                        if (Transaction.OperType == OperType.ВходВРежим)
                        {
                            if (Transaction.Mode == PSDBModeType.EditStrings)
                            {
                                return CreateViolation(base.ViolationType, Transaction);
                            }
                            // Entry into any other mode ends Run with null rather than continuing
                            // to wait.
                            return null;
                        }
                    }
                    catch { continue; }
                }
            }
        }
    }
}
