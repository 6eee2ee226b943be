/*
 * Builds a packet transformer that registers numeric event-code pairs and named field mappings
 * with its base class. The mappings target the definitions of the database's transaction table.
 * Load sets up the database first, then the event pairs, then the field mappings, which read their
 * definitions through that database. Many field mappings carry a converter lambda that takes the
 * packet and the raw value and returns a small integer code, or 0 when no case matches. Such
 * mappings are usually preceded by a SetRefCodes call on the same field's master table, listing
 * exactly the codes that converter can return.
 */
using System;
using System.Linq;
using TORDENO.DataModel;
using PSSDB;

namespace CALMEZO
{
    /// <summary>
    /// Преобразователь
    /// </summary>
    public sealed class G2X5NQTransformer : PSServer3.PSDicPacketTransformer
    {

        /// <summary>
        /// База
        /// </summary>
        private SELRABEXDatabase f_db;

        /// <summary>
        /// Создать
        /// </summary>
        public G2X5NQTransformer()
          :
            base("G2X5NQTransformer")
        {
        }

        /// <summary>
        /// Загрузить
        /// </summary>
        public override void Load()
        {
            // The database is kept in f_db and is assigned only here, so f_db is null until Load
            // runs.
            f_db = PSBase.PSStatic.GetDatabase(false);
            // Event pairs are registered first, and field mappings after the database is set,
            // because AddFieldMappings dereferences f_db.Transactions and would throw if it ran
            // before the assignment above.
            AddEventMappings();
            AddFieldMappings();
        }

        /// <summary>
        /// Зарегистрировать события
        /// </summary>
        private void AddEventMappings()
        {
            // Every first argument in this list is distinct, but the second arguments are not: two
            // pairs of incoming codes end up sharing one value. The gaps 6022 and 6032 have no
            // pair at all.
            base.AddEventMapping(1001, 1);
            base.AddEventMapping(1003, 2);
            base.AddEventMapping(1007, 10001);
            base.AddEventMapping(2000, 3);
            base.AddEventMapping(2001, 4);
            base.AddEventMapping(2002, 5);
            base.AddEventMapping(2003, 6);
            base.AddEventMapping(2006, 7);
            base.AddEventMapping(2009, 8);
            base.AddEventMapping(2012, 9);
            base.AddEventMapping(2015, 10);
            base.AddEventMapping(2016, 6055);
            base.AddEventMapping(2017, 6056);
            base.AddEventMapping(2018, 11);
            base.AddEventMapping(2022, 12);
            base.AddEventMapping(2024, 13);
            base.AddEventMapping(2025, 14);
            base.AddEventMapping(2027, 15);
            base.AddEventMapping(2031, 1050);
            base.AddEventMapping(3000, 16);
            base.AddEventMapping(3001, 17);
            base.AddEventMapping(3002, 18);
            base.AddEventMapping(4040, 20);
            base.AddEventMapping(5000, 21);
            base.AddEventMapping(6001, 10002);
            base.AddEventMapping(6002, 10031);
            base.AddEventMapping(6003, 10021);
            base.AddEventMapping(6004, 10003);
            base.AddEventMapping(6005, 10004);
            base.AddEventMapping(6006, 10005);
            base.AddEventMapping(6007, 10006);
            base.AddEventMapping(6008, 10007);
            base.AddEventMapping(6009, 10008);
            base.AddEventMapping(6010, 10034);
            base.AddEventMapping(6011, 10039);
            base.AddEventMapping(6012, 10032);
            base.AddEventMapping(6013, 10035);
            base.AddEventMapping(6014, 10033);
            base.AddEventMapping(6015, 10038);
            base.AddEventMapping(6016, 10030);
            base.AddEventMapping(6017, 10011);
            base.AddEventMapping(6018, 10012);
            base.AddEventMapping(6019, 10040);
            base.AddEventMapping(6020, 10013);
            base.AddEventMapping(6021, 10014);
            base.AddEventMapping(6023, 10015);
            base.AddEventMapping(6024, 10022);
            base.AddEventMapping(6025, 10023);
            base.AddEventMapping(6026, 10024);
            base.AddEventMapping(6027, 10017);
            base.AddEventMapping(6028, 10018);
            base.AddEventMapping(6029, 10019);
            base.AddEventMapping(6030, 10037);
            base.AddEventMapping(6031, 10036);
            base.AddEventMapping(6033, 10025);
            base.AddEventMapping(6034, 10026);
            base.AddEventMapping(6035, 26);
            // Many-to-one: both 6036 and 6039 give 6036, and in the same way both 6037 and 6038
            // below give 6037.
            base.AddEventMapping(6036, 6036);
            base.AddEventMapping(6039, 6036);
            base.AddEventMapping(6037, 6037);
            base.AddEventMapping(6038, 6037);
            base.AddEventMapping(9002, 10020);
        }

