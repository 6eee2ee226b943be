/*
 * Tracks the last meaningful transaction of each cash and flags two cases. Every ПерезапускКассы
 * is reported. An АвторизацияПользователя that directly follows one of the listed sale, discount,
 * payment, service or shift operations is also flagged, and then the earlier operation is
 * reported. ЗапросБаланса, GetUnitsMemory and ВводИнформации are skipped entirely, so they neither
 * trigger a report nor replace f_last.
 */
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


        sealed class Context : PSSCNCashContext
        {
            /// <summary>
            /// Holds the previous non-skipped transaction of this cash, and is null until the first
            /// one arrives.
            /// </summary>
            PSDBTransaction f_last;

            public Context(PSSCNX5Restart owner, PSDBCash cash) : base(owner, cash) { }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                if (transaction.OperType == OperType.ЗапросБаланса || transaction.OperType == OperType.GetUnitsMemory ||
                    transaction.OperType == OperType.ВводИнформации)
                    return null;
                // The very first transaction only seeds f_last, so a restart or authorisation
                // arriving first is not flagged.
                if (f_last == null)
                {
                    f_last = transaction;
                    return null;
                }

                if (transaction.OperType == OperType.ПерезапускКассы)
                {
                    f_last = transaction;
                    // The restart itself is reported and becomes f_last. ПерезапускКассы is not in
                    // the list below, so an authorisation right after a restart is not flagged
                    // again.
                    return CreateViolation(vtype, transaction);
                }
                else if (transaction.OperType == OperType.АвторизацияПользователя)
                    switch (f_last.OperType)
                    {
                        // Example: ДобавлениеТовараВДокумент followed by АвторизацияПользователя
                        // reports the addition. An authorisation that follows another
                        // authorisation is not flagged.
                        case OperType.ДобавлениеТовараВДокумент:
                        case OperType.НазначениеСкидкиНаТовар:
                        case OperType.НазначениеСкидкиНаДокумент:
                        case OperType.PaymentOnCard:
                        case OperType.ОтменаОплаты:
                        case OperType.ПредварительныйИтог:
                        case OperType.Скидка:
                        case OperType.ИзменениеЦеныТовараВДокументе:
                        case OperType.ОплатаВыплата:
                        case OperType.Возврат:
                        case OperType.Сообщение:
                        case OperType.Increase:
                        case OperType.OperServicePince:
                        case OperType.OperServiceUnPince:
                        case OperType.ЗакрытиеСмены:
                        case OperType.OperServiceAdjustADC:
                        case OperType.OperServiceNulification:
                        case OperType.УдалениеТовараИзДокумента:
                        case OperType.OperServiceDayCloseAndPince:
                            PSDBViolation retval = CreateViolation(vtype, f_last);
                            f_last = transaction;
                            return retval;
                    }
                // Every other non-skipped transaction simply becomes the new f_last.
                f_last = transaction;
                return null;
            }
        }
    }
}
