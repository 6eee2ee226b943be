using PSSDB;
using PSServerBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(true)]
    public sealed class PSSCNX5Restart : PSSCNCashDistributor
    {
        public PSSCNX5Restart()
            : base("PSSCNX5Restart", 1010, "Перезагрузка кассы кассиром", 1, "Автоматические",
                "Для того, чтобы скрыть какие-либо нарушения кассовой дисциплины, кассир перезагружает кассу без контроля администратора, " +
                "а такая операция запрещена.")
        {
        }


        protected override PSSCNCashContext CreateContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }


        /// <summary>
        /// Tracks the last relevant operation per cash register across documents.
        /// </summary>
        sealed class Context : PSSCNCashContext
        {
            PSDBTransaction f_last;

            public Context(PSSCNX5Restart owner, PSDBCash cash) : base(owner, cash) { }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                // These operations are ignored entirely: they are neither reported nor recorded as
                // last.
                if (transaction.OperType == OperType.Balance || transaction.OperType == OperType.GetUnitsMemory ||
                    transaction.OperType == OperType.DInfoStartInput)
                    return null;
                // The first transaction only seeds f_last.
                if (f_last == null)
                {
                    f_last = transaction;
                    return null;
                }

                // A service restart is always reported.
                if (transaction.OperType == OperType.OperServiceRestart)
                {
                    f_last = transaction;
                    return CreateViolation(vtype, transaction);
                }
                else if (transaction.OperType == OperType.Login)
                    switch (f_last.OperType)
                    {
                        case OperType.Sale:
                        case OperType.Discount:
                        case OperType.TotalLocalDiscount:
                        case OperType.PaymentOnCard:
                        case OperType.CancelPayment:
                        case OperType.ShowSubTotal:
                        case OperType.LocalDiscount:
                        case OperType.ChangePrice:
                        case OperType.Payment:
                        case OperType.Return:
                        case OperType.Message:
                        case OperType.Increase:
                        case OperType.OperServicePince:
                        case OperType.OperServiceUnPince:
                        case OperType.OperServiceDayClose:
                        case OperType.OperServiceAdjustADC:
                        case OperType.OperServiceNulification:
                        case OperType.CancelSale:
                        case OperType.OperServiceDayCloseAndPince:
                            PSDBViolation retval = CreateViolation(vtype, f_last);
                            f_last = transaction;
                            return retval;
                    }
                f_last = transaction;
                return null;
            }
        }
    }
}
