/*
 * Flags a sale receipt whose positions were all removed and which then, without being closed,
 * receives a new good after more than Timeout. Run waits for a sale, tracks positions in a basket
 * and notes the time of the last removal or discount. An addition made while the basket is empty
 * and that time is older than Timeout raises the violation on the addition. A receipt end, a shift
 * close or a switch to another document ends the watch with no violation.
 */
using System;
using System.Collections.Generic;
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;

namespace PSStandartScenario
{
    /// <summary>
    /// Класс сценария аннулирования чека путём ручного сторнирования всех позиций
    /// </summary>
    [PSDBAutoCreateAttribute( false )]
    public sealed class PSSCNX5StornoCancel : PSSCNStream
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public PSSCNX5StornoCancel()
            : base( "PSSCNX5StornoCancel", 1018, "Аннулирование чека путём ручного сторнирования всех позиций", 1, "Автоматические", "Кассир сторнирует все позиции после чего, не закрывая чек, начинает обслуживать следующего покупателя." )
        {
            // The default is 30 seconds; the gap must be strictly greater.
            Timeout = TimeSpan.FromSeconds( 30 );
        }

        /// <summary>
        /// Контекст транзакции
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Per-position entry; the violation test reads only how many entries the basket holds.
            /// </summary>
            private struct BasketItem
            {
                public string GoodCode;

                public decimal Total;
            }

            public Context( PSSCNX5StornoCancel owner, PSDBCash cash )
                : base( owner, cash )
            {
            }

            protected override PSDBViolation Run()
            {
                WaitDocumentStart( PSDBDocumentType.Sale );
                Guid document_key = Transaction.Document.TypedKey;

                SortedList<int, BasketItem> basket = new SortedList<int, BasketItem>();
                DateTime? last_decrement = null;

                while( true )
                {
                    Wait();

                    // Unlike the other checks, a normal end of document also returns here, so a
                    // properly closed receipt is never reported.
                    if( Transaction.Document.TypedKey != document_key || Transaction.OperType == OperType.ЗакрытиеСмены || Transaction.OperType == OperType.КонецДокумента )
                        return null;


                    if( Transaction.OperType == OperType.ДобавлениеТовараВДокумент )
                    {
                        // Example: two goods are added and both removed, the last at 12:00:00. A
                        // good added at 12:00:40 gives 40 s, over 30 s, with an empty basket, so a
                        // violation is raised; one added at 12:00:20 is just recorded and the
                        // timer is cleared.
                        if( last_decrement != null && basket.Count == 0 && ( Transaction.Date - last_decrement.Value ) > ( Owner as PSSCNX5StornoCancel ).Timeout )
                            return CreateViolation( ViolationType, Transaction );

                        int pos = Transaction.GetPosition( this );
                        basket[pos] = new BasketItem()
                        {
                            GoodCode = Transaction.Good.TypedKey,
                            Total = Transaction.GetTotal( this )
                        };

                        last_decrement = null;
                    }

                    else if( Transaction.OperType == OperType.ИзменениеКоличестваТовара || Transaction.OperType == OperType.ИзменениеЦеныТовараВДокументе )
                    {
                        // Unknown positions are only logged, and the watch continues.
                        int pos = Transaction.GetPosition( this );
                        BasketItem bitem;
                        if( basket.TryGetValue( pos, out bitem ) )
                        {
                            bitem.Total = Transaction.GetTotal( this );
                            basket[pos] = bitem;
                        }
                        else
                            LogWarning( "В корзине не найдена позиция {0}.", Transaction.Position );

                        // Any quantity or price change stops the timer, so the pause has to run
                        // from the last removal or discount.
                        last_decrement = null;
                    }
                    else if( Transaction.OperType == OperType.УдалениеТовараИзДокумента || Transaction.OperType == OperType.НазначениеСкидкиНаТовар )
                    {
                        // A removal takes the position out of the basket; a removal or discount
                        // starts the timer; a quantity change stops it.
                        if( Transaction.OperType == OperType.УдалениеТовараИзДокумента )
                            basket.Remove( Transaction.GetPosition( this ) );
                        // A discount also restarts the timer, but the test still needs an empty
                        // basket.
                        last_decrement = Transaction.Date;
                    }
                }
            }
        }

        /// <summary>
        /// Минимальное время между покупателями
        /// </summary>
        [PSControlGenerate( PSControlType.TimeSpan, "Таймаут до следующего покупателя" )]
        [PSBinaryConfigField]
        public TimeSpan Timeout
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
