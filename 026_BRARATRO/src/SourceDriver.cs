/*
 * Polls a restaurant server's event API over HTTP and turns each event into a PSPacket that is
 * passed on with SendData. FilterStart builds the terminal map from configuration, gets a token
 * with SrvConnect and starts a background thread running EventReceived. That thread sleeps Delay
 * seconds and fetches an eventsList through GetEventList, which is deserialized into the XML
 * classes declared here. For each known event it fills the shared dictionary f_fields_dic, lets
 * CreateNewParameters add derived fields, then builds and sends the packet. f_revision, f_token
 * and f_connected carry state between polls, and FilterStop ends the loop by setting f_stopping
 * and logging the token out.
 */
using System;
using System.Text;
using System.Net;
using System.Xml;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Globalization;
using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServerIntrf;


namespace BRARATRO
{
    /// <summary>
    /// Deserialization target for one event element; its date is kept as a DateTime but read and
    /// written through the string property DateText.
    /// </summary>
    [XmlRoot("event")]
    public class @event
    {

        private List<eventAttribute> attributeField;

        private List<eventAttribute> attributeField1;

        private System.DateTime dateField;

        private string departmentIdField;

        private string idField;

        private string typeField;

        public @event()
        {
            this.attributeField = new List<eventAttribute>();
            this.attributeField1 = new List<eventAttribute>();
        }

        /// <summary>
        /// Binds attributes wrapped in an attributes element, while attribute1 binds attribute
        /// elements placed directly under event; EventReceived reads this list unless it is empty
        /// and then falls back to attribute1.
        /// </summary>
        [XmlArray("attributes")]
        [XmlArrayItem("attribute", typeof(eventAttribute))]
        public List<eventAttribute> attribute
        {
            get
            {
                return this.attributeField;
            }
            set
            {
                this.attributeField = value;
            }
        }

        [XmlElement("attribute")]
        public List<eventAttribute> attribute1
        {
            get
            {
                return this.attributeField1;
            }
            set
            {
                this.attributeField1 = value;
            }
        }

        [XmlElement("date")]
        public string DateText
        {
            get
            {
                return this.dateField.ToString();
            }
            set
            {
                // DateTime.Parse uses the current culture, so a date it cannot read throws during
                // deserialization, and GetEventList then discards the whole list.
                this.dateField = DateTime.Parse(value);
            }
        }

        public DateTime Date
        {
            get
            {
                return dateField;
            }
        }

        public string departmentId
        {
            get
            {
                return this.departmentIdField;
            }
            set
            {
                this.departmentIdField = value;
            }
        }

        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }
    /// <summary>
    /// A name/value pair read from name and value child elements; the value stays a string until
    /// EventReceived converts it.
    /// </summary>
    [XmlRoot("eventAttribute")]
    public class eventAttribute
    {

        private string nameField;

        private string valueField;

        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }


    /// <summary>
    /// Root of the server response: the event elements plus the revision number that GetEventList
    /// keeps so the next poll can continue from it.
    /// </summary>
    [XmlRoot("eventsList")]
    public class eventsList
    {

        private List<@event> eventField;

        private int revisionField;

        private bool revisionFieldSpecified;

        public eventsList()
        {
            this.eventField = new List<@event>();
        }

        [XmlElement("event")]
        public List<@event> @event
        {
            get
            {
                return this.eventField;
            }
            set
            {
                this.eventField = value;
            }
        }

        public int revision
        {
            get
            {
                return this.revisionField;
            }
            set
            {
                this.revisionField = value;
            }
        }

        [XmlIgnore]
        public bool revisionSpecified
        {
            get
            {
                return this.revisionFieldSpecified;
            }
            set
            {
                this.revisionFieldSpecified = value;
            }
        }
    }

