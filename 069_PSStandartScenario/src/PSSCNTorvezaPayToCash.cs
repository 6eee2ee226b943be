/*
 * Watches each cash register's transaction stream and raises a violation when a cash deposit
 * (OperType.ВнесениеДенегВКассу) carries a document total at or below MinSum. Each Run call waits
 * for one transaction and judges only that one, keeping no state between calls.
 */
using System;
using PSBase;
using PSSDB;
using LORSAVIO;
using PSServerBase;


namespace PSStandartScenario
{
  [PSDBAutoCreateAttribute(false)]
  public sealed class PSSCNTorvezaPayToCash : PSSCNStream
  {
    [PSBinaryConfigField]
    [PSControlGenerate(PSControlType.DecimalBox, "Минимальная сумма внесения в кассу")]
    public decimal MinSum { get; set; }

    public PSSCNTorvezaPayToCash()
      : base("PSSCNTorvezaPayToCash", 2012, "Внесение малой суммы в кассу", 1, "Автоматическиие", "Кассир осуществляет операцию внесения в кассу, чтобы открыть денежный ящик. При этом сумма внесения незначительна")
    {
      MinSum = 10;
    }

    protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
    {
      return new Context(this, cash);
    }

    sealed class Context : PSSCNStreamContext
    {
      new public PSSCNTorvezaPayToCash Owner
      {
        get { return (PSSCNTorvezaPayToCash)base.Owner; }
      }
      
      public Context(PSSCNTorvezaPayToCash owner, PSDBCash cash) :
        base(owner, cash)
      {
      }

      protected override PSDBViolation Run()
      {
        Wait();

        if (Transaction.OperType == OperType.ВнесениеДенегВКассу)
        {
          // A deposit without a total is never flagged.
          if (Transaction.TotalDoc.HasValue)
          {            
            // The test is inclusive: with the default MinSum of 10, a deposit of 10 is flagged and
            // 10.01 is not.
            if (Transaction.TotalDoc.Value <= Owner.MinSum)
            {
              return CreateViolation(ViolationType, this.Transaction);
            }
          }
        }

        return null;
      }
    }
  }
}
