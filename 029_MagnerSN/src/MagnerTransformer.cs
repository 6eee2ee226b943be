/*
 * Maps the packets from MagnerSource onto the Transactions table. Both event kinds pass through
 * unchanged, each packet field is bound to a column, and currency text is turned into a number.
 */
using System;
using PS3Intrf;
using PSBase;
using PSServer3;
using PSSDB;
using TORDENO.DataModel;

using PSServerIntrf;

namespace MagnerSN
{
    public sealed class MagnerTransformer : PSDicPacketTransformer
    {
        private SELRABEXDatabase f_db;

        public MagnerTransformer()
            : base("MagnerTransformer")
        {
        }

        /// <summary>
        /// The database must be fetched first, because AddFieldMappings reads f_db.Transactions.
        /// </summary>
        public override void Load()
        {
            f_db = PSStatic.GetDatabase(false);

            AddEventMappings();
            AddFieldMappings();
        }

        private void AddEventMappings()
        {
            AddEventMapping(PSExchangeEvent.BankNoteAccepting, PSExchangeEvent.BankNoteAccepting);
            AddEventMapping(PSExchangeEvent.CashMediaMsg, PSExchangeEvent.CashMediaMsg);
        }

        private void AddFieldMappings()
        {
            var x = f_db.Transactions;
            AddFieldMapping("CashNo", x.GetFieldDef(i => i.CashNo));
            AddFieldMapping("Date", x.GetFieldDef(i => i.Date));
            AddFieldMapping("Number", x.GetFieldDef(i => i.Text));
            AddFieldMapping("Nominal", x.GetFieldDef(i => i.Total));
            AddFieldMapping("DocNum", x.GetFieldDef(i => i.DocumentNumber));
            // Lower-cases the text and returns the ISO 4217 numeric code for rub, usd or eur, e.g.
            // 'USD' gives 840; any other value gives 0.
            AddFieldMapping("Currency", x.GetFieldDef(i => i._Currency), 0, (p, v) =>
            {
                switch (v.ToString().ToLower())
                {
                    case "rub":
                        return 643;
                    case "usd":
                        return 840;
                    case "eur":
                        return 978;
                    default:
                        return 0;
                }
            });
        }

        protected override void FilterAskStop() { }
    }
}
