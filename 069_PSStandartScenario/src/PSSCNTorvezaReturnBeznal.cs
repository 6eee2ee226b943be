/*
 * Flags a return receipt in which a card registration (OperType.РегистрацияКарты) comes before an
 * OperType.ЗапросМягкогоЧека transaction. StartDocument stores the opening transaction and clears
 * the card flag. ProcessTransaction ignores receipts other than returns and reports against the
 * opening transaction.
 */
using System;
using PSBase;
using PSSDB;
using LORSAVIO;
using PSServerBase;


namespace PSStandartScenario
{
  [PSDBAutoCreateAttribute(false)]
  public sealed class PSSCNTorvezaReturnBeznal : PSSCNDocDistributor
  {
    public PSSCNTorvezaReturnBeznal() :
      base("PSSCNTorvezaReturnBeznal", 2010, "[Torveza] Возврат по \"мягкому чеку\" на карту", 1, "Автоматические", "Возврат по \"мягкому чеку\" на карту")
    {
    }

    protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
    {
      return new Context(this, transaction);
    }

    sealed class Context : PSSCNDocContext
    {
      new public PSSCNTorvezaReturnBeznal Owner
      {
        get { return (PSSCNTorvezaReturnBeznal)base.Owner; }
      }
      
      PSDBTransaction f_open_doc;
      Boolean f_has_beznal = false;

      public Context(PSSCNTorvezaReturnBeznal owner, PSDBTransaction transaction) :
        base(owner, transaction)
      {
      }

      public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
      {      
        // f_open_doc must be set by StartDocument before the first transaction; receipts other
        // than returns never report.
        if (f_open_doc.DocumentType != PSDBDocumentType.Return)
          return null;

        if (transaction.OperType == OperType.РегистрацияКарты)
        {
          f_has_beznal = true;
        }

        // Order matters: a request before any card registration is ignored. The flag is not
        // cleared, so every request after a registration returns a new violation.
        if (transaction.OperType == OperType.ЗапросМягкогоЧека)
        {
          if (f_has_beznal)
          {
            return CreateViolation(vtype, f_open_doc);
          }
        }

        return null;
      }

      public override void StartDocument(PSDBTransaction transaction)
      {
        f_open_doc = transaction;
        f_has_beznal = false;
      }

      public override void FinishDocument(PSDBTransaction transaction)
      {
      }
    }
  }
}
