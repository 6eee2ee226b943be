/*
 * Registers how queue and shelf event packets map onto the transaction table. Load fetches the
 * database, then registers event codes 30 and 30012 unchanged, and binds each packet field key to
 * a column of the Transactions table for the base transformer to use.
 */
using PS3Intrf;
using TORDENO.DataModel;
using PSSDB;
using PSBase;
using System.Linq.Expressions;
using PSServer3;
using PSServerIntrf;

namespace QueueAnalysis
{
    public sealed class PelroRaTransformer : PSDicPacketTransformer
    {
        #region FilterBase override


        private SELRABEXDatabase f_db;

        public PelroRaTransformer()
            : base("PelroRaTransformer")
        {
        }



        public override void Load()
        {
            // The database must be loaded first, because every field mapping takes its column
            // definition from the Transactions table.
            f_db = PSStatic.GetDatabase(false);
            AddEventMappings();
            AddFieldMappings();
        }

        private void AddEventMappings()
        {
            // The codes map to themselves: 30 for queue readings and 30012 for shelf readings, as
            // PelroRaSource emits them.
            AddEventMapping(30, 30);
            AddEventMapping(30012, 30012);
        }

        private void AddFieldMappings()
        {
            // The keys must match those set by PelroRaSource. extra_info is mapped but is never
            // set by that source.
            EntityTable<PSDBTransaction> t_tbl = f_db.Transactions;
            AddFieldMapping("_cash_no", t_tbl.GetFieldDef(i => i.CashNo));
            AddFieldMapping("_date", t_tbl.GetFieldDef(i => i.Date));
            AddFieldMapping("text", t_tbl.GetFieldDef(i => i.Text));
            AddFieldMapping("quantity", t_tbl.GetFieldDef(i => i.Quantity));
            AddFieldMapping("cashier_no", t_tbl.GetFieldDef(i => i.Cashier));
            AddFieldMapping("cashier_name", t_tbl.GetFieldDef(i => i.CashierName));
            AddFieldMapping("extra_info", t_tbl.GetFieldDef(i => i.ExtraInfo));
            AddFieldMapping("good_code", t_tbl.GetFieldDef(i => i.Good));
            AddFieldMapping("good_name", t_tbl.GetFieldDef(i => i.Name));
        }
        #endregion



		protected override void FilterAskStop()
		{
		}
	}
}
