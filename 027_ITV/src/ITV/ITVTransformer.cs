/*
 * Turns packets built by ITVSource into rows of the Transactions table. Load first takes the
 * database. It then registers two kinds of mapping: source function numbers to internal event
 * codes, and packet fields to table columns, some through converter delegates. The static name
 * list also seeds ITVSource's itvFields.xml when that file is absent.
 */
using System;
using PSBase;
using PSServer3;
using PSServerIntrf;
using PS3Intrf;
using PSSDB;
using TORDENO.DataModel;

namespace ITV
{
    /// <summary>
    /// itvFieldNames is written by ITVSource.LoadFieldRefs as identity pairs. It lacks Text,
    /// TotalDoc, Payment, Payback and FunctionNumber: ITVSource adds the first four itself, and
    /// FunctionNumber passes through under its own name.
    /// </summary>
    public sealed class ITVTransformer : PSDicPacketTransformer
    {
        /// <summary> Имена полей источника </summary>
        public static readonly string[] itvFieldNames = { "Terminal", "CashTime", "UserId", "UserName", "ShiftNumber", 
                                                   "CheckNumber", "Code", "Barcode", "ItemName", "Price", 
                                                   "Quantity", "Amount", "PosNum", "ExciseType", "DiscountSum",
                                                   "AbsoluteDiscount", "Card", "InputStatus", "CurrencyCode", "UserNameAccess", "UserIdAccess" };

        private SELRABEXDatabase f_db;

        public ITVTransformer()
            : base("ITVTransformer")
        {

        }

        public override void Load()
        {
            // This must come before AddFieldMappings, which reads column definitions from
            // f_db.Transactions.
            f_db = PSStatic.GetDatabase(false);

            AddEventMappings();
            AddFieldMappings();
        }

        /// <summary> Добавляет маппинги событий. </summary>
        private void AddEventMappings()
        {
            // Several source numbers share one target code; for example, 31, 32 and 33 all become
            // 20, and AddFieldMappings gives each a different document type. 1046, 1047 and 1052
            // have no entry because ITVSource drops those blocks.
            AddEventMapping(1, 1);
            AddEventMapping(2, 2);
            AddEventMapping(3, 10017);
            AddEventMapping(8, 4);
            AddEventMapping(9, 10);
            AddEventMapping(30, 16);
            AddEventMapping(31, 20);
            AddEventMapping(32, 20);
            AddEventMapping(33, 20);
            AddEventMapping(34, 10020);
            AddEventMapping(35, 10020);
            AddEventMapping(36, 14);
            AddEventMapping(37, 10026);
            AddEventMapping(38, 10020);
            AddEventMapping(1038, 10020);
            AddEventMapping(41, 10020);
            AddEventMapping(42, 10020);
            AddEventMapping(43, 10020);
            AddEventMapping(44, 6055);
            AddEventMapping(45, 6056);

            // Several 1000-range numbers repeat a low number's target: 1001 and 1002 match 1 and
            // 2, and 1030, 1034, 1035, 1037 and 1038 match 30, 34, 35, 37 and 38.
            AddEventMapping(1001, 1);
            AddEventMapping(1002, 2);
            AddEventMapping(1003, 3);
            AddEventMapping(1004, 3);
            AddEventMapping(1005, 3);
            AddEventMapping(1006, 3);
            AddEventMapping(1007, 12);
            AddEventMapping(1010, 5);
            AddEventMapping(1011, 5);
            AddEventMapping(1012, 7);
            AddEventMapping(1013, 7);
            // For 1014, 1015 and 1016, ITVSource has already renamed Amount to Payment or Payback.
            AddEventMapping(1014, 13);
            AddEventMapping(1015, 2006);
            AddEventMapping(1016, 1050);
            AddEventMapping(1030, 16);
            AddEventMapping(1034, 10020);
            AddEventMapping(1035, 10020);
            AddEventMapping(1037, 10026);
            AddEventMapping(1044, 18);
            AddEventMapping(1045, 17);
            AddEventMapping(1048, 6);
            AddEventMapping(1050, 21);
            // 1053 to 1056 carry the error texts that ITVSource adds, and all four share 10014.
            AddEventMapping(1053, 10014);
            AddEventMapping(1054, 10014);
            AddEventMapping(1055, 10014);
            AddEventMapping(1056, 10014);
            AddEventMapping(1057, 15);
            AddEventMapping(1058, 5014);
            AddEventMapping(1059, 10020);
        }

