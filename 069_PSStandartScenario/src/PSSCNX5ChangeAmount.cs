/*
 * Watches one cash register's transaction stream and returns a violation at the first
 * ИзменениеКоличестваТовараВБуфере, optionally only for goods in a configured good list. Run loads
 * the list into a set once, then loops: it returns null when the owner is no longer started,
 * otherwise waits for the next Transaction and checks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PSSDB;
using PSServerBase;
using PSBase;
using LORSAVIO;

namespace PSStandartScenario
{
    [PSDBAutoCreate(true)]
    public sealed class PSSCNX5ChangeAmount : PSSCNStream
    {
        public PSSCNX5ChangeAmount()
            : base("PSSCNX5ChangeAmount", 1026,
            "[Приемка] Уменьшение/Увеличение количества товара в буфере", 1, 
            "Автоматические",
            "Уменьшение или увеличение количества товара в буфере" )
        {
            // Zero until a list is chosen; it is only read when UseList is set.
            ListCode = 0;
        }

        [PSBinaryConfigField(),
            PSControlGenerate(PSControlType.CheckBox, "Фильтровать событие по товарам")]
        public bool UseList
        { get; set; }

        [PSBinaryConfigField(), PSControlGenerate(PSControlType.ReferenceCombo, "Контрольный список товаров", "good_list")]
        public int ListCode
        { get; set; }
        
        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        sealed class Context : PSSCNStreamContext
        {
            public new PSSCNX5ChangeAmount Owner
            { get { return (PSSCNX5ChangeAmount)base.Owner; } }

            object f_lock = new object();

            public Context(PSSCNX5ChangeAmount owner, PSDBCash cash)
                : base(owner, cash)
            {
            }

            /// <summary>
            /// TypedKey values of the listed goods, rebuilt on each Run when UseList is set.
            /// </summary>
            HashSet<string> goods;

            protected override PSDBViolation Run()
            {
                if (Owner.UseList)
                {
                    var list = PSBase.PSStatic.GetDatabase(false).GoodLists.GetByKey(Owner.ListCode);
                    if (list == null)
                    {
                        // Thrown before the loop and outside the try, so a missing list ends Run
                        // with an exception instead of being retried.
                        throw new Exception("Не найден список товаров");
                    }

                    // Duplicate goods collapse to one key.
                    goods = new HashSet<string>(list.GoodRefs.Select().Select(i => i.Good.TypedKey));
                }

                while (true)
                {
                    // Each iteration runs under a catch-all, so any failure, including one from
                    // Wait, is discarded and the loop starts over.
                    try
                    {
                        if (!Owner.IsStarted)
                            return null;

                        Wait();

                        if (Transaction.OperType == OperType.ИзменениеКоличестваТовараВБуфере)
                        {
                            if (!Owner.UseList)
                                return CreateViolation(base.ViolationType, Transaction);
                            else
                            {
                                // A change to an unlisted good is ignored and the loop waits for
                                // the next transaction.
                                if (goods.Contains(Transaction.Good.TypedKey))
                                    return CreateViolation(base.ViolationType, Transaction);
                            }
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
