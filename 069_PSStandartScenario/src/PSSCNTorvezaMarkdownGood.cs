/*
 * Flags a receipt that contains a goods addition whose name starts with "уц" after leading
 * whitespace is trimmed and the name is lowercased. ProcessTransaction remembers the matching
 * addition and reports it when the receipt total (OperType.Итог) arrives. StartDocument clears it
 * for each new receipt.
 */
using System;
using PSBase;
using PSSDB;
using LORSAVIO;
using PSServerBase;


namespace PSStandartScenario
{
  
  [PSDBAutoCreate(false)]
  public sealed class PSSCNTorvezaMarkdownGood : PSSCNDocDistributor
  {
    public PSSCNTorvezaMarkdownGood() :
      base("PSSCNTorvezaMarkdownGood", 2006, "Продажа уцененного товара",1, "Автоматические", "Мошенничество может быть связано с тем, что кто-то (покупатель или сотрудник торгового зала) переклеил «зебру» с дешевого товара на дорогой.")
    {
    }

    protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
    {
      return new Context(this, transaction);
    }

    sealed class Context : PSSCNDocContext
    {
      new public PSSCNTorvezaMarkdownGood Owner
      {
        get { return (PSSCNTorvezaMarkdownGood)base.Owner; }
      }
      /// <summary>
      /// Each match overwrites this field, so it holds the latest matching addition in the receipt.
      /// </summary>
      PSDBTransaction f_first_markdown;

      public Context(PSSCNTorvezaMarkdownGood owner, PSDBTransaction transaction) :
        base(owner, transaction)
      {
      }

      public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
      {
        if (transaction.OperType == OperType.ДобавлениеТовараВДокумент)
        {
          // Example: a name of "  Уц. стул" becomes "уц. стул" and matches; a null name is
          // skipped.
          if (transaction.Name != null && transaction.Name.TrimStart().ToLower().StartsWith("уц"))
            f_first_markdown = transaction;
        }
        else if (transaction.OperType == OperType.Итог && f_first_markdown != null)
          return CreateViolation(vtype, f_first_markdown);
        return null;
      }

      public override void StartDocument(PSDBTransaction transaction)
      {
        f_first_markdown = null;
      }

      /// <summary>
      /// Nothing is reset here; only StartDocument clears f_first_markdown.
      /// </summary>
      public override void FinishDocument(PSDBTransaction transaction)
      {
      }
    }
  }
}
