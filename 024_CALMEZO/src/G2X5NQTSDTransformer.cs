/*
 * Sets up a packet transformer whose Load call pairs incoming event codes with target codes and
 * links named packet fields to fields of the database's Transactions entity. Some field links
 * carry a converter delegate that turns small integer values or 0/1 flags into other codes or into
 * text. Field links with a nonzero third argument carry one of the source codes registered in
 * AddEventMappings, so the two tables must be edited together. Load must fetch the database before
 * building the field links, because every field definition is read from f_db.Transactions.
 */
using System;
using PS3Intrf;
using PSServer3;
using TORDENO.DataModel;

namespace CALMEZO
{
    /// <summary>
    /// All mappings are registered through the inherited AddEventMapping, AddFieldMapping and
    /// SetRefCodes calls; this class only supplies the values and converter delegates.
    /// </summary>
    public sealed class G2X5NQTSDTransformer : PSDicPacketTransformer
    {
        /// <summary>
        /// Stays null until Load assigns it, and AddFieldMappings dereferences it, so nothing here
        /// may read it earlier.
        /// </summary>
        PSSDB.SELRABEXDatabase f_db;

        /// <summary>
        /// Only hands the base its name string; no mapping exists until Load runs.
        /// </summary>
        public G2X5NQTSDTransformer()
            :
            base("G2X5NQTSDTransformer")
        {
        }

        public override void Load()
        {
            // The database has to be fetched first: AddFieldMappings reads f_db.Transactions, and
            // with f_db still null that call would throw NullReferenceException.
            f_db = PSBase.PSStatic.GetDatabase(false);
            AddEventMappings();
            AddFieldMappings();
        }

        /// <summary>
        /// Each call pairs a source code with a target code. Many sources share a target: 7003,
        /// 8004, 8005, 9004, 10000, 20001, 30003 and 30006 all go to 10009. Others map to
        /// themselves, as 7004 does to 7004. 10000 is both the target of 10006 and a source that
        /// maps to 10009.
        /// </summary>
        private void AddEventMappings()
        {
            AddEventMapping(7001, 1);
            AddEventMapping(7002, 2);
            AddEventMapping(7003, 10009);
            AddEventMapping(7004, 7004);
            AddEventMapping(7005, 3);
            // 70051 and 70053 both go to 70051, while 70052 goes to 3, the same target as 7005,
            // 8001 and 100021.
            AddEventMapping(70051, 70051);
            AddEventMapping(70052, 3);
            AddEventMapping(70053, 70051);
            AddEventMapping(7006, 7006);
            AddEventMapping(7007, 5);
            AddEventMapping(7008, 7008);
            AddEventMapping(7009, 7009);
            AddEventMapping(7010, 8011);
            AddEventMapping(8001, 3);
            AddEventMapping(8002, 8002);
            AddEventMapping(80021, 10048);
            AddEventMapping(8003, 10042);
            AddEventMapping(80031, 10041);
            AddEventMapping(8004, 10009);
            AddEventMapping(8005, 10009);
            // 8006, 8007 and 8008 all share target 8006. The EventID links on _EditType in
            // AddFieldMappings are keyed on these three source codes and give 1, 2 and 3, which
            // keeps them apart.
            AddEventMapping(8006, 8006);
            AddEventMapping(8007, 8006);
            AddEventMapping(8008, 8006);
            AddEventMapping(8009, 8009);
            AddEventMapping(8010, 4);
            AddEventMapping(8011, 8011);
            AddEventMapping(9004, 10009);
            AddEventMapping(9005, 9005);
            AddEventMapping(9006, 9006);
            AddEventMapping(9007, 9007);
            AddEventMapping(9008, 9008);
            AddEventMapping(9009, 9009);
            AddEventMapping(10006, 10000);
            AddEventMapping(10007, 10050);
            AddEventMapping(10008, 10048);
            AddEventMapping(20004, 4);
            AddEventMapping(10000, 10009);
            AddEventMapping(10001, 10043);
            AddEventMapping(10002, 10044);
            AddEventMapping(100021, 3);
            AddEventMapping(10003, 10045);
            AddEventMapping(10004, 10047);
            AddEventMapping(10005, 10046);
            AddEventMapping(20001, 10009);
            AddEventMapping(20002, 20002);
            AddEventMapping(20003, 10010);
            AddEventMapping(30001, 30001);
            AddEventMapping(30002, 30002);
            AddEventMapping(30003, 10009);
            AddEventMapping(30004, 8006);
            AddEventMapping(30005, 10010);
            AddEventMapping(30006, 10009);
            AddEventMapping(30007, 8006);
            AddEventMapping(30008, 10010);
            AddEventMapping(30009, 10020);
            AddEventMapping(30010, 10020);
            AddEventMapping(7, 7);
            AddEventMapping(5, 5);
            AddEventMapping(30011, 30011);
            AddEventMapping(30012, 4);
            AddEventMapping(30013, 10049);
            AddEventMapping(30014, 10050);
        }

