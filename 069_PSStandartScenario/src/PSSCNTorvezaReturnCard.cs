/*
 * Flags a sale document in which an item is added whose trimmed name starts with "Возвратная ".
 * StartDocument stores the opening transaction in f_open_doc, and ProcessTransaction checks each
 * later addition against it. The violation points at the stored opening transaction, not at the
 * item addition.
 */
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;
using System;



namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNTorvezaReturnCard : PSSCNDocDistributor
    {
        public PSSCNTorvezaReturnCard() : base("PSSCNTorvezaReturnCard", 2016, "[Torveza] Возврат по \"мягкому чеку\" на возвратную карту", 1, "Автоматические", "Возврат по \"мягкому чеку\" на возвратную карту")
        {
        }

        protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
        {
            return new Context(this, transaction);
        }


        sealed class Context : PSSCNDocContext
        {
            PSDBTransaction f_open_doc;
            new public PSSCNTorvezaReturnCard Owner { get { return (PSSCNTorvezaReturnCard)base.Owner; } }
            public Context(PSSCNTorvezaReturnCard owner, PSDBTransaction transaction) : base(owner, transaction) { }

            public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
            {
                // Nothing is checked when no start is stored or the stored document is not a Sale.
                // This also covers the time after a violation has cleared the field.
                if (f_open_doc == null || f_open_doc.DocumentType != PSDBDocumentType.Sale)
                    return null;
                if (transaction.OperType == OperType.ДобавлениеТовараВДокумент && transaction.Name.Trim().StartsWith("Возвратная "))
                {
                    PSDBViolation retval = CreateViolation(vtype, f_open_doc);
                    // Clearing the stored start limits the result to one violation for each opened
                    // document until StartDocument runs again.
                    f_open_doc = null;
                    return retval;
                }
                return null;

            }

            public override void StartDocument(PSDBTransaction transaction)
            {
                f_open_doc = transaction;
            }

            public override void FinishDocument(PSDBTransaction transaction)
            {
                
            }
        }
    }
}
