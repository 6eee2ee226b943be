/*
 * Watches one cash register's transaction stream and raises a violation once the goods additions
 * from a configured control list reach QuantityMax across a run of consecutive receipts.
 * CreateStreamContext builds one Context per cash. Context.Run loads the list keys once, then
 * loops on Wait and collects the IDs of matching additions. A receipt total with no matching
 * addition clears the collected IDs, so the count only grows while every receipt in the run
 * contains list goods.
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
  public sealed class PSSCNPrizmagiftCard : PSSCNStream
  {
    [PSBinaryConfigField]
    [PSControlGenerate(PSControlType.IntegerBox, "Граница розничной закупки")]
    public int QuantityMax { get; set; }

    [PSBinaryConfigField]
    [PSControlGenerate(PSControlType.ReferenceCombo, "Контрольный список товаров", "good_list")]
    public Int32 ListCode { get; set; }

    public PSSCNPrizmagiftCard() :
      base("PSSCNPrizmagiftCard", 2014, "Продажа подарочных карт", 1, "Автоматическиие", "Фиксирование событий продажи подарочных карт, входящих в контрольный список")
    {
      ListCode = 0;
      QuantityMax = 5;
    }

    protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
    {
      return new Context(this, cash);
    }

    sealed class Context : PSSCNStreamContext
    {
      new public PSSCNPrizmagiftCard Owner
      {
        get { return (PSSCNPrizmagiftCard)base.Owner; }
      }
      /// <summary>
      /// Typed keys of the control list's goods; stays null when the list is missing or empty, and
      /// then Run skips every transaction.
      /// </summary>
      HashSet<string> goods;
      PSDBViolation violation;
      /// <summary>
      /// IDs of matching additions, kept across receipts until a receipt ends without one.
      /// </summary>
      List<Guid> lst_salecards;
      Boolean f_sale_card = false;

      public Context(PSSCNPrizmagiftCard owner, PSDBCash cash) :
        base(owner, cash)
      {
        lst_salecards = new List<Guid>();
      }

      protected override PSDBViolation Run()
      {
        PSDBGoodList gls = PSStatic.GetDatabase(false).GoodLists.GetByKey(Owner.ListCode);
        if (gls != null && gls.GoodRefs.Count() > 0)
        {
          goods = new HashSet<String>(gls.GoodRefs.Select().Select(i=>i.Good.TypedKey));
        }

        while (true)
        {
          try
          {
            // Checked before each Wait, so stopping the owner ends the loop with no violation.
            if (!Owner.IsStarted)
              return null;
            Wait();
            if (gls == null)
              continue;
            if (goods == null)
              continue;
            if (Transaction.OperType == OperType.ДобавлениеТовараВДокумент)
            {
              if (goods.Contains(Transaction.Good.TypedKey))
              {
                lst_salecards.Add(Transaction.ID);
                f_sale_card = true;
              }
              // Checked on every addition, matching or not. Example: with QuantityMax 5 and two
              // matching additions per receipt, the first matching addition of the third receipt
              // brings the count to 5 and fires.
              if (lst_salecards.Count >= Owner.QuantityMax)
              {
                // If a violation from an earlier threshold hit is still held, it gets the longer
                // ID list and Run returns null instead of creating another.
                if (violation != null)
                {
                  violation.SetRelatedTrans(lst_salecards.ToArray());
                  violation.Update();
                  return null;
                }
                violation = CreateViolation(ViolationType, Transaction);
                violation.SetRelatedTrans(lst_salecards.ToArray());
                return violation;
              }
            }
            else if (Transaction.OperType == OperType.Итог)
            {
              if (!f_sale_card)
              {
                // Clearing violation as well means the next threshold hit creates a fresh
                // violation.
                lst_salecards.Clear();
                violation = null;
              }
              f_sale_card = false;
            }
          }
          catch { }
        }
      }
    }
  }
}
