/*
 * Configures how POSSource packets are written into the Transactions table of the database. Load
 * first fetches the database, then registers event mappings from POS function numbers to operation
 * codes. After that it registers field mappings from packet field names to Transactions columns.
 * The field mappings read f_db, so they must run after it is set. Several incoming names share one
 * column, and FunctionNumber also drives fixed values in the _PayType, _DocumentType and _KeyState
 * columns.
 */
using PSBase;
using PS3Intrf;
using TORDENO.DataModel;
using PSSDB;
using System;
using System.Linq.Expressions;

namespace POSTrace
{
    public sealed class POSTransformer : PSServer3.PSDicPacketTransformer
    {
        /// <summary>
        /// Set in Load and used by AddFieldMappings to resolve column definitions.
        /// </summary>
        private SELRABEXDatabase f_db;

        public POSTransformer() : base("POSTransformer") { }

        public override void Load()
        {
            // Must precede AddFieldMappings, which dereferences f_db.Transactions.
            f_db = PSStatic.GetDatabase(false);
            AddEventMappings();
            AddFieldMappings();

        }

        /// <summary>
        /// Pairs each FunctionNumber value, which POSSource marks as the packet's event field, with
        /// an OperType code; several source numbers share one code, such as 2004, 2005 and 2021.
        /// </summary>
        void AddEventMappings()
        {
            AddEventMapping(2000, (Int32)OperType.НачалоДокумента);   // DOCUMENT OPENING
            // Some targets are plain integers rather than OperType members, as here and for 2006
            // and 2015.
            AddEventMapping(2001, 4);                               // CARD PAYMENT
            AddEventMapping(2002, (Int32)OperType.ОтменаСтрокиТовара);     // LINE VOID
            AddEventMapping(2003, (Int32)OperType.Сообщение);        // CASHIER MESSAGE
            AddEventMapping(2004, (Int32)OperType.Итог);   // END RECEIPT
            AddEventMapping(2005, (Int32)OperType.Итог);   // END RECEIPT
            AddEventMapping(2006, 2006);                            // CASH PAYMENT
            AddEventMapping(2007, (Int32)OperType.АвторизацияПользователя); // CASHIER CODE CHANGE
            AddEventMapping(2008, (Int32)OperType.ДобавлениеТовараВДокумент);         // SubPLUS
            AddEventMapping(2009, (Int32)OperType.Возврат);       // PLU RETURN 
            AddEventMapping(2010, (Int32)OperType.Инкассация);  // CASH WITHDRAWAL
            AddEventMapping(2011, (Int32)OperType.Инкассация);  // CASH WITHDRAWAL
            AddEventMapping(2012, (Int32)OperType.ДобавлениеТовараВДокумент);         // SALE PLU 
            AddEventMapping(2013, (Int32)OperType.НазначениеСкидкиНаДокумент);    // RECEIPT DISCOUNT
            AddEventMapping(2014, (Int32)OperType.НазначениеСкидкиНаТовар);         // PLU DISCOUNT TOTAL
            AddEventMapping(2015, 2015);                            // PLU DISCOUNT PERCENT
            AddEventMapping(2016, (Int32)OperType.ВнесениеДенегВКассу);    // CASH DEPOSIT
            AddEventMapping(2017, (Int32)OperType.ПечатьФинансовогоДокумента);          // DOCUMENT PRINT
            AddEventMapping(2018, (Int32)OperType.ПечатьФинансовогоДокумента);          // DOCUMENT PRINT
            AddEventMapping(2019, (Int32)OperType.КонецДокумента);          // END DOCUMENT TRANSACTION
            AddEventMapping(2020, (Int32)OperType.ОткрытКассовыйЯщик);      // CASH DRAWER OPEN
            AddEventMapping(2021, (Int32)OperType.Итог);   // END RECEIPT with DOCUMENT          
            AddEventMapping(2022, (Int32)OperType.НачалоДокумента);     // PLU SELLING (can include return)
            AddEventMapping(2023, (Int32)OperType.ОткрытКассовыйЯщик);      // CASH DRAWER OPEN
            AddEventMapping(2025, (Int32)OperType.ПечатьФинансовогоДокумента);          // CUSTOMER AUTOMATE MESSAGE 
        }

