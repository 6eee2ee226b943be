/*
 * Watches a cash register's stream for a return receipt followed by a sale receipt that has the
 * same goods names at a clearly lower total. Each Run call waits for one transaction and updates
 * state that lasts across calls. A document start records the document type, each addition appends
 * the item name to the return or the sale list, and a total either stores the return amount or
 * compares the sale with it. The violation is attached to the transaction that opened the sale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PSBase;
using PSSDB;
using LORSAVIO;
using PSServerBase;


namespace PSStandartScenario
{
  [PSDBAutoCreateAttribute(false)]
  public sealed class PSSCNTorvezaReturnAndSale : PSSCNStream
  {
    [PSBinaryConfigField]
    [PSControlGenerate(PSControlType.IntegerBox, "Максимально допустимое расхождение, %")]
    public int Discount { get; set; }

    public PSSCNTorvezaReturnAndSale()
      : base("PSSCNTorvezaReturnAndSale", 2008, "Возврат и повторная продажа товара по более низкой цене", 1, "Автоматическиие", "Кассир делает возвратный чек по предыдущей продаже и затем оформляет чек Продажи(те же позиции) с начислением скидки. Т.о. происходит монетизация бонусов с карты\r\n")
    {
      Discount = 10;
    }

    protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
    {
      return new Context(this, cash);
    }


    sealed class Context : PSSCNStreamContext
    {
      new public PSSCNTorvezaReturnAndSale Owner
      {
        get { return (PSSCNTorvezaReturnAndSale)base.Owner; }
      }       
      PSDBTransaction f_last_sale;
      /// <summary>
      /// Only return and sale starts change this; a document of any other type leaves the previous
      /// value in place.
      /// </summary>
      PSDBDocumentType f_doc_type;
      /// <summary>
      /// Absolute total of the latest return; it stays until another return's total replaces it,
      /// even across unrelated sales.
      /// </summary>
      double f_total_return;
      double f_total_sale;
      List<String> f_lst_goods_return = new List<string>();
      List<String> f_lst_goods_sale = new List<string>();
      bool f_pos_equal = true;

      public Context(PSSCNTorvezaReturnAndSale owner, PSDBCash cash) :
        base(owner, cash)
      {
      }

      protected override PSDBViolation Run()
      {
        Wait();
        
        if (this.Transaction.OperType == OperType.НачалоДокумента)
        {
          if(this.Transaction.DocumentType == PSDBDocumentType.Return)
          {
            f_doc_type = this.Transaction.DocumentType;
            // Only the return list is cleared at a return's start; the sale list is cleared when a
            // sale starts.
            f_lst_goods_return.Clear();            
          }
          else if(this.Transaction.DocumentType == PSDBDocumentType.Sale)
          {
            f_last_sale = this.Transaction;
            f_doc_type = PSDBDocumentType.Sale;
            f_lst_goods_sale.Clear();
          }
          return null;
        }

        if(this.Transaction.OperType == OperType.ДобавлениеТовараВДокумент)
        {
          if(f_doc_type == PSDBDocumentType.Return)
          {
            f_lst_goods_return.Add(this.Transaction.Name);
          }
          if (f_doc_type == PSDBDocumentType.Sale)
          { 
            f_lst_goods_sale.Add(this.Transaction.Name);
          }
          return null;
        }

        if (this.Transaction.OperType == OperType.Итог)
        {
          if (this.Transaction.TotalDoc.HasValue)
          {
            if (f_doc_type == PSDBDocumentType.Return)
            {           
              f_total_return = (double)Math.Abs(this.Transaction.TotalDoc.Value);
            }
            else if (f_doc_type == PSDBDocumentType.Sale)
            {
              // The counts must match, then each sale name must appear in the return list.
              // Duplicates are not paired one to one, so a sale of [A, A] against a return of [A,
              // B] passes.
              if (f_lst_goods_sale.Count() == f_lst_goods_return.Count())
              {
                f_total_sale = (double)this.Transaction.TotalDoc.Value;
                f_pos_equal = true;
                foreach (String str in f_lst_goods_sale)
                {
                  if (!f_lst_goods_return.Contains(str))
                  {
                    f_pos_equal = false;
                    break;
                  }
                }
                if (f_pos_equal)
                {
                  if(f_total_sale < f_total_return)
                  {
                    // Example: with Discount 10 and a return of 1000 the threshold is 100. A sale
                    // of 900 (difference 100) fires; a sale of 950 does not.
                    double percent = Owner.Discount / 100d * f_total_return;
                    if ((f_total_return - f_total_sale) >= percent)
                    {
                      PSDBViolation violation = CreateViolation(base.ViolationType, f_last_sale);
                      // Emptying the return list means a later sale with any items no longer
                      // matches this return.
                      f_lst_goods_return.Clear();
                      f_lst_goods_sale.Clear();
                      return violation;
                    }
                  }
                }
              }
            }
          }
        }
        return null;
      }
    }
  }
}
