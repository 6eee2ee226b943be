/*
 * Flags return receipts in one of two ways, picked by AdminModeCheck. With it off, every return
 * opening is reported at once unless DayReturn is on; with DayReturn on, a return that reaches its
 * end without a subtotal query or cash payment is reported on its opening transaction. With it on,
 * ProcessFlags follows machine-mode and key-state operations. A return opened in return mode
 * without the administrator key is then watched until the receipt ends, which reports it, or until
 * the key is turned, return mode is left or the shift closes. Each Run call starts from one
 * transaction and may consume more in the watch loop.
 */
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;

namespace PSStandartScenario
{
    /// <summary>
    /// Класс сценария "Возврат"
    /// </summary>
    [PSDBAutoCreateAttribute( true )]
    public sealed class PSSCNX5Return : PSSCNStream
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public PSSCNX5Return()
            : base( "PSSCNX5Return", 1016, "Возврат", 1, "Автоматические", "Оформление возвратного чека в отсутствие администратора или проведение фиктивного возврата." )
        {
            // This default takes the first branch of Run, without key tracking.
            AdminModeCheck = false;
            // With false, every return opening is a violation.
            DayReturn = false;
        }

        /// <summary>
        /// Контекст транзакции
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            public PSSCNX5Return Owner { get { return (PSSCNX5Return)base.Owner; } }

            public Context( PSSCNX5Return owner, PSDBCash cash )
                : base( owner, cash )
            {
            }

            /// <summary>
            /// Режим возврата
            /// </summary>
            private bool f_return_mode;

            /// <summary>
            /// Режим администратора
            /// </summary>
            private bool f_admin_mode;

            //был-ли запрос промежуточных итогов по текущему чеку
            private bool f_was_queury;

            //транзакция открытия чека
            private PSDBTransaction f_open_doc;

            protected override PSDBViolation Run()
            {
                Wait();
                if( Owner.AdminModeCheck == false )
                {
                    if( Transaction.OperType == OperType.НачалоДокумента && Transaction.DocumentType == PSDBDocumentType.Return )
                    {
                        // Held until the end of the receipt; a later violation is attached to this
                        // transaction.
                        f_open_doc = Transaction;
                        f_was_queury = false;

                        if( Owner.DayReturn == false )
                        {
                            // Cleared so the end of this receipt does not report it a second time.
                            f_open_doc = null;
                            return CreateViolation( ViolationType, Transaction );
                        }
                    }

                    // Any subtotal query sets the flag, even outside a return receipt; the flag is
                    // reset only when the next return opens.
                    if( Transaction.OperType == OperType.ПредварительныйИтог )
                    {
                        f_was_queury = true;
                        return null;
                    }

                    // With DayReturn, a cash payment inside a held return counts the same as a
                    // subtotal query.
                    if( Owner.DayReturn && Transaction.OperType == OperType.ОплатаВыплата && Transaction.PayType == PSDBPayType.Cash && f_open_doc != null )
                    {
                        f_was_queury = true;
                        return null;
                    }

                    // Example: DayReturn is on, a return is opened, items are entered and the
                    // receipt ends with no subtotal and no cash payment, so the violation goes on
                    // the opening transaction.
                    if( Transaction.OperType == OperType.КонецДокумента && f_was_queury == false )
                    {
                        if( f_open_doc != null )
                        {
                            PSDBViolation result = CreateViolation( ViolationType, f_open_doc );
                            f_open_doc = null;
                            f_was_queury = false;
                            return result;
                        }
                    }

                    return null;
                }
                else
                {
                    // Flags are updated before the test, so a mode or key change on this very
                    // transaction is seen.
                    ProcessFlags();

                    if( Transaction.OperType == OperType.НачалоДокумента && Transaction.DocumentType == PSDBDocumentType.Return )
                    {
                        if( f_return_mode && !f_admin_mode )
                        {

                            // Нашли, нарушение
                            PSDBTransaction transaction_violation = Transaction;

                            // Ждать переключения в режим покупателя
                            do
                            {
                                // Keeps consuming transactions of the same return; a subtotal or
                                // payment does not end this loop.
                                Wait();
                                ProcessFlags();
                                
                                if( f_admin_mode )
                                    break;

                                if( !f_return_mode )
                                    break;

                                // The receipt finished while still in return mode without the key.
                                if( Transaction.OperType == OperType.КонецДокумента )
                                    return CreateViolation( ViolationType, transaction_violation );

                            } while( Transaction.OperType != OperType.ЗакрытиеСмены );

                            // Reached when the key was turned, return mode was left or the shift
                            // closed; no violation is raised.
                            return null;
                        } 
                    }
                }

                return null;
            }

            private void ProcessFlags()
            {
                if( (int)Transaction.OperType == 10009 )
                {
                    // Режим машины - выставляет итогом документа
                    f_return_mode = ( Transaction.Mode == PSDBModeType.Return );
                    // A mode change drops the administrator flag, and the key-state branch below
                    // grants it only while in return mode, so the key has to be turned after each
                    // switch into return mode.
                    f_admin_mode = false;
                }
                else if( (int)Transaction.OperType == 10013 )
                {
                    // Состояние ключа
                    f_admin_mode = f_return_mode && Transaction.KeyState == PSDBKeyState.Administrator;
                }
            }

        }

        /// <summary>
        ///Проверка положения ключа
        /// </summary>
        [PSControlGenerate( PSControlType.CheckBox, "Проверка положения ключа" )]
        [PSBinaryConfigField]
        public bool AdminModeCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Возврат день-в-день
        /// </summary>
        [PSControlGenerate( PSControlType.CheckBox, "Возврат день-в-день" )]
        [PSBinaryConfigField]
        public bool DayReturn
        {
            get;
            set;
        }

        /// <см cref="PSBase.IPSPlugin.CreateContext"/>
        protected override PSSCNStreamContext CreateStreamContext( PSDBCash cash )
        {
            return new Context( this, cash );
        }
    }
}
