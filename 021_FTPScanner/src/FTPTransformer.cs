/*
 * Maps the packets built by FTPSource onto transaction records of the database obtained in Load.
 * Each FTPEventCodes value is mapped to the same number, and each packet field name is bound to a
 * transaction field, so these names must match the keys FTPSource puts in its packets. The point
 * type and box type fields also get fixed code lists for the tables behind them.
 */
using PSSDB;
using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServer3;
using TORDENO.DataModel;

namespace FTPScanner
{
    public sealed class FTPTransformer : PSDicPacketTransformer
    {
        private SELRABEXDatabase f_db;

        public FTPTransformer()
            : base("FTPTransformer")
        {
        }

        /// <summary>
        /// The database must be set before AddFieldMappings, which reads its Transactions table, so
        /// this order of calls matters.
        /// </summary>
        public override void Load()
        {
            this.f_db = PSStatic.GetDatabase(false);
            this.AddEventMappings();
            this.AddFieldMappings();
        }

        /// <summary>
        /// Every ActionID that FTPSource can send passes through with the same code.
        /// </summary>
        private void AddEventMappings()
        {
            AddEventMapping(FTPEventCodes.TransError, FTPEventCodes.TransError);
            AddEventMapping(FTPEventCodes.DNFError, FTPEventCodes.DNFError);
            AddEventMapping(FTPEventCodes.UnknownAction, FTPEventCodes.UnknownAction);
            AddEventMapping(FTPEventCodes.StartShift, FTPEventCodes.StartShift);
            AddEventMapping(FTPEventCodes.Input, FTPEventCodes.Input);
        }

        private void AddFieldMappings()
        {
            EntityTable<PSDBTransaction> transactions =  f_db.Transactions;
            AddFieldMapping("DTime", transactions.GetFieldDef(i => i.Date));
            AddFieldMapping("PointNo", transactions.GetFieldDef(i => i.CashNo));
            var ptf = transactions.GetFieldDef(i => i._PointType);
            AddFieldMapping("PointType", ptf);
            // A fixed list of fourteen codes is handed to SetRefCodes for the master table behind
            // the point type field.
            SetRefCodes(ptf.MasterTableDef, new int[]
             {
                 0x03,
                 0x02,
                 0x09,
                 0x07,
                 0x08,
                 0x04,
                 0x05,
                 0x06,
                 0x01,
                 0x0a,
                 0x0b,
                 0x0c,
                 0x0d,
                 0x00
             });
            AddFieldMapping("ID", transactions.GetFieldDef(i => i.Number));
            AddFieldMapping("EmpID", transactions.GetFieldDef(i => i.Cashier));
            AddFieldMapping("EmpName", transactions.GetFieldDef(i => i.CashierName));
            AddFieldMapping("Input", transactions.GetFieldDef(i => i.DeviceData));
            AddFieldMapping("Descr", transactions.GetFieldDef(i => i.Text));
            AddFieldMapping("Bin", transactions.GetFieldDef(i => i.CellNum));
            AddFieldMapping("Box", transactions.GetFieldDef(i => i.BoxNum));
            AddFieldMapping("EAN", transactions.GetFieldDef(i => i.EAN));
            AddFieldMapping("Item", transactions.GetFieldDef(i => i.Article));
            AddFieldMapping("Size", transactions.GetFieldDef(i => i.Size));
            AddFieldMapping("OrderNo", transactions.GetFieldDef(i => i.DocumentNumber));
            AddFieldMapping("PackNo", transactions.GetFieldDef(i => i.PackNo));
            AddFieldMapping("Remark", transactions.GetFieldDef(i => i.ExtraInfo));
            AddFieldMapping("DW_No", transactions.GetFieldDef(i => i.SiteOrder));
            var boxType = transactions.GetFieldDef(i => i._BoxType);
            AddFieldMapping("BoxType", boxType);
            // The five codes here are exactly the values 0 to 4 that FTPSource gives BoxType.
            SetRefCodes(boxType.MasterTableDef, new int[]
             {
                 0x02,
                 0x03,
                 0x01,
                 0x04,
                 0x00
             });
            AddFieldMapping("RFID", transactions.GetFieldDef(i => i.RFID));
            // PositionCount appears only in packets from shift keys that close an open box.
            AddFieldMapping("PositionCount", transactions.GetFieldDef(i => i.Position));
        }

        protected override void FilterAskStop()
        {
            
        }
    }
}