        /// <summary>
        /// Зарегистрировать поля
        /// </summary>
        private void AddFieldMappings()
        {
            // All field definitions below come from this one transaction table definition, each
            // picked by a property selector.
            var td = f_db.Transactions;

            // Plain mappings without a converter pass the packet field's name and the target
            // definition only.
            base.AddFieldMapping("CashRegisterID", td.GetFieldDef(i => i.CashNo));
            base.AddFieldMapping("DateTime", td.GetFieldDef(i => i.Date));
            base.AddFieldMapping("СashierID", td.GetFieldDef(i => i.Cashier));
            base.AddFieldMapping("СashierName", td.GetFieldDef(i => i.CashierName));

            // The codes listed here match the set the converter below can return. In each such
            // pair, the two calls name the same field definition, so keep them in step when adding
            // a case.
            base.SetRefCodes(td.GetFieldDef(i => i._CashierType).MasterTableDef, 1, 2, 3, 0);
            base.AddFieldMapping("СashierType", td.GetFieldDef(i => i._CashierType), 0, (p, v) =>
            {
                // Convert.ToInt32 returns 0 for a null value, which falls to default and gives 0
                // here. A string that is not a number makes it throw a FormatException. For
                // example, 99 maps to 3 and 5 maps to 0.
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 99:
                        return 3;
                    default:
                        return 0;
                }
            }
            );