    public sealed class BRARATROSource : PSTransformFilter
    {
        /// <summary>
        /// Code page used to decode the HTTP response; FilterStart replaces zero or a negative
        /// value with UTF-8's code page.
        /// </summary>
        [PSObjectConfigField(false)] public int Encoding { get; set; }

        [PSObjectConfigField(false)] public bool LogData { get; set; }

        [PSObjectConfigField(true)] public string Host { get; set; }
        [PSObjectConfigField(true)] public string Login { get; set; }
        [PSObjectConfigField(true)] public string Password { get; set; }

        /// <summary>
        /// List of terminal names and numbers in the form name(number), separated by commas or
        /// semicolons, parsed by CreateTerminalsMap.
        /// </summary>
        [PSObjectConfigField(true)] public string Terminals { get; set; }

        /// <summary>
        /// Seconds to wait before every poll.
        /// </summary>
        [PSObjectConfigField(true)] public int Delay { get; set; }

        /// <summary>
        /// Both '.' and ',' in incoming numbers are replaced with this separator before parsing, so
        /// "12.50" and "12,50" both parse as 12.5 in the current culture.
        /// </summary>
        private string decimalSeparator = NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
        /// <summary>
        /// Attributes named in dec_num are stored as strings with two decimals and those in int_num
        /// as truncated integers; all other attributes keep their raw string.
        /// </summary>
        private string[] dec_num = new string[] { "sum", "orderSumAfterDiscount", "percent", "changeSum", "sumCash", "sumCard", "sumPrepay", "prepaySum", "prechequeSum" };
        private string[] int_num = new string[] { "session", "orderNum", "numGuests" };


        private Thread f_thread;
        private bool f_connected;
        /// <summary>
        /// Number of the event being handled, set for each event from GetEventNum and checked when
        /// deciding whether to split payments.
        /// </summary>
        private int f_function_number = -1;
        private bool f_stopping;

        /// <summary>
        /// Revision of the last event list received; GetEventList asks for events after it.
        /// </summary>
        private int f_revision;
        private string f_token;

        /// <summary>
        /// Maps a terminal name sent by the server to the numeric source id written into packets.
        /// </summary>
        private Dictionary<string, int> f_dic_terminals = new Dictionary<string, int>();

        /// <summary>
        /// Field values of the event being built; cleared for each event and shared by
        /// EventReceived and CreateNewParameters, both running on the polling thread.
        /// </summary>
        private Dictionary<string, object> f_fields_dic;

        /// <summary>
        /// Terminal names already reported as unmapped, so each one is logged only once.
        /// </summary>
        private List<string> f_lst_noterminals;

        public BRARATROSource()
            : base("BRARATROSource")
        {
        }

        protected override void FilterAskStop()
        {
        }

        protected override void FilterStart()
        {
            if (Encoding <= 0)
            {
                Encoding = System.Text.Encoding.UTF8.CodePage;
            }
            CreateTerminalsMap();

            SrvConnect();
            // Without delay SrvConnect gives up after three failed attempts, so a server that is
            // down at start stops the filter with an exception and the thread is never started.
            if (!f_connected)
            {
                throw new Exception("BRARATRO Driver не запущен: Не удалось подключиться к серверу");
            }
            // Created before the thread starts because EventReceived adds every unmapped terminal
            // to it.
            f_lst_noterminals = new List<string>();

            f_thread = new Thread(EventReceived);
            f_thread.Start();
        }

