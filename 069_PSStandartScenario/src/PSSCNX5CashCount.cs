/*
 * Flags a long pause after a receipt end or shift close that is followed by a report or a new
 * receipt, or, with ControlX, a pause that includes an X report. The receipt end or shift close is
 * stored in f_last, and an X report seen after it sets f_was_x and f_last_x. When a document start
 * or fiscal report arrives more than MinTimeout after f_last, a violation is raised on f_last, or
 * on f_last_x when ControlX is on and an X report was seen. Each document start, and any operation
 * outside a fixed ignore list, clears the stored state.
 */
using System;
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;

namespace PSStandartScenario
{
    /// <summary>
    /// Сценарий для пересчитывания наличных в денежном ящике
    /// </summary>
    [PSDBAutoCreateAttribute( false )]
    public sealed class PSSCNX5CashCount : PSSCNCashDistributor
    {
        /// <summary>
        /// Конструктор сценария
        /// </summary>
        public PSSCNX5CashCount()
            : base( "PSSCNX5CashCount", 1012, "Пересчитывание наличных в денежном ящике", 1, "Автоматические", "Пользуясь отсутствием администратора, кассир начинает пересчитывать наличность в кассовом ящике, например, для оценки неучтенного излишка денежных средств." )
        {
            // The default gap is 30 seconds; the test is strictly greater, so exactly 30 seconds
            // does not count.
            MinTimeout = TimeSpan.FromSeconds( 30 );
            // By default, only pauses that contain an X report are reported.
            ControlX = true;
        }
        /// <summary>
        /// Фильтрование потока транзакций на кассе
        /// </summary>
        private sealed class Context : PSSCNCashContext
        {
            /// <summary>
            /// Последняя операция "Выплата"
            /// </summary>
            private PSDBTransaction f_last;

            /// <summary>
            /// X-report transaction that the violation is attached to when ControlX is on.
            /// </summary>
            PSDBTransaction f_last_x;

            /// <summary>
            /// Set only by an X report that follows a stored end; cleared together with f_last.
            /// </summary>
            bool f_was_x;

            /// <summary>
            /// Источник сценария
            /// </summary>
            public PSSCNX5CashCount Owner
            {
                get { return (PSSCNX5CashCount)base.Owner; }
            }

            public Context( PSSCNX5CashCount owner, PSDBCash cash )
                : base( owner, cash )
            {
            }

            public override PSDBViolation ProcessTransaction( PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender )
            {
                // Returning here skips the reset branch below, so a new end only replaces f_last
                // and keeps any X report already seen.
                if( transaction.OperType == OperType.КонецДокумента || transaction.OperType == OperType.ЗакрытиеСмены )
                {
                    f_last = transaction;
                    return null;
                }
                // There is no return here: the X report also falls into the timeout test below,
                // measured from f_last.
                if( transaction.OperType == OperType.ОтчетФР && transaction.DocumentType==PSDBDocumentType.XReport && f_last != null )
                {
                    f_was_x = true;
                    f_last_x=transaction;
                }

                PSDBViolation result = null;

                if( transaction.OperType == OperType.НачалоДокумента || transaction.OperType == OperType.ОтчетФР )
                {
                    // Example: MinTimeout is 30 s, a receipt ends at 10:00:00 and an X report
                    // comes at 10:00:45; 45 s exceeds 30 s and f_was_x was just set, so a
                    // violation is raised on that X report.
                    if( f_last != null && ( transaction.Date - f_last.Date ) > Owner.MinTimeout )
                    {
                        // With ControlX off, any report or document start after the gap is enough;
                        // with it on, an X report must have been seen.
                        if( !Owner.ControlX || f_was_x )
                        {
                            // сформировать нарушение
                            if (Owner.ControlX)

                                result = CreateViolation( vtype, f_last_x );
                            else
                                result = CreateViolation(vtype, f_last);
                            f_last_x = f_last = null;
                            f_was_x=false;
                            return result;
                        }
                    }
                    // A new document start inside the timeout ends the watch, while a fiscal
                    // report inside it keeps the state for a later report.
                    if( transaction.OperType == OperType.НачалоДокумента )
                    {

                        f_last_x = f_last = null;
                        f_was_x = false;
                    }
                    return null;
                }
                else if( transaction.OperType != OperType.АвторизацияПользователя &&
                    transaction.OperType != OperType.РазрегистрацияПользователя &&
                    (int)transaction.OperType != 1051 &&
                    transaction.OperType != OperType.FieldChange &&
                    transaction.OperType != OperType.Count &&
                    (int)transaction.OperType != 10013 && //Состояние ключа.
                    (int)transaction.OperType != 10009 && //Режим машины.
                    (int)transaction.OperType != 10034 &&
                    (int)transaction.OperType != 10032 &&
                    (int)transaction.OperType != 10033 &&
                    (int)transaction.OperType != 10040 &&
                    (int)transaction.OperType != 10030 &&
                    (int)transaction.OperType != 10025 &&
                    (int)transaction.OperType != 10014 &&
                    (int)transaction.OperType != 10019 &&
                    (int)transaction.OperType != 10017 &&
                    (int)transaction.OperType != 10010 &&
                    (int)transaction.OperType != 10035 &&
                    (int)transaction.OperType != 10036 &&
                    (int)transaction.OperType != 10037 &&
                    (int)transaction.OperType != 10038 &&
                    (int)transaction.OperType != 10039 &&
                    transaction.OperType != OperType.Help &&
                    transaction.OperType != OperType.ОтказОперации &&
                    (int)transaction.OperType != 30012 &&
                    (int)transaction.OperType != 6037
                    )
                {
                    // Any operation not in this list breaks the pause, so only the listed
                    // operations may occur between the end and the report.
                    f_last_x=f_last = null;
                    f_was_x = false;
                }

                return null;
            }
        }

        /// <summary>
        /// Минимальный таймаут между открытием денежного ящика для внесения или выплаты и печатью отчета Х или Z
        /// </summary>
        [PSControlGenerate( PSControlType.TimeSpan, "Минимальный таймаут" )]
        [PSBinaryConfigField]
        public TimeSpan MinTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Контролировать Х-отчет
        /// </summary>
        [PSControlGenerate( PSControlType.CheckBox, "Контролировать X-Отчет" )]
        [PSBinaryConfigField]
        public bool ControlX
        {
            get;
            set;
        }


        /// <см cref="PSBase.IPSPlugin.CreateContext"/>		
        protected override PSSCNCashContext CreateContext( PSDBCash cash )
        {
            return new Context( this, cash );
        }
    }
}
