/*
 * Flags a long pause between two item additions entered by scanner or typed barcode within one
 * document. When the gap between consecutive such additions is longer than MinTimeout and shorter
 * than MaxTimeout, the earlier addition is reported. Context keeps the last such addition in
 * f_last_add. Most other operations clear it, while Quantize, ЗапросБаланса, GetUnitsMemory and
 * ВводИнформации pass through untouched. Document start and finish also clear it.
 */
using PSSDB;
using PSServerBase;
using LORSAVIO;
using System;
using PSBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5MissedScan : PSSCNDocDistributor
    {

        [PSControlGenerate(PSControlType.TimeSpan, "Минимальный таймаут")
        , PSBinaryConfigField]
        public TimeSpan MinTimeout { get; set; }

        [PSControlGenerate(PSControlType.TimeSpan, "Максимальный таймаут")
        , PSBinaryConfigField]
        public TimeSpan MaxTimeout { get; set; }

        public PSSCNX5MissedScan()
            : base("PSSCNX5MissedScan", 1008, "Пропуск товара при сканировании", 1, "Автоматические",
                "В процессе обработки товара кассир может не заметить, что штрих-код какого-либо товара не считался. \r\n" +
                "При этом возникает заметная пауза (например, 7 сек.) между предыдущим и последующим считыванием товара.\r\n" +
                "В нормальной ситуации пауза между считываниями двух последовательных товаров существенно меньше (например, 3 сек.).\r\n" +
                "Кассир переходит к считыванию следующего товара. При этом не отсканированный товар отпускается бесплатно.")
        {
            // Defaults: gaps between 50 seconds and 10 minutes count, so a 2-minute gap is
            // flagged, while a 30-second or 15-minute gap is not.
            MinTimeout = TimeSpan.FromSeconds(50);
            MaxTimeout = TimeSpan.FromMinutes(10);
        }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }


        sealed class Context : PSSCNDocContext
        {
            PSDBTransaction f_last_add;

            new public PSSCNX5MissedScan Owner { get { return (PSSCNX5MissedScan)base.Owner; } }
            public Context(PSSCNX5MissedScan owner, PSDBTransaction transaction) : base(owner, transaction) { }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                // Additions entered any other way fall to the else branch and clear the reference,
                // just like unrelated operations.
                if (transaction.OperType == OperType.ДобавлениеТовараВДокумент &&
                    (transaction.InputKind == PSDBInputKind.ManuaBarcode || transaction.InputKind == PSDBInputKind.Scanner))
                {
                    // With no earlier addition the gap is zero and the check below fails, so the
                    // first scan only becomes the reference. Both bounds are strict, so a gap
                    // exactly equal to MinTimeout or MaxTimeout is not flagged.
                    var diff = f_last_add != null ? transaction.Date - f_last_add.Date : TimeSpan.Zero;
                    if (f_last_add != null && diff > Owner.MinTimeout && diff < Owner.MaxTimeout)
                    {
                        PSDBViolation retval = CreateViolation(vtype, f_last_add);
                        // After a report the pair is used up: the current addition is not stored,
                        // so the next scan starts a fresh pair.
                        f_last_add = null;
                        return retval;
                    }
                    else
                        f_last_add = transaction;
                }
                else
                    if (transaction.OperType != OperType.Quantize && transaction.OperType != OperType.ЗапросБаланса &&
                        transaction.OperType != OperType.GetUnitsMemory &&  transaction.OperType != OperType.ВводИнформации)
                        f_last_add = null;
                return null;

            }

            public override void StartDocument(PSDBTransaction transaction)
            {
                f_last_add = null;
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {
                f_last_add = null;
            }
        }
    }
}
