/*
 * Flags an operation 10014 when the next counted operation comes more than MinTimeout after it.
 * Each Run call handles one transaction. A 10014 is stored, while operation refusals and codes
 * 30012 and 6037 are passed over without touching it. The first other transaction decides whether
 * the stored one becomes a violation, and either way the stored transaction is then dropped.
 */
using System;
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;

namespace PSStandartScenario
{
    /// <summary>
    /// Класс нарушения "Превышение минимального таймаута для режима ошибки"
    /// </summary>
    [PSDBAutoCreateAttribute( true )]
    public sealed class PSSCNX5Error : PSSCNStream
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        public PSSCNX5Error()
            : base( "PSSCNX5Error", 1021, "Режим \"Ошибки\"", 1, "Автоматические", "Возникает ошибка и в течении определенного времени не приходят кассовые операции" )
        {
            // With zero, any later transaction with a strictly later timestamp triggers; one with
            // the same timestamp does not.
            MinTimeout = TimeSpan.FromSeconds( 0 );
        }

        /// <summary>
        /// Класс контекста транзакции
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Latest 10014 transaction, held until the next counted operation decides; null when
            /// none is held.
            /// </summary>
            private PSDBTransaction f_last_error;

            public PSSCNX5Error Owner { get { return (PSSCNX5Error)base.Owner; } }

            public Context( PSSCNX5Error owner, PSDBCash cash )
                : base( owner, cash )
            {
            }

            protected override PSDBViolation Run()
            {
                Wait();

                // These are skipped so they neither end nor extend the wait.
                if( Transaction.OperType == OperType.ОтказОперации || (int)Transaction.OperType == 30012 || (int)Transaction.OperType == 6037 )
                    return null;

                else if( (int)Transaction.OperType == 10014 )
                {
                    // A repeated 10014 replaces the held one, so the gap is measured from the
                    // latest.
                    f_last_error = Transaction;
                    return null;
                }

                else if( (int)Transaction.OperType != 10014 && f_last_error != null )
                {
                    // Example: with MinTimeout 20 s and a 10014 at 12:00:00, a next operation at
                    // 12:00:25 gives 25 s and a violation on the 10014 transaction; one at
                    // 12:00:15 just drops it.
                    if( ( Transaction.Date - f_last_error.Date ) > Owner.MinTimeout )
                    {
                        PSDBViolation result;
                        result = CreateViolation( ViolationType, f_last_error );
                        f_last_error = null;
                        return result;
                    }
                    else
                    {
                        f_last_error = null;
                        return null;
                    }
                }

                return null;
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
        protected override PSSCNStreamContext CreateStreamContext( PSDBCash cash )
        {
            return new Context( this, cash );
        }
    }
}