        /// <summary>
        /// Each GetFieldDef call picks a Transactions column through a property expression, so
        /// renaming a column property changes the mapping target.
        /// </summary>
        void AddFieldMappings()
        {
            var rcpt = f_db.Transactions;
            // AparatoNr is also the field POSSource uses to build the packet's source id.
            AddFieldMapping("AparatoNr", rcpt.GetFieldDef(i => i.CashNo));
            // Date is the DateTime value POSSource builds from TransactionDate and
            // TransactionTime.
            AddFieldMapping("Date", rcpt.GetFieldDef(i => i.Date));
            AddFieldMapping("ReceiptNumber", rcpt.GetFieldDef(i => i.DocumentNumber));
            AddFieldMapping("UserNumber", rcpt.GetFieldDef(i => i.Cashier));
            AddFieldMapping("UserName", rcpt.GetFieldDef(i => i.CashierName));
            AddFieldMapping("LineNr", rcpt.GetFieldDef(i => i.Position));
            AddFieldMapping("PluTitle", rcpt.GetFieldDef(i => i.Name));
            AddFieldMapping("PluBarcode", rcpt.GetFieldDef(i => i.Good));
            // PluCount, NewPluCount, Count and ReturnCount all land in Quantity; for events 2010
            // and 2011 POSSource removes Count before sending.
            AddFieldMapping("PluCount", rcpt.GetFieldDef(i => i.Quantity));
            AddFieldMapping("NewPluCount", rcpt.GetFieldDef(i => i.Quantity));
            AddFieldMapping("Count", rcpt.GetFieldDef(i => i.Quantity));
            AddFieldMapping("ReturnCount", rcpt.GetFieldDef(i => i.Quantity));
            AddFieldMapping("PluPrice", rcpt.GetFieldDef(i => i.Price));
            AddFieldMapping("Price", rcpt.GetFieldDef(i => i.Price));
            AddFieldMapping("NewPrice", rcpt.GetFieldDef(i => i.Price));
            AddFieldMapping("PluAmount", rcpt.GetFieldDef(i => i.Total));
            AddFieldMapping("NewPluAmount", rcpt.GetFieldDef(i => i.Total));
            AddFieldMapping("ReturnAmount", rcpt.GetFieldDef(i => i.Total));
            AddFieldMapping("Amount", rcpt.GetFieldDef(i => i.Total));
            AddFieldMapping("NewAmount", rcpt.GetFieldDef(i => i.Total));
            // Receipt totals and cash in or out amounts all target TotalDoc.
            AddFieldMapping("ReceiptAmount", rcpt.GetFieldDef(i => i.TotalDoc));
            AddFieldMapping("NewReceiptAmount", rcpt.GetFieldDef(i => i.TotalDoc));
            AddFieldMapping("CashInAmount", rcpt.GetFieldDef(i => i.TotalDoc));
            AddFieldMapping("CashOutAmount", rcpt.GetFieldDef(i => i.TotalDoc));
            AddFieldMapping("ReceiptDiscount", rcpt.GetFieldDef(i => i.Discount));
            AddFieldMapping("PaymentCardAmount", rcpt.GetFieldDef(i => i.Payment));
            AddFieldMapping("PaymentLoyaltyAmount", rcpt.GetFieldDef(i => i.Payment));
            AddFieldMapping("PaymentCashAmount", rcpt.GetFieldDef(i => i.Payment));
            // CancelPayment exists only because POSSource renames NewReceiptAmount to it for event
            // 2006.
            AddFieldMapping("CancelPayment", rcpt.GetFieldDef(i => i.Payment));
            AddFieldMapping("CashierMessage", rcpt.GetFieldDef(i => i.Text));
            AddFieldMapping("CashierAskForInput", rcpt.GetFieldDef(i => i.Text));
            AddFieldMapping("CashierEntered", rcpt.GetFieldDef(i => i.Text));
            AddFieldMapping("CashOutReason", rcpt.GetFieldDef(i => i.Text));
            AddFieldMapping("Maturity", rcpt.GetFieldDef(i => i.Text));
            AddFieldMapping("DiscountCoupon", rcpt.GetFieldDef(i => i.Text));
            AddFieldMapping("ChangecashAmount", rcpt.GetFieldDef(i => i.Payback));
            
            // These overloads take an event number and a value function; the lambda ignores its
            // arguments and returns a constant, so event 2004 writes 4, 2005 writes 8 and 2021
            // writes 1 into _PayType.
            AddFieldMapping("FunctionNumber", rcpt.GetFieldDef(i => i._PayType), 2004, (p, v) => 4);
            AddFieldMapping("FunctionNumber", rcpt.GetFieldDef(i => i._PayType), 2005, (p, v) => 8);
            AddFieldMapping("FunctionNumber", rcpt.GetFieldDef(i => i._PayType), 2021, (p, v) => 1);
            AddFieldMapping("FunctionNumber", rcpt.GetFieldDef(i => i._DocumentType), 2000, (p, v) => 1);
            // Event 2022 has two mappings, setting _DocumentType to 2 and _KeyState to 1.
            AddFieldMapping("FunctionNumber", rcpt.GetFieldDef(i => i._DocumentType), 2022, (p, v) => 2);
            AddFieldMapping("FunctionNumber", rcpt.GetFieldDef(i => i._KeyState), 2022, (p, v) => 1);

            // The codes passed here are the same constants the FunctionNumber mappings above
            // write: 1, 2 and 0 for the _DocumentType master table, and 1, 4 and 8 for the
            // _PayType master table.
            SetRefCodes(rcpt.GetFieldDef(i => i._DocumentType).MasterTableDef, 1, 2, 0);
            SetRefCodes(rcpt.GetFieldDef(i => i._PayType).MasterTableDef, 1, 4, 8);
        }


        protected override void FilterAskStop()
        {

        }
    }
}
