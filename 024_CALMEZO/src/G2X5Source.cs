/*
 * Turns each binary record received by the filter into a PSPacket and passes it on. ProcessData
 * may first relay the raw bytes over UDP. It then decodes the text, splits it on ';', picks the
 * G2OperDef registered under the event ID in the third field and parses each field with the
 * matching G2FieldType. Per-event rules then rewrite the event ID, add computed fields, drop
 * repeats or records for blocked buffers, or fan one record out into several packets through the
 * Send helpers. Subclasses supply the parsers and definitions, and the blocked buffers, pallet
 * text and seen documents persist between records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServerIntrf;
using PSPacketRelay;
using PSNetFilters;

namespace CALMEZO
{
    public abstract class G2X5Source : PSTransformFilter
    {
        /// <summary>
        /// SourceType values added to packets whose event ID is in f_oper_tsd or f_oper_department.
        /// </summary>
        private const int SOURCE_TYPE_TSD = 1;
        private const int SOURCE_TYPE_DEPARTMENT = 2;

        /// <summary>
        /// Read by Send30001 and Send20004, which copy its first eight entries into fixed packet
        /// positions; ProcessData resets it to null at the start of each record.
        /// </summary>
        internal object[] f_blocks;
        /// <summary>
        /// Copy of the last 7006 or 7007 packet, stamped with the local time, used to drop an 8002
        /// for the same BufferID that arrives within three seconds.
        /// </summary>
        private PSPacket f_last_addGood;
        /// <summary>
        /// Created on the first record that needs identity-based relaying and then reused, so the
        /// UDPRelayIdentHost value at that moment is the one that stays in effect.
        /// </summary>
        private UdpProcessor f_udp_proc;

        // типы полей и определения событий
        internal Dictionary<string, G2FieldType> f_field_types = new Dictionary<string,G2FieldType>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Subclasses fill the tables through AddFieldType and AddOperDef; both run inside the base
        /// constructor, before the subclass constructor body.
        /// </summary>
        protected abstract void CreateOperDefs();
        protected abstract void CreateFieldTypes();

        /// <summary>
        /// Event ID to definition; AddOperDef uses Dictionary.Add, so registering the same ID twice
        /// throws ArgumentException.
        /// </summary>
        internal Dictionary<int, G2OperDef> f_oper_defs = new Dictionary<int, G2OperDef>();

        // кол.во кассы в отделении
        [PSObjectConfigField(false)]
        public int DepartmentCash { get; set; }
        // список блокируемых буферов
        internal List<String> f_buf_blocks = new List<String>();

        /// <summary>
        /// Format "host:port"; when it splits into exactly two parts with a numeric port, the raw
        /// bytes of every binary record are sent there unchanged.
        /// </summary>
        [PSObjectConfigField(false)]
        public string UDPRelayHost { get; set; }
        /// <summary>
        /// Format "ip+port+mask" with an optional "+from+to" pair; at least three parts and a
        /// numeric port are required, and the parts are passed to UdpProcessor.
        /// </summary>
        [PSObjectConfigField(false)]
        public string UDPRelayIdentHost { get; set; }


        /// <summary>
        /// Code page 866 decoder applied to every incoming record.
        /// </summary>
        public Encoding Encoding { get; private set; }

        /// <summary>
        /// Events that get a TSDRegisterID field: DepartmentCash, or the channel's SourceID when
        /// DepartmentCash is 0.
        /// </summary>
        internal readonly int[] f_oper_nocash = new int[] { 8001, 8002, 8003, 8004, 8005, 8006, 8007, 8008, 8009, 8010, 8011, 20001, 20002, 20003, 20004, 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010, 30011, 30012, 30013, 30014 };
        /// <summary>
        /// Events tagged with the TSD SourceType; this list is checked before f_oper_department, so
        /// it wins for an ID present in both.
        /// </summary>
        internal readonly int[] f_oper_tsd = new int[] { 9004, 9005, 9006, 9007, 9008, 9009, 10000, 10001, 10002, 10003, 10004, 10005, 10006, 10007, 10008 };
        /// <summary>
        /// Events tagged with the department SourceType when they are not in f_oper_tsd.
        /// </summary>
        internal readonly int[] f_oper_department = new int[] { 20001, 20002, 20003, 20004, 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010, 30011, 30012, 30013, 30014 };
        /// <summary>
        /// Together with f_dep_nopallet, the events subject to buffer blocking: 7005 and 8001 set
        /// or clear a block on their BufferID, and the others are dropped while their buffer is
        /// blocked.
        /// </summary>
        internal readonly int[] f_tsd_nopallet = new int[] { 7001, 7002, 7003, 7004, 7005, 7006, 7007, 7008, 7009 };
        internal readonly int[] f_dep_nopallet = new int[] { 8001, 8002, 8003, 8004, 8005, 8006, 8007, 8008, 8009, 8010, 8011 };

        protected G2X5Source(string name)
            : base(name)
        {
            Encoding = Encoding.GetEncoding(866);
            // Field types must be created before definitions, because G2OperDef's string
            // constructor resolves names in f_field_types.
            CreateFieldTypes();
            CreateOperDefs();
        }

        protected void AddOperDef(G2OperDef oper_def)
        {
            f_oper_defs.Add(oper_def.EventID, oper_def);
        }

        protected void AddFieldType(G2FieldType ft)
        {
            // Names are compared case-insensitively, so two types differing only in case collide
            // and Add throws.
            f_field_types.Add(ft.Name, ft);
        }

        /// <summary>
        /// Document IDs for which a 100021 packet was already emitted, with the time; entries are
        /// purged after a day and removed by a 20004 with the same DocID.
        /// </summary>
        private Dictionary<string, DateTime> f_dic_docspallet = new Dictionary<string, DateTime>();

        /// <summary>
        /// Event IDs already reported as undefined, so each unknown ID is logged once per instance
        /// while its records keep being dropped.
        /// </summary>
        private List<int> lstNotFoundedOpers = new List<int>();

        protected override bool ProcessData(PSData input)
        {
            // Non-binary input is refused with false; every other path, including parse errors and
            // dropped records, returns true.
            if (!(input.Data is byte[]))
            {
                LogWarning("Получены не бинарные данные.");
                return false;
            }

            try
            {
                // Relaying is independent of parsing: any exception here is logged, and the record
                // is still parsed below.
                if (!string.IsNullOrEmpty(UDPRelayHost))
                {
                    int port;
                    string[] host_port = UDPRelayHost.Split(':');
                    if (host_port.Length == 2 && int.TryParse(host_port[1], out port))
                        SELRABEX.SendersClass.UDPSender.Send(host_port[0], port, (byte[])input.Data);
                }
                if (!string.IsNullOrEmpty(UDPRelayIdentHost))
                {
                    int port;
                    string[] host_port = UDPRelayIdentHost.Split('+');
                    if (host_port.Length >= 3 && int.TryParse(host_port[1], out port))
                    {
                        // The source address comes from the channel's parent ident, with the
                        // IPv4-mapped IPv6 prefix stripped so that a plain IPv4 string reaches
                        // UdpProcessor; a parent of another type makes the cast throw into the
                        // catch below.
                        string ipaddr = ((IPAddressIdent)input.ChannelIdent.Parent).Address.ToString().Replace("::ffff:", "");
                        if (f_udp_proc == null)
                        {
                            string mask = null;
                            string ip = host_port[0];
                            if (host_port.Length >= 3)
                                mask = host_port[2];
                            string from_ip = null;
                            string to_ip = null;
                            // With exactly five parts, the fourth and fifth become from_ip and
                            // to_ip; with three or four they stay null.
                            if (host_port.Count() == 5)
                            {
                                from_ip = host_port[3];
                                to_ip = host_port[4];
                            }
                            f_udp_proc = new UdpProcessor(ip, (ushort)port, mask, from_ip, to_ip);
                            this.Log($"Перенаправление: {mask} => {ip}({port})");
                        }
                        f_udp_proc.SendUDP(ipaddr, (byte[])input.Data);
                    }
                }
            }
            catch (Exception exc)
            {
                LogError($"Ошибка перенаправления пакета : {exc.Message}");
            }

            //=============================================================

            PSSourceIDIdent cid = null;
            f_blocks = null;

            // When the channel already carries a source ident, it is used for the packet;
            // otherwise one is built from the first SourceID field parsed below.
            if (input.ChannelIdent is PSSourceIDIdent)
                cid = (PSSourceIDIdent)input.ChannelIdent;

            string data = null;
            PSPacket packet;
            try
            {
                data = Encoding.GetString((byte[])input.Data);
                if (Logger.MaxLogLevel >= 3)
                    LogDebug("Вход: {0}", data);

                // заменить разделитель с ; на ,
                ReplaceInG2String(';', ',', ref data);

                // валидация количества полей
                string[] fields = data.Split(';');
                // At least two leading fields and the event ID must be present; a shorter record
                // throws, and the outer catch logs and drops it.
                if (3 > fields.Length)
                    throw new FormatException("Входная строка имела неверный формат.");
                // int.Parse throws on a non-numeric event field, which also ends in the outer
                // catch.
                int event_id = int.Parse(fields[2]);

                // определение полей
                G2OperDef oper_def;
                // An unknown event returns true, so its records are dropped silently after the
                // first log line.
                if (!f_oper_defs.TryGetValue(event_id, out oper_def))
                {
                    if (!lstNotFoundedOpers.Contains(event_id))
                    {
                        LogError("Не найдено определение для события {0}.", event_id);
                        lstNotFoundedOpers.Add(event_id);
                    }
                    return true;
                }
                // Parsers in record order, base definition's first; ftypes[i] parses fields[i].
                G2FieldType[] ftypes = oper_def.GetFieldTypes().ToArray();

                // варианты 
                if (event_id == 30001)
                    Update30001(ftypes, ref fields);

                // Like 30001 above, 20004 records go through their Update method, which moves the
                // repeated 8-field pallet blocks into text_field and cuts fields down to the
                // definition's count before the count check.
                if (event_id == 20004)
                    Update20004(ftypes, ref fields);

                // ошибки со склада 5 на склад РФЦ
                if (fields.Length != ftypes.Length)
                {
                    // For 10006, the surplus fields are folded into field 14 so the count matches
                    // the definition.
                    if (event_id == 10006)
                        Update10006(ftypes.Length, ref fields);

                    // A 7005 with the wrong count is reparsed with the 70052 definition when one
                    // is registered; event_id stays 70052 for all later rules, so the 7005 rules
                    // and the blocking lists below do not apply to it.
                    if (event_id == 7005)
                    {
                        //добавить double поля в событие 7005
                        event_id = 70052;

                        if (f_oper_defs.TryGetValue(event_id, out oper_def))
                            ftypes = oper_def.GetFieldTypes().ToArray();
                    }

                    // Still mismatched, including when 70052 is not registered: the
                    // PSObjectException is caught below, logged, and the record is dropped.
                    if (fields.Length != ftypes.Length)
                        throw new PSObjectException(this, string.Format("Несоответствие количества полей в пакете для события {0}.", event_id), null);
                }

                // парсинг полей
                packet = new PSPacket();
                for (int i = 0; i < ftypes.Length; i++)
                {
                    PSFieldType field_type = PSFieldType.Normal;
                    // Field roles come from fixed names: EventID marks the event, CashRegisterID
                    // or TSDRegisterID the source, and DateTime the timestamp; every other field
                    // is Normal.
                    if (ftypes[i].Name == "EventID")
                        field_type = PSFieldType.Event;
                    if (ftypes[i].Name == "CashRegisterID" || ftypes[i].Name == "TSDRegisterID")
                        field_type = PSFieldType.SourceID;
                    else if (ftypes[i].Name == "DateTime")
                        field_type = PSFieldType.DateTime;
                    object val;
                    int j = i;//# 1002711
                    try
                    {
                        // A source ident from the channel wins and the parsed register number is
                        // ignored; otherwise the first source field creates cid, and later source
                        // fields reuse it.
                        if (field_type == PSFieldType.SourceID)
                        {
                            if (cid == null)
                                cid = new PSSourceIDIdent(Convert.ToInt32(ftypes[i].Parse(fields[j])), this, input.ChannelIdent);

                            val = cid.SourceID;
                        }
                        else
                            val = ftypes[i].Parse(fields[j]);
                    }
                    catch (Exception exc)
                    {
                        // Any parse error is rethrown as a FormatException naming the field and
                        // its raw text, and the outer catch drops the record.
                        throw new FormatException(string.Format("Ошибка анализа поля {0} (\"{1}\"): {2}\r\n{3}", ftypes[i].Name, fields[j], exc.Message, exc.StackTrace));
                    }
                    packet.Add(ftypes[i].Name, val, field_type);
                }

                // Only the EventID field value is rewritten; the local event_id keeps the incoming
                // ID, so later rules still match 7005 or 8001. Field 9 equal to 1 selects 70051;
                // any other value adds a null DocumentType field.
                if (event_id == 7005 || event_id == 8001)
                {
                    if (int.Parse(fields[9]) == 1)
                        packet["EventID"].Value = 70051;
                    else
                        packet.Add("DocumentType", null, PSFieldType.Normal);
                }

                // Same rule for records reparsed as 70052, with 70053 as the alternate ID.
                if (event_id == 70052)
                {
                    if (int.Parse(fields[9]) == 1)
                        packet["EventID"].Value = 70053;
                    else
                        packet.Add("DocumentType", null, PSFieldType.Normal);
                }

                // NewVal is reparsed with G2Float: field 9 equal to 0 turns the record into 80031
                // with a Price field, and any other value keeps 8003 and adds QTY.
                if (event_id == 8003)
                {
                    if (int.Parse(fields[9]) == 0)
                    {
                        packet["EventID"].Value = 80031;
                        G2Float price = new G2Float(this, "Price");
                        packet.Add(price.Name, price.Parse(packet["NewVal"].Value.ToString()), PSFieldType.Normal);
                    }
                    else
                    {
                        G2Float qty = new G2Float(this, "QTY");
                        packet.Add(qty.Name, qty.Parse(packet["NewVal"].Value.ToString()), PSFieldType.Normal);
                    }
                }

                // QtyZakaz is copied into a QTY field under the name that later consumers read.
                if (event_id == 7009)
                    packet.Add("QTY", packet["QtyZakaz"].Value, PSFieldType.Normal);

                // расчет суммы товара для 7007 и 8002 операций
                if (event_id == 7007 || event_id == 8002)
                {
                    // GoodsAmount is Price times QTYAdd for 7007, or Price times QTY for 8002,
                    // e.g. 12.5 times 4 gives 50; a value that float.TryParse rejects counts as 0,
                    // so the amount becomes 0.
                    float qty_field_add, qty_field_last, price_field, summa;

                    float.TryParse(packet["Price"].Value.ToString(), out price_field);
                    if (event_id == 7007)
                    {
                        float.TryParse(packet["QTYAdd"].Value.ToString(), out qty_field_add);
                        summa = price_field * qty_field_add;
                    }
                    else
                    {
                        float.TryParse(packet["QTY"].Value.ToString(), out qty_field_last);
                        summa = price_field * qty_field_last;
                    }
                    packet.Add("GoodsAmount", summa);
                }

                if (event_id == 8002)
                {
                    // Field 12 equal to 0 rewrites the EventID field to 80021. This runs after
                    // GoodsAmount is added, and the de-duplication below still sees event_id 8002.
                    if (int.Parse(fields[12]) == 0)
                    {
                        packet["EventID"].Value = 80021;
                    }
                }

                if (event_id == 30009 || event_id == 30010)
                {
                    // 30009 and 30010 get a fixed Text notice that differs only in the number of
                    // hours.
                    string str = "24 часа";
                    if (event_id == 30010)
                    {
                        str = "36 часов";
                    }
                    packet.Add("Text", string.Format("Прошло {0} с момента закрытия документа R,\r\n буфер документа ARQ не закрыт", str));
                }

                // добавление TSDRegisterID
                if (f_oper_nocash.Contains(event_id))
                {
                    // With DepartmentCash 0, the source ident's SourceID is used, so cid must have
                    // been set by the channel or by a parsed source field.
                    if (this.DepartmentCash == 0)
                    {
                        packet.Add("TSDRegisterID", cid.SourceID, PSFieldType.SourceID);
                    }
                    else
                    {
                        packet.Add("TSDRegisterID", this.DepartmentCash, PSFieldType.SourceID);
                    }
                }

                // добавить SourceType для ТСД и не ТСД операций
                if (f_oper_tsd.Contains(event_id))
                    packet.Add("SourceType", SOURCE_TYPE_TSD);
                else if (f_oper_department.Contains(event_id))
                    packet.Add("SourceType", SOURCE_TYPE_DEPARTMENT);

                // 7006,7007,8002 для выставления блокировки
                if (event_id == 7006 || event_id == 7007)
                {
                    // The last 7006 or 7007 is remembered with the local time; an 8002 for the
                    // same BufferID within three seconds counts as its repeat and is dropped. The
                    // stored packet is never cleared, so the window restarts only with the next
                    // 7006 or 7007.
                    f_last_addGood = packet.MakeCopy(false);
                    f_last_addGood.DateTime = DateTime.Now;
                }
                else if (f_last_addGood != null && event_id == 8002)
                {
                    if ((DateTime.Now - f_last_addGood.DateTime).TotalSeconds < 3 &&
                        packet["BufferID"].Value.ToString() == f_last_addGood["BufferID"].Value.ToString()
                        )
                    {
                        return true;
                    }
                }

                // проброс блокировок 
                if (f_tsd_nopallet.Contains(event_id) || f_dep_nopallet.Contains(event_id))
                {
                    // Records without a BufferID bypass blocking.
                    if (packet.ContainsField("BufferID"))
                    {
                        string buf_id = packet["BufferID"].Value.ToString();
                        // For 7005 and 8001 with a usable DocIdNQ and BufferID (not empty, "0" or
                        // "-1"): a DocIdNQ of "0" blocks the buffer and drops this record, and any
                        // other DocIdNQ unblocks it and lets the record through.
                        if (event_id == 7005 ||  event_id == 8001)
                        {
                            if (packet.ContainsField("DocIdNQ"))
                            {
                                string docNQ = packet["DocIdNQ"].Value.ToString();
                                if (!string.IsNullOrEmpty(docNQ) && docNQ != "-1" && !string.IsNullOrEmpty(buf_id) && buf_id != "0" && buf_id != "-1")
                                {
                                    if (docNQ != "0")
                                        f_buf_blocks.Remove(buf_id);
                                    else
                                    {
                                        if (!f_buf_blocks.Contains(buf_id))
                                        {
                                            f_buf_blocks.Add(buf_id);
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other listed events are dropped while their buffer is blocked; 8010
                            // also lifts the block, but the 8010 record itself is still dropped.
                            // Example: a 7005 with DocIdNQ "0" on buffer 42 blocks it, a following
                            // 7006 on 42 is dropped, and an 8010 on 42 clears the block.
                            if (f_buf_blocks.Count > 0)
                                if (f_buf_blocks.Contains(buf_id))
                                {
                                    if (event_id == 8010)
                                        f_buf_blocks.Remove(buf_id);
                                    return true;
                                }
                        }
                    }
                }

                // Если приходит 30004 запись, то генерим события по отдельным полям
                if (event_id == 30004)
                {
                    // The 30004 record itself is not forwarded; Send30004 emits one packet per
                    // changed field pair instead.
                    Send30004(cid, packet);
                    return true;
                }

                // Если приходит 30007 запись, то генерим события
                if (event_id == 30007)
                {
                    // The 30007 record itself is not forwarded either; Send30007 decides what is
                    // emitted.
                    Send30007(cid, packet);
                    return true;
                }

                if (event_id == 30001 || event_id == 20004)
                {
                    // text_field holds the pallet lines built by Update30001 or Update20004 for
                    // this record and is cleared once attached.
                    packet.Add("Text", text_field);
                    text_field = "";
                }

                if (event_id == 10002)
                {
                    // A 10002 with a real DocID and PalletExistNew "1" also emits a copy as
                    // 100021, unless that DocID was recorded within the last day; the 10002 itself
                    // is still sent at the end.
                    string doc_id = packet["DocID"].Value.ToString();
                    if (!string.IsNullOrEmpty(doc_id) && doc_id != "0")
                    {
                        string pallet_exist = packet["PalletExistNew"].Value.ToString();
                        if (
                            !string.IsNullOrEmpty(pallet_exist) && pallet_exist == "1")
                        {
                            // устаревшие (старше суток) документы удаляются
                            foreach (var pair in f_dic_docspallet.Where(d => (DateTime.Now - d.Value).TotalDays >= 1).ToList())
                            {
                                // Entries at least one day old are purged first; ToList collects
                                // them beforehand so the dictionary is not modified during
                                // enumeration.
                                f_dic_docspallet.Remove(pair.Key);
                            }
                            if (!f_dic_docspallet.ContainsKey(doc_id))
                            {
                                f_dic_docspallet.Add(doc_id, DateTime.Now);
                                Send100021(cid, packet);
                            }
                        }
                    }
                }

                if (event_id == 20004)
                {
                    // A 20004 forgets its DocID, so the next qualifying 10002 for that document
                    // emits 100021 again.
                    string doc_id = packet["DocID"].Value.ToString();
                    if (!string.IsNullOrEmpty(doc_id))
                    {
                        f_dic_docspallet.Remove(doc_id);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure while parsing or applying rules logs the decoded text and the
                // exception, drops the record and returns true, as for a processed record.
                LogError("Ошибка анализа: \"{0}\"", data);
                LogError(exc);
                return true;
            }

            // This checks the EventID field value, not the local event_id, so it sees any rewrite
            // made above.
            if (Convert.ToInt32(packet["ErrorCode"].Value) != 0 && Convert.ToInt32(packet["EventID"].Value) == 2022)
            {
                return true;//код ошибки обработан на уровне событий и более не передется
            }

            // cid is null when the channel has no source ident and the definition has no source
            // field.
            SendData(new PSData(packet, cid));
            return true;
        }

        /// <summary>
        /// Pallet text built by CreateFormatTextPallet across all blocks of one 30001 or 20004
        /// record, then attached as Text and cleared in ProcessData.
        /// </summary>
        private string text_field = "";
        /// <summary>
        /// Reads an 8-field pallet block by position and appends a line to text_field: SSCC, place,
        /// then TSD weight &lt;=&gt; G2 weight. Flags 4 to 7 add notes joined by "/ " on a second
        /// line, written only when some flag is off norm; entries past the eighth are ignored.
        /// Example: X,5,10,12,1,1,0,0 appends "SSCC : X [5] Вес : 10 &lt;=&gt; 12" and a line
        /// holding the weight discrepancy note alone.
        /// </summary>
        protected void CreateFormatTextPallet(string[] info_plt)
        {
            int index = 0;
            List<string> list = new List<string>();
            foreach (string field in info_plt)
            {
                switch (index)
                {
                    case 0:
                        //"SSCC паллета;
                        text_field += String.Format("SSCC : {0} ", field.ToString());
                        break;
                    case 1:
                        //"Номер места";
                        text_field += String.Format("[{0}] ", field.ToString());
                        break;
                    case 2:
                        //"Вес ТСД";
                        text_field += String.Format("Вес : {0} <=> ", field.ToString());
                        break;
                    case 3:
                        //"Вес G2";
                        text_field += String.Format("{0}{1}", field.ToString(), Environment.NewLine);
                        break;
                    case 4:
                        //"Вес наличие";
                        if (field.ToString() != "0")
                            list.Add("Расхождение веса");
                        break;
                    case 5:
                        //"Наличие";
                        if (field.ToString() != "1")
                            list.Add("Нет наличия");
                        break;
                    case 6:
                        //"Развал";
                        if (field.ToString() != "0")
                            list.Add("Развал");
                        break;
                    case 7:
                        //"Вскрыта";
                        if (field.ToString() != "0")
                            list.Add("Вскрытие");
                        break;
                }
                index++;
            }
            // Если паллета не в норме, то выводим примечание
            if (list.Count > 0)
            {
                text_field += String.Join("/ ", list.ToArray()) + Environment.NewLine;
            }
        }

        /// <summary>
        /// Replaces oldChar with newChar only inside quoted values, which start at a ';' followed
        /// by '"' and end at a '"' followed by ';'; the quote marks and the bounding ';' stay.
        /// Example: a;"x;y";b becomes a;"x,y";b, which then splits into three fields. A quote at
        /// the very start of the string, with no ';' before it, does not open a quoted value.
        /// </summary>
        protected void ReplaceInG2String(char oldChar, char newChar, ref string input)
        {
            int i = -1;
            bool patern = false;
            StringBuilder result = new StringBuilder(input);
            foreach (char chr in input.ToCharArray())
            {
                i++;
                bool has_next = i + 1 < result.Length;
                if (has_next && result[i] == ';' && result[i + 1] == '"')
                {
                    patern = true;
                }
                else if (has_next && result[i] == '"' && result[i + 1] == ';')
                {
                    patern = false;
                }
                else if (patern && chr == oldChar)
                {
                    result[i] = newChar;
                }
            }
            input = result.ToString();
        }

        /// <summary>
        /// Folds surplus fields into field 14 so the record has exactly length fields: fields 14
        /// through the next-to-last are rejoined with ';' into field 14, and the last field stays
        /// last. Example: length 16 and 20 fields give offset 4; fields 14 to 18 become one field,
        /// 15 to 18 are removed, and the old field 19 becomes field 15.
        /// </summary>
        protected void Update10006(int length, ref string[] data)
        {
            int offset = data.Length - length;

            List<string> t_before = new List<string>(data);
            List<string> inf_pallet_block = new List<string>();

            for (int i = 14; i < data.Length - 1; i++)
            {
                inf_pallet_block.Add(data[i]);
            }

            t_before.RemoveRange(15, offset);

            t_before[14] = string.Join(";", inf_pallet_block.ToArray());

            data = t_before.ToArray();
        }

        /// <summary>
        /// Pallet blocks of 8 fields start at 11, and each is formatted into text_field; the offset
        /// surplus fields after the first block, from index 19, are then removed so the count
        /// matches the definition. Example: a 20-field definition and 36 fields give offset 16 and
        /// blocks at 11, 19 and 27, and the last field moves from 35 to 19.
        /// </summary>
        protected void Update30001(G2FieldType[] fts, ref string[] data)
        {
            int start_counter = 11;
            int offset = data.Length - fts.Count();

            List<string> t_before = new List<string>(data);
            string[] t_str = t_before.GetRange(19, offset).ToArray();

            for (int i = start_counter; i < data.Length - 1; i += 8)
            {
                string[] t_strings = new string[8];
                Array.Copy(data, i, t_strings, 0, 8);
                CreateFormatTextPallet(t_strings);
            }

            t_before.RemoveRange(19, offset);

            data = t_before.ToArray();
        }

        /// <summary>
        /// Same scheme as Update30001, shifted by one: blocks start at 12 and the surplus is
        /// removed from index 20.
        /// </summary>
        protected void Update20004(G2FieldType[] fts, ref string[] data)
        {
            int start_counter = 12;
            int offset = data.Length - fts.Count();

            List<string> t_before = new List<string>(data);
            string[] t_str = t_before.GetRange(20, offset).ToArray();

            for (int i = start_counter; i < data.Length - 1; i += 8)
            {
                string[] t_strings = new string[8];
                Array.Copy(data, i, t_strings, 0, 8);
                CreateFormatTextPallet(t_strings);
            }

            t_before.RemoveRange(20, offset);

            data = t_before.ToArray();
        }

        /// <summary>
        /// Emits a copy with its event set to 100021, leaving the original packet unchanged.
        /// </summary>
        protected void Send100021(PSSourceIDIdent ident, PSPacket pack)
        {
            PSPacket packet = pack.MakeCopy(false);
            packet.Event = 100021;

            SendData(new PSData(packet, ident));
        }

        /// <summary>
        /// Copies f_blocks[0..7] into packet fields 11 to 18 by position before sending the copy,
        /// so f_blocks must hold at least eight values.
        /// </summary>
        protected void Send30001(PSSourceIDIdent ident, PSPacket pack)
        {
            PSPacket packet = pack.MakeCopy(false);

            int offset = 11;
            int j = 0;
            for (; offset < 19; offset++)
            {
                packet[offset].Value = f_blocks[j];
                j++;
            }
            SendData(new PSData(packet, ident));
        }

        /// <summary>
        /// Same as Send30001, for packet fields 12 to 19.
        /// </summary>
        protected void Send20004(PSSourceIDIdent ident, PSPacket pack)
        {
            PSPacket packet = pack.MakeCopy(false);

            int offset = 12;
            int j = 0;
            for (; offset < 20; offset++)
            {
                packet[offset].Value = f_blocks[j];
                j++;
            }
            SendData(new PSData(packet, ident));
        }

        /// <summary>
        /// Fields from 11 onward are Old/New pairs, and each pair whose values differ is sent as a
        /// separate packet carrying EditType, OldVal and NewVal. The loop bound uses the original
        /// pack.Count, so the three fields added to the copy are never read as pairs, and it stops
        /// three fields before the end. One copy is reused, with its three fields overwritten
        /// before each send. Example: if only CarMark and Driver changed, two packets go out, with
        /// EditType 6 and then 15.
        /// </summary>
        protected void Send30004(PSSourceIDIdent ident, PSPacket pack)
        {
            PSPacket packet = pack.MakeCopy(false);

            for (int offset = 11; offset < pack.Count - 3; offset += 2)
            {
                if (!packet[offset].Value.Equals(packet[offset+1].Value))
                {
                    int number_erh;
                    string fieldName = packet[offset].Name;
                    // A name not listed here gives EditType 0.
                    switch (fieldName)
                    {
                        case "DispatchTimeOld":
                        case "DispatchTimeNew":
                            number_erh = 4;
                            break;
                        case "ArriveTimeOld":
                        case "ArriveTimeNew":
                            number_erh = 5;
                            break;
                        case "CarMarkOld":
                        case "CarMarkNew":
                            number_erh = 6;
                            break;
                        case "CarIDOld":
                        case "CarIDNew":
                            number_erh = 7;
                            break;
                        case "VanConditionOld":
                        case "VanConditionNew":
                            number_erh = 8;
                            break;
                        case "PalletQtyDocOld":
                        case "PalletQtyDocNew":
                            number_erh = 9;
                            break;
                        case "PalletQtyFactOld":
                        case "PalletQtyFactNew":
                            number_erh = 10;
                            break;
                        case "CommitteeResumeOld":
                        case "CommitteeResumeNew":
                            number_erh = 11;
                            break;
                        case "DirectorOld":
                        case "DirectorNew":
                            number_erh = 12;
                            break;
                        case "SecurityOld":
                        case "SecurityNew":
                            number_erh = 13;
                            break;
                        case "GoodsManagerOld":
                        case "GoodsManagerNew":
                            number_erh = 14;
                            break;
                        case "DriverOld":
                        case "DriverNew":
                            number_erh = 15;
                            break;
                        case "SorterOld":
                        case "SorterNew":
                            number_erh = 16;
                            break;
                        case "RequestNumberOld":
                        case "RequestNumberNew":
                            number_erh = 17;
                            break;
                        default:
                            number_erh = 0;
                            break;
                    }
                    if (!packet.ContainsField("EditType")) { packet.Add("EditType", number_erh); } else { packet["EditType"].Value = number_erh; }

                    if (!packet.ContainsField("OldVal")) { packet.Add("OldVal", packet[offset].Value); } else { packet["OldVal"].Value = packet[offset].Value; }

                    if (!packet.ContainsField("NewVal")) { packet.Add("NewVal", packet[offset + 1].Value); } else { packet["NewVal"].Value = packet[offset + 1].Value; }

                    SendData(new PSData(packet, ident));
                }
            }
        }

        /// <summary>
        /// ChangeType selects the output: 0 or 1 sends one copy with event 7 or 5, 2 sends one
        /// packet per differing Old/New pair from field 14 and keeps the incoming event, and any
        /// other value sends nothing.
        /// </summary>
        protected void Send30007(PSSourceIDIdent ident, PSPacket pack)
        {
            int newEvent = pack.Event;
            PSPacket packet = pack.MakeCopy(false);

            int table = Convert.ToInt32(packet["ChangeType"].Value);
            if (table == 0)
            {
                //DocumentsQNEcomplect Excel.export
                newEvent = 7;
            }
            else if (table == 1)
            {
                //DocumentsQNDetails_out
                newEvent = 5;
            }
            else if (table == 2)
            {
                //DocumentsQNDetails_out
                for (int offset = 14; offset < pack.Count - 3; offset += 2)
                {
                    if (!packet[offset].Value.Equals(packet[offset + 1].Value))
                    {
                        int number_erh;
                        string fieldName = packet[offset].Name;
                        // QtyDoc and QtyFact reuse codes 9 and 10, the same as PalletQtyDoc and
                        // PalletQtyFact in Send30004.
                        switch (fieldName)
                        {
                            case "PalletSSCCOld":
                            case "PalletSSCCNew":
                                number_erh = 18;
                                break;
                            case "GoodsItemOld":
                            case "GoodsItemNew":
                                number_erh = 19;
                                break;
                            case "GoodsNameOld":
                            case "GoodsNameNew":
                                number_erh = 20;
                                break;
                            case "QtyFactOld":
                            case "QtyFactNew":
                                number_erh = 10;
                                break;
                            case "QtyDocOld":
                            case "QtyDocNew":
                                number_erh = 9;
                                break;
                            case "PriceOld":
                            case "PriceNew":
                                number_erh = 21;
                                break;
                            default:
                                number_erh = 0;
                                break;
                        }
                        if (!packet.ContainsField("EditType")) { packet.Add("EditType", number_erh); } else { packet["EditType"].Value = number_erh; }

                        if (!packet.ContainsField("OldVal")) { packet.Add("OldVal", packet[offset].Value); } else { packet["OldVal"].Value = packet[offset].Value; }

                        if (!packet.ContainsField("NewVal")) { packet.Add("NewVal", packet[offset + 1].Value); } else { packet["NewVal"].Value = packet[offset + 1].Value; }

                        packet.Event = newEvent;
                        SendData(new PSData(packet, ident));
                    }
                }
                return;
            }
            else
            {
                return;
            }
            packet.Event = newEvent;
            SendData(new PSData(packet, ident));
        }


        /// <summary>
        /// No start or stop work is done: state lives in fields set up at construction or created
        /// lazily in ProcessData.
        /// </summary>
        protected override void FilterStart() { }
        protected override void FilterAskStop() { }
        protected override void FilterStop() { }

    }
}
