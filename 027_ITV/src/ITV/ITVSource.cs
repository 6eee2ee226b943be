using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PSBase;
using PSServerBase;
using PSServerIntrf;
using PS3Intrf;
using PSSDB;

namespace ITV
{
    /// <summary>
    /// Filter that splits incoming bytes into TransactionBlock XML documents and turns each one
    /// into a packet carrying terminal, function number, field values and, for some functions, a
    /// generated text.
    /// </summary>
    public class ITVSource : PSTransformFilter
    {
        /// <summary>
        /// Maps the name sent by the source to the packet field name; filled from itvFields.xml in
        /// FilterStart, where the key is the element value and the value is the element name.
        /// </summary>
        private Dictionary<string, string> dicFieldRefs = new Dictionary<string, string>();

        /// <summary>
        /// Function numbers whose blocks are skipped without a packet.
        /// </summary>
        private readonly int[] noEvents = new int[] { 1046, 1047, 1052 };

        /// <summary> Метка начала XML блока. </summary>
        private readonly string startTag = "<TransactionBlock>";
        /// <summary> Метка конца XML блока. </summary>
        private readonly string endTag = "</TransactionBlock>";

        /// <summary>
        /// Every received buffer is decoded as UTF-8 before the tag search, so a multi-byte
        /// character split across two buffers is not rejoined.
        /// </summary>
        private Encoding Encoding = Encoding.GetEncoding("utf-8");

        /// <summary> Словарь для хранения последних записанных событий. </summary>
        private Dictionary<int, int> dicLastEvents = new Dictionary<int, int>();

        /// <summary>
        /// Document-opening functions; GetXmlBlocks moves one of them to the front of a batch.
        /// </summary>
        private readonly int[] startDocOpers = new int[] { 1003, 1004, 1005, 1006 };

        /// <summary> Коструктор. </summary>
        public ITVSource()
            : base("ITVSource")
        {

        }

