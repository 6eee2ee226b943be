/*
 * Receives raw byte chunks, rebuilds complete R-Keeper XML documents, turns each Document block
 * into an RKeeperPacket and forwards it as a PSPacket. RKeeperTransformer then maps the resulting
 * event codes and field names to transaction table columns. ProcessData keeps two pieces of state
 * across calls: a text buffer for documents split over several chunks, and a per-cash record of
 * the last good code, which RKeeperPacket reads to force a repeated good's quantity to 1. All of
 * ProcessData runs under one lock, so concurrent calls update the buffer and that record one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServerIntrf;
using PSServer3;
using TORDENO.DataModel;
using PSSDB;

namespace RKeeper
{
    #region Источник данных RKeeper

    public class RKeeperSource : PSTransformFilter
    {
        #region Объявления (Declarations)

        /// <summary>
        /// A static initializer may use the const declared below because consts are compile-time
        /// values.
        /// </summary>
        static readonly System.Text.Encoding f_encoding = System.Text.Encoding.GetEncoding(CODE_PAGE_UTF_8);

        // UTF-8
        const int CODE_PAGE_UTF_8 = 65001;

        #endregion

        /// <summary>
        /// Cash number mapped to the last good code seen in events 3 and 303; the entry is removed
        /// when that cash sends event 9.
        /// </summary>
        private Dictionary<int, string> f_dic_lastgood = new Dictionary<int, string>();
        // Буфер для данных
        StringBuilder buffer = new StringBuilder();

        // Блокировка
        object locker = new object();

        [PSObjectConfigField(false)]
        public bool LogData
        {
            get;
            set;
        }
        
        [PSObjectConfigField(false)]
        public bool LogSaveOperations
        {
            get;
            set;
        }
        [PSObjectConfigField(false)]
        public bool LogSaveOperationsByFolders
        {
            get;
            set;
        }

        #region Конструктор (Constructor)

        public RKeeperSource()
            : base("RKeeperSource")
        {
        }

        #endregion

        #region Приватные методы (Private methods)

        /// <summary>
        /// Returns false only for null or non-byte input; partial chunks, short leftovers and
        /// skipped blocks all return true.
        /// </summary>
        protected override bool ProcessData(PSServerIntrf.PSData input)
        {
            // выходим, если входной пакет нулевой
            lock (locker)
            {
                if (input == null || input.Data == null)
                {
                    LogWarning("Получены нулевые данные.");
                    return false;
                }

                if (!(input.Data is byte[]))
                {
                    LogWarning("Получены не бинарные данные.");
                    return false;
                }

                string input_str = f_encoding.GetString((byte[])input.Data).Trim();

                if (LogData) Log(Environment.NewLine + input_str);

                // A chunk that does not end with the close tag is buffered and nothing is emitted
                // yet; for example, "<Document ...><SysParams>" is held until a chunk ending in
                // "</Document>" arrives.
                if (!input_str.EndsWith("</Document>"))
                {
                    buffer.Append(input_str);
                    return true;
                }
                else
                {
                    if (buffer.Length > 0)
                    {
                        // Buffered text is put in front only when the closing chunk is a
                        // continuation. If that chunk starts a new document or declaration, the
                        // buffer is discarded and the chunk is parsed on its own.
                        if (!input_str.StartsWith("<Document") && !input_str.StartsWith("<?xml"))
                        {
                            if (input_str.EndsWith("</Document>"))
                            {
                                input_str = buffer.Append(input_str).ToString();
                                buffer.Clear();
                            }
                        }
                    }

                    buffer.Clear();
                    // Completed text shorter than 10 characters is ignored.
                    if (input_str.Length < 10)
                    {
                        return true;
                    }
                }

                RKeeperXMLParser parser = new RKeeperXMLParser(input_str);

                // Blocks that do not start with "<Document", such as a bare close tag left over
                // from trailing whitespace, are skipped.
                foreach (string block in parser.Blocks)
                {
                    if (!block.StartsWith(RKeeperXMLParser.OPEN_BLOCK_SIGN))
                        continue;
                    RKeeperPacket data = new RKeeperPacket(parser, block, LogSaveOperations, LogSaveOperationsByFolders, f_dic_lastgood);
                    if (!data.Processing) continue;

                    // The cash's last good is recorded before the next block is built, so a
                    // following packet with the same good code gets quantity 1.
                    if (data.Event == 3 || data.Event == 303)
                    {
                        string good_code = data.Fields["good_code"].ToString();
                        if (f_dic_lastgood.ContainsKey(data.CashID))
                            f_dic_lastgood[data.CashID] = good_code;
                        else
                            f_dic_lastgood.Add(data.CashID, good_code);
                    }
                    if (data.Event == 9)
                        f_dic_lastgood.Remove(data.CashID);


                    // Operation 25 is forwarded only when an Order element and a pay total were
                    // both found.
                    if (data.Event == 25)
                    {
                        if (!data.FieldExists("order_code") || !data.FieldExists("pay_total"))
                        {
                            continue;
                        }
                    }

                    PSPacket packet = new PSPacket();
                    PSSourceIDIdent PS_CHANNEL_IDENT = null;
                    foreach (KeyValuePair<string, object> field in data.Fields)
                    {
                        // Fields default to Normal; item_code becomes the event, unit_code the
                        // source ID and date the timestamp.
                        PSFieldType currentType = PSFieldType.Normal;

                        switch (field.Key)
                        {
                            case "item_code":
                                currentType = PS3Intrf.PSFieldType.Event;
                                break;

                            case "unit_code":
                                currentType = PS3Intrf.PSFieldType.SourceID;
                                // The channel ident is built from the cash number; it stays null
                                // when the packet has no unit_code.
                                PS_CHANNEL_IDENT = new PSServerBase.PSSourceIDIdent(Convert.ToInt32(field.Value), this, input.ChannelIdent);
                                break;

                            case "date":
                                currentType = PS3Intrf.PSFieldType.DateTime;
                                break;
                        }

                        packet.Add(field.Key, field.Value, currentType);
                    }
                    // Залогируем пакет
                    if (LogData)
                    {
                        Log("[Pack]" + Environment.NewLine + packet.ToString());
                    }

                    // Each accepted block is sent as its own PSData.
                    SendData(new PSData(packet, PS_CHANNEL_IDENT));
                }

                return true;
            }
        }
        #endregion

        #region Переопределенные методы (Overriden methods)

        protected override void FilterAskStop() { }

        protected override void FilterStart() { }

        protected override void FilterStop() { }

        #endregion
    }
    #endregion


    #region Трансформация
    public sealed class RKeeperTransformer : PSDicPacketTransformer
    {
        private SELRABEXDatabase f_db;

        public RKeeperTransformer()
            : base("RKeeperTransformer")
        {
        }

        /// <summary>
        /// The database must be fetched before the field mappings, which read column definitions
        /// from its Transactions table.
        /// </summary>
        public override void Load()
        {
            f_db = PSStatic.GetDatabase(false);
            AddEventMappings();
            AddFieldMappings();
        }
        /// <summary>
        /// Maps the operation numbers produced by RKeeperPacket to target event codes; 3 and 303
        /// both become 5, and 4 and 25 both become 13.
        /// </summary>
        private void AddEventMappings()
        {
            AddEventMapping(1, 2001);				//Включение

            AddEventMapping(3, 5);			//Заказ закрыт обычным способом(кнопка Расчет)
            AddEventMapping(303, 5);			//Заказ закрыт обычным способом(кнопка Чек)
            AddEventMapping(300, 7);
            AddEventMapping(301, 9);			//Заказ закрыт обычным способом(Системная операция Возврат)
            AddEventMapping(302, 5014);		//Заказ закрыт обычным способом(кнопка "Аннулировать")

            AddEventMapping(4, 13);             //Открытие смены
            AddEventMapping(25, 13);

            AddEventMapping(10, 2);
            AddEventMapping(11, 3);
            AddEventMapping(15, 12);
            AddEventMapping(9, 4);            // Закрытие смены.
            AddEventMapping(21, 1);			//Кассир вошел в систему
            AddEventMapping(7, 10001);             // Смена кассира
            AddEventMapping(400, 12);            // Выплаты

            AddEventMapping(6, 16);     // Внесение разменной суммы. Отменить группу товарных операций
            AddEventMapping(18, 10018);    // Вынесение суммы из заказа
            AddEventMapping(14, 10);         // Железнодорожные и авиабилеты
        }

        private void AddFieldMappings()
        {
            var t = f_db.Transactions;
            AddFieldMapping("unit_code", t.GetFieldDef(i => i.CashNo), 0);
            AddFieldMapping("date", t.GetFieldDef(i => i.Date), 0);
            AddFieldMapping("cashier_code", t.GetFieldDef(i => i.Cashier), 0);
            AddFieldMapping("cashier_name", t.GetFieldDef(i => i.CashierName), 0);

            AddFieldMapping("good_code", t.GetFieldDef(i => i.Good), 0);
            AddFieldMapping("good_name", t.GetFieldDef(i => i.Name), 0);
            AddFieldMapping("good_price", t.GetFieldDef(i => i.Price), 0);
            AddFieldMapping("good_count", t.GetFieldDef(i => i.Quantity), 0);
            AddFieldMapping("good_total", t.GetFieldDef(i => i.Total), 0);

            AddFieldMapping("pay_total", t.GetFieldDef(i => i.Payment), 0);

            AddFieldMapping("card_code", t.GetFieldDef(i => i.CardNumber), 0);
            AddFieldMapping("payback", t.GetFieldDef(i => i.Payback), 0);
            // Passes 1, 4, 9 and 0 to SetRefCodes for the pay type master table, matching the only
            // values the converter below returns. 1 stays 1, 5 and 98 become 4, 10 (set for
            // operation 25) becomes 9, and anything else becomes 0.
            SetRefCodes(t.GetFieldDef(i => i._PayType).MasterTableDef, 1, 4, 9, 0);
            AddFieldMapping("pay_type", t.GetFieldDef(i => i._PayType), 0, (p, v) =>
            {
                switch (Convert.ToInt32(v))
                {
                    case 1: return 1;
                    case 5: case 98: return 4;
                    case 10: return 9;
                    default: return 0;
                }
            });


            // discount_name, order_name and comment all feed the same Text column.
            AddFieldMapping("discount_total", t.GetFieldDef(i => i.Discount), 0);
            AddFieldMapping("discount_name", t.GetFieldDef(i => i.Text), 0);

            AddFieldMapping("order_name", t.GetFieldDef(i => i.Text), 0);

            AddFieldMapping("comment", t.GetFieldDef(i => i.Text), 0);

            AddFieldMapping("order_code", t.GetFieldDef(i => i.DocumentNumber), 0);

            AddFieldMapping("rest_code", t.GetFieldDef(i => i.Retailer), 0);


            AddFieldMapping("check_number", t.GetFieldDef(i => i.FODocumentNumber), 0);
            AddFieldMapping("check_total", t.GetFieldDef(i => i.TotalDoc), 0);
        }

        #region Переопределенные методы

        protected override void FilterAskStop()
        {
        }

        protected override void FilterStop()
        {
        }
        #endregion
    }
    #endregion
}
