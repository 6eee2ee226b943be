/*
 * Polls an FTP directory on a worker thread, reads every .xml file found there, and turns each
 * event element of each Point into a packet passed on through SendData. FilterStart checks the
 * server time mode, builds the FTPWrapper and tests the connection before it starts the thread.
 * StartMonitoring then lists, downloads and parses the files, and renames or deletes each one,
 * waiting Delay minutes between passes. For each event the attributes are copied into
 * f_fields_dic, UpdateFields picks the ActionID from the point type and action, and the dictionary
 * becomes the packet. f_current_cell and f_pos_count carry state from one event to the next,
 * across files and passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PSBase;
using PSSDB;
using PS3Intrf;
using System.Xml.Linq;
using PSServerIntrf;
using System.IO;
using PSServerBase;
using System.Net;
using System.Xml;

namespace FTPScanner
{
    public sealed class FTPSource : PSTransformFilter
    {
        /// <summary>
        /// Expected name of the document root; a file with any other root is skipped.
        /// </summary>
        private string f_xml_root = "PointsScanLog";
        private Thread f_thread;
        /// <summary>
        /// Set by FilterStop and checked by the loop and before each event; once it is true the
        /// thread leaves, even in the middle of a file.
        /// </summary>
        private bool f_stopped;
        /// <summary>
        /// Created signaled, so the first WaitOne after the first pass returns at once and a second
        /// pass follows straight away; FilterStop signals it to cut a wait short.
        /// </summary>
        private AutoResetEvent f_event = new AutoResetEvent(true);
        private FTPWrapper f_ftp;
        /// <summary>
        /// Fields of the event being processed, cleared before each event and reused, so its
        /// contents are only meaningful between the attribute loop and SendData.
        /// </summary>
        private Dictionary<string, object> f_fields_dic = new Dictionary<string, object>();
        /// <summary>
        /// Bin of the box that is open at a point of default type; empty when no box is open. It
        /// persists across events, files and passes.
        /// </summary>
        private string f_current_cell = "";
        /// <summary>
        /// Number of scans that carried an EAN attribute since the current box opened; sent as
        /// PositionCount at the next shift key.
        /// </summary>
        private int f_pos_count = 0;
        /// <summary>
        /// Event attributes copied into the packet, in this order; attributes not listed are
        /// ignored. The names double as packet field names, which FTPTransformer maps to
        /// transaction fields.
        /// </summary>
        private readonly string[] xml_event_attr_array = new string[]
           { "ID","EmpID", "DTime", "Action", "Input", "Descr", "Bin", "Box", "EAN", "Item", "Size", "OrderNo", "PackNo", "Remark",
             "DW_No", "BoxType", "Severity", "EPCcnt"
            };
        List<string> lst_unknown_actions = new List<string>();
        /// <summary>
        /// Names from the latest listing, replaced on every pass.
        /// </summary>
        List<string> f_lst_files = new List<string>();


        public FTPSource()
            : base("FTPSource")
        {
        }

        /// <summary>
        /// Кодировка файла
        /// </summary>
        [PSObjectConfigField(false)]
        public int Encoding { get; set; }

        /// <summary>
        /// Сохранять данные в лог-файл
        /// </summary>
        [PSObjectConfigField(false)]
        public bool LogData { get; set; }

        /// <summary>
        /// FTP-сервер
        /// </summary>
        [PSObjectConfigField(true)]
        public string Host { get; set; }

        /// <summary>
        /// Имя пользователя
        /// </summary>
        [PSObjectConfigField(true)]
        public string Login { get; set; }

        [PSObjectConfigField(true)]
        public string Password { get; set; }

        /// <summary>
        /// Интервал выполнения сканирования, мин 
        /// </summary>
        [PSObjectConfigField(true)]
        public int Delay { get; set; }

        /// <summary>
        /// Переименовывать файл после обработки
        /// </summary>
        [PSObjectConfigField(false)]
        public bool SaveTmpFile { get; set; }

        /// <summary>
        /// Использовать SSL
        /// </summary>
        [PSObjectConfigField(false)]
        public bool EnableSSL { get; set; }

        protected override void FilterAskStop()
        {
        }

        /// <summary>
        /// Any exception here, from a wrong time mode or a failed connection test, propagates
        /// before the thread is created, so nothing is polled.
        /// </summary>
        protected override void FilterStart()
        {
            if (PSServerConfig.Current.TimeCorrectionMode != PSTimeCorrectionMode.MachineFully)
            {
                throw new Exception("Необходимо установить параметр сервера TimeCorrectionMode = Cash");
            }
            // Zero or negative means unset and falls back to the UTF-8 code page, 65001.
            if (this.Encoding <= 0)
                this.Encoding = System.Text.Encoding.UTF8.CodePage;
            // Only a host is configured, so files are listed and fetched from the login's default
            // directory.
            string uri = string.Format("ftp://{0}", this.Host);
            f_ftp = new FTPWrapper(uri, new NetworkCredential(this.Login, this.Password), this.EnableSSL);
            f_ftp.TestConnect();
            this.Log(string.Format("FTPScanner активирован {0} Период сканирования {1} мин.", uri, this.Delay));
            f_thread = new Thread(new ThreadStart(StartMonitoring));
            f_thread.Start();
        }

        /// <summary>
        /// Each loop is one pass: list the .xml files, process each inside its own try so that a
        /// bad file does not stop the others, then wait. A failed listing is logged by the outer
        /// catch and retried after the delay.
        /// </summary>
        private void StartMonitoring()
        {
            while (!f_stopped)
            {
                try
                {
                    f_lst_files.Clear();
                    f_lst_files = f_ftp.GetFilesList(".xml");
                    foreach (string file in f_lst_files)
                    {
                        this.Log(string.Format("Обработка файла '{0}'", file));
                        try
                        {
                            XDocument xDoc;
                            // The whole file is downloaded into memory before parsing starts.
                            using (MemoryStream stream = new MemoryStream(f_ftp.GetFileData(file)))
                            using (XmlTextReader reader = new XmlTextReader(stream))
                            {
                                // A null resolver keeps the reader from fetching external DTDs or
                                // entities.
                                reader.XmlResolver = null;
                                xDoc = XDocument.Load(reader);
                                if (xDoc.Root.Name != f_xml_root || !xDoc.Root.HasElements)
                                {
                                    // This continue moves to the next file from inside the using,
                                    // so the rename or delete below is skipped and the file stays
                                    // on the server.
                                    continue;
                                }
                                XElement opList = null;
                                opList = xDoc.Root.Element("EntryPoints");
                                if (opList == null) continue;
                                foreach (XElement el in opList.Elements())
                                {
                                    if (el.Name != "Point")
                                        continue;
                                    XElement entryEvents = el.Element("Events");
                                    if (entryEvents == null)
                                        continue;
                                    XAttribute attr = null;
                                    int num;
                                    attr = el.Attribute("PointNo");
                                    // A missing or non-numeric PointNo drops only this Point; the
                                    // other Points in the file are still processed.
                                    if (attr == null || !int.TryParse(attr.Value, out num))
                                    {
                                        this.LogError(string.Format("Не определен номер поста в файле {0}", file));
                                        continue;
                                    }
                                    attr = el.Attribute("PointType");
                                    int type = 0;
                                    // int.Parse throws on a non-numeric PointType, which the
                                    // per-file catch logs, abandoning the rest of the file and
                                    // leaving it in place. A missing attribute or a number not
                                    // defined in PSDBPointType gives 0.
                                    int type_this = attr != null ? int.Parse(attr.Value) : 0;
                                    if (attr != null && Enum.IsDefined(typeof(PSDBPointType), type_this))
                                    {
                                        type = type_this;
                                    }
                                    foreach (XElement _event in entryEvents.Elements())
                                    {
                                        // The return ends StartMonitoring, and with it the thread,
                                        // without renaming or deleting the current file.
                                        if (f_stopped)
                                            return;
                                        f_fields_dic.Clear();
                                        Object value = "";
                                        try
                                        {
                                            foreach (string attrName in xml_event_attr_array)
                                            {
                                                attr = _event.Attribute(attrName);
                                                if (attr != null)
                                                {
                                                    value = attr.Value;
                                                    // DTime is stored as a DateTime; DateTime.Parse uses
                                                    // the current culture and throws on bad text, which
                                                    // drops only this event.
                                                    if (attr.Name == "DTime")
                                                    {
                                                        value = DateTime.Parse(attr.Value);
                                                    }
                                                    if (attr.Name == "EmpID")
                                                    {
                                                        // EmpName receives the raw EmpID text as well.
                                                        f_fields_dic.Add("EmpName", attr.Value);
                                                    }
                                                    if (attr.Name == "BoxType")
                                                    {
                                                        // The text becomes a number: "пакет" 1, "бол" 2,
                                                        // "сред" 3, "мал" 4, anything else 0; for example "
                                                        // Бол " is trimmed and lowered to "бол" and gives 2.
                                                        switch (attr.Value.Trim().ToLower())
                                                        {
                                                            case "пакет":
                                                                value = 1;
                                                                break;
                                                            case "бол":
                                                                value = 2;
                                                                break;
                                                            case "сред":
                                                                value = 3;
                                                                break;
                                                            case "мал":
                                                                value = 4;
                                                                break;
                                                            default:
                                                                value = 0;
                                                                break;
                                                        }
                                                    }
                                                    if (attr.Name == "EPCcnt")
                                                    {
                                                        // Only when an EPCcnt attribute is present, the
                                                        // values of the EPC children under RFIDtags are
                                                        // joined with line breaks and trimmed at the ends
                                                        // into RFID; other child names are ignored.
                                                        XElement rfidtags = _event.Element("RFIDtags");
                                                        if (rfidtags != null && rfidtags.HasElements)
                                                        {
                                                            StringBuilder sb = new StringBuilder();
                                                            foreach (XElement _epcEl in rfidtags.Elements())
                                                            {
                                                                if (_epcEl.Name == "EPC")
                                                                {
                                                                    sb.AppendLine(_epcEl.Value);
                                                                }
                                                            }
                                                            f_fields_dic.Add("RFID", sb.ToString().Trim());
                                                        }
                                                    }
                                                    // Each listed attribute is stored under its own name
                                                    // after any special handling above, so DTime and
                                                    // BoxType hold converted values.
                                                    f_fields_dic.Add(attrName, value);
                                                }
                                            }
                                            // PointNo and PointType are added last because
                                            // UpdateFields reads PointType.
                                            f_fields_dic.Add("PointNo", num);
                                            f_fields_dic.Add("PointType", type);
                                            UpdateFields();
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure while reading or classifying the event
                                            // logs its stack trace and skips only this event.
                                            this.LogError(string.Format("Операция не обработана: {0}", ex.StackTrace));
                                            continue;
                                        }
                                        // UpdateFields empties the dictionary to drop an event,
                                        // for example an Inspection scan without Input.
                                        if (f_fields_dic.Count == 0)
                                            continue;
                                        // An ActionID still at 0 means no rule matched, for
                                        // example an action at a default-type point that no case
                                        // names; such events are logged and not sent.
                                        if ((int)f_fields_dic["ActionID"] == 0)
                                        {
                                            this.Log(string.Format("Не найдено определение для операции '{0}'", f_fields_dic["Action"]));
                                            continue;
                                        }
                                        // Each dictionary entry becomes a packet field, and the
                                        // entry name decides the field type.
                                        PSPacket packet = new PSPacket();
                                        PSSourceIDIdent ident = null;
                                        foreach (KeyValuePair<string, object> kvp in f_fields_dic)
                                        {
                                            PS3Intrf.PSFieldType fieldType = PS3Intrf.PSFieldType.Normal;
                                            if (kvp.Key == "ActionID")
                                            {
                                                fieldType = PS3Intrf.PSFieldType.Event;
                                            }
                                            else if (kvp.Key == "PointNo")
                                            {
                                                fieldType = PS3Intrf.PSFieldType.SourceID;
                                                // PointNo also identifies the source of the packet;
                                                // it is added for every event that reaches here, so
                                                // ident is set for each sent packet.
                                                ident = new PSSourceIDIdent(Convert.ToInt32(kvp.Value), this, null);
                                            }
                                            else if (kvp.Key == "DTime")
                                            {
                                                fieldType = PS3Intrf.PSFieldType.DateTime;
                                            }
                                            packet.Add(kvp.Key, kvp.Value, fieldType);
                                        }
                                        if (this.LogData)
                                        {
                                            Log("{1}Пакет:{1} {0}{1}{1}", new object[] { packet, Environment.NewLine });
                                        }
                                        SendData(new PSData(packet, ident));
                                    }
                                }
                            }
                            this.Log(string.Format("Обработка файла '{0}' завершена", file));
                            // The file is renamed or deleted only after all its events are sent,
                            // so the next pass does not read it again; for example "a.xml" becomes
                            // "a.xmltmp", which the ".xml" filter then excludes.
                            if (SaveTmpFile)
                            {
                                f_ftp.RenameFile(file, file + "tmp");
                            }
                            else
                            {
                                f_ftp.DeleteFile(file);
                            }
                        }
                        catch (Exception ex_)
                        {
                            this.LogError(file + Environment.NewLine + ex_.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.LogError(ex.Message);
                }
                // Delay is in minutes; for example 5 waits 300000 ms unless FilterStop signals
                // first.
                f_event.WaitOne(Delay * 60 * 1000);
            }
        }

        /// <summary>
        /// Sets ActionID from the point type and action, and may add PositionCount, change the
        /// open-box state or clear the dictionary to drop the event. ActionID starts at 0, and a 0
        /// left at the end means the caller logs the event and does not send it. A branch that
        /// reads Descr throws KeyNotFoundException when the event has none; the caller logs and
        /// skips that event.
        /// </summary>
        private void UpdateFields()
        {
            f_fields_dic.Add("ActionID", 0);
            // An event with a Severity attribute is sent as an error whatever its point type or
            // action.
            if (f_fields_dic.ContainsKey("Severity"))
            {
                f_fields_dic["ActionID"] = FTPEventCodes.DNFError;
                return;
            }
            // An event without Action is treated as a Scan with the Input code; the point-type
            // switch below can still change it.
            if (!f_fields_dic.ContainsKey("Action"))
            {
                f_fields_dic.Add("Action", "Scan");
                f_fields_dic["ActionID"] = FTPEventCodes.Input;
            }
            switch ((PSDBPointType)f_fields_dic["PointType"])
            {
                case PSDBPointType.Inspection:
                    if (f_fields_dic["Action"].ToString() != "Scan")
                    {
                        f_fields_dic["ActionID"] = FTPEventCodes.UnknownAction;
                    }
                    else
                    {
                        // An Inspection scan with no Input is dropped entirely by clearing the
                        // dictionary.
                        if (!f_fields_dic.ContainsKey("Input"))
                        {
                            f_fields_dic.Clear();
                        }
                        else
                        {
                            f_fields_dic["ActionID"] = FTPEventCodes.Input;
                        }
                    }
                    break;
                case PSDBPointType.Shipment:
                    switch (f_fields_dic["Action"].ToString())
                    {
                        case "Ctrl+9":
                            f_fields_dic["ActionID"] = FTPEventCodes.StartShift;
                            break;
                        case "Scan":
                            // A Shipment scan is a TransError when its Descr starts with "EAN",
                            // otherwise Input.
                            if (f_fields_dic["Descr"].ToString().StartsWith("EAN"))
                            {
                                f_fields_dic["ActionID"] = FTPEventCodes.TransError;
                            }
                            else
                            {
                                f_fields_dic["ActionID"] = FTPEventCodes.Input;
                            }
                            break;
                        default:
                            f_fields_dic["ActionID"] = FTPEventCodes.UnknownAction;
                            break;
                    }
                    break;
                case PSDBPointType.AuditInspection:
                    switch (f_fields_dic["Action"].ToString())
                    {
                        case "Scan":
                            if (f_fields_dic.ContainsKey("Input"))
                            {
                                f_fields_dic["ActionID"] = FTPEventCodes.Input;
                            }
                            else
                                f_fields_dic["ActionID"] = FTPEventCodes.UnknownAction;
                            break;
                        case "Ctrl+1":
                            f_fields_dic["ActionID"] = FTPEventCodes.StartShift;
                            break;
                        default:
                            f_fields_dic["ActionID"] = FTPEventCodes.UnknownAction;
                            break;
                    }
                    break;
                case PSDBPointType.AuditShipment:
                    // Every AuditShipment event gets UnknownAction.
                    f_fields_dic["ActionID"] = FTPEventCodes.UnknownAction;
                    break;
                default:
                    // Covers every other point type, including 0. Ctrl+1 and Ctrl+6 to Ctrl+9
                    // close an open box; scans with an EAN attribute count toward it; a scan
                    // without EAN that has OrderNo and "Box No" in Descr opens a box at its Bin.
                    // Example: a box scan with Bin "A1", three EAN scans, then Ctrl+7 sends
                    // PositionCount 3 and leaves no box open. Actions named in no case keep
                    // ActionID 0.
                    switch (f_fields_dic["Action"].ToString())
                    {
                        case "Ctrl+Q":
                        case "Ctrl+*":
                        case "Ctrl+2":
                        case "Ctrl+3":
                        case "Ctrl+4":
                        case "Ctrl+5":
                            f_fields_dic["ActionID"] = FTPEventCodes.UnknownAction;
                            break;
                        case "Ctrl+1":
                        case "Ctrl+6":
                        case "Ctrl+7":
                        case "Ctrl+8":
                        case "Ctrl+9":
                            f_fields_dic["ActionID"] = FTPEventCodes.StartShift;
                            // PositionCount is added only while a box is open; a shift key with no
                            // open box sends none.
                            if (!string.IsNullOrEmpty(f_current_cell))
                            {
                                f_fields_dic.Add("PositionCount", f_pos_count);
                                f_pos_count = 0;
                                f_current_cell = "";
                            }
                            break;
                        case "Scan":
                            f_fields_dic["ActionID"] = FTPEventCodes.Input;
                            if (!string.IsNullOrEmpty(f_current_cell) && f_fields_dic.ContainsKey("EAN"))
                            {
                                f_pos_count++;
                            }
                            break;
                    }
                    // This second check runs after the switch, so a box scan first gets the Input
                    // code and is then changed to TransError.
                    if (f_fields_dic["Action"].ToString() == "Scan")
                    {
                        if (!f_fields_dic.ContainsKey("EAN") || f_fields_dic["EAN"].ToString() == "")
                        {
                            // Descr is read only when OrderNo exists, so a scan without OrderNo
                            // and without Descr does not throw here.
                            if (f_fields_dic.ContainsKey("OrderNo") && f_fields_dic["Descr"].ToString().Contains("Box No"))
                            {
                                f_fields_dic["ActionID"] = FTPEventCodes.TransError;
                                // Without Bin the scan is still a TransError, but the open box and
                                // its count stay as they were.
                                if (f_fields_dic.ContainsKey("Bin"))
                                {
                                    f_pos_count = 0;
                                    f_current_cell = f_fields_dic["Bin"].ToString();
                                }
                            }
                            else
                            {
                                // A scan with no EAN, no box header and no Box is UnknownAction;
                                // with Box it keeps the Input code.
                                if (!f_fields_dic.ContainsKey("Box"))
                                {
                                    f_fields_dic["ActionID"] = FTPEventCodes.UnknownAction;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        protected override void FilterStop()
        {
            // The flag is set before the event is signaled so that the woken loop sees it and
            // exits.
            f_stopped = true;
            f_event.Set();
        }

        /// <summary>
        /// Packets come only from this filter's own thread; any input handed to it throws.
        /// </summary>
        protected override bool ProcessData(PSData input)
        {
            throw new NotSupportedException();
        }
    }
}