        /// <summary>
        /// Returns false only for non-byte input or when any block fails; a skipped block leaves the
        /// later blocks in the same input to be sent.
        /// </summary>
        protected override bool ProcessData(PSData input)
        {
            string currentString = "";

            try
            {
                if (!(input.Data is byte[]))
                {
                    LogWarning("Получены не бинарные данные.");
                    return false;
                }

                // Kept outside the try so the catch can log the whole decoded text that failed.
                currentString = Encoding.GetString((byte[])input.Data);

                List<XDocument> xmlBlocks = GetXmlBlocks(currentString);

                foreach (XDocument doc in xmlBlocks)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();

                    // A repeated element name in one block throws on Add and fails the whole
                    // input.
                    foreach (XElement element in doc.Root.Elements())
                    {
                        dic.Add(element.Name.LocalName, element.Value);
                    }

                    //Узнаем имя, присвоенное полю в таблице соответствия имен
                    Dictionary<string, string> dicFields = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> kvp in dic)
                    {
                        string defFName = GetDefFieldName(kvp.Key);
                        // Two source names mapped to the same packet name also throw here.
                        dicFields.Add(defFName, kvp.Value);
                    }

                    PSSourceIDIdent channelIdent = null;

                    if (input.ChannelIdent is PSSourceIDIdent)
                    {
                        channelIdent = (PSSourceIDIdent)input.ChannelIdent;
                    }

                    bool hasTerminal = dicFields.ContainsKey("Terminal");
                    // With no source ID on the channel the terminal comes from the data; without a
                    // Terminal field the block is skipped.
                    if (channelIdent == null)
                    {
                        if (!hasTerminal)
                        {
                            continue;
                        }

                        channelIdent = new PSSourceIDIdent(Convert.ToInt32(dicFields["Terminal"]), this, input.ChannelIdent);
                    }
                    else
                    {
                        // A channel source ID always overrides the Terminal value sent in the
                        // data.
                        string strTerm = channelIdent.SourceID.ToString();
                        if (hasTerminal)
                        {
                            dicFields["Terminal"] = strTerm;
                        }
                        else
                        {
                            dicFields.Add("Terminal", strTerm);
                        }
                    }

                    // A block without FunctionNumber throws and fails the whole input, including
                    // blocks already sent.
                    int funcNumber = int.Parse(dicFields["FunctionNumber"]);

                    //Отбрасываем ненужные операции
                    if (noEvents.Contains(funcNumber))
                    {
                        continue;
                    }

                    //Добавляем соответствующий текст для операций, в которые этот текст не передается
                    if (funcNumber == 34 || funcNumber == 1034)
                    {
                        // Add throws if the block already carries a Text field; the same holds for
                        // every generated text below.
                        dicFields.Add("Text", string.Format("Подтверждение прав отменено:{0}{1} {2}", Environment.NewLine, dicFields["UserNameAccess"], dicFields["UserIdAccess"]));
                    }

                    if (funcNumber == 38 || funcNumber == 1038)
                    {
                        dicFields.Add("Text", string.Format("Штрих-код '{0}' не найден", dicFields["Barcode"]));
                    }

                    if (funcNumber == 35 || funcNumber == 1035)
                    {
                        dicFields.Add("Text", string.Format("Просмотр суммы в ден.ящике '{0}'", dicFields["Amount"]));
                    }

                    if (funcNumber == 1059)
                    {
                        dicFields.Add("Text", string.Format("Ввод акцизной марки: {0}", dicFields["InputStatus"]));
                    }

                    if (funcNumber == 41)
                    {
                        dicFields.Add("Text", "Превышена длительность смены");
                    }

                    if (funcNumber == 42)
                    {
                        dicFields.Add("Text", "Запрос прав на выполнение операции");
                    }

                    if (funcNumber == 43)
                    {
                        dicFields.Add("Text", @"Выполнение скрипта");
                    }

                    //Для новых событий текст следует формировать специально
                    string txt = null;

                    if (funcNumber == 1053)
                    {
                        txt = "Ошибка операции с банком";
                    }

                    if (funcNumber == 1054)
                    {
                        txt = "Ошибка изменения текущей позиции";
                    }

                    if (funcNumber == 1055)
                    {
                        txt = "Ошибка скидки по кнопке";
                    }

                    if (funcNumber == 1056)
                    {
                        txt = "Ошибка при добавлении карты";
                    }

                    if (!string.IsNullOrEmpty(txt))
                    {
                        dicFields.Add("Text", txt);
                    }

                    //Для ряда операций создаем фиктивную суммовую позицию
                    if (funcNumber == 8 ||
                        funcNumber == 1007 ||
                        funcNumber == 36 ||
                        funcNumber == 45 ||
                        funcNumber == 1044 ||
                        funcNumber == 1045 ||
                        funcNumber == 1057)
                    {
                        // These functions have no document total of their own, so Amount is copied
                        // into TotalDoc; a missing Amount throws.
                        dicFields.Add("TotalDoc", dicFields["Amount"]);
                    }

                    //Подмена полей для суммируемых операций
                    if (funcNumber == 1014 ||
                        funcNumber == 1015)
                    {
                        // The amount is moved rather than copied, so only Payment, Payback or
                        // Quantity reaches the packet and Amount's mapping to Total is not used.
                        dicFields.Add("Payment", dicFields["Amount"]);
                        dicFields.Remove("Amount");
                    }

                    //Подмена поля суммы на сдачу
                    if (funcNumber == 1016)
                    {
                        dicFields.Add("Payback", dicFields["Amount"]);
                        dicFields.Remove("Amount");
                    }

                    //Подмена поля для движения товара
                    if (funcNumber == 37 || funcNumber == 1037)
                    {
                        dicFields.Add("Quantity", dicFields["Amount"]);
                        dicFields.Remove("Amount");
                    }

                    PSPacket packet = new PSPacket();

                    foreach (KeyValuePair<string, string> kvp in dicFields)
                    {
                        // Every field except these three is typed as a string, even when
                        // GetFieldValue returns a number or date.
                        PSFieldType fieldType = PSFieldType.Normal;

                        if (kvp.Key == "Terminal")
                        {
                            fieldType = PSFieldType.SourceID;
                        }
                        else if (kvp.Key == "FunctionNumber")
                        {
                            fieldType = PSFieldType.Event;
                        }
                        else if (kvp.Key == "CashTime")
                        {
                            fieldType = PSFieldType.DateTime;
                        }

                        object val = GetFieldValue(kvp.Key, kvp.Value);
                        packet.Add(kvp.Key, val, fieldType);
                    }

                    //Проверяем, не является ли данное событие дубликатом предыдущего
                    int prevEvent = 0;
                    // Tracks the last event per source ID so a 1048 sent directly after a 37 or
                    // 1037 from the same source is dropped.
                    if (!dicLastEvents.TryGetValue(packet.SouceID, out prevEvent))
                    {
                        dicLastEvents.Add(packet.SouceID, packet.Event);
                    }
                    else
                    {
                        //Ловим дубликаты событий в связке с 37-ми (1037-ми) операциями
                        if (packet.Event == 1048)
                        {
                            if (prevEvent == 37 || prevEvent == 1037)
                            {
                                continue;
                            }
                        }
                        // The stored event is updated only for packets that are sent, so a dropped
                        // 1048 leaves 37/1037 as the previous event.
                        dicLastEvents[packet.SouceID] = packet.Event;
                    }

                    SendData(new PSData(packet, channelIdent));
                }