        /// <summary> Добавляет маппинги полей. </summary>
        private void AddFieldMappings()
        {
            EntityTable<PSDBTransaction> tbl = f_db.Transactions;

            AddFieldMapping("Terminal", tbl.GetFieldDef(i => i.CashNo));
            AddFieldMapping("CashTime", tbl.GetFieldDef(i => i.Date));
            AddFieldMapping("UserId", tbl.GetFieldDef(i => i.Cashier));
            AddFieldMapping("UserName", tbl.GetFieldDef(i => i.CashierName));
            AddFieldMapping("ShiftNumber", tbl.GetFieldDef(i => i.ShiftNumber));
            AddFieldMapping("CheckNumber", tbl.GetFieldDef(i => i.DocumentNumber));
            AddFieldMapping("Code", tbl.GetFieldDef(i => i.Good));
            AddFieldMapping("Barcode", tbl.GetFieldDef(i => i.BarCode));
            AddFieldMapping("ItemName", tbl.GetFieldDef(i => i.Name));
            AddFieldMapping("Price", tbl.GetFieldDef(i => i.Price));
            AddFieldMapping("Quantity", tbl.GetFieldDef(i => i.Quantity));
            AddFieldMapping("Amount", tbl.GetFieldDef(i => i.Total));
            AddFieldMapping("PosNum", tbl.GetFieldDef(i => i.Position));
            AddFieldMapping("ExciseType", tbl.GetFieldDef(i => i.ExtraInfo));
            AddFieldMapping("DiscountSum", tbl.GetFieldDef(i => i.Discount));
            // Both discount fields fill the same Discount column.
            AddFieldMapping("AbsoluteDiscount", tbl.GetFieldDef(i => i.Discount));
            AddFieldMapping("Card", tbl.GetFieldDef(i => i.CardNumber));
            // InputStatus and the Text that ITVSource adds both target the Text column.
            AddFieldMapping("InputStatus", tbl.GetFieldDef(i => i.Text));

            // The reference codes 1, 4 and 0 are the only values the converter below returns.
            // Currency code 1 stays 1, 3 becomes 4, and anything else, such as 2, becomes 0.
            SetRefCodes(tbl.GetFieldDef(i => i._PayType).MasterTableDef, new int[] { 1, 4, 0 });
            AddFieldMapping("CurrencyCode", tbl.GetFieldDef(i => i._PayType), 0, delegate(IPSPacket p, object v)
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 1;
                    case 3:
                        return 4;
                }

                return 0;
            });

            AddFieldMapping("Text", tbl.GetFieldDef(i => i.Text));
            AddFieldMapping("TotalDoc", tbl.GetFieldDef(i => i.TotalDoc));
            AddFieldMapping("Payment", tbl.GetFieldDef(i => i.Payment));
            AddFieldMapping("Payback", tbl.GetFieldDef(i => i.Payback));

            //Поля документа
            AddFieldMapping("FunctionNumber", tbl.GetFieldDef(i => i._DocumentType), 1003, delegate(IPSPacket p, object v)
            {
                // The delegate ignores both packet and value, so the document type depends only on
                // the function number this mapping was registered with; 1003 gives 1. The next
                // mappings give 2, 6 and 7 for 1004 to 1006, and 4, 0 and 5 for 31 to 33. 1003 to
                // 1006 are the document-opening numbers that ITVSource sorts to the front.
                return 1;
            });

            AddFieldMapping("FunctionNumber", tbl.GetFieldDef(i => i._DocumentType), 1004, delegate(IPSPacket p, object v)
            {
                return 2;
            });

            AddFieldMapping("FunctionNumber", tbl.GetFieldDef(i => i._DocumentType), 1005, delegate(IPSPacket p, object v)
            {
                return 6;
            });

            AddFieldMapping("FunctionNumber", tbl.GetFieldDef(i => i._DocumentType), 1006, delegate(IPSPacket p, object v)
            {
                return 7;
            });

            AddFieldMapping("FunctionNumber", tbl.GetFieldDef(i => i._DocumentType), 31, delegate(IPSPacket p, object v)
            {
                return 4;
            });

            AddFieldMapping("FunctionNumber", tbl.GetFieldDef(i => i._DocumentType), 32, delegate(IPSPacket p, object v)
            {
                return 0;
            });

            AddFieldMapping("FunctionNumber", tbl.GetFieldDef(i => i._DocumentType), 33, delegate(IPSPacket p, object v)
            {
                return 5;
            });
        }

        /// <summary>
        /// There is nothing to release: the transformer holds only the database reference and the
        /// mappings set in Load.
        /// </summary>
        protected override void FilterAskStop()
        {

        }
    }
}
