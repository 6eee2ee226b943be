using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using PSServerIntrf;
using PSBase;
using PS3Intrf;
using PSServerBase;
using PSSDB;

namespace ObnoRa
{
    /// <summary>
    /// Тип поля входного потока G2 ProfiT.
    /// </summary>
    public abstract class G2FieldType
    {
        /// <summary>
        /// Разборщик входной строки в зависимости от типа поля.
        /// </summary>
        /// <param name="source">Входная строка.</param>
        /// <returns>Результат анализа строки.</returns>
        public abstract object Parse(string source);

        /// <summary>
        /// Владелец. Оснастка, создавшая данный тип поля.
        /// </summary>
        public ObnoRa_BaseSource Owner { get; private set; }

        /// <summary>
        /// Строковое наименование типа поля.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Конструктор типа поля.
        /// </summary>
        /// <param name="owner">Владелец.</param>
        /// <param name="name">Строковое наименование типа поля.</param>
        public G2FieldType(ObnoRa_BaseSource owner, string name)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            // Whitespace-only names are rejected, since field types are looked up by name.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentOutOfRangeException("name");

            this.Owner = owner;
            this.Name = name;
        }
    }

    /// <summary>
    /// Определений операции.
    /// </summary>
    public sealed class G2OperDef
    {
        // Массив типов данных операции.
        // Внимание. Тип "EventID" не указывается, т.к. определен в "PSApp" ("psApp.pas" - процедура "OutPSPack"),
        // а тип "CashRegisterID" - в "PS3.pas" (функция "ConvertFromG2Style").
        private G2FieldType[] f_field_types;

        /// <summary>
        /// Владелец. Оснастка, создавшая данное определение операции.
        /// </summary>
        public ObnoRa_BaseSource Owner { get; private set; }

        /// <summary>
        /// Код события. Val("EventID").
        /// </summary>
        public int EventID { get; private set; }

        /// <summary>
        /// Наследуемая операция.
        /// </summary>
        public G2OperDef BaseOper { get; private set; }

        /// <summary>
        /// Конструктор определения операции.
        /// </summary>
        /// <param name="owner">Владелец. Оснастка, создавшая данное определение операции.</param>
        /// <param name="event_id">Код события. Val("EventID").</param>
        /// <param name="field_types">Типы полей входного потока.</param>
        /// <param name="base_oper">Наследуемая операция.</param>
        public G2OperDef(ObnoRa_BaseSource owner, int event_id, IEnumerable<G2FieldType> field_types, G2OperDef base_oper = null)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            if (field_types == null)
                throw new ArgumentNullException("field_types");

            this.Owner = owner;
            this.EventID = event_id;
            // The sequence is copied, so later changes to the source collection do not affect this
            // definition.
            this.f_field_types = field_types.ToArray();
            this.BaseOper = base_oper;
        }

        /// <summary>
        /// Конструктор определения операции.
        /// </summary>
        /// <param name="owner">Владелец. Оснастка, создавшая данное определение операции.</param>
        /// <param name="event_id">Код события. Val("EventID").</param>
        /// <param name="field_types">Типы полей входного потока, разделенных символом ';'.</param>
        /// <param name="base_oper">Наследуемая операция.</param>
        public G2OperDef(ObnoRa_BaseSource owner, int event_id, string field_types, G2OperDef base_oper = null)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            if (field_types == null)
                throw new ArgumentNullException("field_types");

            this.Owner = owner;
            this.EventID = event_id;
            this.BaseOper = base_oper;

            List<G2FieldType> lst = new List<G2FieldType>();
            // An empty string gives one empty name, which is not found and throws.
            string[] arr = field_types.Split(';');
            foreach (string s in arr)
            {
                G2FieldType ft;
                // Names are matched ignoring case; an unknown name fails construction.
                if (!this.Owner.f_field_types.TryGetValue(s, out ft))
                    throw new KeyNotFoundException(string.Format("Поле {0} не найдено.", s));

                lst.Add(ft);
            }

            this.f_field_types = lst.ToArray();
        }

        /// <summary>
        /// Получить типы полей входного потока. Метод поддерживает наследование операций. Рекурсия.
        /// </summary>
        /// <returns>Типы полей входного потока.</returns>
        public IEnumerable<G2FieldType> GetFieldTypes()
        {
            // Inherited fields come first, so a derived definition appends to the field order of
            // its base.
            if (this.BaseOper != null)
                foreach (G2FieldType ft in this.BaseOper.GetFieldTypes())
                    yield return ft;

            foreach (G2FieldType ft in this.f_field_types)
                yield return ft;
        }
    }

    /// <summary>
    /// Базовая оснастка интеграции ККМ G2 ProfiT с "ПланФикс Сбыт +".
    /// </summary>
    public abstract class ObnoRa_BaseSource : PSTransformFilter
    {
        /// <summary>
        /// Последний пакет.
        /// </summary>
        private PSPacket f_last_packet;
        /// <summary>
        /// База данных.
        /// </summary>
        private SELRABEXDatabase f_db = null;

        /// <summary>
        /// Кодировка входного потока.
        /// </summary>
        public Encoding Encoding { get; private set; }

        /// <summary>
        /// Словарь необходимых типов полей входного потока.
        /// </summary>
        internal Dictionary<string, G2FieldType> f_field_types = new Dictionary<string, G2FieldType>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Словарь определений операций.
        /// </summary>
        internal Dictionary<int, G2OperDef> f_oper_defs = new Dictionary<int, G2OperDef>();

        /// <summary>
        /// Спиисок кодов операций, определения которых не найдены. Внутренний буфер.
        /// </summary>
        private List<int> lstNotFoundedOpers = new List<int>();

        /// <summary>
        /// Кеш списка кодов операций. Внутренний буфер.
        /// </summary>
        private int[] lst_events = new int[] { 2001, 2015, 2022, 2024 };

        /// <summary>
        /// Конструктор базовой оснастки интеграции ККМ G2 ProfiT с "ПланФикс Сбыт +".
        /// </summary>
        /// <param name="name">Наименование экземпляра оснастки.</param>
        protected ObnoRa_BaseSource(string name) : base(name)
        {
            // Code page 866 is the DOS Cyrillic encoding the register writes in.
            this.Encoding = Encoding.GetEncoding(866);
            // Field types must exist before operation definitions, since the string constructor of
            // G2OperDef looks names up in them.
            this.CreateFieldTypes();
            this.CreateOperDefs();
        }

        /// <summary>
        /// Создать определение операции. Метод перегружать необходимо, т.к. абстрактный метод будет вызван в конструкторе базового класса только в конце данного конструктора (до этого момента объект будет в "недостроенном" состоянии).
        /// </summary>
        protected abstract void CreateOperDefs();

        /// <summary>
        /// Создать типы полей входного потока. Метод перегружать необходимо, т.к. абстрактный метод будет вызван в конструкторе базового класса только в конце данного конструктора (до этого момента объект будет в "недостроенном" состоянии).
        /// </summary>
        protected abstract void CreateFieldTypes();
        /// <summary>
        /// Регистрация определения операции.
        /// </summary>
        /// <param name="oper_def">Определение операции.</param>
        protected void AddOperDef(G2OperDef oper_def)
        {
            // A duplicate event code throws, so each code can be defined once.
            this.f_oper_defs.Add(oper_def.EventID, oper_def);
        }

        /// <summary>
        /// Регистрация типа поля входного потока.
        /// </summary>
        /// <param name="ft">Тип поля входного потока.</param>
        protected void AddFieldType(G2FieldType ft)
        {
            // Names that differ only by case count as duplicates and throw.
            this.f_field_types.Add(ft.Name, ft);
        }

        /// <summary>
        /// Обработка данных.
        /// </summary>
        /// <param name="input">Входной пакет.</param>
        /// <returns>Требуется ли вызывающей стороне в дальнейшем высвободить \ закрыть входной пакет.</returns>
        protected override bool ProcessData(PSData input)
        {
            // Non-binary input returns false, so the caller keeps ownership of the input.
            if (!(input.Data is byte[]))
            {
                this.LogWarning("Получены не бинарные данные.");
                return false;
            }

            PSSourceIDIdent source_ident = null;
            if (input.ChannelIdent is PSSourceIDIdent)
                source_ident = (PSSourceIDIdent)input.ChannelIdent;

            PSPacket inner_pack;
            string inner_str = null;
            try
            {
                inner_str = this.Encoding.GetString((byte[])input.Data);

                if (this.Logger.MaxLogLevel >= LOG_LEVEL_DEBUG)
                    this.LogDebug("Вход: {0}", inner_str);

                string[] arr = inner_str.Split(';');
                if (arr.Length < 3)
                    throw new FormatException("Входная строка имела неверный формат.");

                // The event code is the third field; records with fewer than three fields or a
                // non-numeric code are logged and dropped.
                int event_id = int.Parse(arr[2]);
                G2OperDef oper_def;
                if (!this.f_oper_defs.TryGetValue(event_id, out oper_def))
                {
                    // Each unknown event code is logged only once per instance; its records are
                    // still dropped each time.
                    if (!lstNotFoundedOpers.Contains(event_id))
                    {
                        this.LogError("Не найдено определение для события {0}.", event_id);
                        lstNotFoundedOpers.Add(event_id);
                    }
                    return true;
                }

                G2FieldType[] arr_types = oper_def.GetFieldTypes().ToArray();
                // The record must hold exactly as many fields as the definition, including
                // inherited ones.
                if (arr.Length != arr_types.Length)
                    throw new PSObjectException(this, String.Format("Несоответствие количества полей в пакете для события {0}.", event_id));

                inner_pack = new PSPacket();
                int index = 0;
                foreach (G2FieldType tp in arr_types)
                {
                    PSFieldType field_type = PSFieldType.Normal;
                    // EventID and CashRegisterID are not exclusive checks, but no field carries
                    // both names, so one type per field results.
                    if (tp.Name == "EventID")
                        field_type = PSFieldType.Event;
                    if (tp.Name == "CashRegisterID")
                        field_type = PSFieldType.SourceID;
                    else if (tp.Name == "DateTime")
                        field_type = PSFieldType.DateTime;

                    object value;
                    int current_index = index++;

                    try
                    {
                        if (field_type == PSFieldType.SourceID)
                        {
                            // The source id from the first CashRegisterID field becomes the
                            // channel identity; when the channel already had one, the record's
                            // value is not parsed and the channel id is used.
                            if (source_ident == null)
                                source_ident = new PSSourceIDIdent(Convert.ToInt32(tp.Parse(arr[current_index])), this, input.ChannelIdent);

                            value = source_ident.SourceID;
                        }
                        else
                            value = tp.Parse(arr[current_index]);
                    }
                    catch (Exception exc)
                    {
                        // Field errors are rethrown with name and raw text and then caught below,
                        // so one bad field drops the whole record.
                        throw new FormatException(String.Format("Ошибка анализа поля {0} (\"{1}\"): {2}\r\n{3}", tp.Name, arr[current_index], exc.Message, exc.StackTrace));
                    }
                    inner_pack.Add(tp.Name, value, field_type);
                }
            }
            catch (Exception exc)
            {
                // Любая логическая ошибка анализа должна быть проигнорирована, т.к. в противном случае будет полная остановка оснастки, а данный момент не предусмотрен.
                this.LogError("Ошибка анализа: \"{0}\"", inner_str);
                this.LogError(exc);
                // Returning true makes the caller release the input even when the record is
                // dropped.
                return true;
            }

            // Runs before the 2006/2015 check and before f_last_packet is updated, so a delayed
            // 2000 leaves the previous packet as the reference and every further 2000 with the
            // same DateTime is dropped as well.
            if (this.IsDelayOperation(inner_pack))
                return true;

            // A 2015 that directly follows a 2006 is absorbed: it becomes the last packet and is
            // neither forwarded nor checked for card pay or return, so a following 2022 is judged
            // against 2015.
            if (f_last_packet != null && f_last_packet["EventID"].AsInt32 == 2006 /*СуммаУдержаниеОтклонениеЧек=2006*/ && inner_pack["EventID"].AsInt32 == 2015)
            {
                //Для возвратов и аннулирований не учитывается подтверждение
                this.f_last_packet = inner_pack;
                return true;
            }

            // Card payment and return are told apart by the previous packet, so f_last_packet must
            // be set on every path that keeps a packet; a return is sent by SendReturnDoc alone
            // and must not fall through to the send below.
            if (IsCardPay(inner_pack))
                this.SendPayCard(inner_pack, source_ident);
            else if (IsReturn(inner_pack))
            {
                this.SendReturnDoc(inner_pack, source_ident);
                return true;
            }
            else
                this.f_last_packet = inner_pack;

            this.CashierCorrection(ref inner_pack);
            this.SendData(new PSData(inner_pack, source_ident));
            return true;
        }

        /// <summary>
        /// Отправить пакет оплаты картой. Костыль для ПКФ v5.X.X.X ("psDBConfirmOper.pas").
        /// </summary>
        /// <param name="pack">Пакет.</param>
        /// <param name="ident">Идент канала пакета.</param>
        private void SendPayCard(PSPacket pack, PSSourceIDIdent ident)
        {
            try
            {
                G2OperDef odef;
                if (!this.f_oper_defs.TryGetValue(2024, out odef))
                {
                    this.LogError("Не найдено определение для события {0}.", 2024);
                    return;
                }

                G2FieldType[] tps = odef.GetFieldTypes().ToArray();

                PSPacket converted_pack = new PSPacket();
                // Placeholder fields Unknown2 to Unknown5 come first, so the converted packet
                // starts with four null fields before the source fields.
                for (int i = 2; i < 6; i++)
                    converted_pack.Add("Unknown" + i, null);

                var pack_fields = pack.ToArray();
                for (int i = 0; i < pack_fields.Length; i++)
                {
                    var field = (PSField)pack_fields[i];

                    if (field.Name == "CashRegisterMode")
                        continue;

                    object val;
                    // Fields not in the 2024 definition are kept by name but with a null value.
                    if (tps.Any((ft) => ft.Name == field.Name))
                        val = pack[field.Name].Value;
                    else
                        val = null;

                    // Amount is preceded by PayType 2 and Payment with the same value, so each
                    // Amount adds three fields.
                    if (field.Name == "Amount")
                    {
                        converted_pack.Add("PayType", 2);
                        converted_pack.Add("Payment", pack["Amount"].Value);
                    }

                    PSFieldType field_type = PSFieldType.Normal;
                    if (field.Name == "EventID")
                    {
                        field_type = PSFieldType.Event;
                        // The event is rewritten to 2024 whatever the source packet held.
                        val = 2024;
                    }
                    if (field.Name == "CashRegisterID")
                        field_type = PSFieldType.SourceID;
                    else if (field.Name == "DateTime")
                        field_type = PSFieldType.DateTime;

                    converted_pack.Add(field.Name, val, field_type);
                }

                // The converted 2024 becomes the last packet, so a following negative 2022 can be
                // classed as a return.
                this.f_last_packet = converted_pack;
                this.CashierCorrection(ref converted_pack);
                this.SendData(new PSData(converted_pack, ident));
            }
            catch (Exception exc)
            {
                this.LogError(exc);
            }
        }

        /// <summary>
        /// Отправить пакет возврата. Костыль для ПКФ v5.X.X.X ("psDBConfirmOper.pas").
        /// </summary>
        /// <param name="pack">Пакет.</param>
        /// <param name="ident">Идент канала пакета.</param>
        private void SendReturnDoc(PSPacket pack, PSSourceIDIdent ident)
        {
            try
            {
                G2OperDef odef;
                if (!this.f_oper_defs.TryGetValue(2000, out odef))
                {
                    this.LogError("Не найдено определение для события {0}.", 2000);
                    return;
                }

                // Correcting the cashier before building the prolog makes prolog and closing
                // packet carry the corrected СashierID.
                this.CashierCorrection(ref pack);

                G2FieldType[] arr_types = odef.GetFieldTypes().ToArray();
                PSPacket prolog_pack = new PSPacket();
                foreach (G2FieldType ft in arr_types)
                {
                    object value;
                    // Fields of the 2000 definition that the return packet lacks are sent as null.
                    if (pack.Any((p) => p.Name == ft.Name))
                        value = pack[ft.Name].Value;
                    else
                        value = null;

                    PSFieldType field_type = PSFieldType.Normal;
                    if (ft.Name == "EventID")
                    {
                        field_type = PSFieldType.Event;
                        value = 2000;
                    }
                    if (ft.Name == "CashRegisterID")
                        field_type = PSFieldType.SourceID;
                    else if (ft.Name == "DateTime")
                        field_type = PSFieldType.DateTime;

                    prolog_pack.Add(ft.Name, value, field_type);
                }

                // The closing packet copies the prolog, including CashRegisterID, DateTime and
                // cashier, and only its event changes to 2001.
                PSPacket result_pack = (PSPacket)prolog_pack.Clone();
                result_pack.Event = 2001;

                // Order matters: prolog 2000, then the original return packet, then closing 2001;
                // the server reads them as one document.
                this.SendData(new PSData(prolog_pack, ident));  // Отправка.
                this.SendData(new PSData(pack, ident));         // Отправка.
                this.SendData(new PSData(result_pack, ident));  // Отправка.

                // Storing the 2001 lets a following negative 2022 be taken as another return.
                this.f_last_packet = result_pack;
            }
            catch (Exception exc)
            {
                this.LogError(exc);
            }
        }

        /// <summary>
        /// Опознать задержанную операцию и потенциально задержанную операцию. Костыль для ПКФ v5.X.X.X ("psDBConfirmOper.pas"). Задержание операции может быть вызвано неодходимостью "докупить" потом две строки чека, принимая тем самым решение об аннулированнии операции или не о таковом. Смысл в том, чтобы не передавать аннулированную операцию. Здесь не используется время, т.к. неизвестно на сколько задерживать передачу.
        /// </summary>
        /// <param name="pack">Пакет.</param>
        /// <returns>Признак необходимости задержки операции.</returns>
        private bool IsDelayOperation(PSPacket pack)
        {
            int event_id = pack["EventID"].AsInt32;
            // A delay needs two consecutive 2000 packets with equal DateTime; the second one is
            // dropped, not queued, and nothing resends it later.
            return this.f_last_packet != null && event_id == 2000 && event_id == this.f_last_packet["EventID"].AsInt32 && pack["DateTime"].AsDateTime == this.f_last_packet["DateTime"].AsDateTime;
        }

        /// <summary>
        /// Коррекция пакета (в данном случае добавляется и корректируется идентификатор кассира). Костыль для ПКФ v5.X.X.X ("psDBConfirmOper.pas").
        /// </summary>
        /// <param name="pack">Пакет.</param>
        private void CashierCorrection(ref PSPacket pack)
        {
            // The field names begin with a Cyrillic "С"; a Latin C would name a different field.
            string cashier_id = pack["СashierID"].AsString;

            pack["СashierName"].Value = pack["СashierName"].AsString.Replace("|", "").Trim();

            int int_cashier_id;
            // A cashier id that already parses as an integer is kept; only the name is cleaned
            // above.
            if (!string.IsNullOrEmpty(cashier_id) && int.TryParse(cashier_id, out int_cashier_id))
                return;

            string cashier_name = pack["СashierName"].AsString;

            // The database is fetched on first need and reused afterwards.
            if (f_db == null)
                f_db = PSStatic.GetDatabase(false);

            PSDBCashier cash = f_db.Cashiers.Select((i) => i.Name == cashier_name).FirstOrDefault();

            int correct_int_cashier_id;
            // Without a database match the id is the current time as HHmmss, e.g. 14:05:09 gives
            // 140509, so the same name may get different ids across packets.
            if (cash == null)
                correct_int_cashier_id = int.Parse(DateTime.Now.ToString("HHmmss"));
            else
                correct_int_cashier_id = int.Parse(cash.Code);

            pack["СashierID"].Value = correct_int_cashier_id;
        }

        private bool IsCardPay(PSPacket pack)
        {
            int event_id = pack["EventID"].AsInt32;
            // Card pay is a 2022 directly after a 2002; the 2002 must have been stored as the last
            // packet for this to match.
            return this.f_last_packet != null && this.f_last_packet["EventID"].AsInt32 == 2002 && event_id == 2022;
        }

        private bool IsReturn(PSPacket pack)
        {
            int event_id = pack["EventID"].AsInt32;
            int last_event_id = this.f_last_packet != null ? this.f_last_packet["EventID"].AsInt32 : 0;
            // With no previous packet, or after 2001, 2015, 2022 or 2024, a 2022 with a negative
            // Amount counts as a return; e.g. Amount -150 after 2001 is a return, +150 is not.
            if (this.f_last_packet == null || this.lst_events.Contains(last_event_id))
            {
                // Convert.ToInt32 throws if Amount is not numeric, and that exception escapes
                // ProcessData because it is outside the parse try block.
                if (event_id == 2022)
                    return Convert.ToInt32(pack["Amount"].Value) < 0;
            }
            return false;
        }

        /// <summary>
        /// Обработка события перед включением оснастки.
        /// </summary>
        protected override void FilterStart() { }
        /// <summary>
        /// Обработка события перед началом выключения оснастки.
        /// </summary>
        protected override void FilterAskStop() { }
        /// <summary>
        /// Обработка события перед окончательным выключением оснастки.
        /// </summary>
        protected override void FilterStop() { }
    }
}
