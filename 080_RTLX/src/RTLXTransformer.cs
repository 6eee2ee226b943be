/*
 * Configures how packets from RTLXSource are mapped onto the database Transactions table. Load
 * fetches the database first, then registers TransactionType-to-event mappings and
 * packet-field-to-column mappings, the latter reading column definitions from f_db. Most fields
 * copy straight across. DocType and Tender Type go through converters that turn source codes into
 * PSDBDocumentType and PSDBPayType values.
 */
#region Using directives

using System;
using System.Linq;
using System.ComponentModel;
using PS3Intrf;
using PSServer3;
using TORDENO.DataModel;
using PSSDB;
using PSBase;
using PSServerIntrf;
#endregion


namespace RTLX
{
    public sealed class RTLXTransformer : PSDicPacketTransformer
    {
        /// <summary>
        /// Obtained in Load; AddFieldMappings needs it for column definitions, so mappings must not
        /// be added before it is set.
        /// </summary>
        private SELRABEXDatabase f_db;

        public RTLXTransformer()
            : base("RTLXTransformer") 
        { 
        }

        public override void Load()
        {
            // Must precede AddFieldMappings, which dereferences f_db.Transactions.
            f_db = PSBase.PSStatic.GetDatabase(false);
            AddEventMappings();
            AddFieldMappings();
        }

        /// <summary>
        /// Keys are TransactionType values as they leave RTLXSource, including 6000, which that
        /// class produces from 4082 events carrying a Reason Text. Several source codes share one
        /// target, such as 13, 5 and 1.
        /// </summary>
        private void AddEventMappings()
        {
            AddEventMapping(4021, 1); // Session of operator login
            AddEventMapping(4092, 3); // Sales invoice began
            AddEventMapping(4002, 5); // Sales: Article sold bv article key
            AddEventMapping(4047, 5); // Sales: Article sold by search
            AddEventMapping(4049, 6); // Sales: Discount applied
            AddEventMapping(4008, 7); // Collection completed
            AddEventMapping(4065, 11); // 	Session of operator logout
            AddEventMapping(4032, 1052); // Changing the price for line item
            AddEventMapping(4003, 13); // Cancel: Article sold
            AddEventMapping(4004, 13); // Cancel: Discount applied
            AddEventMapping(4098, 13); // Cancel: Return discount applied
            AddEventMapping(4006, 13); // Cancel: Certificate issued
            AddEventMapping(4068, 13);//полное аннулирование чека
            AddEventMapping(4082, 4); // BIO
            AddEventMapping(6000, 10); // Authorization admission
            AddEventMapping(42, 16); // Switch to preliminary dispensing mode
            AddEventMapping(4016, 17); // Start of dispensing
            AddEventMapping(4017, 6055); // Volume delivery
            AddEventMapping(4018, 6056); // Dispensing end
            AddEventMapping(4222, 19); // Sales return invoice started
            AddEventMapping(4090, 5006); // Collection started
            // 77 and 4090 are also the codes RTLXSource uses to drop and record entries in its
            // till sum table.
            AddEventMapping(77, 5007); // Collection started
            AddEventMapping(4041, 5); // 	Return Completed
            AddEventMapping(4011, 5013); // Return of goods: Article sold
            AddEventMapping(4045, 2102); // Deposit Makeup
            AddEventMapping(4046, 10009); // 	Withdraw from cash
            AddEventMapping(4007, 10018); // Refund
            AddEventMapping(4012, 10001); //печать Z-отчета
            AddEventMapping(4136, 10027); // 	Sales of goods and services by cash (Debitl)
        }