                return true;
            }
            catch (Exception ex)
            {
                LogError("Ошибка анализа: \"{0}\"", currentString);
                LogError(ex);
                return false;
            }
        }

        /// <summary> Вычисляет значение для указанного поля на основании значения, полученного из данных. </summary>
        /// <param name="fieldName">Имя поля пакета (не в источнике!)</param>
        /// <param name="val">Значение, полученное из данных (в файле)</param>
        /// <returns>Значение для пакета</returns>
        private object GetFieldValue(string fieldName, string val)
        {
            // Keys are packet field names, that is, after renaming through dicFieldRefs and the
            // Amount substitutions.
            switch (fieldName)
            {
                case "Terminal":
                case "ShiftNumber":
                case "CurrencyCode":
                    // A non-numeric terminal, shift or currency code throws and fails the whole
                    // input.
                    return Convert.ToInt32(val);
                case "CashTime":
                    DateTime dt;
                    if (!DateTime.TryParse(val, out dt))
                    {
                        // An unparseable time is replaced with the local receive time instead of
                        // rejecting the block.
                        dt = DateTime.Now;
                    }
                    return dt;
                case "Price":
                case "Quantity":
                case "Amount":
                case "DiscountSum":
                case "AbsoluteDiscount":
                case "TotalDoc":
                case "Payment":
                case "Payback":
                    // Only the currency properties are set, while NumberStyles.Float reads
                    // NumberDecimalSeparator, which is "." in a new NumberFormatInfo; "12.50"
                    // gives 12.50m and "12,50" fails.
                    NumberFormatInfo format = new NumberFormatInfo();
                    format.CurrencyDecimalSeparator = ".";
                    format.CurrencyGroupSeparator = "";
                    format.CurrencySymbol = "";
                    decimal result;
                    if (decimal.TryParse(val, NumberStyles.Float, format, out result))
                    {
                        return result;
                    }
                    // Unparseable amounts become zero; this is a boxed int, not a decimal.
                    return 0;
                default:
                    return val;
            }
        }

        /// <summary> Возвращает по имени, переданном в источнике, имя, хранящиееся в таблице соответствия имен. </summary>
        /// <param name="fName">Переданное имя.</param>
        /// <returns>Имя, хранящиееся в словаре., если не найдено, то переданное имя.</returns>
        private string GetDefFieldName(string fName)
        {
            string result;

            dicFieldRefs.TryGetValue(fName, out result);

            // An unknown name or an empty mapping keeps the source name unchanged.
            if (string.IsNullOrEmpty(result))
            {
                result = fName;
            }

            return result;
        }

        /// <summary> Загружает таблицу соответствия имен из файла в память. </summary>
        private void LoadFieldRefs()
        {
            // Relative path, resolved against the process working directory.
            string fileName = "itvFields.xml";

            XDocument doc;

            if (File.Exists(fileName))
            {
                doc = XDocument.Load(fileName);
            }
            else
            {
                // With no file, an identity table of all source names is written so it can be
                // edited later.
                doc = new XDocument(new XElement("ITVFields"));
                foreach (string fieldName in ITVTransformer.itvFieldNames)
                {
                    doc.Root.Add(new XElement(fieldName, fieldName));
                }
                doc.Save(fileName);
            }

            foreach (XElement el in doc.Root.Elements())
            {
                // A value repeated in the file throws on Add and stops the filter from starting.
                dicFieldRefs.Add(el.Value, el.Name.ToString());
            }
        }

        protected override void FilterAskStop()
        {

        }

        protected override void FilterStart()
        {
            LoadFieldRefs();
        }

        protected override void FilterStop()
        {

        }

        /// <summary> Разбивает строку с данными на XML блоки. </summary>
        /// <param name="source">Исходная строка.</param>
        /// <returns>Список блоков.</returns>
        private List<XDocument> GetXmlBlocks(string source)
        {
            List<XDocument> resultList = new List<XDocument>();

            // Text before the first start tag becomes a piece without an end tag and is discarded.
            foreach (string tStr in source.Split(new string[] { startTag }, StringSplitOptions.RemoveEmptyEntries))
            {
                int endPos = tStr.IndexOf(endTag);

                // Pieces lacking an end tag are dropped; text after the end tag, and so the rest
                // of a block cut across buffers, is lost.
                if (endPos > 0)
                {
                    string str = tStr.Substring(0, endPos + endTag.Length);
                    //В объекте XAttribute символы "&" - недопустимы. В строке документа они замещаются на "&amp;"
                    str = startTag + str.Replace("&", "&amp;");

                    XDocument doc = XDocument.Parse(str);

                    resultList.Add(doc);
                }
            }

            //При открытии видокого документа последовательность событий может идти следующим образом:
            //1) отправляется ПТ (1) оканчивается в 9 функцию
            //2) отправляется ВО (2) оканчивается в 9 функцию
            //3) открывается документ - 1003
            //4) регистрация позиции 1014
            //4)а закрытие смены - 8
            //4)б финализация в 9 функцию
            //5) завершение документа - 1048
            //6) Завершение операции
            //Для корректного закрытия документа в этих случаях, специально сортируем записи так, чтобы 1003 была первой при старте, а 8 - последней при закрытии
            if (resultList.Count > 1)
            {
                List<XDocument> firstDocs = new List<XDocument>();
                List<XDocument> lastDocs = new List<XDocument>();

                List<XDocument> tmpList = new List<XDocument>();

                foreach (XDocument doc in resultList)
                {
                    // Here a block without FunctionNumber throws and fails the whole input.
                    int evNum = int.Parse(doc.Root.Element("FunctionNumber").Value);

                    if (startDocOpers.Contains(evNum))
                    {
                        firstDocs.Add(doc);
                    }
                    else if (evNum == 8)
                    {
                        lastDocs.Add(doc);
                    }
                    else
                    {
                        tmpList.Add(doc);
                    }
                }

                tmpList.InsertRange(0, firstDocs);

                tmpList.AddRange(lastDocs);

                resultList = tmpList;
            }

            return resultList;
        }
    }
}
