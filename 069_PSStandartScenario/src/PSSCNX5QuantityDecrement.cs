/*
 * Flags a sale receipt that ends while its last relevant change was a quantity drop. Run waits for
 * a sale to start, keeps each position's current quantity in a basket keyed by position, and
 * remembers the latest transaction that lowered a quantity. Adding a good, raising a quantity,
 * removing a good or giving a discount clears that memory, so only a drop not followed by one of
 * these is reported at document end. Leaving the document, a shift close, a missing position or an
 * unknown position abandons the receipt without a violation.
 */
using System;
using System.Collections.Generic;
using PSBase;
using PSServerBase;
using PSSDB;

namespace PSStandartScenario
{
    /// <summary>
    /// Сценарий для контроля событий уменьшения количества товаров в чеке
    /// </summary>
    [PSDBAutoCreateAttribute( false )]
    public sealed class PSSCNX5QuantityDecrement : PSSCNStream
    {

        /// <summary>
        /// Конструктор сценария
        /// </summary>
        public PSSCNX5QuantityDecrement()
            : base( "PSSCNX5QuantityDecrement", 1013, "Преднамеренное уменьшение количества товаров", 1, "Автоматические", "Если в чеке фигурирует товар в количестве более 1 шт., то кассир умышленно затягивает выдачу товара покупателю. Когда, расплатившись покупатель уходит, кассир уменьшает количество товара, например, с 5 до 1 шт., закрывает, а потом уничтожает чек. Разницу денежных средств (за 4 шт. товара) кассир кладет себе в карман." )
        {
        }

        /// <summary>
        /// Класс контекста транзакции
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Last known state of one position; the entry is replaced when the position is seen
            /// again.
            /// </summary>
            private struct BasketItem
            {
                public string GoodCode;

                public decimal Quantity;
            }

            public Context( PSSCNX5QuantityDecrement owner, PSDBCash cash )
                : base( owner, cash )
            {
            }

            protected override PSDBViolation Run()
            {
                WaitDocumentStart(PSDBDocumentType.Sale);
                // The key ties every later transaction to this receipt.
                Guid document_key = Transaction.Document.TypedKey;

                SortedList<int, BasketItem> basket = new SortedList<int, BasketItem>();
                PSDBTransaction last_quantity_transaction = null;

                while( true )
                {
                    Wait();

                    // A transaction from another document ends the watch with no result, so
                    // interleaved or unclosed receipts are not judged.
                    if( Transaction.Document.TypedKey != document_key || Transaction.OperType == OperType.ЗакрытиеСмены )
                        return null;

                    if( Transaction.OperType == OperType.ДобавлениеТовараВДокумент )
                    {
                        if( Transaction.Position == null )
                            return null;

                        int pos = Transaction.GetPosition( this );
                        // Indexer assignment adds or overwrites, so re-adding a position resets
                        // its quantity.
                        basket[pos] = new BasketItem()
                            {
                            GoodCode=Transaction.Good.TypedKey,
                            Quantity=Transaction.GetQuantity( this )
                            };
                        last_quantity_transaction = null;
                    }
                    else if( Transaction.OperType == OperType.ИзменениеКоличестваТовара || Transaction.OperType == OperType.ИзменениеЦеныТовараВДокументе )
                    {
                        if( Transaction.Position == null )
                            return null;

                        int pos = Transaction.GetPosition( this );
                        BasketItem bitem;
                        if( basket.TryGetValue( pos, out bitem ) )
                        {
                            // Example: a position is added with 5 and changed to 1, then the
                            // receipt ends; 1 < 5 keeps this transaction, so it is reported.
                            // Changing back to 5 afterwards clears it. A price change is compared
                            // the same way.
                            if( Transaction.Quantity < bitem.Quantity )
                                last_quantity_transaction = Transaction;
                            else
                                last_quantity_transaction = null;

                            // Stored after the comparison so the next change is measured against
                            // this one.
                            bitem.Quantity = Transaction.GetQuantity( this );
                            basket[pos] = bitem;
                        }
                        else
                        {
                            // An unknown position ends the check of this receipt with a warning.
                            LogWarning( "В корзине не найдена позиция {0}.", Transaction.Position );
                            return null;
                        }
                    }
                    else if( Transaction.OperType == OperType.УдалениеТовараИзДокумента || Transaction.OperType == OperType.НазначениеСкидкиНаТовар )
                    {
                        // Any removal or discount clears the pending drop, whatever position it
                        // touches.
                        last_quantity_transaction = null;
                    }
                    else if( Transaction.OperType == OperType.КонецДокумента )
                        break;
                }

                if( last_quantity_transaction != null )
                    return CreateViolation( ViolationType, last_quantity_transaction );

                return null;
            }
        }

        /// <см cref="PSBase.IPSPlugin.CreateContext"/>
        protected override PSSCNStreamContext CreateStreamContext( PSDBCash cash )
        {
            return new Context( this, cash );
        }
    }
}