            // The list order follows the converter's case order. Incoming 3 becomes 5 and incoming
            // 5 becomes 6, so input and stored codes differ for most cases.
            base.SetRefCodes(td.GetFieldDef(i => i._DocumentType).MasterTableDef, 1, 2, 5, 4, 6, 7, 0);
            base.AddFieldMapping("DocumentType", td.GetFieldDef(i => i._DocumentType), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 3:
                        return 5;
                    case 4:
                        return 4;
                    case 5:
                        return 6;
                    case 6:
                        return 7;
                    default:
                        return 0;
                }
            }
            );

            base.AddFieldMapping("DocumentID", td.GetFieldDef(i => i.DocumentNumber));
            base.AddFieldMapping("FODocumentNumber", td.GetFieldDef(i => i.FiscalDocumentNumber));
            base.AddFieldMapping("ShiftNumber", td.GetFieldDef(i => i.ShiftNumber));

            // Only 1 and 2 are recognised, becoming 6 and 7. Everything else, including null
            // through Convert.ToInt32, becomes 0.
            base.SetRefCodes(td.GetFieldDef(i => i._Mode).MasterTableDef, 0, 6, 7);
            base.AddFieldMapping("CashRegisterMode", td.GetFieldDef(i => i._Mode), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 6;
                    case 2:
                        return 7;
                    default:
                        return 0;
                }
            }
            );

            base.AddFieldMapping("ExtraInfo", td.GetFieldDef(i => i.ExtraInfo));
            base.AddFieldMapping("GoodsPosID", td.GetFieldDef(i => i.Position));
            base.AddFieldMapping("BarCode", td.GetFieldDef(i => i.BarCode));
            base.AddFieldMapping("GoodsItem", td.GetFieldDef(i => i.Good));
            base.AddFieldMapping("GoodsName", td.GetFieldDef(i => i.Name));
            base.AddFieldMapping("GoodsPrice", td.GetFieldDef(i => i.Price));
            base.AddFieldMapping("GoodsQuant", td.GetFieldDef(i => i.Quantity));
            base.AddFieldMapping("GoodsAmount", td.GetFieldDef(i => i.Total));
            base.AddFieldMapping("Amount", td.GetFieldDef(i => i.TotalDoc));

            // Worked case: incoming 3 returns 1, incoming 1 returns 5, and an unknown 9 returns 0.
            // The listed codes 5, 6, 1, 4, 7, 0 are exactly these results in case order.
            base.SetRefCodes(td.GetFieldDef(i => i._InputKind).MasterTableDef, 5, 6, 1, 4, 7, 0);
            base.AddFieldMapping("InputKind", td.GetFieldDef(i => i._InputKind), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 5;
                    case 2:
                        return 6;
                    case 3:
                        return 1;
                    case 4:
                        return 4;
                    case 5:
                        return 7;
                    default:
                        return 0;
                }
            }
            );

            // Incoming 1 and 2 shift to 3 and 4, while 3 drops to 1. Anything else gives 0.
            base.SetRefCodes(td.GetFieldDef(i => i._CardType).MasterTableDef, 3, 4, 1, 0);
            base.AddFieldMapping("CardType", td.GetFieldDef(i => i._CardType), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 3;
                    case 2:
                        return 4;
                    case 3:
                        return 1;
                    default:
                        return 0;
                }
            }
            );

            base.AddFieldMapping("CardNumber", td.GetFieldDef(i => i.CardNumber));

            base.SetRefCodes(td.GetFieldDef(i => i._CardOperationType).MasterTableDef, 1, 2, 3, 0);
            base.AddFieldMapping("OperationType", td.GetFieldDef(i => i._CardOperationType), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 3:
                        return 3;
                    default:
                        return 0;
                }
            }
            );

            // When the packet also carries a GoodsPosDiscount field, that field's value replaces
            // the DiscountAmount value. For example, DiscountAmount 10 with GoodsPosDiscount 4
            // stores 4, and without GoodsPosDiscount stores 10.
            base.AddFieldMapping("DiscountAmount", td.GetFieldDef(i => i.Discount), 0, (p, v) => p.ContainsField("GoodsPosDiscount") ? p["GoodsPosDiscount"].Value : v);

            // Incoming 2 and 3 are remapped to 4 and 5, while 1 stays 1.
            base.SetRefCodes(td.GetFieldDef(i => i._PayType).MasterTableDef, 1, 4, 5, 0);
            base.AddFieldMapping("PayType", td.GetFieldDef(i => i._PayType), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 1;
                    case 2:
                        return 4;
                    case 3:
                        return 5;
                    default:
                        return 0;
                }
            }
            );


            base.SetRefCodes(td.GetFieldDef(i => i._ModelType).MasterTableDef, 1, 2, 3, 0);
            base.AddFieldMapping("ModelID", td.GetFieldDef(i => i._ModelType), 0, (p, v) =>
            {
                // A null value leaves the key empty, so none of the substrings match and the
                // result is 0.
                string key = "";
                if (v != null)
                {
                    // ToLower uses the current culture, and matching is by substring, so any text
                    // containing one of the fragments counts.
                    key = v.ToString().ToLower();
                }

                // The checks run in order: text containing both the first and second fragment
                // returns 1, because the first match wins.
                if (key.Contains("штрих"))
                {
                    return 1;
                }
                else if (key.Contains("прим"))
                {
                    return 2;
                }
                else if (key.Contains("сервис"))
                {
                    return 3;
                }
                else
                {
                    return 0;
                }
            });

            // Incoming 2 maps to 3 and incoming 1 stays 1. Everything else gives 0.
            base.SetRefCodes(td.GetFieldDef(i => i._Device).MasterTableDef, 0, 1, 3);
            base.AddFieldMapping("DeviceID", td.GetFieldDef(i => i._Device), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 1;
                    case 2:
                        return 3;
                    default:
                        return 0;
                }
            }
            );

            base.AddFieldMapping("DeviceData", td.GetFieldDef(i => i.DeviceData));
            base.AddFieldMapping("Payment", td.GetFieldDef(i => i.Payment));
            base.AddFieldMapping("Payback", td.GetFieldDef(i => i.Payback));


            // No SetRefCodes precedes this mapping. The three listed numbers pass through
            // unchanged, and any other value, including null, becomes 0.
            base.AddFieldMapping("Currency", td.GetFieldDef(i => i._Currency), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 643:
                        return 643;
                    case 840:
                        return 840;
                    case 978:
                        return 978;
                    default:
                        return 0;
                }
            }
            );

            // Values 1 through 7 pass through unchanged, with no SetRefCodes call. Out-of-range
            // values, such as 8 or a negative number, become 0.
            base.AddFieldMapping("ServiceCode", td.GetFieldDef(i => i._ServiceCode), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 3:
                        return 3;
                    case 4:
                        return 4;
                    case 5:
                        return 5;
                    case 6:
                        return 6;
                    case 7:
                        return 7;
                    default:
                        return 0;
                }
            }
            );

            // Here case 0 exists, so a null value converted by Convert.ToInt32 becomes 0 and maps
            // to 1, not to the default 0. Values are shifted up by one: 2 becomes 3.
            base.AddFieldMapping("PromoType", td.GetFieldDef(i => i._PromoType), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 0:
                        return 1;
                    case 1:
                        return 2;
                    case 2:
                        return 3;
                    default:
                        return 0;
                }
            }
            );
            // Both the Description and Text packet fields map to the same Text definition.
            base.AddFieldMapping("Description", td.GetFieldDef(i => i.Text));
            base.AddFieldMapping("Text", td.GetFieldDef(i => i.Text));
            base.AddFieldMapping("CashBoxAmount", td.GetFieldDef(i => i.CashBoxAmount));
            base.AddFieldMapping("CashBoxDifference", td.GetFieldDef(i => i.CashBoxDifference));
            base.AddFieldMapping("DiscountCode", td.GetFieldDef(i => i.DiscountCode));

            // As with PromoType, a null value converts to 0 and so yields 1. Only an unlisted
            // number, such as 5, yields 0.
            base.SetRefCodes(td.GetFieldDef(i => i._GoodType).MasterTableDef, 1, 2, 0);
            base.AddFieldMapping("GoodsType", td.GetFieldDef(i => i._GoodType), 0, (p, v) =>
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
            base.AddFieldMapping("KeyCode", td.GetFieldDef(i => i.KeyCode));

            base.SetRefCodes(td.GetFieldDef(i => i._KeyState).MasterTableDef, 1, 2, 0);
            // Same shift-by-one scheme: 0 becomes 1 and 1 becomes 2. A null value also lands on 1,
            // because Convert.ToInt32 turns it into 0.
            base.AddFieldMapping("KeyState", td.GetFieldDef(i => i._KeyState), 0, (p, v) =>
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

            // No SetRefCodes here. The value is looked up as an event code and replaced by the id
            // that TryGetOperByEvent finds.
            base.AddFieldMapping("DeniedOperaton", td.GetFieldDef(i => i.DeniedOper), 0, (p, v) =>
            {
                int id;
                // The (object) cast lets the conditional mix the int result with null, so a failed
                // lookup stores null, not 0.
                return TryGetOperByEvent(Convert.ToInt32(v), out id) ? id : (object)null;
            }
            );

            base.AddFieldMapping("PaymentCertificateNumber", td.GetFieldDef(i => i.CertificateNumber));
        }

        /// <summary>
        /// Фильтровать запрос на останов
        /// </summary>
        protected override void FilterAskStop()
        { }

        /// <summary>
        /// Фильтровать останов
        /// </summary>
        protected override void FilterStop()
        { }

        /// <summary>
        /// Получить операцию по событию
        /// </summary>
        private object GetOperByEvent(PS3Intrf.IPSPacket p, object v)
        {
            // The same lookup as the DeniedOperaton converter, written as a method with the
            // converter's packet-and-value signature. The packet argument is ignored, and the
            // value is converted with Convert.ToInt32 before the lookup.
            int operid;
            // Returns the found id boxed, or null when TryGetOperByEvent finds no match.
            return TryGetOperByEvent(Convert.ToInt32(v), out operid) ? operid : (object)null;
        }
    }
}
