/*
 * Flags a return receipt in one of two cases. In the first, an OperType.Инкассация transaction is
 * followed by an OperType.ЗапросМягкогоЧека transaction. In the second, a cash payment
 * (OperType.ОплатаВыплата with PSDBPayType.Cash) is followed by the receipt total. StartDocument
 * stores the opening transaction and clears both flags.
 */
using System;
using PSBase;
using PSSDB;
using LORSAVIO;
using PSServerBase;


namespace PSStandartScenario
{
  [PSDBAutoCreateAttribute(false)]
  public sealed class PSSCNTorvezaReturnNal : PSSCNDocDistributor
  {
    public PSSCNTorvezaReturnNal() :
      base("PSSCNTorvezaReturnBeznal", 2011, "[Torveza] Возврат по \"мягкому чеку\" наличными", 1, "Автоматические", "Возврат по \"мягкому чеку\" наличными")
    {
    }

    protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
    {
      return new Context(this, transaction);
    }

    sealed class Context : PSSCNDocContext
    {
      new public PSSCNTorvezaReturnNal Owner
      {
        get { return (PSSCNTorvezaReturnNal)base.Owner; }
      }
      
      PSDBTransaction f_open_doc;
      Boolean f_has_encash = false;
      Boolean f_has_nal = false;

      public Context(PSSCNTorvezaReturnNal owner, PSDBTransaction transaction) :
        base(owner, transaction)
      {
      }

      public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
      {      
        // f_open_doc is set to null once a violation is raised, so each receipt yields at most one
        // violation.
        if (f_open_doc == null || f_open_doc.DocumentType != PSDBDocumentType.Return)
          return null;

        if (transaction.OperType == OperType.Инкассация)
        {
          f_has_encash = true;
        }
        else if (transaction.OperType == OperType.ОплатаВыплата && transaction.PayType == PSDBPayType.Cash)
        {
          f_has_nal = true;
        }

        // && binds tighter than ||, so each flag pairs only with its own operation type.
        if (transaction.OperType == OperType.ЗапросМягкогоЧека && f_has_encash || transaction.OperType == OperType.Итог && f_has_nal)
        {
          PSDBViolation v = CreateViolation(vtype, f_open_doc);
          f_open_doc = null;
          return v;
        }

        return null;
      }

      public override void StartDocument(PSDBTransaction transaction)
      {
        f_open_doc = transaction;
        f_has_encash = false;
        f_has_nal = false;
      }

      public override void FinishDocument(PSDBTransaction transaction)
      {
      }
    }
  }
}