        private void AddFieldMappings()
        {
            var f_trans_tab = f_db.Transactions;

            // The first argument is the packet key set by RTLXSource, the second is the
            // destination column, and the last is an optional value converter.
            AddFieldMapping("Terminal",      // Source field name
                            f_trans_tab.GetFieldDef(i => i.CashNo),  // PSDBTransaction field of destination table
                            MapFlags.None, null);

            AddFieldMapping("TimeStamp",      
                f_trans_tab.GetFieldDef(i => i.Date),  
                MapFlags.None, null);

            AddFieldMapping("Operator",    
                f_trans_tab.GetFieldDef(i => i.Cashier),
                MapFlags.None, null);

            // Fed by the Operator1 copy that RTLXSource adds next to Operator.
            AddFieldMapping("Operator1",
                f_trans_tab.GetFieldDef(i => i.CashierName),
                MapFlags.None, null);

            // DocType is set by RTLXSource only for 4092 (1), 4222 (2) and the synthetic packet
            // sent on 4065 (2).
            AddFieldMapping("DocType",
                f_trans_tab.GetFieldDef(i => i._DocumentType),
                MapFlags.None, (p, v) =>
                    {
                        // Example: the integer 2 becomes PSDBDocumentType.Return, and any other
                        // number becomes Unknown. A value that cannot convert to an integer throws
                        // instead.
                        switch (Convert.ToInt32(v))
                        {
                            case 1:
                                return (int)PSDBDocumentType.Sale;
                            case 2:
                                return (int)PSDBDocumentType.Return;
                            default:
                                return (int)PSDBDocumentType.Unknown;
                        }
                    });

            AddFieldMapping("Till Num",
                f_trans_tab.GetFieldDef(i => i.DocumentNumber),
                MapFlags.None, null);

            AddFieldMapping("Item Code",
                f_trans_tab.GetFieldDef(i => i.Good),
                MapFlags.None, null);

            AddFieldMapping("Description",
                f_trans_tab.GetFieldDef(i => i.Name),
                MapFlags.None, null);

            AddFieldMapping("Actual Price",
                f_trans_tab.GetFieldDef(i => i.Price),
                MapFlags.None, null);

            AddFieldMapping("Quantity",
                f_trans_tab.GetFieldDef(i => i.Quantity),
                MapFlags.None, null);
            // Quantity, Volume and New Quantity all target the same Quantity column.
            AddFieldMapping("Volume",
                f_trans_tab.GetFieldDef(i => i.Quantity),
                MapFlags.None, null);

            AddFieldMapping("Sales Amount",
                f_trans_tab.GetFieldDef(i => i.Total),
                MapFlags.None, null);

            AddFieldMapping("New Quantity",
                f_trans_tab.GetFieldDef(i => i.Quantity),
                MapFlags.None, null);
            
            AddFieldMapping("Grand Total",
                f_trans_tab.GetFieldDef(i => i.TotalDoc),
                MapFlags.None, null);

            AddFieldMapping("Discount ID",
                f_trans_tab.GetFieldDef(i => i.DiscountCode),
                MapFlags.None, null);

            AddFieldMapping("Discount Name",
                f_trans_tab.GetFieldDef(i => i.Text),
                MapFlags.None, null);
            // Discount Name, Pump and Reason Text all target the same Text column.
            AddFieldMapping("Pump",
                f_trans_tab.GetFieldDef(i => i.Text),
                MapFlags.None, null);

            AddFieldMapping("Discount Value",
                f_trans_tab.GetFieldDef(i => i.Discount),
                MapFlags.None, null);

            AddFieldMapping("Amount",
                f_trans_tab.GetFieldDef(i => i.Payment),
                MapFlags.None, null);

            // Registers the five pay-type codes against the reference table behind the _PayType
            // column, covering every value the Tender Type converter below can return.
            SetRefCodes(f_trans_tab.GetFieldDef(i => i._PayType).MasterTableDef,
               (int)PSDBPayType.Cash, (int)PSDBPayType.Ведомости, (int)PSDBPayType.Account, (int)PSDBPayType.Card, (int)PSDBPayType.Unknown);

            AddFieldMapping("Tender Type",
                f_trans_tab.GetFieldDef(i => i._PayType),
                MapFlags.None, (p, v) =>
                    {
                        // Tender Type arrives as text, for example "8", which converts to 8 and
                        // maps to Ведомости. Codes other than 0, 1, 3 and 8 map to Unknown, and
                        // non-numeric text throws.
                        switch (Convert.ToInt32(v))
                        {
                            case 1:
                                return (int)PSDBPayType.Cash;
                            case 8:
                                return (int)PSDBPayType.Ведомости;
                            case 0:
                                return (int)PSDBPayType.Card;
                            case 3:
                                return (int)PSDBPayType.Account;
                            default:
                                return (int)PSDBPayType.Unknown;
                        }
                    });

            // Serial and Card Number both target CardNumber.
            AddFieldMapping("Serial",
                f_trans_tab.GetFieldDef(i => i.CardNumber),
                MapFlags.None, null);
            AddFieldMapping("Reason Text",
                f_trans_tab.GetFieldDef(i => i.Text),
                MapFlags.None, null);
            AddFieldMapping("Card Number",
                f_trans_tab.GetFieldDef(i => i.CardNumber),
                MapFlags.None, null);
        }

        #region Служебные функции

        /// <summary>
        /// Both stop hooks are left empty; this transformer holds no resources beyond the database
        /// reference.
        /// </summary>
        protected override void FilterAskStop()
        {
        }
        protected override void FilterStop()
        {
        }

        #endregion

    }
}
