/*
 * Flags a removal or discount, inside a sale receipt, of a position that was already in the
 * receipt when payment was entered. Run waits for a sale to start, tracks the position of the last
 * added good and copies it to paypos on each payment. It stops at the end of the receipt or a
 * shift close.
 */
using PSBase;
using PSServerBase;
using PSSDB;

namespace PSStandartScenario
{
    /// <summary>
    /// Класс сценария для контроля умышленного сторнирования оплаченного товара
    /// </summary>
    [PSDBAutoCreateAttribute( false )]
    public sealed class PSSCNX5StornoPayed : PSSCNStream
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public PSSCNX5StornoPayed()
            : base( "PSSCNX5StornoPayed", 1019, "Умышленное сторнирование оплаченного товара", 1, "Автоматические", "Умышленное сторнирование оплаченного товара." )
        {
            
        }

        /// <summary>
        /// Класс контекста транзакции
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {

            public Context( PSSCNX5StornoPayed owner, PSDBCash cash )
                : base( owner, cash )
            {
            }

            protected override PSDBViolation Run()
            {
                WaitDocumentStart(PSDBDocumentType.Sale);

                // Both stay -1 until a good is added and a payment is seen, so before payment only
                // a position of -1 or less would match.
                int addpos = -1;
                int paypos = -1;

                while( true )
                {
                    Wait();
                        
                    if( Transaction.OperType == OperType.ДобавлениеТовараВДокумент )
                        addpos = Transaction.GetPosition( this );
                    else if( Transaction.OperType == OperType.ОплатаВыплата )
                        paypos = addpos;
                    else if( Transaction.OperType == OperType.УдалениеТовараИзДокумента || Transaction.OperType == OperType.НазначениеСкидкиНаТовар )
                    {
                        // Example: goods sit at positions 1, 2 and 3, and payment makes paypos 3.
                        // Removing position 2 gives 2 <= 3 and a violation, while a good added
                        // later at position 4 can be removed without one.
                        if( Transaction.Position <= paypos )
                            return CreateViolation( ViolationType, Transaction );
                    }
                    else if( Transaction.OperType == OperType.КонецДокумента || 
                             Transaction.OperType == OperType.ЗакрытиеСмены)
                        break;

                }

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
