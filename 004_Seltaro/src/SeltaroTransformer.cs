/*
 * Maps packets produced by SeltaroSource onto the transactions table. Event codes from
 * SeltaroOperation are translated to OperType values. Named packet fields are bound to transaction
 * columns, two of them through converters that normalise document and payment type codes. Load
 * must run first, because it fetches the database whose Transactions definition the field mappings
 * read.
 */
using System;
using PS3Intrf;
using PSServer3;
using PSServerBase;
using PSBase;
using TORDENO.DataModel;
using PSSDB;

namespace Seltaro
{
    public sealed class SeltaroTransformer : PSDicPacketTransformer
    {
        private SELRABEXDatabase f_db;

        public SeltaroTransformer() : base("SeltaroTransformer") { }
        public override void Load()
        {
            // The database must be set before AddFieldMappings, which reads its Transactions
            // definition.
            f_db = PSStatic.GetDatabase(false);

            AddEventMappings();
            AddFieldMappings();
        }

        private void AddEventMappings()
        {
            // Fifteen operations are mapped; Unknown, PrintLine and ChangeQuantity get no event
            // mapping here.
            AddEventMapping((int)SeltaroOperation.AddSale, (int)OperType.ДобавлениеТовараВДокумент);
            AddEventMapping((int)SeltaroOperation.Storno, (int)OperType.УдалениеТовараИзДокумента);
            AddEventMapping((int)SeltaroOperation.DiscountPosition, (int)OperType.НазначениеСкидкиНаТовар);
            AddEventMapping((int)SeltaroOperation.DiscountPositionCancel, (int)OperType.ОтменаСкидки);
            AddEventMapping((int)SeltaroOperation.DiscountDocument, (int)OperType.НазначениеСкидкиНаДокумент);
            AddEventMapping((int)SeltaroOperation.Payment, (int)OperType.ОплатаВыплата);
            AddEventMapping((int)SeltaroOperation.Charge, (int)OperType.Сдача);
            AddEventMapping((int)SeltaroOperation.CancelDocument, (int)OperType.АннулированиеДокумента);
            AddEventMapping((int)SeltaroOperation.EndDocument, (int)OperType.КонецДокумента);
            AddEventMapping((int)SeltaroOperation.StartDocument, (int)OperType.НачалоДокумента);
            AddEventMapping((int)SeltaroOperation.CacherRegister, (int)OperType.АвторизацияПользователя);
            AddEventMapping((int)SeltaroOperation.CacherUnregister, (int)OperType.РазрегистрацияПользователя);

            AddEventMapping((int)SeltaroOperation.Input, (int)OperType.ВнесениеДенегВКассу);
            AddEventMapping((int)SeltaroOperation.Total, (int)OperType.Итог);
            // The scale tare operation, ManualQuantity, is the one mapped to a quantity change;
            // ChangeQuantity is not.
            AddEventMapping((int)SeltaroOperation.ManualQuantity, (int)OperType.ИзменениеКоличестваТовара);
        }

        private void AddFieldMappings()
        {
            var dbtrans = f_db.Transactions;

            AddFieldMapping("CashNum", dbtrans.GetFieldDef(i => i.CashNo));
            AddFieldMapping("DTime", dbtrans.GetFieldDef(i => i.Date));
            AddFieldMapping("CashierNum", dbtrans.GetFieldDef(i => i.Cashier));
            AddFieldMapping("CashierName", dbtrans.GetFieldDef(i => i.CashierName));

            // Convert.ToInt32 accepts the raw value in whatever numeric or string form the packet
            // holds; a null gives 0 and so maps to 0.
            AddFieldMapping("DocType", dbtrans.GetFieldDef(i => i._DocumentType), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1: return 1; //SALE
                    case 2: return 2; //CHARGE
                    case 3: return 3; //INCOME
                    case 4: return 4; //NOMENCLATURE
                    case 5: return 5; //STARTUP
                    // Codes 8 and 9 are swapped into 7 and 6, for example 9 becomes 6; codes 1 to
                    // 5 pass through and every other code, such as 6 or 7, becomes 0.
                    case 8: return 7; //X-REPORT
                    case 9: return 6; //Z-REPORT
                    default: return 0;
                }
            });

            // Registers exactly the codes the DocType converter can return, 0 through 7, on the
            // document type reference table.
            SetRefCodes(dbtrans.GetFieldDef(i => i._DocumentType).MasterTableDef, 0, 1, 2, 3, 5, 4, 6, 7);

            AddFieldMapping("DocNum", dbtrans.GetFieldDef(i => i.DocumentNumber));
            AddFieldMapping("TotalDoc", dbtrans.GetFieldDef(i => i.TotalDoc));


            AddFieldMapping("GoodCode", dbtrans.GetFieldDef(i => i.Good));
            AddFieldMapping("GoodName", dbtrans.GetFieldDef(i => i.Name));
            AddFieldMapping("GoodPrice", dbtrans.GetFieldDef(i => i.Price));
            AddFieldMapping("GoodQuantity", dbtrans.GetFieldDef(i => i.Quantity));
            AddFieldMapping("GoodTotal", dbtrans.GetFieldDef(i => i.Total));

            // Only codes 1 and 4 survive; any other pay type, including an absent one, is stored
            // as 0.
            AddFieldMapping("PayType", dbtrans.GetFieldDef(i => i._PayType), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1: return 1; //Брутто        A 1 1 N N  самый первый набор
                    case 4: return 4; //Итог          A 1 4 N N                С НУЛЕВОЙ СУММОЙ
                    default: return 0;
                }
            });

            // Reference codes match the three values the PayType converter can produce.
            SetRefCodes(dbtrans.GetFieldDef(i => i._PayType).MasterTableDef, 1, 4, 0);

            AddFieldMapping("Payment", dbtrans.GetFieldDef(i => i.Payment));
            AddFieldMapping("Payback", dbtrans.GetFieldDef(i => i.Payback));

            AddFieldMapping("Discount", dbtrans.GetFieldDef(i => i.Discount));

            AddFieldMapping("Text", dbtrans.GetFieldDef(i => i.Text));


        }



        /// <summary>
        /// Overridden with an empty body, so a stop request performs no work in this transformer.
        /// </summary>
        protected override void FilterAskStop()
        {
            return;
        }
    }
}
