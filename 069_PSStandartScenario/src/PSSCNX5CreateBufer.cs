/*
 * Watches one cash register's stream and reports the first НачалоДокумента whose document type is
 * Bufer. Run checks before each wait whether the owner is still started and returns null once it
 * is not; it has no catch, so failures leave Run.
 */
using PSSDB;
using PSServerBase;
using PSBase;
using LORSAVIO;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5CreateBufer : PSSCNStream
    {
        public PSSCNX5CreateBufer()
            : base("PSSCNX5CreateBufer", 1027, "[Приемка] Создание буфера", 1, "Автоматические", "Создание буфера")
        {
        }

        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        sealed class Context : PSSCNStreamContext
        {
            public new PSSCNX5CreateBufer Owner
            { get { return (PSSCNX5CreateBufer)base.Owner; } }

            public Context(PSSCNX5CreateBufer owner, PSDBCash cash)
                : base(owner, cash)
            {
            }

            protected override PSDBViolation Run()
            {
                while (true)
                {
                    if (!Owner.IsStarted)
                        return null;

                    Wait();

                    // Both the operation and the document type must match; other document starts
                    // are passed over.
                    if (Transaction.OperType == OperType.НачалоДокумента
                        && Transaction.DocumentType == PSDBDocumentType.Bufer)
                    {
                        break;
                    }
                }
                // The violation is built from the matching transaction still held in Transaction
                // after the loop breaks.
                return CreateViolation(base.ViolationType, Transaction);
            }

        }

    }
}