        private void CreateTerminalsMap()
        {
            // The field dictionary is created here too, so this method must run before the polling
            // thread.
            f_fields_dic = new Dictionary<string, object>();
            {
                try
                {
                    if (!string.IsNullOrEmpty(Terminals))
                    {
                        // Example: "Bar(3); Hall (5)" splits into "Bar(3)" and " Hall (5)", then
                        // at the parentheses into "Bar" with 3 and "Hall" with 5 after trimming;
                        // entries without both parentheses are ignored.
                        string[] ar_str = Terminals.Split(',', ';');
                        foreach (string str in ar_str)
                        {
                            if (str.Contains('(') && str.Contains(')'))
                            {
                                string[] string_arr = str.Split('(',')');
                                // A repeated name or a non-numeric number throws, the catch logs
                                // it, and entries added before the failing one stay in the map.
                                f_dic_terminals.Add(string_arr[0].Trim(), int.Parse(string_arr[1].Trim()));
                            }
                        }
                        if (f_dic_terminals.Count > 0)
                        {
                            Log($"Карта терминалов загружена: {string.Join(";",f_dic_terminals)}");
                        }
                    }
                    else
                    {
                        LogError("Ошибка! Не задано соответствие терминал-касса");
                    }
                }
                catch(Exception ex)
                {
                    LogError($"Ошибка! CreateTerminalsMap: {ex.Message}");
                }
            }
        }

        private void SrvConnect(bool delay = false)
        {
            // Three attempts per call. Without delay they are 3 seconds apart and the call gives
            // up after the third failure. With delay they are 10 seconds apart, and the loop runs
            // on past zero attempts until a token arrives or the filter stops.
            int attempts = 3;
            int defTimeout = 10000;

            if (!delay)
                defTimeout = 3000;


            while (true)
            {
                if (f_stopping)
                {
                    return;
                }

                // Any earlier token is logged out first and errors are ignored, so each attempt
                // starts without a session.
                if (f_token != null)
                {
                    Log("Logout token");
                    try
                    {
                        WebRequests.LogOut(Host, f_token);
                    }
                    catch { }
                    f_token = null;
                }

                attempts--;
                Log("Попытка подключения к серверу braraTro...");
                // GetToken gets a 10-second timeout; a null result counts as a failed attempt and
                // WebRequests.LastError is logged.
                f_token = WebRequests.GetToken(Host, Login, Password, 10000);
                if (f_token != null)
                {
                    break;
                }
                Log(WebRequests.LastError);
                if (attempts == 0)
                {
                    if (!delay)
                    {
                        f_connected = false;
                        return;
                    }
                }
                Thread.Sleep(defTimeout);
            }

            Log("Получен токен");
            f_connected = true;
        }

