/*
 * Reports a sale receipt in which an OperType.ЗапросМягкогоЧека transaction occurs and ties the
 * violation to the transaction that opened the receipt. StartDocument stores that opening
 * transaction, and ProcessTransaction reads its DocumentType, so StartDocument must run before the
 * first ProcessTransaction call.
 */
using PSBase;
using PSSDB;
using LORSAVIO;
using PSServerBase;


namespace PSStandartScenario
{
  [PSDBAutoCreateAttribute(false)]
  public sealed class PSSCNTorvezaInternetOrder : PSSCNDocDistributor
  {
    public PSSCNTorvezaInternetOrder() :
      base("PSSCNTorvezaInternetOrder", 2009, "[Torveza] Интернет-заказ", 1, "Автоматические", "Продажа на основе Интернет-заказа")
    {
    }

    protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
    {
      return new Context(this, transaction);
    }

    sealed class Context : PSSCNDocContext
    {
      new public PSSCNTorvezaInternetOrder Owner
      {
        get { return (PSSCNTorvezaInternetOrder)base.Owner; }
      }
      PSDBTransaction f_open_doc;

      public Context(PSSCNTorvezaInternetOrder owner, PSDBTransaction transaction) :
        base(owner, transaction)
      {
      }

      public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
      {        
        // Receipts of any other document type never produce a violation.
        if (f_open_doc.DocumentType != PSDBDocumentType.Sale)
          return null;
        
        if (transaction.OperType == OperType.ЗапросМягкогоЧека)
        {
          // No flag stops repeats, so each such request in a sale receipt returns a new violation.
          return CreateViolation(vtype, f_open_doc);
        }

        return null;
      }

      public override void StartDocument(PSDBTransaction transaction)
      {
        f_open_doc = transaction;       
      }

      /// <summary>
      /// f_open_doc is left as it is; the next StartDocument replaces it.
      /// </summary>
      public override void FinishDocument(PSDBTransaction transaction)
      {
      }
    }
  }
}
