/*
 * Flags a likely double scan. Two consecutive item additions count when they have the same good
 * and the same price, come no more than TimeoutMS milliseconds apart, and the second was entered
 * by scanner or by a typed barcode. Context keeps the previous addition in f_last_add, and any
 * other operation in between clears it, so only back-to-back additions pair up.
 */
using PSSDB;
using LORSAVIO;
using PSServerBase;
using System;
using PSBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5DoubleScan : PSSCNDocDistributor
    {
        [PSControlGenerate(PSControlType.DecimalBox, "Максимальный таймаут, мс")
        , PSBinaryConfigField]
        public decimal TimeoutMS { get; set; }

        public PSSCNX5DoubleScan()
            : base("PSSCNX5DoubleScan", 1006, "Ошибочное двойное сканирование", 1, "Автоматические",
                "Кассир ошибочно (умышленно) дважды сканирует один и тот же товар, " +
                "но при этом отмену повторно сканированного товара не делает. " +
                "Покупатель этого не замечает и платит за один и тот же товар дважды.")
        {
            // With the default of 333 ms, an identical second addition 250 ms after the first is
            // flagged, and one 400 ms after it is not.
            TimeoutMS = 333;
        }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }


        sealed class Context : PSSCNDocContext
        {
            PSDBTransaction f_last_add;

            new public PSSCNX5DoubleScan Owner { get { return (PSSCNX5DoubleScan)base.Owner; } }
            public Context(PSSCNX5DoubleScan owner, PSDBTransaction transaction) : base(owner, transaction) { }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                if (transaction.OperType == OperType.ДобавлениеТовараВДокумент)
                {
                    // A pair matches when Good.TypedKey and Price are equal and the gap is at most
                    // TimeoutMS. For example, additions at t and t+250 ms give 250 ms, which is
                    // within the 333 ms default.
                    if (f_last_add != null && f_last_add.Good.TypedKey == transaction.Good.TypedKey &&
                        f_last_add.Price == transaction.Price &&
                        transaction.Date - f_last_add.Date <= TimeSpan.FromMilliseconds((double)Owner.TimeoutMS))
                        if (transaction.InputKind == PSDBInputKind.Scanner || transaction.InputKind == PSDBInputKind.ManuaBarcode)
                        {
                            PSDBViolation retval = CreateViolation(vtype, transaction);
                            // Clearing the pair means a third identical scan becomes the new
                            // reference and is not flagged against the second.
                            f_last_add = null;
                            return retval;
                        }
                    // This is reached for every addition that was not reported, including a
                    // matching one entered some other way, so it always becomes the next
                    // reference.
                    f_last_add = transaction;
                }
                else
                    f_last_add = null;
                return null;

            }

            public override void StartDocument(PSDBTransaction transaction)
            {
               
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {
                
            }
        }
    }
}
