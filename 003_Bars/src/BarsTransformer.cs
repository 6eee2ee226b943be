/*
 * Sets up a transformer that pairs incoming event codes with codes on the other side and binds
 * named packet fields to columns of the database's transaction table. Load fetches the database
 * first and then registers event pairs and field bindings; the field bindings read f_db, so they
 * must run after it is set. Some bindings are tied to one code and compute the stored value with a
 * function. SetRefCodes lists the codes used for the master tables behind document type and pay
 * type.
 */
using System;
using System.Linq.Expressions;

using PSSDB;
using TORDENO.DataModel;
using PS3Intrf;
using PSServer3;

namespace Bars {
  public sealed class BarsTransformer: PSDicPacketTransformer {
    public BarsTransformer() :
      base("BarsTransformer") { }
    public override void Load() {
      // Must be assigned before AddFieldMappings runs, since that method reads f_db.Transactions.
      f_db = PSBase.PSStatic.GetDatabase(false);
      AddEventMappings();
      AddFieldMappings();
    }
    void AddEventMappings() {
      AddEventMapping(1001, 1);
      AddEventMapping(1002, 3);
      AddEventMapping(1003, 5);
      AddEventMapping(1004, 7);
      AddEventMapping(1005, 13);
      // Codes 10051 to 10054 share target 13 with 1005. They are told apart only by the pay type
      // bindings near the end of AddFieldMappings.
      AddEventMapping(10051, 13);
      AddEventMapping(10052, 13);
      AddEventMapping(10053, 13);
      AddEventMapping(10054, 13);
      AddEventMapping(1006, 4);
      AddEventMapping(1007, 18);
      AddEventMapping(1008, 17);
      AddEventMapping(1009, 20);
      AddEventMapping(1010, 30013);
      AddEventMapping(1011, 30014);
      AddEventMapping(2001, 30015);
      AddEventMapping(2002, 30016);
      AddEventMapping(3001, 30017);
      AddEventMapping(3002, 30018);
      AddEventMapping(4000, 30019);
    }
    void AddFieldMappings() {
      EntityTable<PSDBTransaction> t = f_db.Transactions;
      AddFieldMapping("CashNum", t.GetFieldDef(i => i.CashNo));
      AddFieldMapping("DateTime", t.GetFieldDef(i => i.Date));
      AddFieldMapping("UserID", t.GetFieldDef(i => i.Cashier));
      AddFieldMapping("UserName", t.GetFieldDef(i => i.CashierName));
      AddFieldMapping("ShiftNum", t.GetFieldDef(i => i.ShiftNumber));
      AddFieldMapping("DocumentNumber", t.GetFieldDef(i => i.DocumentNumber));
      AddFieldMapping("GoodsItem", t.GetFieldDef(i => i.Good));
      AddFieldMapping("GoodsName", t.GetFieldDef(i => i.Name));
      AddFieldMapping("GoodsPrice", t.GetFieldDef(i => i.Price));
      AddFieldMapping("GoodsQuant", t.GetFieldDef(i => i.Quantity));
      AddFieldMapping("GoodsAmount", t.GetFieldDef(i => i.Total));
      AddFieldMapping("TotalDoc", t.GetFieldDef(i => i.TotalDoc));
      AddFieldMapping("CardNum", t.GetFieldDef(i => i.CardNumber));
      AddFieldMapping("Payment", t.GetFieldDef(i => i.Payment));
      AddFieldMapping("DocumentID", t.GetFieldDef(i => i.FODocumentNumber));
      AddFieldMapping("GoodsPosDiscount", t.GetFieldDef(i => i.Discount));

      // GoodsPosID and TransactionID both bind to the same Number column.
      AddFieldMapping("GoodsPosID", t.GetFieldDef(i => i.Number));
      AddFieldMapping("TransactionID", t.GetFieldDef(i => i.Number));
      AddFieldMapping("ClientNameOld", t.GetFieldDef(i => i.OldValue));
      AddFieldMapping("CashID", t.GetFieldDef(i => i.Text));
      AddFieldMapping("PosType", t.GetFieldDef(i => i.ExtraInfo));
      AddFieldMapping("SumGain", t.GetFieldDef(i => i.CashBoxAmount));
      AddFieldMapping("ClientID", t.GetFieldDef(i => i.ClientID));
      AddFieldMapping("ClientName", t.GetFieldDef(i => i.ClientName));
      AddFieldMapping("ErrorCode", t.GetFieldDef(i => i.ErrorCode));
      AddFieldMapping("SumReturn", t.GetFieldDef(i => i.SumReturn));
      AddFieldMapping("SumBonus", t.GetFieldDef(i => i.SumBonus));
      AddFieldMapping("INN", t.GetFieldDef(i => i.INN));
      AddFieldMapping("LimitTimeOut", t.GetFieldDef(i => i.LimitOut));

      // This lambda ignores both of its arguments and always yields 1. Each EventID binding below
      // likewise returns a fixed value for the code given as its third argument.
      AddFieldMapping("EventID", t.GetFieldDef(i => i._DocumentType), 2, (p, v) => 1);
      AddFieldMapping("EventID", t.GetFieldDef(i => i._DocumentType), 3, (p, v) => 2);

      // The value is converted to int. 1 and 2 pass through, and any other number becomes 0, so a
      // value of 7 is stored as 0. Convert.ToInt32 yields 0 for null and throws on text that is
      // not a number.
      AddFieldMapping("DocumentType", t.GetFieldDef(i => i._DocumentType), 0, (p, v) => {
        switch (Convert.ToInt32(v)) {
        case 1: return 1;
        case 2: return 2;
        }
        return 0;
      });
      SetRefCodes(t.GetFieldDef(i => i._DocumentType).MasterTableDef, 0, 1, 2, 5, 6, 7);

      // Events 1007, 1008 and 1009 set document type to 6, 7 and 5. These values appear in the
      // reference codes listed just above.
      AddFieldMapping("EventID", t.GetFieldDef(i => i._DocumentType), 1007, (p, v) => 6);
      AddFieldMapping("EventID", t.GetFieldDef(i => i._DocumentType), 1008, (p, v) => 7);
      AddFieldMapping("EventID", t.GetFieldDef(i => i._DocumentType), 1009, (p, v) => 5);

      // Plain 1005 and 10051 both give pay type 1, while 10052, 10053 and 10054 give 4, 8 and 10.
      // All four values appear in the pay type reference codes that follow.
      AddFieldMapping("EventID", t.GetFieldDef(i => i._PayType), 1005, (p, v) => 1);
      AddFieldMapping("EventID", t.GetFieldDef(i => i._PayType), 10051, (p, v) => 1);
      AddFieldMapping("EventID", t.GetFieldDef(i => i._PayType), 10052, (p, v) => 4);
      AddFieldMapping("EventID", t.GetFieldDef(i => i._PayType), 10053, (p, v) => 8);
      AddFieldMapping("EventID", t.GetFieldDef(i => i._PayType), 10054, (p, v) => 10);
      SetRefCodes(t.GetFieldDef(i => i._PayType).MasterTableDef, 1, 4, 10, 8, 0);
    }
    /// <summary>
    /// Left empty, so this transformer takes no action when asked to stop.
    /// </summary>
    protected override void FilterAskStop() {
    }
    /// <summary>
    /// Set in Load and used only while field bindings are built.
    /// </summary>
    PSSDB.SELRABEXDatabase f_db;
  }
}
