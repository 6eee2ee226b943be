/*
 * Flags a receipt whose total (OperType.Итог) arrives at least Timeout after the latest cash
 * drawer opening in it. Optionally, a storno or a bonus-card payment in the same receipt is also
 * required. ProcessTransaction records the latest opening and sets flags for item deletions, line
 * cancellations and bonus payments; StartDocument and FinishDocument reset all three. The
 * violation points at the drawer-opening transaction.
 */
using System;
using PSBase;
using PSSDB;
using LORSAVIO;
using PSServerBase;


namespace PSStandartScenario
{
  
  [PSDBAutoCreateAttribute(false)]
  public sealed class PSSCNTorvezaTimeOpenDrawer : PSSCNDocDistributor
  {
    [PSBinaryConfigField]
    [PSControlGenerate(PSControlType.TimeSpan, "Допустимый таймаут")]
    public TimeSpan Timeout{ get; set; }

    [PSBinaryConfigField]
    [PSControlGenerate(caption: "Чек включает операцию 'Удаление(сторно) товара'")]
    public bool IsStorno { get; set; }

    [PSBinaryConfigField]
    [PSControlGenerate(caption: "Чек включает операцию оплаты бонусами")]
    public bool IsBonusPay { get; set; }

    public PSSCNTorvezaTimeOpenDrawer() :
      base("PSSCNTorvezaTimeOpenDrawer", 2007, "Длительное незакрытие денежного ящика", 1, "Автоматические", "После открытия денежного ящика проходит большой интервал до закрытия чека. В это время кассир может пересчитывать деньги - возможно, с целью дальнейшего изъятия образовавшегося неучтенного излишка денежных средств")
    {
      Timeout = TimeSpan.FromSeconds(30);
      IsStorno = false;
      IsBonusPay = false;
    }

    protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
    {
      return new Context(this, transaction);
    }
    sealed class Context : PSSCNDocContext
    {
      new public PSSCNTorvezaTimeOpenDrawer Owner
      {
        get { return (PSSCNTorvezaTimeOpenDrawer)base.Owner; }
      }
      /// <summary>
      /// Latest drawer opening in the receipt. The total is compared with it inclusively: with the
      /// default 30-second Timeout, an opening at second 0 and a total at second 30 fire.
      /// </summary>
      PSDBTransaction f_last_open;
      Boolean f_was_storno;
      Boolean f_was_bonuspay;

      public Context(PSSCNTorvezaTimeOpenDrawer owner, PSDBTransaction transaction)
        : base(owner, transaction)
      {
      }

      public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
      {
        // A later opening replaces an earlier one, so time is measured from the last opening
        // before the total.
        if (transaction.OperType == OperType.ОткрытКассовыйЯщик)
          f_last_open = transaction;
        else if (transaction.OperType == OperType.УдалениеТовараИзДокумента || transaction.OperType == OperType.ОтменаСтрокиТовара)
          f_was_storno = true;
        else if (transaction.OperType == OperType.ОплатаВыплата && transaction.PayType == PSDBPayType.BonusCard)
          f_was_bonuspay = true;
        else if (transaction.OperType == OperType.Итог && f_last_open != null && transaction.Date - f_last_open.Date >= this.Owner.Timeout)        
        {
          // With IsStorno on, a storno alone is enough, and a bonus payment is also enough if
          // IsBonusPay is on too. With only IsBonusPay on, a bonus payment is required. With
          // neither, the time condition alone fires.
          if (this.Owner.IsStorno)
          {
            if(f_was_storno || (this.Owner.IsBonusPay && f_was_bonuspay))
              return CreateViolation(vtype, f_last_open);
          }
          else if (this.Owner.IsBonusPay)
          {
            if(f_was_bonuspay)
              return CreateViolation(vtype, f_last_open);
          }
          else
          {
            return CreateViolation(vtype, f_last_open);
          }
        }
        return null;
      }

      public override void StartDocument(PSDBTransaction transaction)
      {
        f_last_open = null;
        f_was_bonuspay = false;
        f_was_storno = false;
      }

      public override void FinishDocument(PSDBTransaction transaction)
      {
        f_last_open = null;
        f_was_bonuspay = false;
        f_was_storno = false;
      }
    }
  }
}
