/*
 * Turns semicolon-separated text lines from a byte payload into typed packets and passes them on
 * through the PSTransformFilter pipeline. The constructor builds two lookup tables in a fixed
 * order: named field parsers first, then per-event field lists that refer to them by name.
 * ProcessData decodes the bytes and picks the event definition by the second column. It parses
 * each column with the matching field parser and sends one packet, except for event 1005, where
 * SendPayEvents splits the packet into one per positive payment kind. Errors inside the try block
 * are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PS3Intrf;
using PSServerIntrf;
using PSBase;
using PSServerBase;

namespace Bars
{
    /// <summary>
    /// Преобработчик данных от BARS
    /// </summary>
    public sealed class BarsSource : PSTransformFilter
    {
        /// <summary>
        /// признак необходимости протоколирования данных
        /// </summary>
        [PSObjectConfigField(false)]
        public bool LogData { get; set; }

        /// <summary>
        /// Кодировка входных данных
        /// </summary>
        [PSObjectConfigField(false)]
        public int Encoding { get; set; } = 1251;

        /// <summary>
        /// Определения полей
        /// </summary>
        internal Dictionary<string, BarsFieldType> f_field_types = new Dictionary<string, BarsFieldType>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Определения событий
        /// </summary>
        internal Dictionary<int, BarsOperDef> f_oper_defs = new Dictionary<int, BarsOperDef>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public BarsSource() : base("BarsSource")
        {
            // Must run before CreateOperDefs. The string constructor of BarsOperDef resolves field
            // names through f_field_types and would throw KeyNotFoundException on an empty table.
            CreateFieldTypes();
            CreateOperDefs();
        }

        /// <summary>
        /// Создать определения событий
        /// </summary>
        private void CreateOperDefs()
        {
            // Every list starts with ProtocolID and EventID, matching the incoming line, where
            // column 0 holds the #BARS-prefixed marker and column 1 holds the event number. The
            // list length is the exact column count ProcessData demands, for example seven for
            // 1001.
            AddOperDef(new BarsOperDef(this, 1001, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID", null));

            AddOperDef(new BarsOperDef(this, 1002, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;DocumentNumber;DocumentID;DocumentType", null));

            AddOperDef(new BarsOperDef(this, 1003, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;DocumentNumber;DocumentID;GoodsPosID;GoodsItem;GoodsName;GoodsPrice;GoodsPosDiscount;GoodsQuant;GoodsAmount;PosType;CardNum;ClientID;ClientName", null));

            AddOperDef(new BarsOperDef(this, 1004, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;DocumentNumber;DocumentID;GoodsPosID;GoodsItem;GoodsName;GoodsPrice;GoodsPosDiscount;GoodsQuant;GoodsAmount;PosType;CardNum;ClientID;ClientName", null));

            AddOperDef(new BarsOperDef(this, 1005, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;DocumentNumber;DocumentID;PayCash;PayCard;PayBonus;PayAccount;TotalDoc;CardNum;ClientID;ClientName", null));

            AddOperDef(new BarsOperDef(this, 1006, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;DocumentNumber;DocumentID;ErrorCode", null));

            AddOperDef(new BarsOperDef(this, 1007, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;TotalDoc", null));

            AddOperDef(new BarsOperDef(this, 1008, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;TotalDoc", null));

            AddOperDef(new BarsOperDef(this, 1009, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;SumGain;SumReturn", null));

            AddOperDef(new BarsOperDef(this, 1010, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;ClientID;ClientName;CardNum", null));

            AddOperDef(new BarsOperDef(this, 1011, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;ClientID;ClientName;CardNum;GoodsAmount;SumBonus", null));

            AddOperDef(new BarsOperDef(this, 2001, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;ClientID;ClientName", null));

            AddOperDef(new BarsOperDef(this, 2002, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ShiftNum;ClientID;ClientName;ClientNameOld", null));

            AddOperDef(new BarsOperDef(this, 3001, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ClientID;INN;TransactionID;TotalDoc", null));

            AddOperDef(new BarsOperDef(this, 3002, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ClientID;INN;TransactionID;TotalDoc", null));

            AddOperDef(new BarsOperDef(this, 4000, "ProtocolID;EventID;DateTime;CashNum;UserID;UserName;CashID;ClientID;CardNum;TransactionID;TotalDoc;LimitTimeOut", null));
        }

        /// <summary>
        /// Создать определения полей данных
        /// </summary>
        private void CreateFieldTypes()
        {
            #region Даты и времени

            // Names registered here form the vocabulary for the event lists. Adding a name twice
            // makes Dictionary.Add throw, and lookups ignore case.
            AddFieldType(new BarsDATE(this, "DateTime"));

            #endregion

            #region Строки

            AddFieldType(new BarsSymbset(this, "ProtocolID"));
            AddFieldType(new BarsSymbset(this, "UserName"));
            AddFieldType(new BarsSymbset(this, "GoodsName"));
            AddFieldType(new BarsSymbset(this, "CardNum"));
            AddFieldType(new BarsSymbset(this, "ClientName"));
            AddFieldType(new BarsSymbset(this, "ClientNameOld"));
            #endregion

            #region Целые числа

            // ProcessData gives EventID and CashNum special field kinds by name, so renaming them
            // changes how packets are built.
            AddFieldType(new BarsInteger(this, "EventID"));
            AddFieldType(new BarsInteger(this, "CashNum"));
            AddFieldType(new BarsInteger(this, "UserID"));
            AddFieldType(new BarsInteger(this, "CashID"));
            AddFieldType(new BarsInteger(this, "ShiftNum"));
            AddFieldType(new BarsInteger(this, "DocumentNumber"));
            AddFieldType(new BarsInteger(this, "DocumentID"));
            AddFieldType(new BarsInteger(this, "DocumentType"));
            AddFieldType(new BarsInteger(this, "GoodsPosID"));
            AddFieldType(new BarsInteger(this, "GoodsItem"));
            AddFieldType(new BarsInteger(this, "PosType"));
            AddFieldType(new BarsInteger(this, "ClientID"));
            AddFieldType(new BarsInteger(this, "ErrorCode"));
            AddFieldType(new BarsInteger(this, "INN"));
            AddFieldType(new BarsInteger(this, "TransactionID"));
            AddFieldType(new BarsInteger(this, "LimitTimeOut"));

            #endregion

            #region Вещественные числа

            AddFieldType(new BarsFloat(this, "GoodsPrice"));
            AddFieldType(new BarsFloat(this, "GoodsQuant"));
            AddFieldType(new BarsFloat(this, "GoodsAmount"));
            AddFieldType(new BarsFloat(this, "GoodsPosDiscount"));
            AddFieldType(new BarsFloat(this, "PayCash"));
            AddFieldType(new BarsFloat(this, "PayCard"));
            AddFieldType(new BarsFloat(this, "PayBonus"));
            AddFieldType(new BarsFloat(this, "PayAccount"));
            AddFieldType(new BarsFloat(this, "TotalDoc"));
            AddFieldType(new BarsFloat(this, "SumGain"));
            AddFieldType(new BarsFloat(this, "SumReturn"));
            AddFieldType(new BarsFloat(this, "SumBonus"));

            #endregion
        }

        /// <summary>
        /// Зарегистрировать определение события
        /// </summary>
        /// <param name="oper_def"></param>
        private void AddOperDef(BarsOperDef oper_def)
        {
            // A repeated EventID makes Dictionary.Add throw ArgumentException during construction.
            f_oper_defs.Add(oper_def.EventID, oper_def);
        }

        /// <summary>
        /// Зарегистрировать определения поля
        /// </summary>
        /// <param name="ft"></param>
        private void AddFieldType(BarsFieldType ft)
        {
            f_field_types.Add(ft.Name, ft);
        }

        /// <summary>
        /// Обработка поступившего пакета данных
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected override bool ProcessData(PSData input)
        {
            // This check is outside the try block, so a wrong payload type reaches the caller as
            // an exception instead of being logged.
            if (!(input.Data is byte[]))
                throw new InvalidOperationException("Входными данными должны быть byte[].");

            // проверяемый ident
            PSSourceIDIdent chkIdent = null;
            // An ident already on the channel is reused; otherwise one is built later from the
            // CashNum column.
            if (input.ChannelIdent is PSSourceIDIdent)
                chkIdent = (PSSourceIDIdent)input.ChannelIdent;

            var data = (byte[])input.Data;
            try
            {
                // Encoding holds a code page number, 1251 by default, which is passed to
                // Encoding.GetEncoding.
                string source = System.Text.Encoding.GetEncoding(Encoding).GetString(data);
                // Raw input is logged only at log level 3 or higher.
                if (Logger.MaxLogLevel >= 3)
                    LogDebug("Вход: {0}", source);
                // Lines that are empty or do not begin with #BARS are dropped without a log entry
                // and count as handled.
                if (string.IsNullOrEmpty(source) || (!source.StartsWith("#BARS")))
                    return true;

                var fields = source.Split(';');
                // This is only a lower bound checked before the event lookup; the exact count is
                // checked against the definition below.
                if (fields.Length < 6)
                    throw new FormatException("Входная строка имела неверный формат.");

                // EventID
                var eventID = int.Parse(fields[1]);

                // определяем операцию
                BarsOperDef oper_def;
                if (!f_oper_defs.TryGetValue(eventID, out oper_def))
                {
                    LogError(string.Format("Не найдено определение для события {0}.", eventID));
                    // Unknown events are logged and skipped rather than stopping the filter.
                    return true;
                }

                var field_types = oper_def.GetFieldTypes().ToArray();

                // Example: event 1007 defines 9 fields, so its line must split into exactly 9
                // parts. A trailing semicolon adds an empty part and breaks the match.
                if (fields.Length != field_types.Length)
                    throw new PSObjectException(this, string.Format("Несоответствие количества полей в пакете для события {0}.", eventID));

                var pack = new PSPacket();
                int j = 0;
                foreach (BarsFieldType type_def in field_types)
                {
                    // Field kind is chosen by name: EventID becomes Event, CashNum becomes
                    // SourceID, DateTime becomes DateTime, and anything else stays Normal.
                    PSFieldType fl_type = PSFieldType.Normal;
                    if (type_def.Name == "EventID")
                        fl_type = PSFieldType.Event;
                    if (type_def.Name == "CashNum")
                        fl_type = PSFieldType.SourceID;
                    else 
                        if (type_def.Name == "DateTime")
                        fl_type = PSFieldType.DateTime;

                    object value;
                    // cur_j is kept separately so the catch block reports the same column that
                    // failed.
                    var cur_j = j++;
                    try
                    {
                        if (fl_type == PSFieldType.SourceID)
                        {
                            // The ident is created only when none came with the channel, from the
                            // parsed CashNum. The packet stores the ident's SourceID, so an ident
                            // from the channel takes precedence over the column value.
                            if (chkIdent == null)
                                chkIdent = new PSSourceIDIdent(Convert.ToInt32(type_def.Parse(fields[cur_j])), this, input.ChannelIdent);
                            value = chkIdent.SourceID;
                        }
                        else
                            value = type_def.Parse(fields[cur_j]);
                    }
                    catch (Exception ex)
                    {
                        // Parser failures are rewrapped with the field name and raw text, then
                        // caught by the outer handler and logged.
                        throw new FormatException(string.Format("Ошибка анализа поля {0} (\"{1}\"): {2}\r\n{3}", type_def.Name, fields[cur_j], ex.Message, ex.StackTrace));
                    }
                    pack.Add(type_def.Name, value, fl_type);
                }

                // разбираем оплату
                if (eventID == 1005)
                {
                    // Payment events go out only through SendPayEvents, never as the single packet
                    // below.
                    SendPayEvents(chkIdent, pack);
                    return true;
                }


                // выдаем клиенту
                if(LogData)
                    Log("{1}Пакет:{1} {0}{1}{1}", pack, Environment.NewLine);
                SendData(new PSData(pack, chkIdent));
            }
            catch (Exception ex)
            {
                // Only the message is logged; for field errors that message already contains the
                // inner stack trace.
                LogError(ex.Message);
            }

            // ProcessData returns true whenever execution gets past the payload type check, so a
            // bad line does not stop the filter.
            return true;
        }

        /// <summary>
        /// Splits a parsed 1005 packet by payment method. The four Pay fields are cast directly to
        /// decimal, so their parsed values must be boxed decimals, or the cast throws and
        /// ProcessData's catch logs it.
        /// </summary>
        private void SendPayEvents(PSSourceIDIdent ident, PSPacket pack)
        {
            decimal pay_cash = ((decimal)pack["PayCash"].Value);
            decimal pay_card = ((decimal)pack["PayCard"].Value);
            decimal pay_bonus = ((decimal)pack["PayBonus"].Value);
            decimal pay_account = ((decimal)pack["PayAccount"].Value);
            decimal total = pay_cash + pay_card + pay_bonus + pay_account;
            // Payment is added to the original before copying, so every copy already has a Payment
            // field to overwrite.
            pack.Add("Payment", 0, PSFieldType.Normal);
            // If the four amounts sum to zero, the packet is sent once with EventID 1005 and
            // Payment 0.
            if (total == 0)
            {
                // непонятно что это за событие
                if (LogData)
                    Log("{1}Пакет:{1} {0}{1}{1}", pack, Environment.NewLine);
                SendData(new PSData(pack, ident));
                return;
            }
            // Each payment method gets its own event ID: 10051 cash, 10052 card, 10053 bonus,
            // 10054 account.
            var dict = new Dictionary<int, decimal>();
            dict.Add(10051, pay_cash);
            dict.Add(10052, pay_card);
            dict.Add(10053, pay_bonus);
            dict.Add(10054, pay_account);
            foreach(var pair in dict)
            {
                // Example: PayCash 100, PayCard 50 and the others 0 give a total of 150 and two
                // packets, EventID 10051 with Payment 100 and EventID 10052 with Payment 50.
                // Amounts of zero or below are skipped, so a nonzero total made only of negative
                // values sends nothing.
                if (pair.Value > 0)
                {
                    var pk = pack.MakeCopy(false);
                    pk["EventID"].Value = pair.Key;
                    pk["Payment"].Value = pair.Value;
                    if (LogData)
                        Log("{1}Пакет:{1} {0}{1}{1}", pk, Environment.NewLine);
                    SendData(new PSData(pk, ident));
                }
            }
        }

        /// <summary>
        /// Запрос на остановку фильтра
        /// </summary>
        protected override void FilterAskStop()
        {
        }

        /// <summary>
        /// No setup or teardown is needed here; both lookup tables are built in the constructor.
        /// </summary>
        protected override void FilterStart()
        {
        }

        protected override void FilterStop()
        {
        }
    }
}
