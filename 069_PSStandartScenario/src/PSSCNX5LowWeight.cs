/*
 * Flags adding a good whose quantity falls within a configured weight band. Each Run call takes
 * one transaction and checks only additions. The limits are MinWeight and MaxWeight in grams
 * divided by 1000, and both bounds are inclusive.
 */
using System;
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;

namespace PSStandartScenario
{
    /// <summary>
    /// Класс сценария для контроля добавления товара с малым весом
    /// </summary>
    [PSDBAutoCreateAttribute( true )]
    public sealed class PSSCNX5LowWeight : PSSCNStream
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public PSSCNX5LowWeight()
            : base( "PSSCNX5LowWeight", 1020, "Малый вес", 1, "Автоматические", "Добавление товара с малым весом" )
        {
            // These defaults give a band of 0.001 to 0.080 after division.
            MinWeight = 1;
            MaxWeight = 80;
        }

        /// <summary>
        /// Класс контекста транзакции
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            public PSSCNX5LowWeight Owner { get { return (PSSCNX5LowWeight)base.Owner; } }

            public Context( PSSCNX5LowWeight owner, PSDBCash cash )
                : base( owner, cash )
            {
            }

            protected override PSDBViolation Run()
            {
                Wait();
                if( Transaction.OperType == OperType.ДобавлениеТовараВДокумент )
                {
                    // top_limit holds the lower bound and botton_limit the upper. Example with the
                    // defaults: 1/1000 = 0.001 and 80/1000 = 0.080, so a quantity of 0.05 is
                    // flagged, while 0.1 or 1 is not.
                    decimal top_limit = (decimal)Owner.MinWeight / 1000.0m;
                    decimal botton_limit = (decimal)Owner.MaxWeight / 1000.0m;
                    // If MinWeight exceeds MaxWeight, the band is empty and nothing is flagged.
                    if( Transaction.Quantity >= top_limit && Transaction.Quantity <= botton_limit )
                        return CreateViolation( ViolationType, Transaction );
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Минимальный вес, г.
        /// </summary>
        [PSControlGenerate( PSControlType.IntegerBox, "Минимальный вес, г." )]
        [PSBinaryConfigField]
        public int MinWeight
        {
            get;
            set;
        }

        /// <summary>
        /// Максимальный вес, г.
        /// </summary>
        [PSControlGenerate( PSControlType.IntegerBox, "Максимальный вес, г." )]
        [PSBinaryConfigField]
        public int MaxWeight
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
