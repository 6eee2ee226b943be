/*
 * Flags a receipt in which a transaction with OperType code 6056 is followed by registration of an
 * account-type card. Optionally, the receipt must also contain a good from a control list.
 * CreateContext loads the list keys into Goods on its first call, and every Context created
 * afterwards shares that set. Each Context keeps per-receipt state that StartDocument and
 * FinishDocument reset, and reports against the transaction that opened the receipt.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PSBase;
using PSSDB;
using LORSAVIO;
using PSServerBase;


namespace PSStandartScenario
{
  [PSDBAutoCreateAttribute(false)]
  public sealed class PSSCNTorvezaInstallment : PSSCNDocDistributor
  {
    [PSBinaryConfigField]
    [PSControlGenerate(caption: "Фильтровать событие по товарам")]
    public Boolean UseList { get; set; }

    [PSBinaryConfigField]
    [PSControlGenerate(PSControlType.ReferenceCombo, "Контрольный список товаров", "good_list")]
    public Int32 ListCode { get; set; }
    
    public HashSet <String> Goods
    {
      get
      {
        return f_goods;
      }
    }
    /// <summary>
    /// Once set, the list is never loaded again by this object, so a later change of ListCode has
    /// no effect here.
    /// </summary>
    Boolean f_was_run;
    HashSet<string> f_goods;

    public PSSCNTorvezaInstallment() :
      base("PSSCNTorvezaInstallment", 2015, "[Torveza] Продажа в рассрочку", 1, "Автоматические", "Продажа товаров в рассрочку")
    {
      ListCode = 0;
    }

    protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
    {
      if (!f_was_run)
      {
        f_was_run = true;
        PSDBGoodList gls = PSStatic.GetDatabase(false).GoodLists.GetByKey(ListCode);
        if (gls != null && gls.GoodRefs.Count() > 0)
        {
          f_goods = new HashSet<String>(gls.GoodRefs.Select().Select(i => i.Good.TypedKey));
        }
      }
      return new Context(this, transaction);
    }

    sealed class Context : PSSCNDocContext
    {
      new public PSSCNTorvezaInstallment Owner
      {
        get { return (PSSCNTorvezaInstallment)base.Owner; }
      }      
      PSDBTransaction f_open_doc;
      PSDBTransaction f_recovery_trans;
      Boolean f_was_good;

      public Context(PSSCNTorvezaInstallment owner, PSDBTransaction transaction) :
        base(owner, transaction)
      {
      }

      public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
      {
        if (Owner.UseList)
        {
          // With UseList on, a missing or empty list means no transaction ever produces a
          // violation.
          if (Owner.Goods == null || Owner.Goods.Count() == 0)
          {
            return null;
          }

          if (transaction.OperType == OperType.ДобавлениеТовараВДокумент)
          {
            if (Owner.Goods.Contains(transaction.Good.TypedKey))
            {
              f_was_good = true;
            }
          }
        }

        // The 6056 transaction is only remembered; a later account card registration in the same
        // receipt is what reports.
        if ((int)transaction.OperType == 6056)
        {
          f_recovery_trans = transaction;
        }
        else if (transaction.OperType == OperType.РегистрацияКарты && transaction.CardType == PSDBCardType.Account && f_recovery_trans != null)
        {
          // Without UseList any such pairing counts; with it, a list good must have been added
          // earlier in the receipt. Clearing f_recovery_trans means another card registration
          // needs a new 6056 transaction before it reports again.
          if (!Owner.UseList || f_was_good)
          {
            f_recovery_trans = null;
            return CreateViolation(vtype, f_open_doc);
          }
        }
        return null;
      }

      public override void StartDocument(PSDBTransaction transaction)
      {
        f_was_good = false;
        f_open_doc = transaction;
        f_recovery_trans = null;
      }

      public override void FinishDocument(PSDBTransaction transaction)
      {
        f_was_good = false;
        f_open_doc = null;
        f_recovery_trans = null;
      }
    }
  }
}
