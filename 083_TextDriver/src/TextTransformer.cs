/*
 * Maps the packets TextSource sends onto the database's transactions table. Load gets the
 * database, then registers event code 26 and maps the three packet fields to table columns.
 */
using PSServer3;
using System.Linq.Expressions;

namespace TextDriver
{
    public sealed class TextTransformer : PSDicPacketTransformer
    {
        private PSSDB.SELRABEXDatabase f_db;
        public TextTransformer() : base("TextTransformer")
        {
        }

        public override void Load()
        {
            // f_db must be set here before AddFieldMappings reads its Transactions table.
            f_db = PSBase.PSStatic.GetDatabase(false);
            AddEventMappings();
            AddFieldMappings();
        }

        private void AddEventMappings()
        {
            // Maps event 26, the oper value TextSource sends, to the same code.
            base.AddEventMapping(26, 26);
        }
        private void AddFieldMappings()
        {
            var transactionTable = f_db.Transactions;
            AddFieldMapping("_cash_no", transactionTable.GetFieldDef(i => i.CashNo), 0);
            AddFieldMapping("_date", transactionTable.GetFieldDef(i => i.Date), 0);
            AddFieldMapping("text", transactionTable.GetFieldDef(i => i.Text), 0);
        }

        protected override void FilterAskStop()
        {
        }
    }
}
