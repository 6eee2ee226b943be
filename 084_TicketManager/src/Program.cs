/*
 * Turns each status report that a monitored server sends as UTF-8 XML into ticket records in the
 * database, then mails the tickets that changed. ProcessData parses the report and loads two sets
 * of that server's tickets: its open ones, and its closed ones still awaiting follow-up. It hands
 * the automatic tickets, with the CrashElements list, to UpdateAutoTickets, and the rest, with the
 * ManualTickets list, to UpdateManualTickets. Both methods create, reopen, refresh or close
 * records and queue the touched ones in f_send_tickets. ProcessData then mails that queue through
 * SendFormatTicket. The server id, name and sender IP are kept in fields per call and read by the
 * helpers, so the whole call runs under one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using PSBase;
using PSDiagnostic;
using PSNetFilters;
using PSServerBase;
using PSServerIntrf;
using PS3Intrf;
using TORDENO.DataModel;
using PSSDB;
using MailUtils;
using System.Xml.Linq;
using System.Net.NetworkInformation;
using System.Text;
using APIResponseParser;
using BolidLib;
using System.IO;
using System.Web;

namespace TicketManager
{
	/// <summary>
	/// A transform filter whose work happens in ProcessData. The crash counter and the database
	/// handle last for the filter's lifetime, while the send queue and the server fields are
	/// rewritten on every call.
	/// </summary>
	public class TicketWrapper : PSTransformFilter
	{
        /// <summary>
        /// Opened in FilterStart and used for every ticket, element-type and service-organization
        /// query; ProcessData relies on it being set.
        /// </summary>
        private SELRABEXDatabase f_db;
        /// <summary>
        /// Created anew at each ProcessData call, so the sending and closing switches the helpers
        /// read belong to the current call.
        /// </summary>
        private PSDBParamManager f_par_manager;
        /// <summary>
        /// Serializes ProcessData, because the per-call fields below and the send queue are shared
        /// by all the helpers.
        /// </summary>
        private object lock_obj = new object();

		/// <summary>
		/// Tickets touched during the current call that should be mailed. It is cleared at the
		/// start of ProcessData, filled by both update methods and walked by the mail loop.
		/// </summary>
		private List<PSDBTicket> f_send_tickets;
        /// <summary>
        /// Kept across calls. UpdateAutoTickets feeds it the latest crash list and then asks it,
        /// per new ticket, whether a ticket may be created.
        /// </summary>
        private CrashConfirmCounter f_crash_counter;

        /// <summary>
        /// Server id, name and IPv4 text of the current report, set in ProcessData before either
        /// update method runs.
        /// </summary>
        private string f_srv_id;
        private string f_srv_name;
        private string f_ip;
        private ResponseParser f_parser = new ResponseParser();

        /// <summary>
        /// Configurable value handed to the crash counter with each report; it defaults to 1.
        /// </summary>
        [PSObjectConfigFieldAttribute(true)]
        public int ConfirmCount { get; set; } = 1;
         
        public TicketWrapper() :base("TicketWrapper")
		{
            f_send_tickets = new List<PSDBTicket>();
            f_crash_counter = new CrashConfirmCounter();
        }

        /// <summary>
        /// A value type, so FirstOrDefault over a list of these returns a copy with a null ID when
        /// nothing matches, which UpdateManualTickets tests for.
        /// </summary>
        private struct Ticket
        {
            public string ID;
            public string Name;
            public TicketType Type;
            public string Comment;
        }

        /// <summary>
        /// Reconciles non-automatic tickets with the server's ManualTickets list. It finishes
        /// closed tickets, asks the sender to close them remotely, creates records for new incoming
        /// tickets and closes open ones the server no longer lists. check_manual_tickets holds
        /// closed tickets with Interval 0 or a pending remote close.
        /// </summary>
        private void UpdateManualTickets(XElement x_tickets, IEnumerable<PSDBTicket> open_manual_tickets, IEnumerable<PSDBTicket> check_manual_tickets)
        {
            List<Ticket> extern_manual_tickets = new List<Ticket>();
            // x_tickets must not be null. Each child needs id, name, t_type and comment
            // attributes; a missing one or a non-numeric t_type throws, and that element is logged
            // and dropped so the rest still load.
            foreach (XElement x_ticket in x_tickets.Elements())
            {
                try
                {
                    Ticket t = new Ticket()
                    {
                        ID = x_ticket.Attribute("id").Value,
                        Name = x_ticket.Attribute("name").Value,
                        Type = (TicketType)Int32.Parse(x_ticket.Attribute("t_type").Value),
                        Comment = x_ticket.Attribute("comment").Value
                    };
                    extern_manual_tickets.Add(t);
                }
                catch (Exception e)
                {
                    LogError(string.Format("Ошибка обработки данных по заявкам {0}{1}", Environment.NewLine, e.Message + e.StackTrace));
                    continue;
                }
            }

            foreach (PSDBTicket check_ticket in check_manual_tickets)
            {
                // A ticket closed elsewhere may lack a close time, so it gets one now. Interval is
                // whole minutes since Date: opened 10:00 and closed 11:30 gives 90.
                if (!check_ticket.DateClosed.HasValue)
                {
                    check_ticket.DateClosed = DateTime.Now;
                    check_ticket.Interval = (int)(check_ticket.DateClosed.Value - check_ticket.Date).TotalMinutes;
                    check_ticket.Update();
                    check_ticket.SaveTicketChange();

                    // Closings are mailed only when TicketClosedSend is on; new tickets below are
                    // queued regardless.
                    if (f_par_manager.TicketClosedSend)
                    {
                        f_send_tickets.Add(check_ticket);
                    }
                }

                // The remote close is skipped only when the ticket's own ID text equals its
                // ElementCode and no earlier attempt failed. Removing the incoming entry with the
                // same code first keeps the creation loop below from recreating a ticket the
                // server still lists.
                if (check_ticket.ID.ToString() != check_ticket.ElementCode || check_ticket.NeedSendClose)
                {
                    extern_manual_tickets.RemoveAll(x => x.ID == check_ticket.ElementCode);                   
                    bool res = SendCloseManualTicket(f_ip, check_ticket.ElementCode);
                    // A failed request leaves NeedSendClose set, so the next report's query picks
                    // the ticket up again and the request is repeated.
                    check_ticket.NeedSendClose = !res;
                    check_ticket.Update();
                    Log(String.Format("Закрытие заявки '{0}' на сервере {1} = {2}", check_ticket.ElementCode, f_ip, res));
                }
            }

            foreach (Ticket ticket in extern_manual_tickets)
            {
                // Incoming tickets are matched to open records by ElementCode alone; a match means
                // the record already exists and nothing about it changes.
                PSDBTicket ptc = open_manual_tickets.FirstOrDefault(x => x.ElementCode == ticket.ID);
                if (ptc == null)
                {
                    ptc = f_db.Tickets.CreateEntityRecord();
                    ptc.Date = DateTime.Now;
                    ptc.ServerID = f_srv_id;
                    ptc.ServerName = f_srv_name;
                    ptc.ElementCode = ticket.ID;
                    ptc.Name = ticket.Name;
                    ptc.TicketTypeNum = (int)ticket.Type;
                    ptc.StateNum = (int)TicketState.Created;
                    ptc.Comment = ticket.Comment;
                    ptc.SetExternalID();

                    // GetServiceOrg gives null when no organization lists this server or the
                    // lookup fails, and ServiceOrg is then left unset.
                    var os = this.GetServiceOrg(f_srv_id);
                    if (os != null)
                    {
                        ptc.ServiceOrg.TypedKey = os.Code;
                    }

                    // The new record is inserted, its change saved, and it is queued for mailing.
                    ptc.InsertOrUpdate();
                    ptc.SaveTicketChange();
                    f_send_tickets.Add(ptc);
                }
            }

            foreach (PSDBTicket db_ticket in open_manual_tickets)
            {
                try
                {
                    // When no incoming entry has this ElementCode, FirstOrDefault yields the
                    // default struct with a null ID, and the open ticket is closed as gone from
                    // the server. Entries removed in the remote-close loop count as gone too.
                    if (String.IsNullOrEmpty(extern_manual_tickets.FirstOrDefault(x => x.ID == db_ticket.ElementCode).ID))
                    {
                        db_ticket.DateClosed = DateTime.Now;
                        db_ticket.Interval = (int)(DateTime.Now - db_ticket.Date).TotalMinutes;
                        db_ticket.StateNum = (int)TicketState.Closed;
                        db_ticket.Update();
                        db_ticket.SaveTicketChange();

                        if (f_par_manager.TicketClosedSend)
                        {
                            f_send_tickets.Add(db_ticket);
                        }
                        continue;
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged per ticket so the remaining open tickets are still
                    // checked.
                    LogError(string.Format("Ошибка проверки обновления заявки: {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Reconciles automatic tickets with the CrashElements list. An element and a ticket match
        /// only when type, element id, name and extra info are all equal. check_auto_tickets are
        /// closed tickets awaiting follow-up: each is reopened if its element is still reported and
        /// otherwise gets a close time.
        /// </summary>
        private void UpdateAutoTickets(XElement x_crash_elements, IEnumerable<PSDBTicket> open_auto_tickets, IEnumerable<PSDBTicket> check_auto_tickets )
        {
            List<ElementStatus> crash_elements = new List<ElementStatus>();
            // Each child needs id, name, type, owner and status. extrainfo is optional and becomes
            // an empty string, so it can still equal a ticket's ExtraInfo. Entries that fail to
            // parse are logged and skipped.
            foreach (XElement x_crash_element in x_crash_elements.Elements())
            {
                try
                {
                    string extraInfo = "";
                    var xattr = x_crash_element.Attribute("extrainfo");
                    if (xattr != null)
                    {
                        extraInfo = xattr.Value;
                    }
                    ElementStatus es = new ElementStatus()
                    {
                        ElementID = x_crash_element.Attribute("id").Value,
                        ElementName = x_crash_element.Attribute("name").Value,
                        ElementType = (ElementType)Int32.Parse(x_crash_element.Attribute("type").Value),
                        OwnerID = x_crash_element.Attribute("owner").Value,
                        ExtraInfo = extraInfo,
                        Status = Int32.Parse(x_crash_element.Attribute("status").Value)
                    };
                    crash_elements.Add(es);
                }
                catch( Exception e )
                {
                    LogError(string.Format("Ошибка обработки статуса элемента {0}{1}", Environment.NewLine, e.Message + e.StackTrace));
                    continue;
                }
            }

            // Each reported video decoder adds a lazy filter that drops open tickets whose
            // ElementOwner equals the decoder's name. While the decoder itself is reported, those
            // tickets are neither matched nor closed in the loops below.
            foreach (ElementStatus decoder in crash_elements.Where(x => x.ElementType == ElementType.VideoDecoder))
            {
                open_auto_tickets = open_auto_tickets.Where(x => x.ElementOwner != decoder.ElementName);
            }

            // ToArray takes a snapshot before the loop changes ticket states.
            foreach (var check_ticket in check_auto_tickets.ToArray())
            {
                var res = crash_elements.FirstOrDefault(x => x.ElementType == check_ticket.ElementType && x.ElementID == check_ticket.ElementCode &&
                    x.ElementName == check_ticket.Name && x.ExtraInfo == check_ticket.ExtraInfo);
                // ElementStatus is tested by its ElementName: a null name means FirstOrDefault
                // found nothing and returned the default value.
                if (res.ElementName == null )
                {
                    // The close time is overwritten here even if one was already set.
                    check_ticket.DateClosed = DateTime.Now;
                    check_ticket.Interval = (int)(check_ticket.DateClosed.Value - check_ticket.Date).TotalMinutes;
                    var priority = check_ticket.Priority.TypedRecord;
                    if( priority != null )
                    {
                        // Late hours are the whole hours open minus the priority's Time. Interval
                        // 500 gives 500 / 60 = 8, and with Time 4 LateHours becomes 4; a result of
                        // zero or less leaves LateHours as it was.
                        int late_hours = check_ticket.Interval / 60 - priority.Time;
                        if( late_hours > 0 )
                        {
                            check_ticket.LateHours = late_hours;
                        }
                    }
                    check_ticket.Update();
                    check_ticket.SaveTicketChange();

                    if (this.f_par_manager.TicketClosedSend)
                    {
                        this.f_send_tickets.Add(check_ticket);
                    }
                }
                else
                {
                    // The element is still reported after its ticket closed, so the ticket is
                    // reopened and always queued.
                    check_ticket.StateNum = (int)TicketState.ReOpened;
                    check_ticket.Update();
                    check_ticket.SaveTicketChange();
                    this.f_send_tickets.Add(check_ticket);
                    // Single throws InvalidOperationException when the report holds more than one
                    // matching element, and that exception is not caught inside ProcessData.
                    crash_elements.Single(x => x.ElementType == check_ticket.ElementType && x.ElementID == check_ticket.ElementCode &&
                        x.ElementName == check_ticket.Name && x.ExtraInfo == check_ticket.ExtraInfo);
                }
            }
            
            // The counter receives the whole current list before any CheckCreateTicket call below,
            // together with the server id and ConfirmCount.
            this.f_crash_counter.Update(f_srv_id, ConfirmCount, crash_elements);

            foreach (ElementStatus crash_element in crash_elements)
            {
                // An existing open ticket for the element only has its numeric status refreshed;
                // it is neither saved as a change nor mailed.
                var res = open_auto_tickets.FirstOrDefault(x => x.ElementType == crash_element.ElementType && x.ElementCode == crash_element.ElementID &&
                    x.Name == crash_element.ElementName && x.ExtraInfo == crash_element.ExtraInfo);
                if ( res != null )
                {
                    /* Статусы не равны, нужно обновить */
                    if (res.ElementStatus != crash_element.Status)
                    {
                        res.ElementStatus = crash_element.Status;
                        res.Update();
                    }

                    continue;                   
                }

                /* Добавляем новую заявку. */
                PSDBTicket ticket = this.f_db.Tickets.CreateEntityRecord();
                ticket.Date = DateTime.Now;
                ticket.ServerID = f_srv_id;
                ticket.ServerName = f_srv_name;
                ticket.ElementCode = crash_element.ElementID;
                ticket.Name = crash_element.ElementName;
                ticket.ElementOwner = crash_element.OwnerID;
                ticket.ElementType = crash_element.ElementType;
                ticket.ElementStatus = crash_element.Status;
                ticket.StateNum = (int)TicketState.Created;
                ticket.Comment = crash_element.Comment;
                ticket.ExtraInfo = crash_element.ExtraInfo;
                // The record is filled in before the counter check because CheckCreateTicket
                // receives the ticket. When the check refuses, the record is never inserted.
                ticket.SetExternalID();

                /* Проверяем нужно ли создавать заявку. */
                if (!this.f_crash_counter.CheckCreateTicket(ticket))
                {
                    continue;
                }

                // Priority comes from the element-type row whose Code equals the numeric element
                // type. Without such a row the ticket has no priority, and no late hours are
                // computed when it closes.
                var element_types = this.f_db.ElementTypes.SelectWithAutoSort().ToArray();
                if (element_types.Count() > 0)
                {
                   var etype = element_types.FirstOrDefault(x => x.Code == (int)crash_element.ElementType);
                    if (etype != null)
                    {
                        ticket.Priority.TypedKey = etype.Priority.TypedKey;
                    }
                }

                /* Получаем организацию обслуживания. */
                var os = this.GetServiceOrg(f_srv_id);
                if (os != null)
                {
                    ticket.ServiceOrg.TypedKey = os.Code;
                }

                // New tickets are queued whatever TicketClosedSend says.
                ticket.InsertOrUpdate();
                ticket.SaveTicketChange();
                this.f_send_tickets.Add(ticket);
            }

            foreach (PSDBTicket db_ticket in open_auto_tickets)
            {
                try
                {
                    // An open ticket whose element is absent from the report is closed with the
                    // same late-hours rule as the closed-ticket loop.
                    if (String.IsNullOrEmpty(crash_elements.FirstOrDefault(x => x.ElementType == db_ticket.ElementType && x.ElementID == db_ticket.ElementCode &&
                            x.ElementName == db_ticket.Name && x.ExtraInfo == db_ticket.ExtraInfo).ElementID))
                    {
                        db_ticket.DateClosed = DateTime.Now;
                        db_ticket.Interval = (int)(DateTime.Now - db_ticket.Date).TotalMinutes;
                        db_ticket.StateNum = (int)TicketState.Closed;
                        var priority = db_ticket.Priority.TypedRecord;
                        if (priority != null)
                        {
                            int late_hours = db_ticket.Interval / 60 - priority.Time;
                            if (late_hours > 0)
                            {
                                db_ticket.LateHours = late_hours;
                            }
                        }
                        db_ticket.Update();
                        db_ticket.SaveTicketChange();

                        if (f_par_manager.TicketClosedSend)
                        {
                            f_send_tickets.Add(db_ticket);
                        }
                        continue;
                    }
                    else if (db_ticket.StateType == TicketState.Completed)
                    {
                        // An element still failing after its ticket was marked Completed reopens
                        // the ticket and queues it.
                        db_ticket.StateNum = (int)TicketState.ReOpened;
                        db_ticket.Update();
                        db_ticket.SaveTicketChange();
                        f_send_tickets.Add(db_ticket);
                    }
                }
                catch( Exception e )
                {
                    // Logged per ticket so one failure does not stop the rest.
                    LogError(string.Format("Ошибка проверки обновления заявки: {0}", e.Message));
                }
            }
        }
		
		/// <summary>
		/// Handles one report and returns true on every normal path. It throws
		/// InvalidOperationException for data that is not byte[], and lets XML parse errors and
		/// missing root attributes escape. If the root's id or name is empty, nothing is processed.
		/// The automatic pass runs before the manual pass, and both finish before any mail is sent.
		/// </summary>
		protected override bool ProcessData(PSData input)
		{
            lock(lock_obj)
			{
                // Emptied first so only tickets touched by this report are mailed.
                this.f_send_tickets.Clear();

                if (!(input.Data is byte[]))
                {
                    throw new InvalidOperationException("Входными данными должны быть byte[].");
                }

                byte[] data = (byte[])input.Data;

                // Разбор входных данных, проверка, все ли нужные элементы мы приняли.
                XDocument root = XDocument.Parse(Encoding.UTF8.GetString(data));
                // A missing id or name attribute throws NullReferenceException, while an empty one
                // leads to the quiet return below.
                f_srv_id = root.Root.Attribute("id").Value;
                f_srv_name = root.Root.Attribute("name").Value;
                if (string.IsNullOrEmpty(f_srv_id) || string.IsNullOrEmpty(f_srv_name))
                {
                    return true;
                }

                // The channel identity must be an IPAddressIdent. Its address as IPv4 text is
                // where SendCloseManualTicket sends its requests.
                IPAddressIdent ident = (IPAddressIdent)input.ChannelIdent;
                f_ip = ident.Address.MapToIPv4().ToString();

                f_par_manager = f_db.CreateParamManager();
                // Загрузка из базы открытых заявок с текущего сервера
                IEnumerable<PSDBTicket> open_tickets = f_db.Tickets.Select((x) => x.ServerID == f_srv_id && x.StateNum != (int)TicketState.Closed);
                // Загрузка из базы закрытых заявок с текущего сервера
                IEnumerable<PSDBTicket> check_tickets = f_db.Tickets.Select(x => x.ServerID == f_srv_id && x.StateNum == (int)TicketState.Closed &&
                    (x.Interval == 0 || x.NeedSendClose == true));

                // Обработка автоматических заявок
                var root_crash_elements = root.Root.Element("CrashElements");
                // The report's CrashElements and ManualTickets children must both exist, because
                // the update methods enumerate them without a null check.
                var open_auto_tickets = open_tickets.Where(x => x.TicketType == TicketType.Automatic);
                var check_auto_tickets = check_tickets.Where(x => x.TicketType == TicketType.Automatic);
                UpdateAutoTickets(root_crash_elements, open_auto_tickets, check_auto_tickets);

                /* Обработка ручных заявок. */
                var root_manual_tickets = root.Root.Element("ManualTickets");
                // These two variables are reused for every non-automatic type, such as Manual and
                // Reglament tickets.
                open_auto_tickets = open_tickets.Where(x => x.TicketType != TicketType.Automatic);
                check_auto_tickets = check_tickets.Where(x => x.TicketType != TicketType.Automatic);
                UpdateManualTickets(root_manual_tickets, open_auto_tickets, check_auto_tickets);
  
                /* Отсыал новых/закрытых заявок по почте. */
                if (!f_par_manager.SendTicketsActive || this.f_send_tickets.Count() == 0)
                {
                    // No mail goes out when sending is switched off or nothing was queued.
                    return true;
                }

                /* Строим список адресов для отсылки. */
                Dictionary<string, List<string>> send_addresses = new Dictionary<string, List<string>>();
                // With UseAdditionalAddresses, recipients come from service organizations. Each
                // object id an organization lists maps to that organization's addresses, and an id
                // listed by several organizations collects all of their addresses. Organizations
                // with an empty EMail or IDObjects are skipped.
                if( f_par_manager.UseAdditionalAddresses )
                {
                    List<PSDBServiceOrganization> service_orgs = f_db.ServiceOrganizations.SelectWithAutoSort().Where(x => !string.IsNullOrEmpty(x.EMail) &&
                        !string.IsNullOrEmpty(x.IDObjects)).ToList();

                    if (service_orgs.Count() > 0)
                    {
                        foreach (PSDBServiceOrganization os in service_orgs)
                        {
                            foreach (string idObject in os.GetIDObjects())
                            {
                                List<string> emails = new List<string>();
                                if (send_addresses.ContainsKey(idObject))
                                {
                                    emails = send_addresses[idObject];
                                    emails.AddRange(os.GetEMails());
                                    send_addresses[idObject] = emails;
                                }
                                else
                                {
                                    emails.AddRange(os.GetEMails());
                                    send_addresses.Add(idObject, emails );
                                }                             
                            }
                        }
                    }
                }

                List<string> email_answers = new List<string>();
                foreach (PSDBTicket ticket in this.f_send_tickets )
                {
                    // Tickets are looked up in that map by ServerID, with duplicates removed by
                    // Distinct. Otherwise the TicketAddresses setting is split on ';' or ',' after
                    // spaces are stripped, so a value holding one ';' and one ',' gives three
                    // entries.
                    if (f_par_manager.UseAdditionalAddresses)
                    {
                        if (send_addresses.ContainsKey(ticket.ServerID))
                        {
                            email_answers = send_addresses[ticket.ServerID].Distinct().ToList();
                        }
                    }
                    else
                    {
                        if( !string.IsNullOrEmpty(f_par_manager.TicketAddresses) )
                        {
                            email_answers = f_par_manager.TicketAddresses.Replace(" ", "").Split(new char[] { ';', ',' }).ToList();
                        }
                    }

                    // A ticket with no recipients is skipped and keeps its state.
                    if (email_answers.Count() == 0)
                    {
                        continue;
                    }

                    if (SendFormatTicket(ticket, email_answers) )
                    {
                        // A mailed ticket moves to Send unless it is Closed, so closings stay
                        // closed after their mail.
                        if (ticket.StateType != TicketState.Closed)
                        {
                            ticket.StateNum = (int)TicketState.Send;
                            ticket.Update();
                            ticket.SaveTicketChange();
                        }
                     
                    }
                }
            }
            return true;
            
		}

        /// <summary>
        /// Builds an HTML mail for one ticket and sends it to all the addresses at once. It returns
        /// false when the sender setting is malformed, the send fails or anything throws, and logs
        /// the reason in the last two cases.
        /// </summary>
        private bool SendFormatTicket(PSDBTicket ticket, List<string> addresses)
        {
            try
            {
                // TicketSenderAddress must split on '+' into exactly four parts, the second an
                // integer. The parts go to MailSender in order, with an empty string as its fourth
                // argument.
                string[] sender_param = f_par_manager.TicketSenderAddress.Split(new char[] { '+' });
                if (sender_param.Count() != 4)
                {
                    return false;
                }
                MailSender ms = new MailSender(sender_param[0], Int32.Parse(sender_param[1]), sender_param[2], "", sender_param[3]);
                
                string header_prefix = "";
                // Only Created, ReOpened and Closed get a subject tag; any other state gets an
                // empty prefix.
                if (ticket.StateType == TicketState.Created )
                {
                    header_prefix = "[NEW]";
                }
                else if (ticket.StateType == TicketState.ReOpened)
                {
                    header_prefix = "[REOPENED]";
                }
                else if (ticket.StateType == TicketState.Closed)
                {
                    header_prefix = "[CLOSED]";
                }

                string header_type = "Неисправность оборудования";
                if( ticket.TicketType == TicketType.Reglament )
                {
                    header_type = "Техническое обслуживание";
                }

                // A new fault ticket, for example, gives '[NEW] Неисправность оборудования [id]
                // name' with the server's id and name.
                string header = string.Format("{0} {1} [{2}] {3}", header_prefix, header_type, ticket.ServerID, ticket.ServerName);

                string text = "";
                string err_type = "";
                string err_status = "";
                // The error label depends on the element type. Bolid tickets use ExtraInfo and the
                // status name from BolidUtils, the other listed types use fixed texts, and any
                // remaining type leaves both empty.
                if( ticket.ElementType == ElementType.BolidElement || ticket.ElementType == ElementType.BolidDevice )
                {
                    err_type += ticket.ExtraInfo;
                    err_status = BolidUtils.GetStatusName(ticket.ElementStatus);
                }
                else if( ticket.ElementType == ElementType.VideoDecoder || ticket.ElementType == ElementType.VideoCh )
                {
                    err_type += "СОТН";
                    err_status = "Не работает";
                }
                else if( ticket.ElementType == ElementType.SrvDiagnostic )
                {
                    err_type += "СККО";
                    err_status = "Не доступна";
                }

                IPAddress ip = null;
                // Links are added only when TicketIPConfirm parses as an IP address. They point at
                // port 19996 on that address and carry the ticket's database ID.
                bool res = IPAddress.TryParse(f_par_manager.TicketIPConfirm, out ip);

                // Ticket text fields are HTML-encoded before going into the body, so markup in
                // names or comments shows as plain text.
                text += string.Format("<p><strong><span style=\"font-size: 14pt;\">ID заявки : {0}</span></strong>", HttpUtility.HtmlEncode(ticket.ExternalID));
                if(res)
                {
                    text += string.Format(" <a href=\"http://{0}:19996/get_ticket_state/{1}\" target=\"_blank\" rel=\"noopener noreferrer\"><span style=\"font-size: 12pt; color: black; border: solid red 1.5pt; padding: 3.0pt; background: #FFC300;\">Статус</span></a>", ip, ticket.ID);
                }

                var priority = ticket.Priority.TypedRecord;
                // The reaction time is shown only for a priority with a positive Time.
                if ( priority != null && priority.Time > 0 )
                {
                    text += string.Format("<br/><em><strong>Время реагирования: <span style=\"color: red; font-size: 14pt;\">{0}</span> (час.)</strong></em>", priority.Time);
                }
                text += "</p>";
                text += "<p>";
                // Non-automatic tickets show a type line, the element name and an optional
                // comment. Automatic tickets show the error label, type name, element code and
                // status.
                if (ticket.TicketType != TicketType.Automatic)
                {
                    if (ticket.TicketType == TicketType.Manual)
                    {
                        text += "<strong>Заявка создана вручную</strong>";
                    }
                    else if (ticket.TicketType == TicketType.Reglament)
                    {
                        text += "<strong>Регламентная заявка</strong>";
                    }
                    text += "<br/>";
                    text += string.Format("Элемент : {0}<br/><br/>", HttpUtility.HtmlEncode(ticket.Name));

                    if (!string.IsNullOrEmpty(ticket.Comment))
                    {
                        text += "<strong>Описание:</strong><br/>";
                        text += string.Format("{0}<br/>", HttpUtility.HtmlEncode(ticket.Comment));
                    }              
                }
                else
                {
                    text += string.Format("<strong>{0} [{1}]</strong>", HttpUtility.HtmlEncode(err_type), HttpUtility.HtmlEncode(ticket.TypeName));
                    text += "<br/>";
                    text += string.Format("Элемент : {0} [{1}]<br/>", HttpUtility.HtmlEncode(ticket.Name), HttpUtility.HtmlEncode(ticket.ElementCode));
                    text += string.Format("Статус    : {0} {1}<br/>", ticket.ElementStatus, HttpUtility.HtmlEncode(err_status));
                }

                text += "</p>";

                if( res )
                {
                    // Three links set the states sendconfirm, inwork and completed through the
                    // same endpoint.
                    text += "<p>Управление заявкой:<br/>";
                    text += string.Format("<a href=\"http://{0}:19996/set_ticket_state?id={1}&state=sendconfirm\" target=\"_blank\" rel=\"noopener noreferrer\"><strong><span style=\"font-size: 12pt; color: black; border: solid black 2.0pt; padding: 4.0pt; background: #87CEEB;\">Получена</span></strong></a>", ip, ticket.ID);
                    text += string.Format(" <a href=\"http://{0}:19996/set_ticket_state?id={1}&state=inwork\" target=\"_blank\" rel=\"noopener noreferrer\"><strong><span style=\"font-size: 12pt; color: black; border: solid black 2.0pt; padding: 4.0pt; background: #87CEEB;\">В работе</span></strong></a>", ip, ticket.ID);
                    text += string.Format(" <a href=\"http://{0}:19996/set_ticket_state?id={1}&state=completed\" target=\"_blank\" rel=\"noopener noreferrer\"><strong><span style=\"font-size: 12pt; color: black; border: solid black 2.0pt; padding: 4.0pt; background: #87CEEB;\">Исполнена</span></strong></a></p>", ip, ticket.ID);
                }

                // The footer names the active object of the local database, so readers can tell
                // which server sent the mail.
                text += string.Format("<p><br/><strong>Сервер отправки:</strong> [{0}] {1}</p>", f_db.ActivePOSObject.ID, f_db.ActivePOSObject.Name);
                                
                // A false result from SendHtmlMessage is logged with the sender's last error and
                // passed on to the caller.
                bool res1 = ms.SendHtmlMessage(header, text, addresses.ToArray(), null);
                if (!res1)
                {
                    Log(string.Format("Ошибка отправки заявок => {0}", ms.GetLastError()));
                }
                return res1;
            }
            catch (Exception e)
            {
                Log(string.Format("Ошибка отправки заявок => {0}", e.Message));
                return false;
            }
        }

        /// <summary>
        /// Asks the reporting server, with a GET request, to set a manual ticket to Closed, and
        /// returns whether it answered 200 OK. HttpWebRequest throws for timeouts and error
        /// statuses; these are logged and give false, which UpdateManualTickets turns into a retry.
        /// </summary>
        private bool SendCloseManualTicket( string ip, string ticket_id )
        {
            try
            {
                APIResponse response = new APIResponse()
                {
                    IP = ip,
                    Action = APIActions.set_ticket_state
                };

                // ParseQueryString builds a collection that URL-encodes its values, so id 42 gives
                // set_ticket_state on port 19996 with the query id=42&state=Closed.
                UriBuilder uri_builder = new UriBuilder(Uri.UriSchemeHttp, ip, 19996, APIActions.set_ticket_state.ToString());
                var query = HttpUtility.ParseQueryString(string.Empty);
                query["id"] = ticket_id;
                query["state"] = TicketState.Closed.ToString();
                uri_builder.Query = query.ToString();

                HttpWebRequest http_request = (HttpWebRequest)WebRequest.Create(uri_builder.Uri);
                http_request.Method = "GET";
                // The 10000 ms timeout means one unreachable server can hold up ProcessData, and
                // its lock, for roughly ten seconds per ticket.
                http_request.Timeout = 10000;
                var http_response = (HttpWebResponse)http_request.GetResponse();
                bool ok = http_response.StatusCode == HttpStatusCode.OK;
                // Closing the response frees the connection for later requests.
                http_response.Close();
                return ok;
            }
            catch (Exception e)
            {
                LogError(string.Format("{0} Ошибка обновления статуса заявки по API: {1}", ip, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Returns the first service organization, in SelectWithAutoSort order, whose object ids
        /// include the server id. It returns null when none match, the table is empty or the query
        /// throws. The table is queried on every call, once per new ticket.
        /// </summary>
        private PSDBServiceOrganization GetServiceOrg( string srv_id )
        {
            try
            {
                var service_orgs = f_db.ServiceOrganizations.SelectWithAutoSort().ToArray();
                if (service_orgs.Count() == 0)
                {
                    return null;
                }
                foreach (PSDBServiceOrganization os in service_orgs)
                {
                    if (os.GetIDObjects().Contains(srv_id))
                    {
                        return os;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                Log(string.Format("Ошибка GetServiceOrg => {0}", e.Message));
                return null;
            }
        }

        protected override void FilterAskStop()
        { }

        /// <summary>
        /// f_db is opened only on the first start and kept across later stops and starts.
        /// </summary>
        protected override void FilterStart()
        {
            // The database is opened at the start: the server makes its graph's filters before it has a data provider.
            if (f_db == null) f_db = PSStatic.GetDatabase(true);
        }

        protected override void FilterStop()
        { }
    }
}
