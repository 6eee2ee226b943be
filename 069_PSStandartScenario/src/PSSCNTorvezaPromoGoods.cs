/*
 * Flags a receipt whose goods quantities exceed QuantityMax, in one of two modes chosen by
 * UseList. With UseList on, the quantities of control-list goods are summed across the receipt and
 * the violation points at the opening transaction. Without it, a single addition whose own
 * quantity exceeds the limit is flagged and the violation points at that addition. CreateContext
 * loads the list keys once into Goods, which all contexts share, and f_was_violation allows at
 * most one violation per receipt.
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
  public sealed class PSSCNTorvezaPromoGoods : PSSCNDocDistributor
  {
    [PSBinaryConfigField]
    [PSControlGenerate(PSControlType.IntegerBox, "Граница розничной закупки")]
    public int QuantityMax{ get; set; }

    [PSBinaryConfigField]
    [PSControlGenerate(caption: "Фильтровать событие по товарам")]
    public Boolean UseList { get; set; }

    [PSBinaryConfigField]
    [PSControlGenerate(PSControlType.ReferenceCombo, "Контрольный список товаров", "good_list")]
    public Int32 ListCode { get; set; }

    public HashSet<String> Goods
    {
      get 
      {
        return f_goods;
      }
    }
    Boolean f_was_run;
    HashSet<string> f_goods;

    public PSSCNTorvezaPromoGoods() :
      base("PSSCNTorvezaPromoGoods", 2013, "Оптовый выкуп товаров", 1, "Автоматические", "В чеке фигурирует большое количество товара. Например, может осуществляться оптовый выкуп акционных товаров")
    {
      ListCode = 0;
      QuantityMax = 5;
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
      new public PSSCNTorvezaPromoGoods Owner
      {
        get { return (PSSCNTorvezaPromoGoods)base.Owner; }
      }
      Decimal f_quantity;
      PSDBTransaction f_open_doc;
      Boolean f_was_violation = false;

      public Context(PSSCNTorvezaPromoGoods owner,PSDBTransaction transaction) :
        base(owner,transaction)
      {
      }

      public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
      {
        // After a violation, every further transaction is ignored until StartDocument or
        // FinishDocument resets the flag.
        if (f_was_violation)
          return null;
        if (transaction.OperType == OperType.ДобавлениеТовараВДокумент)
        {
          // Additions without a quantity are ignored in both modes.
          if (transaction.Quantity != null)
          {
            if (Owner.UseList)
            {
              // Goods is null when the list is missing or empty, so UseList then turns the check
              // off entirely.
              if (Owner.Goods == null)
              {
                return null;
              }
              if (Owner.Goods.Contains(transaction.Good.TypedKey))
              {
                this.f_quantity += (Decimal)transaction.Quantity;
                // The test is strictly greater: with QuantityMax 5, additions of 2, 2 and 1 reach
                // 5 with no violation, and a further 0.5 makes 5.5 and fires.
                if (f_quantity > Owner.QuantityMax)
                {
                  f_was_violation = true;
                  return CreateViolation(vtype, f_open_doc);
                }
              }
            }
            else
            {
              // Each addition is judged alone here, so two additions of 3 never fire with the
              // default of 5.
              if (transaction.Quantity > Owner.QuantityMax)
              {
                f_was_violation = true;
                return CreateViolation(vtype, transaction);
              }
            }
          }
        }
        return null;
      }

      public override void StartDocument(PSDBTransaction transaction)
      {
        f_was_violation = false;
        f_open_doc = transaction;
        // The running sum is reset only here, not in FinishDocument.
        f_quantity = 0;
      }

      public override void FinishDocument(PSDBTransaction transaction)
      {
        f_open_doc = null;
        f_was_violation = false;
      }
    }
  }
}