        private void EventReceived()
        {
            while (true)
            {
                try
                {   
                    // Cleared by a failed start or by a 401/403 answer in GetEventList;
                    // reconnecting here waits until a token is obtained or stopping is requested.
                    if (!f_connected)
                    {
                        SrvConnect(true);
                    }

                    // Stopping is checked only here, before the sleep, so after FilterStop the
                    // thread may still sleep up to Delay seconds and run one more poll.
                    if (f_stopping)
                    {
                        Log("BRARATRO Driver остановлен");
                        break;
                    }
                    Thread.Sleep(1000 * Delay);

                    eventsList events = GetEventList(Host, f_token);
                    // A failed request returns null and an empty list has nothing to send; either
                    // way the loop waits for the next poll.
                    if (events == null || events.@event.Count == 0)
                    {
                        continue;
                    }

                    // Events are handled oldest first by their parsed date.
                    foreach (@event e in events.@event.OrderBy(x => x.Date))
                    {
                        try
                        {
                        // Types not named in TypesEvent are skipped, which also keeps the
                        // Enum.Parse in GetEventNum from throwing.
                        if (!Enum.IsDefined(typeof(TypesEvent), e.type))
                        {
                            continue;
                        }
                        f_fields_dic.Clear();
                        DateTime event_dt = DateTime.Parse(e.DateText);
                        f_fields_dic.Add("date", event_dt);
                        f_function_number = GetEventNum(e.type);
                        f_fields_dic.Add("event", f_function_number);
                        List<eventAttribute> ea;
                        if (e.attribute.Count == 0)
                        {
                            ea = e.attribute1;
                        }
                        else
                        {
                            ea = e.attribute;
                        }
                        string terminal = "";
                        foreach (eventAttribute a in ea)
                        {
                            // A value written as "0E-9" is replaced with "0" before any parsing or
                            // storing.
                            if (a.value == "0E-9")
                                a.value = "0";
                            if (a.name == "terminal")
                            {
                                terminal = a.value;
                            }
                            if (dec_num.Contains(a.name))
                            {
                                decimal _dc;
                                // Example in a culture with a comma separator: "1234.5" becomes
                                // "1234,5", parses to 1234.5 and is stored as the string
                                // "1234,50"; a value that does not parse is stored as "0,00".
                                if (!decimal.TryParse(a.value.Replace(".", decimalSeparator).Replace(",", decimalSeparator), out _dc))
                                {
                                    _dc = 0;
                                }
                                f_fields_dic.Add(a.name, _dc.ToString("0.00"));
                                continue;
                            }
                            if (int_num.Contains(a.name))
                            {
                                decimal _dc;
                                if (!decimal.TryParse(a.value.Replace(".", decimalSeparator).Replace(",", decimalSeparator), out _dc))
                                {
                                    _dc = 0;
                                }
                                // The value is parsed as a decimal and then cast, so "12.0" gives
                                // 12 and "7.9" gives 7.
                                f_fields_dic.Add(a.name, (int)_dc);
                                continue;
                            }
                            // A repeated attribute name throws on Add, and the catch around the
                            // event then skips only this event.
                            f_fields_dic.Add(a.name, a.value);
                        }
                        // Events without a terminal attribute are not sent at all.
                        if (!string.IsNullOrEmpty(terminal))
                        {
                            if (LogData)
                            {
                                Log($"Data from terminal '{terminal}'");
                            }
                            if (!f_dic_terminals.ContainsKey(terminal))
                            {
                                if (!f_lst_noterminals.Contains(terminal))
                                {
                                    Log($"Не найдено соотвествие терминалу '{terminal}'");
                                    f_lst_noterminals.Add(terminal);                                    
                                }
                                continue;
                            }
                            else
                            {
                                // The terminal name is replaced by its mapped number, which
                                // becomes the packet's source id.
                                f_fields_dic["terminal"] = f_dic_terminals[terminal];
                            }
                            // If CreateNewParameters fails it only logs, and the packet is still
                            // built from the fields added so far.
                            CreateNewParameters(e.type);

                            PSPacket p = new PSPacket();
                            PSSourceIDIdent ident = null;
                            foreach (var v in f_fields_dic)
                            {
                                // Each field gets a type by its key: event marks the packet event,
                                // terminal the source id and builds the ident passed with the
                                // data, and date a DateTime; all other fields are normal.
                                PSFieldType ftype = PSFieldType.Normal;
                                if (v.Key == "event")
                                    ftype = PSFieldType.Event;
                                if (v.Key == "terminal")
                                {
                                    ftype = PSFieldType.SourceID;
                                    ident = new PSSourceIDIdent(Convert.ToInt32(v.Value), this);
                                }
                                else
                                    if (v.Key == "date")
                                    ftype = PSFieldType.DateTime;
                                p.Add(v.Key, v.Value, ftype);
                            }
                            if (LogData)
                                Log("{1}Пакет:{1} {0}{1}{1}", p, Environment.NewLine);

                            // An event numbered 13 is not sent as it is. One copy is sent for each
                            // non-zero amount among sumCash, sumCard and sumCredit, with event
                            // 131, 132 or 133 and payment set to that amount.
                            if (f_function_number == 13)
                            {
                                // The same copy is reused for all three sends, and only Event and
                                // payment change between them.
                                PSPacket p2 = p.MakeCopy();
                                if (Convert.ToDecimal(f_fields_dic["sumCash"]) != 0)
                                {
                                    p2.Event = 131;
                                    p2["payment"].Value = f_fields_dic["sumCash"];
                                    SendData(new PSData(p2, ident));
                                }
                                if (Convert.ToDecimal(f_fields_dic["sumCard"]) != 0)
                                {
                                    p2.Event = 132;
                                    p2["payment"].Value = f_fields_dic["sumCard"];
                                    SendData(new PSData(p2, ident));
                                }
                                // sumCredit is not in dec_num, so it keeps the raw attribute
                                // string and Convert.ToDecimal parses it in the current culture;
                                // if any of the three keys is missing the lookup throws and the
                                // catch below ends this event, keeping sends already made.
                                if (Convert.ToDecimal(f_fields_dic["sumCredit"]) != 0)
                                {
                                    p2.Event = 133;
                                    p2["payment"].Value = f_fields_dic["sumCredit"];
                                    SendData(new PSData(p2, ident));
                                }
                            }
                            else
                            {
                                SendData(new PSData(p, ident));
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            // A failure in one event is logged and the loop moves on to the next
                            // event.
                            Log($"Ошибка EventReceived: {ex.Message}{ex.StackTrace}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the per-event handling are logged and polling continues.
                    Log($"Ошибка EventReceived: {ex.Message}{ex.StackTrace}");
                }                
            }
        }

        /// <summary>
        /// Adds fields derived from the event type to f_fields_dic; Add throws if the key already
        /// came from the server's attributes, and that failure is caught and logged at the end.
        /// </summary>
        private void CreateNewParameters(string type_ev)
        {
            try
            {
                switch (type_ev)
                {
                    // Session and login events only get a fixed text in parameter that names the
                    // kind of session or login.
                    case "sessionOpened":
                        // Открытие смены (при открытии основной смены)
                        f_fields_dic.Add("parameter", "Общая");
                        break;
                    case "persSessionOpened":
                        // Открытие смены (при открытии кассовой секции)
                        f_fields_dic.Add("parameter", "Персональная");
                        break;
                    case "sessionClosed":
                        f_fields_dic.Add("parameter", "Общая");
                        break;
                    case "cashierSessionClosed":
                        // Закрытие смены
                        f_fields_dic.Add("parameter", "Кассовая");
                        break;
                    case "persSessionClosed":
                        // Закрытие смены
                        f_fields_dic.Add("parameter", "Персональная");
                        break;
                        
                    case "pinAuthorization":
                        // Вход по PIN-коду
                        f_fields_dic.Add("parameter", "PIN-код");
                        break;
                    case "cardAuthorization":
                        // Вход по магнитной карте
                        f_fields_dic.Add("parameter", "Карта");
                        break;
                    case "addItemToOrder":
                        // Добавление позиции в заказ
                    case "deletedNewItems":
                        // Удаление позиции из заказа
                        
                        string str_dishes = f_fields_dic["dishes"].ToString();
                        string str_num = "";
                        if (str_dishes.IndexOf(' ')>0)
                            str_num = str_dishes.Substring(0, str_dishes.IndexOf(' ')).Replace(".", decimalSeparator).Replace(",", decimalSeparator);
                        decimal amount;
                        if (!decimal.TryParse(str_num, out amount))
                        {
                            amount = 1.0M;
                        }
                        else
                        {
                            f_fields_dic["dishes"] = str_dishes.Substring(str_dishes.IndexOf("x ")+2);
                        }
                        f_fields_dic.Add("amount", amount);
                        if (amount == 1.0M)
                        {
                            // sum was stored formatted in the current culture, so the separators
                            // are normalized again before decimal.Parse.
                            f_fields_dic.Add("price", decimal.Parse(f_fields_dic["sum"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)));
                        }
                        else
                        {
                            f_fields_dic.Add("price", decimal.Parse(f_fields_dic["sum"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)) / amount);
                        }
                        break;
                    case "orderDiscounted":
                        // Применение скидки
                        f_fields_dic.Add("discount", decimal.Parse(f_fields_dic["sum"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)) - decimal.Parse(f_fields_dic["orderSumAfterDiscount"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)));
                        break;
                    case "orderPrechequed":
                        // Печать предварительного счета
                        f_fields_dic.Add("discount", decimal.Parse(f_fields_dic["sum"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)) - decimal.Parse(f_fields_dic["orderSumAfterDiscount"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)));
                        break;
                    case "orderCancelPrecheque":
                        // Отмена предварительного счета
                        f_fields_dic.Add("discount", decimal.Parse(f_fields_dic["sum"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)) - decimal.Parse(f_fields_dic["orderSumAfterDiscount"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)));
                        break;
                    case "orderPaid":
                        // Закрытие заказа
                        f_fields_dic.Add("payment", decimal.Parse(f_fields_dic["sumCash"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)) + decimal.Parse(f_fields_dic["changeSum"].ToString().Replace(".", decimalSeparator).Replace(",", decimalSeparator)));
                        break;
                }
                // For every event that has dishes, dishesid gets the same text after any amount
                // prefix was removed.
                if (f_fields_dic.ContainsKey("dishes"))
                {
                    f_fields_dic.Add("dishesid", f_fields_dic["dishes"]);
                }
                 // Events without a user name get a fixed default name.
                 if (!f_fields_dic.ContainsKey("userName"))
                {
                    f_fields_dic.Add("userName", "Система");
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                Log($"!!!!!!Ошибка пакет не обработан  Пакет: type-{type_ev} {string.Join(";" + Environment.NewLine, f_fields_dic.Select(x => $"{x.Key}={x.Value}").ToArray())}");
            }
            
        }

        private int GetEventNum(string event_type)
        {
            // Throws for names not in TypesEvent; EventReceived checks with Enum.IsDefined first.
            return (int)Enum.Parse(typeof(TypesEvent), event_type);
        }

        private eventsList GetEventList(string path, string token)
        {
            try
            {
                // The revision is incremented before the request; the first request uses a
                // from_time query and later ones use from_rev.
                f_revision++;
                string address;
                if (f_revision == 1)
                {
                    address = path + "/resto/api/events/?key=" + token + "&from_time=" + DateTime.Now.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss.FFF");
                }
                else
                {
                    address = path + "/resto/api/events/?key=" + token + "&from_rev=" + f_revision;
                }
                WebRequest request = WebRequest.Create(address);
                request.Timeout = 5000;
                // The response is decoded with the configured code page and read whole before
                // deserializing.
                var response = new StreamReader(request.GetResponse().GetResponseStream(), System.Text.Encoding.GetEncoding(Encoding)).ReadToEnd();

                XmlSerializer serializer = new XmlSerializer(typeof(eventsList));
                TextReader reader = new StringReader(response);
                eventsList el = (eventsList)serializer.Deserialize(reader);
                // On success the counter takes the revision the server reports, so the next call
                // asks from that revision plus one.
                f_revision = el.revision;
                return el;
            }
            catch (Exception ex)
            {
                // On failure the increment is undone, so the next poll asks for the same revision
                // again. A message containing 401 or 403 marks the session as lost, so
                // EventReceived reconnects.
                f_revision--;
                Log($"Ошибка: {ex.Message}{ex.StackTrace}");
                if (ex.Message.Contains("401") || ex.Message.Contains("403"))
                {
                    f_connected = false;
                }
                return null;
            }

        }

        protected override void FilterStop()
        {
            // The flag is read by the polling thread and by SrvConnect, and each stops at its next
            // check.
            f_stopping = true;
            Log("Start logout ...");
            if (f_token != null)
            {
                Log("Logout");
                WebRequests.LogOut(Host, f_token);
                f_token = null;
                Log("Logout success");
                // Only the thread reference is cleared; the thread itself ends when it next checks
                // f_stopping.
                f_thread = null;
            }
        }

        protected override bool ProcessData(PSData input)
        {
            // Incoming data is ignored; this filter only produces packets from its own thread.
            return true;
        }
    }
}