        /// <summary>
        /// Each call passes a packet field name, a Transactions field definition, either 0 or a
        /// source event code from AddEventMappings, and an optional converter (null when none is
        /// given). Several packet names point at the same database field.
        /// </summary>
        private void AddFieldMappings()
        {
            var TransactionEntity = f_db.Transactions;
            AddFieldMapping("TSDRegisterID", TransactionEntity.GetFieldDef(i => i.CashNo), 0, null);
            AddFieldMapping("DateTime", TransactionEntity.GetFieldDef(i => i.Date), 0, null);
            AddFieldMapping("UserID", TransactionEntity.GetFieldDef(i => i.Cashier), 0, null);
            AddFieldMapping("UserName", TransactionEntity.GetFieldDef(i => i.CashierName), 0, null);
            // Every value that the _Mode converters below can return (8, 13, 0, 11, 12, 14, 16 and
            // 17) appears in this array, so a new return value needs an entry here as well.
            SetRefCodes(TransactionEntity.GetFieldDef(i => i._Mode).MasterTableDef, new int[] { 8, 11, 12, 0, 13, 14, 17, 16 });
            AddFieldMapping("TSDMode", TransactionEntity.GetFieldDef(i => i._Mode), 0,
                delegate(IPSPacket p, object v)
                {
                    // Convert.ToInt32 turns null into 0, so a missing mode yields 8. A string "1"
                    // yields 13, a value of 2 yields 0, and a non-numeric string throws
                    // FormatException.
                    switch (Convert.ToInt32(v))
                    {
                        case 0:
                            return 8;
                        case 1:
                            return 13;
                        default:
                            return 0;
                    }
                }
            );
            // InputType and ActType below both read _InspectionType with the same rule: 0 becomes
            // 1, 1 becomes 2, and anything else becomes 0. No SetRefCodes call covers this field.
            AddFieldMapping("InputType", TransactionEntity.GetFieldDef(i => i._InspectionType), 0,
                delegate(IPSPacket p, object v)
                {
                    switch (Convert.ToInt32(v))
                    {
                        case 0:
                            return 1;
                        case 1:
                            return 2;
                        default:
                            return 0;
                    }
                }
            );
            AddFieldMapping("ActType", TransactionEntity.GetFieldDef(i => i._InspectionType), 0,
                delegate(IPSPacket p, object v)
                {
                    switch (Convert.ToInt32(v))
                    {
                        case 0:
                            return 1;
                        case 1:
                            return 2;
                        default:
                            return 0;
                    }
                }
            );
            // For these source codes the converter ignores v and returns a constant _Mode code.
            // For example, 8004 gives 11 and 8005 gives 12, and codes that share a target, such as
            // 10007 and 10008, get the same constant.
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 8004,
                delegate(IPSPacket p, object v) { return 11; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 8005,
                delegate(IPSPacket p, object v) { return 12; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 10007,
                delegate(IPSPacket p, object v) { return 17; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 10008,
                delegate(IPSPacket p, object v) { return 17; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 20001,
                delegate(IPSPacket p, object v) { return 14; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 20003,
                delegate(IPSPacket p, object v) { return 14; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 30003,
                delegate(IPSPacket p, object v) { return 12; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 30005,
                delegate(IPSPacket p, object v) { return 12; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 30006,
                delegate(IPSPacket p, object v) { return 11; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 30008,
                delegate(IPSPacket p, object v) { return 11; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 30013,
                delegate(IPSPacket p, object v) { return 16; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._Mode), 30014,
                delegate(IPSPacket p, object v) { return 16; }
            );
            // Keyed on the three source codes that all map to target 8006, these links give
            // _EditType the values 1, 2 or 3 respectively.
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._EditType), 8006,
                delegate(IPSPacket p, object v) { return 1; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._EditType), 8007,
                delegate(IPSPacket p, object v) { return 2; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._EditType), 8008,
                delegate(IPSPacket p, object v) { return 3; }
            );
            // _DocumentType becomes 10 for 30001, 30002, 30011 and 30012, and 11 for 20004 and
            // 100021. Both values appear in the array passed to SetRefCodes further down.
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._DocumentType), 30001,
                delegate(IPSPacket p, object v) { return 10; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._DocumentType), 30002,
                delegate(IPSPacket p, object v) { return 10; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._DocumentType), 30011,
                delegate(IPSPacket p, object v) { return 10; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._DocumentType), 30012,
                delegate(IPSPacket p, object v) { return 10; }
            );
            // PalletID is registered three times: under 30013 and 30014 it sets _DocumentType to
            // 10, and under 0 it links to the PalletID field further down.
            AddFieldMapping("PalletID", TransactionEntity.GetFieldDef(i => i._DocumentType), 30013,
                delegate(IPSPacket p, object v) { return 10; }
            );
            AddFieldMapping("PalletID", TransactionEntity.GetFieldDef(i => i._DocumentType), 30014,
                delegate(IPSPacket p, object v) { return 10; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._DocumentType), 20004,
                delegate(IPSPacket p, object v) { return 11; }
            );
            AddFieldMapping("EventID", TransactionEntity.GetFieldDef(i => i._DocumentType), 100021,
                delegate(IPSPacket p, object v) { return 11; }
            );
            AddFieldMapping("DocIDSap", TransactionEntity.GetFieldDef(i => i.FiscalDocumentNumber), 0, null);
            AddFieldMapping("BufferID", TransactionEntity.GetFieldDef(i => i.DocumentNumber), 0, null);
            // The array covers 9, which the DocumentType converter below returns, and 10 and 11,
            // which the keyed links above return.
            SetRefCodes(TransactionEntity.GetFieldDef(i => i._DocumentType).MasterTableDef, new int[] { 0, 9, 10, 11 });
            AddFieldMapping("DocumentType", TransactionEntity.GetFieldDef(i => i._DocumentType), 0,
                delegate(IPSPacket p, object v)
                {
                    Convert.ToInt32(v);
                    // The result is 9 whatever number v converts to.
                    return 9;
                }
            );
            AddFieldMapping("BarCode", TransactionEntity.GetFieldDef(i => i.BarCode), 0, null);
            AddFieldMapping("GoodsItem", TransactionEntity.GetFieldDef(i => i.Good), 0, null);
            AddFieldMapping("GoodsName", TransactionEntity.GetFieldDef(i => i.Name), 0, null);
            // The array covers every result of the three _InputKind converters: 1 and 6 from
            // InputGoodsType, 2 and 4 from PriceType, 1 and 2 from InputPalletType, and the
            // default 0.
            SetRefCodes(TransactionEntity.GetFieldDef(i => i._InputKind).MasterTableDef, new int[] { 4, 2, 6, 1, 0 });
            AddFieldMapping("InputGoodsType", TransactionEntity.GetFieldDef(i => i._InputKind), 0,
                delegate(IPSPacket p, object v)
                {
                    // The same _InputKind value gives different codes per packet field. A value of
                    // 1 becomes 6 here but 4 in PriceType and 2 in InputPalletType.
                    switch (Convert.ToInt32(v))
                    {
                        case 0:
                            return 1;
                        case 1:
                            return 6;
                        default:
                            return 0;
                    }
                }
            );
            AddFieldMapping("PriceType", TransactionEntity.GetFieldDef(i => i._InputKind), 0,
                delegate(IPSPacket p, object v)
                {
                    switch (Convert.ToInt32(v))
                    {
                        case 0:
                            return 2;
                        case 1:
                            return 4;
                        default:
                            return 0;
                    }
                }
            );
            // Uses the same 0→1, 1→2, other→0 rule as the inspection type converters.
            AddFieldMapping("ActDiffType", TransactionEntity.GetFieldDef(i => i._ActDiff), 0,
                delegate(IPSPacket p, object v)
                {
                    switch (Convert.ToInt32(v))
                    {
                        case 0:
                            return 1;
                        case 1:
                            return 2;
                        default:
                            return 0;
                    }
                }
            );
            AddFieldMapping("Price", TransactionEntity.GetFieldDef(i => i.Price), 0, null);
            // QTY and QTYAdd both point at Quantity, as PalletWeightFact and QtyFactNew do further
            // down.
            AddFieldMapping("QTYAdd", TransactionEntity.GetFieldDef(i => i.Quantity), 0, null);
            AddFieldMapping("QTY", TransactionEntity.GetFieldDef(i => i.Quantity), 0, null);
            AddFieldMapping("GoodsAmount", TransactionEntity.GetFieldDef(i => i.Total), 0, null);
            // OldVal and OldValDate share OldValue, just as NewVal and NewValDate share
            // CurrentValue below.
            AddFieldMapping("OldVal", TransactionEntity.GetFieldDef(i => i.OldValue), 0, null);
            AddFieldMapping("OldValDate", TransactionEntity.GetFieldDef(i => i.OldValue), 0, null);
            AddFieldMapping("NewVal", TransactionEntity.GetFieldDef(i => i.CurrentValue), 0, null);
            AddFieldMapping("NewValDate", TransactionEntity.GetFieldDef(i => i.CurrentValue), 0, null);
            AddFieldMapping("DocIDNew", TransactionEntity.GetFieldDef(i => i.FODocumentNumber), 0, null);
            AddFieldMapping("PalletSSCCNew", TransactionEntity.GetFieldDef(i => i.PalletSSCC), 0, null);
            AddFieldMapping("InputPalletType", TransactionEntity.GetFieldDef(i => i._InputKind), 0,
                delegate(IPSPacket p, object v)
                {
                    switch (Convert.ToInt32(v))
                    {
                        case 0:
                            return 1;
                        case 1:
                            return 2;
                        default:
                            return 0;
                    }
                }
            );
            // DocID, ARQBufferID and the earlier BufferID all point at DocumentNumber.
            AddFieldMapping("DocID", TransactionEntity.GetFieldDef(i => i.DocumentNumber), 0, null);
            AddFieldMapping("ARQBufferID", TransactionEntity.GetFieldDef(i => i.DocumentNumber), 0, null);
            // These eight pallet flag links pass the value through GetMarkValue, so the stored
            // result is text rather than a number.
            AddFieldMapping("PalletOpenedNew", TransactionEntity.GetFieldDef(i => i.PltOpenNew), 0,
               delegate(IPSPacket p, object v) { return GetMarkValue(v); }
            );
            AddFieldMapping("PalletOpenedOld", TransactionEntity.GetFieldDef(i => i.PltOpenOld), 0,
               delegate(IPSPacket p, object v) { return GetMarkValue(v); }
            );
            AddFieldMapping("PalletWreckNew", TransactionEntity.GetFieldDef(i => i.PltWreckNew), 0,
               delegate(IPSPacket p, object v) { return GetMarkValue(v); }
            );
            AddFieldMapping("PalletWreckOld", TransactionEntity.GetFieldDef(i => i.PltWreckOld), 0,
               delegate(IPSPacket p, object v) { return GetMarkValue(v); }
            );
            AddFieldMapping("PalletWeightDiffNew", TransactionEntity.GetFieldDef(i => i.PltDiffNew), 0,
               delegate(IPSPacket p, object v) { return GetMarkValue(v); }
            );
            AddFieldMapping("PalletWeightDiffOld", TransactionEntity.GetFieldDef(i => i.PltDiffOld), 0,
               delegate(IPSPacket p, object v) { return GetMarkValue(v); }
            );
            AddFieldMapping("PalletExistNew", TransactionEntity.GetFieldDef(i => i.PltExistNew), 0,
               delegate(IPSPacket p, object v) { return GetMarkValue(v); }
            );
            AddFieldMapping("PalletExistOld", TransactionEntity.GetFieldDef(i => i.PltExistOld), 0,
               delegate(IPSPacket p, object v) { return GetMarkValue(v); }
            );
            // QuantityOld is shared by PalletWeightRC and QtyDocNew.
            AddFieldMapping("PalletWeightRC", TransactionEntity.GetFieldDef(i => i.QuantityOld), 0, null);
            AddFieldMapping("PalletWeightFact", TransactionEntity.GetFieldDef(i => i.Quantity), 0, null);
            AddFieldMapping("QtyDocNew", TransactionEntity.GetFieldDef(i => i.QuantityOld), 0, null);
            AddFieldMapping("QtyFactNew", TransactionEntity.GetFieldDef(i => i.Quantity), 0, null);
            AddFieldMapping("PalletID", TransactionEntity.GetFieldDef(i => i.PalletID), 0, null);
            AddFieldMapping("GoodsItemNew", TransactionEntity.GetFieldDef(i => i.Good), 0, null);
            AddFieldMapping("GoodsNameNew", TransactionEntity.GetFieldDef(i => i.Name), 0, null);
            // UncounedSSCC and PalletMissedSSCC both point at PalletUncounted.
            AddFieldMapping("UncounedSSCC", TransactionEntity.GetFieldDef(i => i.PalletUncounted), 0, null);
            AddFieldMapping("PalletMissedSSCC", TransactionEntity.GetFieldDef(i => i.PalletUncounted), 0, null);
            AddFieldMapping("Text", TransactionEntity.GetFieldDef(i => i.Text), 0, null);
            // Has no converter, while the keyed EventID links above set the same _EditType field
            // to 1, 2 or 3 for source codes 8006, 8007 and 8008.
            AddFieldMapping("EditType", TransactionEntity.GetFieldDef(i => i._EditType), 0, null);
            AddFieldMapping("PriceNew", TransactionEntity.GetFieldDef(i => i.Price), 0, null);
            AddFieldMapping("NumberPD", TransactionEntity.GetFieldDef(i => i.NumberPD), 0, null);
            AddFieldMapping("ShipperID", TransactionEntity.GetFieldDef(i => i.ShipperID), 0, null);
            AddFieldMapping("SourceType", TransactionEntity.GetFieldDef(i => i._Source), 0, null);
            AddFieldMapping("RetailerName", TransactionEntity.GetFieldDef(i => i.Retailer), 0, null);
        }

        /// <summary>
        /// Compares the ToString result exactly, case-sensitive and with no trimming. "0" gives
        /// "Нет", "1" gives "Да", and null or any other text gives an empty string. For example, a
        /// bool true becomes "True" and so gives an empty string.
        /// </summary>
        private string GetMarkValue(object obj)
        {
            if (obj == null)
                return "";
            string value = obj.ToString();
            if (value.Equals("0"))
                return "Нет";
            if (value.Equals("1"))
                return "Да";
            return "";
        }

        /// <summary>
        /// Both stop hooks are overridden with empty bodies, so nothing runs at these points.
        /// </summary>
        protected override void FilterAskStop()
        {
        }

        protected override void FilterStop()
        {
        }
    }
}
