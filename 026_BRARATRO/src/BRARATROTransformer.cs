/*
 * Configures a dictionary-based packet transformer that turns packets from the event source into
 * rows of the database's Transactions table. Load gets the database and then registers two tables:
 * incoming event numbers mapped to target event numbers, and packet field names mapped to
 * Transactions columns. Event numbers 131, 132 and 133 are the per-payment packets the source
 * splits from an event numbered 13. They map to the same target as 13, and their _PayType differs.
 */
using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServer3;
using TORDENO.DataModel;
using PSSDB;

namespace BRARATRO
{
    public sealed class BRARATROTransformer : PSDicPacketTransformer
    {
        private SELRABEXDatabase f_db;

        public BRARATROTransformer()
            : base("BRARATROTransformer")
        {
        }

        public override void Load()
        {
            // f_db has to be assigned first because AddFieldMappings reads f_db.Transactions.
            f_db = PSStatic.GetDatabase(false);

            AddEventMappings();
            AddFieldMappings();
        }
        private void AddEventMappings()
        {
            // Each call pairs an incoming packet event number with a target event number, and
            // several incoming numbers can share one target: 3 and 14 both map to 3, and 12 and 15
            // both map to 7.
            AddEventMapping(1, 5013);
            AddEventMapping(2, 10001);
            AddEventMapping(3, 1);
            AddEventMapping(4, 20);
            AddEventMapping(5, 16);
            AddEventMapping(6, 3);
            AddEventMapping(7, 5);
            AddEventMapping(8, 15);
            AddEventMapping(9, 5014);
            AddEventMapping(10, 1051);
            AddEventMapping(11, 12);
            AddEventMapping(12, 7);
            AddEventMapping(13, 13);
            AddEventMapping(131, 13);
            AddEventMapping(132, 13);
            AddEventMapping(133, 13);
            AddEventMapping(14, 3);
            AddEventMapping(15, 7);
            AddEventMapping(16, 10);
            AddEventMapping(17, 24);
            AddEventMapping(18, 25);
            AddEventMapping(19, 31);
            AddEventMapping(20, 23);
        }
        private void AddFieldMappings()
        {
            var tt = f_db.Transactions;

            AddFieldMapping("terminal", tt.GetFieldDef(i => i.CashNo));
            AddFieldMapping("date", tt.GetFieldDef(i => i.Date));
            AddFieldMapping("user", tt.GetFieldDef(i => i.Cashier));
            AddFieldMapping("orderNum", tt.GetFieldDef(i => i.DocumentNumber));
            AddFieldMapping("amount", tt.GetFieldDef(i => i.Quantity));
            AddFieldMapping("price", tt.GetFieldDef(i => i.Price));
            AddFieldMapping("sum", tt.GetFieldDef(i => i.Total));
            AddFieldMapping("prepaySum", tt.GetFieldDef(i => i.Total));
            AddFieldMapping("orderSumAfterDiscount", tt.GetFieldDef(i => i.TotalDoc));//Чек документа со скидкой
            AddFieldMapping("dishes", tt.GetFieldDef(i => i.Good));
            AddFieldMapping("payment", tt.GetFieldDef(i => i.Payment));
            AddFieldMapping("changeSum", tt.GetFieldDef(i => i.Payback));
            AddFieldMapping("session", tt.GetFieldDef(i => i.ShiftNumber));
            AddFieldMapping("percent", tt.GetFieldDef(i => i.Text));//Скидка документа со скидкой   
            AddFieldMapping("dishesid", tt.GetFieldDef(i => i.Name));
            AddFieldMapping("parameter", tt.GetFieldDef(i => i.ExtraInfo));
            AddFieldMapping("userName", tt.GetFieldDef(i => i.CashierName));
            AddFieldMapping("discount", tt.GetFieldDef(i => i.Discount));//Скидка
            
            SetRefCodes(tt.GetFieldDef(i => i._DocumentType).MasterTableDef,
               1, 2, 5, 4, 0);

            // The lambdas ignore the packet and the value and return a constant, so a packet of
            // event 6 gets 1 in _DocumentType, event 4 gets 4 and event 14 gets 2.
            AddFieldMapping("event", tt.GetFieldDef(i => i._DocumentType), 6, (p, v) => 1);//sale
            AddFieldMapping("event", tt.GetFieldDef(i => i._DocumentType), 4, (p, v) => 4);//empty
            AddFieldMapping("event", tt.GetFieldDef(i => i._DocumentType), 14, (p, v) => 2);//return
            // For the split payment packets the constant goes to _PayType instead: 131 gives 1,
            // 132 gives 4 and 133 gives 2.
            AddFieldMapping("event", tt.GetFieldDef(i => i._PayType), 131, (p, v) => 1);//з/п нал
            AddFieldMapping("event", tt.GetFieldDef(i => i._PayType), 132, (p, v) => 4);//з/п безнал
            AddFieldMapping("event", tt.GetFieldDef(i => i._PayType), 133, (p, v) => 2);//з/п кредит
        }
        protected override void FilterAskStop()
        {
        }
    }
}
