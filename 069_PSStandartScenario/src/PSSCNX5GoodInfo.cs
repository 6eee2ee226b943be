/*
 * Flags an operation 10040 inside an open document when another counted operation follows it after
 * at least MinTimeout. A context is created per document, and its start and finish hooks clear the
 * held transaction so nothing carries over between receipts. Refusals and codes 30012 and 6037 are
 * ignored, and a 10040 is stored. The next other transaction either raises the violation on the
 * stored one or, if it adds a good inside the timeout, clears it.
 */
using System;
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;

namespace PSStandartScenario
{
    /// <summary>
    /// Класс нарушения "Превышение минимального таймаута для режима информации о товаре"
    /// </summary>
    [PSDBAutoCreateAttribute( true )]
    public sealed class PSSCNX5GoodInfo : PSSCNDocDistributor
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public PSSCNX5GoodInfo()
            : base( "PSSCNX5GoodInfo", 1014, "Режим \"Информация о товаре\"", 1, "Автоматические", "Кассир при открытом чеке переходит в режим \"Информация о товаре\" и в течении установленного времени не приходят кассовые операции" )
        {
            // The test uses >=, so with zero any following counted transaction triggers unless its
            // timestamp is earlier.
            MinTimeout = TimeSpan.FromSeconds( 0 );
        }

        /// <summary>
        /// Класс контекста транзакции
        /// </summary>
        private sealed class Context : PSSCNDocContext
        {
            public PSSCNX5GoodInfo Owner { get { return (PSSCNX5GoodInfo)base.Owner; } }

            public Context( PSSCNX5GoodInfo owner, PSDBTransaction transaction )
                : base( owner, transaction )
            {
            }

            /// <summary>
            /// Latest 10040 transaction of this document; null when none is pending.
            /// </summary>
            private PSDBTransaction f_last_event;

            public override PSDBViolation ProcessTransaction( PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender )
            {
                if( transaction.OperType == OperType.ОтказОперации || (int)transaction.OperType == 30012 || (int)transaction.OperType == 6037 )
                {
                    return null;
                }
                // A repeated 10040 restarts the wait from the newer one.
                if( (int)transaction.OperType == 10040 )
                {
                    f_last_event = transaction;
                    return null;
                }

                if( f_last_event != null )
                {
                    // Example: with MinTimeout 10 s and a 10040 at 09:00:00, a next operation at
                    // 09:00:10 gives exactly 10 s and triggers.
                    if( ( transaction.Date - f_last_event.Date ) >= Owner.MinTimeout )
                    {
                        PSDBViolation result;
                        result = CreateViolation( vtype, f_last_event );
                        f_last_event = null;
                        return result;
                    }
                    else if( transaction.OperType == OperType.ДобавлениеТовараВДокумент )
                    {
                        // Only adding a good cancels the wait; other quick operations leave it
                        // pending for the next transaction.
                        f_last_event = null;
                    }
                }

                return null;
            }

            public override void StartDocument( PSDBTransaction transaction )
            {
                // Clearing here keeps a pending event from the previous document out of the new
                // one.
                f_last_event = null;
            }

            public override void FinishDocument( PSDBTransaction transaction )
            {
                f_last_event = null;
            }


        }
        /// <summary>
        /// Минимальное время между предыдущим и текущим обращением кассира к той же или к другой осуществляемой операции
        /// </summary>
        [PSControlGenerate( PSControlType.TimeSpan, "Минимальный таймаут" )]
        [PSBinaryConfigField]
        public TimeSpan MinTimeout
        {
            get;
            set;
        }

        /// <см cref="PSBase.IPSPlugin.CreateContext"/>
        protected override PSSCNDocContext CreateContext( PSDBTransaction transaction )
        {
            return new Context( this, transaction );
        }
    }
}
