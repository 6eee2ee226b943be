/*
 * Turns semicolon-separated text packets into events, database records and working-time totals,
 * chosen by the packet's prefix. ProcessData runs under one lock. It decodes the payload, then
 * handles one of three kinds of packet. Queue readings ("#Q") are forwarded downstream as event 30
 * and averaged per cash by QueueAvgStatusWrapper before being stored or sent to a remote endpoint.
 * Shelf readings ("#S") are forwarded as event 30012 and may be stored with a good name. Staff
 * zone passes ("#F") are stored as control records; StaffEntryWrapper pairs each exit with its
 * entry, and StaffWorkWrapper adds the time to the person's daily schedule. FilterStart must run
 * first, because it sets the license and the endpoint that ProcessData reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PS3Intrf;
using PSServerIntrf;
using System.Net;
using PSSDB;
using PSBase;
using System.Globalization;
using PSServerBase;

namespace QueueAnalysis
{
	public class PelroRaSource : PSTransformFilter
	{
		/// <summary>
		/// Set in FilterStart and replaced on every queue packet. The shelf and staff branches use
		/// whichever instance was stored last.
		/// </summary>
		private SELRABEXDatabase f_db;
        /// <summary>
        /// Stays null when Host is empty or is not a valid "address:port". In that case queue
        /// records are never sent to a remote endpoint.
        /// </summary>
        private IPEndPoint f_endPoint; 
		private PSDBParamManager f_manager;
        /// <summary>
        /// Holds the current cash's wrapper while a queue packet is handled. The wrappers
        /// themselves live in the dictionary below, keyed by cash number.
        /// </summary>
        private QueueAvgStatusWrapper f_avg_wrapper;
        private Dictionary<int, QueueAvgStatusWrapper> f_dic_avg_wrappers = new Dictionary<int, QueueAvgStatusWrapper>();
        private StaffEntryWrapper f_staff_wrapper;
        private StaffWorkWrapper f_staff_worker;
        private Dictionary<string, PSDBStaff> f_dic_staff = new Dictionary<string, PSDBStaff>();
        /// <summary>
        /// Caches good code to name so that each known code hits the database once. A code that is
        /// not found is not cached, so it is looked up again on every packet.
        /// </summary>
        private Dictionary<string, string> f_dic_goods = new Dictionary<string, string>();
        /// <summary>
        /// Lock object that serializes ProcessData, so the dictionaries, wrappers and ident lists
        /// are never changed by two packets at once.
        /// </summary>
        private object obj = new object();

        /// <summary>
        /// Distinct cash numbers admitted for the queue module by CheckLicActive. Entries are only
        /// added, never removed, while the filter runs.
        /// </summary>
        private List<int> queue_idents = new List<int>();
        /// <summary>
        /// Distinct cash numbers admitted for the shelf module. Like queue_idents, it only grows.
        /// </summary>
        private List<int> shelf_idents = new List<int>();
        private PSLic f_lic;

		public PelroRaSource()
			: base("PelroRaSource")
		{
		}


		#region PSTransformFilter override
        [PSObjectConfigField(false)]
        public bool SaveQueueStatus { get; set; }
        [PSObjectConfigField(false)]
        public bool SaveShelfStatus { get; set; }
        /// <summary>
        /// Averaging period in minutes. QueueAvgStatusWrapper compares it with elapsed
        /// TotalMinutes.
        /// </summary>
        [PSObjectConfigField(false)]
        public int SavePeriod { get; set; }
        /// <summary>
        /// When set, a zero queue is still forwarded downstream but is neither averaged nor stored.
        /// </summary>
        [PSObjectConfigField(false)]
        public bool IgnoreNull { get; set; }
        /// <summary>
        /// Comma- or semicolon-separated group names. A staff packet passes when its lower-cased
        /// group contains any entry, compared case-insensitively.
        /// </summary>
        [PSObjectConfigField(false)]
        public string StaffControlGroups { get; set; }
        /// <summary>
        /// Zone whose passes count toward working time. It is compared exactly and case-sensitively
        /// with the packet's zone.
        /// </summary>
        [PSObjectConfigField(false)]
        public string StaffGraphicZone { get; set; }

        /// <summary>
        /// Expected as "address:port" and parsed once in FilterStart.
        /// </summary>
        [PSObjectConfigField(false)]
        public string Host { get; set; }
#pragma warning disable 0670
		/// <summary>
		/// Every exit returns true, including dropped and rejected packets. Only the staff
		/// bookkeeping part catches exceptions.
		/// </summary>
		protected override bool ProcessData(PSData input)
		{
            // Without an approved license every packet is dropped silently.
            if (!f_lic.IsApproved)
                return true;

            lock (obj)
            {
                string str=null;
                // Byte payloads are decoded as UTF-8. Any other payload is cast to string.
                if (input.Data is byte[])
                {
                    byte[] arr = (byte[])input.Data;
                    str = System.Text.Encoding.UTF8.GetString(arr);
                }
                else { str = (String)input.Data; }
                PSSourceIDIdent t_ident = null;
                // Field 0 is the prefix. For example, "#Q;5;3" gives cash 5 with queue length 3.
                String[] arrField = str.Split(';');

                // Есть приемник статуса очередей
                if (str.StartsWith("#Q"))
                {
                    int cash_no = int.Parse(arrField[1]);
                    if (!CheckLicActive(cash_no, LicModuleType.qa_queue) || arrField.Count() < 3)
                    {
                        LogError("Данные по очередям не обрабатываются. Проверьте лицензию или формат пакета");
                        return true;
                    }

                    // From here on, SourceID is used as the cash number in the packet and the
                    // record.
                    t_ident = new PSSourceIDIdent(cash_no, this, input.ChannelIdent);

                    int iQueue = int.Parse(arrField[2]);
                    if (iQueue < 0)//Проверка активности
                        return true;

                    // Both quantity and text carry the queue length. The cashier number and name
                    // are fixed placeholders, because a queue reading has no cashier.
                    PSPacket pack = new PSPacket();
                    pack.Add("_cash_no", t_ident.SourceID);
                    pack.Add("_date", DateTime.Now);
                    pack.Add("oper", 30, PSFieldType.Event);
                    pack.Add("quantity", iQueue);
                    pack.Add("text", iQueue);
                    pack.Add("cashier_no", 10000001);
                    pack.Add("cashier_name", "Не определен");

                    // Forwarded before any storage decision, so downstream sees every non-negative
                    // reading even when saving is off or zeros are ignored.
                    SendData(new PSData(pack, t_ident, false));

                    // With no saving and no remote endpoint, nothing beyond the forwarded event is
                    // needed.
                    if ((!SaveQueueStatus) && (f_endPoint == null))
                        return true;

                    if ((iQueue == 0) && IgnoreNull)
                        return true;

                    //Обнулим бд, если онеменилась
                    f_db = PSBase.PSStatic.GetDatabase(true);
                    // The database and its parameter manager are both refreshed on every queue
                    // packet before CashActiveInterval is read below.
                    f_manager = f_db.CreateParamManager();

                    // Each cash number has its own averaging wrapper. SavePeriod is read
                    // only on its first creation, so a later change takes effect only after a
                    // restart.
                    if (!f_dic_avg_wrappers.TryGetValue(cash_no, out f_avg_wrapper))
                    {
                        f_avg_wrapper = new QueueAvgStatusWrapper(SavePeriod);
                        f_dic_avg_wrappers.Add(cash_no, f_avg_wrapper);
                    }

                    // Whether this cash was seen active within CashActiveInterval. This decides
                    // whether the sample counts and sets IsActive on the record.
                    bool b_active = PSServerStatic.CashIsActive(t_ident.SourceID, f_manager.CashActiveInterval);

                    // Only an active cash adds a sample. An inactive cash still gets a record when
                    // the period ends, with whatever average its earlier samples give, or 0 if there
                    // are none.
                    if (b_active)
                    {
                        f_avg_wrapper.AddQueueStatus(iQueue);
                    }

                    // Returns -1 until SavePeriod minutes have passed since the wrapper was
                    // created or last produced a result. After that it returns the rounded mean
                    // and starts a new period.
                    int iResQueue = f_avg_wrapper.GetAvgQueue();

                    if (iResQueue<0)//Отложенное выполнение , если первый интервал
                        return true;

                    //create queue status from packet
                    PSDBQueueStatus dbcs = f_db.QueueStatus.CreateEntityRecord();
                    dbcs.Date = DateTime.Now;
                    dbcs.CashNo = t_ident.SourceID;
                    dbcs.QueueCount = iResQueue;
                    // Number of cashes active right now, stored alongside this cash's averaged
                    // queue.
                    dbcs.CashCount = PSServerStatic.ActiveCashCount(f_manager.CashActiveInterval);
                    dbcs.IsActive = (b_active) ? 1 : 0;
                    //Информация об объекте
                    dbcs.IDObject = f_db.ActivePOSObject.ID;
                    dbcs.NameObject = f_db.ActivePOSObject.Name;
                    dbcs.Region = f_db.ActivePOSObject.Region;
                    dbcs.Division = f_db.ActivePOSObject.Division;


                    // Storing and sending are independent. The remote send also needs a non-empty
                    // object ID.
                    if (SaveQueueStatus)
                        dbcs.Insert();

                    if ((f_endPoint != null) && (!string.IsNullOrEmpty(f_db.ActivePOSObject.ID)))
                    {
                        PSServerStatic.SendRecord(f_endPoint, dbcs);
                    }

                }
                else if (str.StartsWith("#S")) // Приемник состояния полок
                {
                    // Shelf packets are "#S;cash;level;full" or "#S;cash;code;level;full". Any
                    // field count other than 4 is read as having a code. For example,
                    // "#S;2;A17;40;1" gives addizm 1, gcode "A17", level 40 and full true.
                    int cash_no = int.Parse(arrField[1]);

                    // The cash number serves as the shelf ident for the license count.
                    if (!CheckLicActive(cash_no,LicModuleType.qa_shelf))
                    {
                        LogError("Данные о состоянии полок не обрабатываются. Установите лицензию");
                        return true;
                    }


                    t_ident = new PSSourceIDIdent(cash_no, this, input.ChannelIdent);

                    string gcode = null;
                    string gname = null;

                    int addizm = 0;
                    if (arrField.Count()!=4)
                    {
                        gcode = arrField[2];
                        addizm++;
                    }

                    int level = int.Parse(arrField[2 + addizm]);
                    // Any non-zero integer becomes true.
                    bool bFull = Convert.ToBoolean(int.Parse(arrField[3 + addizm]));

                    PSPacket pack = new PSPacket();
                    pack.Add("_cash_no", t_ident.SourceID);
                    pack.Add("_date", DateTime.Now);
                    // Event 30012 carries the shelf level in quantity and the full flag in text.
                    pack.Add("oper", 30012, PSFieldType.Event);
                    pack.Add("quantity", level);
                    pack.Add("text", bFull);
                    pack.Add("cashier_no", 10000001);
                    pack.Add("cashier_name", "Не определен");

                    // The good name comes from the cache or the database. An unknown code drops
                    // the whole packet before anything is sent downstream.
                    if (!string.IsNullOrEmpty(gcode))
                    {
                        if (f_dic_goods.ContainsKey(gcode))
                        {
                            gname = f_dic_goods[gcode];
                        }
                        else
                        {
                            var dbGood=f_db.Goods.Select(i=>i.Code==gcode).FirstOrDefault();
                            if (dbGood==null)
                                return true;
                            f_dic_goods.Add(dbGood.Code, dbGood.Name);
                            gname = dbGood.Name;
                        }

                        pack.Add("good_code", gcode);
                        pack.Add("good_name", gname);
                    }
                    SendData(new PSData(pack, t_ident));

                    // A shelf record is stored only when saving is on and a good name was
                    // resolved. Packets without a code therefore only go downstream.
                    if ((!SaveShelfStatus)||string.IsNullOrEmpty(gname))
                        return true;

                    PSDBShelfStatus dbcs = f_db.ShelfStatus.CreateEntityRecord();
                    dbcs.Date = DateTime.Now;
                    dbcs.CashNo = cash_no;
                    dbcs.Level = level;
                    dbcs.IsFull = (bFull) ? 1 : 0;
                    dbcs.GoodCode = gcode;
                    dbcs.GoodName = gname;
                    dbcs.Insert();
                }
                else if (str.StartsWith("#F"))// Приемник данных распознавания лиц
                {
                    // The staff module is checked with ident 0, and CheckLicActive applies no
                    // ident limit for it, so only module activity matters.
                    if (!CheckLicActive(0, LicModuleType.qa_staff))
                    {
                        LogError("Распознавание лиц неактивно! Установите лицензию");
                        return true;
                    }

                    // At least 7 fields are needed: "#F;id;fio;group;type;zone;position". Staff
                    // packets are never forwarded downstream, only stored.
                    if (string.IsNullOrEmpty(StaffControlGroups)||(arrField.Count()<7))//В базу не сохраняем
                        return true;

                    string [] arr_groups=StaffControlGroups.Split(new char[]{',', ';'});

                    string person_id = arrField[1];
                    string fio = arrField[2];
                    string person_group = arrField[3];
                    int type = int.Parse(arrField[4]);
                    string zone = arrField[5];
                    if (string.IsNullOrEmpty(zone)) zone = "Неизвестно";
                    string s_position = arrField[6];

                    if (string.IsNullOrEmpty(fio) || string.IsNullOrEmpty(zone) || string.IsNullOrEmpty(person_group))
                        return true;


                    // The group is matched by substring. For example, with StaffControlGroups
                    // "Cashier,Guard", the group "Senior Cashier" becomes "senior cashier",
                    // contains "cashier" and passes.
                    person_group = person_group.Trim().ToLower();

                    bool bFound = false;
                    foreach (var item in arr_groups)
                    {
                        // Empty entries from ",," or a trailing separator are skipped; otherwise
                        // Contains("") would match every group.
                        if (string.IsNullOrEmpty(item))
                            continue;

                        if (person_group.Contains(item.ToLower()))
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (!bFound)
                    {
                        Log(string.Format("Группа не найдена {0}", person_group));
                        return true;
                    }


                    // Created once with the database current at that moment and then kept. Its
                    // in-memory entries are what pair exits with entries.
                    if (f_staff_wrapper==null)//Быстрый поиск последнего входа и выхода сотрудника
                    {
                        f_staff_wrapper = new StaffEntryWrapper(f_db);
                    }
                 
                    // A record is built for every type, but only In and Out touch the entry
                    // wrapper.
                    PSDBStaffControl dbsc = f_db.StaffControl.CreateEntityRecord();
                    dbsc.Date = DateTime.Now;
                    dbsc.Type = type;
                    dbsc.TypeName = PSDBEnumNames<PSDBZoneAction>.TryGetName((PSDBZoneAction)type);
                    dbsc.ZoneName = zone;
                    dbsc.Groups=person_group;
                    dbsc.PersonID = person_id;
                    dbsc.FIO = fio;

                    if (type==(int)PSDBZoneAction.In)
                    {
                        f_staff_wrapper.AddEntry(zone, fio);
                    }
                    else if (type==(int)PSDBZoneAction.Out)
                    {
                        // Returns the minutes since the matching entry and the entry time. An exit
                        // less than a minute after entry gives 0, which leaves TimeIn and Interval
                        // unset.
                        var res=f_staff_wrapper.AddOut(zone, fio);
                        if (res.Item1 > 0)
                        {
                            dbsc.TimeIn = res.Item2;
                            dbsc.Interval = res.Item1;
                        }
                    }
                    // The control record is inserted before the staff lookup, so it is kept even
                    // if the staff part fails or returns early.
                    dbsc.Insert();

                    try
                    {
                        
                        // Staff are looked up by person ID and created from this packet when
                        // missing. A missing ID ends processing here.
                        PSDBStaff db_staff = f_db.Staff.Select(f_db.Staff.Filter(x => x.ID == person_id)).FirstOrDefault();

                        if (db_staff == null)
                        {
                
                            if (String.IsNullOrEmpty(person_id))
                            {
                                Log(string.Format("Не указан таб. номер сотрудника {0}", fio));
                                return true;
                            }

                            db_staff = f_db.Staff.CreateEntityRecord();
                            db_staff.ID = person_id;
                            db_staff.Name = fio;
                            db_staff.Position = s_position;
                            db_staff.Insert();
                        }

                        // Passes in any other zone stop after the staff record and add nothing to
                        // working time.
                        if (string.IsNullOrEmpty(StaffGraphicZone) || StaffGraphicZone != zone)//Не основная зона, не обрабатываем рабочее время
                        {
                            return true;
                        }

                        if (f_staff_worker==null)
                        {
                            f_staff_worker = new StaffWorkWrapper(f_db);
                        }
                        // Receives the control record with TimeIn and Interval already filled by
                        // AddOut.
                        f_staff_worker.ProcessData(db_staff, dbsc);
                        
                    }
                    catch (Exception ex)//Ошибка по сотрудникам не должна влиять на работу системы
                    {
                        // Errors in the staff part are logged and swallowed. The control record
                        // inserted above stays.
                        LogError(string.Format("StaffWorkerError {0} {1}", ex.Message, ex.StackTrace));
                    }
                }

				return true;
			}
		}

        /// <summary>
        /// Returns false when the module is inactive. For the queue and shelf modules, an already
        /// admitted ident always passes, and a new one is admitted while the list count does not
        /// exceed twice ModCount. For example, with ModCount 2 the fifth ident is added at count 4
        /// because 4 &gt; 4 is false, and the sixth is refused at count 5. Refused idents are not
        /// remembered, so each of their packets logs again.
        /// </summary>
        private bool CheckLicActive(int ident,LicModuleType t_module)
        {
            if (!f_lic.CheckActiveModule(t_module))
            {
                return false;
            }

            if (t_module == LicModuleType.qa_queue)//Проверка ограничения кассы
            {
                if (!queue_idents.Contains(ident))
                {
                    var info=f_lic.GetModuleInfo(LicModuleType.qa_queue);

                    if (queue_idents.Count() > (info.ModCount * 2))// с запасом в 100%
                    {
                        LogError(string.Format("Канал очередей {0} не обработан! Ошибка лицензии!",ident));
                        return false;
                    }
                    else
                    {
                        queue_idents.Add(ident);
                    }
                }
            }
            else if (t_module == LicModuleType.qa_shelf)//Проверка ограничения по количеству видеокарт
            {
                if (!shelf_idents.Contains(ident))
                {
                    var info = f_lic.GetModuleInfo(LicModuleType.qa_shelf);

                    if (shelf_idents.Count() > (info.ModCount * 2))// с запасом в 100%
                    {
                        LogError(string.Format("Полка {0} не обработана! Ошибка лицензии!",ident));
                        return false;
                    }
                    else
                    {
                        shelf_idents.Add(ident);
                    }
                }
            }
            return true;
        }
#pragma warning restore 0670
		protected override void FilterAskStop()
		{
		}

		/// <summary>
		/// Loads the database and license that ProcessData depends on. Host must have exactly one
		/// colon, a parsable IP address and a port of plain digits (NumberStyles.None), or
		/// f_endPoint stays null without any log.
		/// </summary>
		protected override void FilterStart()
		{
            f_db = PSStatic.GetDatabase(true);
            f_lic = PSServerStatic.GetLicense(false);
		   if (!string.IsNullOrEmpty(Host))
           {
               string[] arrAddr = Host.Split(':');
               IPAddress ipaddr;
               if ((arrAddr.Length == 2) && IPAddress.TryParse(arrAddr[0], out ipaddr))
               {
                   int port;

                   if (int.TryParse(arrAddr[1], NumberStyles.None, NumberFormatInfo.CurrentInfo, out port))
                   {
                       f_endPoint = new IPEndPoint(ipaddr, port);
                   }
               }
           }
		}

		protected override void FilterStop()
		{
		}
		#endregion

	}

    /// <summary>
    /// Класс расчета средней очередь за интервал времени (времени больше каждый интервал но кратно интервалу)
    /// </summary>
    public class QueueAvgStatusWrapper
    {
        /// <summary>
        /// Period length in minutes, taken from SavePeriod.
        /// </summary>
        private int f_interval;

        private Dictionary<int, List<int>> f_dic_status = new Dictionary<int, List<int>>();
        /// <summary>
        /// The period clock starts when the wrapper is built, so a cash's first result comes
        /// SavePeriod minutes after its first queue packet.
        /// </summary>
        private DateTime f_last_status = DateTime.Now;
        /// <summary>
        /// Samples added since the last result. Only active cashes add samples.
        /// </summary>
        private List<int> lst_status = new List<int>();

        public QueueAvgStatusWrapper(int interval)
        {
            this.f_interval = interval;
        }

        public void AddQueueStatus(int queue_cnt)
        {
            lst_status.Add(queue_cnt);
        }

        /// <summary>
        /// Example: interval 5, and samples 2, 3, 3 collected for 5 minutes give a mean of 2.67,
        /// which rounds to 3. The list is then cleared and the clock reset. An empty list yields 0.
        /// Results appear only when a packet arrives, so each new period is timed from the last
        /// result, not on a fixed grid. Math.Round uses banker's rounding, so 2.5 becomes 2.
        /// </summary>
        public int GetAvgQueue()
        {
            if ((DateTime.Now - f_last_status).TotalMinutes < f_interval)
            {
                return -1;
            }

            double res=0;
            if (lst_status.Count > 0)
            {
                res = lst_status.Average();
            }

            lst_status.Clear();
            f_last_status = DateTime.Now;
            
            return (int)Math.Round(res);
        }

    }

    /// <summary>
    /// Класс сбора последнего входа сотрудника
    /// </summary>
    public class StaffEntryWrapper
    {
        private SELRABEXDatabase f_db;

        /// <summary>
        /// Last entry time kept in memory, keyed by zone concatenated with the person's name.
        /// </summary>
        private Dictionary<string, DateTime> f_dic_entries = new Dictionary<string, DateTime>();


        public StaffEntryWrapper(SELRABEXDatabase db)
        {
            f_db = db;
        }
        /// <summary>
        /// A repeated entry overwrites the stored time, so an exit pairs with the latest entry.
        /// </summary>
        public void AddEntry(string zone, string fio)
        {
            DateTime cur_date = DateTime.Now;
            string key = zone + fio;
            if (f_dic_entries.ContainsKey(key))
            {
                f_dic_entries[key] = cur_date;
            }
            else
                f_dic_entries.Add(key, cur_date);
        }

        /// <summary>
        /// Returns (minutes inside, entry time), or (0, null) when no entry is found. An in-memory
        /// entry is consumed by the exit. Without one, such as after a restart or a second exit, it
        /// searches control records from the last 24 hours for the same zone and name, skipping the
        /// Default type, and uses the latest one if that is an entry. The current exit is not yet
        /// inserted at this point. Example: entry at 09:00 and exit at 12:30 give (210, 09:00).
        /// </summary>
        public Tuple<int, DateTime?> AddOut(string zone, string fio)
        {
            Tuple<int, DateTime?> time_inout = new Tuple<int, DateTime?>(0, null);
            DateTime cur_date = DateTime.Now;
            string key = zone+fio;
            if (f_dic_entries.ContainsKey(key))
            {
                time_inout = new Tuple<int, DateTime?>((int)(cur_date - f_dic_entries[key]).TotalMinutes, f_dic_entries[key]);
                f_dic_entries.Remove(key);
            }
            else
            {
                //Узнаем последний вход в БД, если не задан
                var arr = f_db.StaffControl.Select(i => i.Date > cur_date.AddDays(-1) && i.Type != (int)PSDBZoneAction.Default && i.ZoneName == zone && i.FIO == fio).ToArray();
                if (arr.Count() > 0)
                {
                    var lastZone = arr.OrderBy(i => i.Date).Last();
                    if (lastZone.Type == (int)PSDBZoneAction.In)
                    {
                        time_inout = new Tuple<int, DateTime?>((int)(cur_date - lastZone.Date).TotalMinutes, lastZone.Date);
                    }
                }
            }





            return time_inout;
        }
    }
	/// <summary>
    /// Класс сборки отработанного времени
    /// </summary>
    public class StaffWorkWrapper
    {
        /// <summary>
        /// One person's schedule for one day. PlanWorkTime is in the same minutes as the exit
        /// intervals it is compared with.
        /// </summary>
        internal class Graphic
        {
            public DateTime DTDate;
            public string PersonID;
            public string PersonName;
            public DateTime StartDate;
            public DateTime EndDate;
            public int PlanWorkTime;
            public string Period;
            public string Zone;
            public bool OneDay = true;
        }

        private SELRABEXDatabase f_db;

        /// <summary>
        /// Schedules cached by person ID until their end date has passed.
        /// </summary>
        Dictionary<string, Graphic> f_dic_graphics = new Dictionary<string, Graphic>();
        /// <summary>
        /// The working-day record currently being built for each person ID.
        /// </summary>
        Dictionary<string, PSDBStaffWork> f_dic_works = new Dictionary<string, PSDBStaffWork>();

        public StaffWorkWrapper(SELRABEXDatabase db)
        {
            f_db = db;
        }

        /// <summary>
        /// Exit intervals count only when the person has a schedule and the entry date falls within
        /// its start and end dates. A cached day record is updated in place, or dropped without
        /// writing when the schedule has gone. Otherwise the day record is loaded for the schedule
        /// date, or created for today, and then cached. Example: plan 480 with 470 already worked
        /// plus a 30-minute exit gives FactTime 500 and ExtraTime 20.
        /// </summary>
        public void ProcessData(PSDBStaff db_staff, PSDBStaffControl db_staff_ctrl)
        {
            var zone_action = db_staff_ctrl.ZoneAction;
            int interval = db_staff_ctrl.Interval;
            DateTime cur_date = DateTime.Now;

            //Необходим график у сотрудника
            Graphic graphic = GetGraphic(db_staff.ID);
            if (zone_action==PSDBZoneAction.Out)//Не выход в основной зоне, не обрабатываем интервал
            {
                if (graphic == null)
                {
                    interval = 0;
                }
                else if (db_staff_ctrl.TimeIn != null)
                {
                    DateTime entry = (DateTime)db_staff_ctrl.TimeIn;
                    if ((entry.Date<graphic.StartDate.Date) || (entry.Date>graphic.EndDate.Date))
                    {
                        interval = 0;
                    }
                }

               
            }



            //Ищем рабочий день
            PSDBStaffWork dbWork = null;
            // The person ID keys the cached work record, so one person has at most one open day at
            // a time.
            string key=db_staff.ID;
            if (f_dic_works.ContainsKey(key))
            {
                dbWork = f_dic_works[key];
                if (graphic == null)
                {
                    f_dic_works.Remove(key);
                    return;
                }
 
                if (zone_action == PSDBZoneAction.In)
                {
                    dbWork.InCount++;
                }
                else if (zone_action==PSDBZoneAction.Out)
                {
                    dbWork.OutCount++;
                    dbWork.FactTime += interval;
                    int diff = dbWork.FactTime - dbWork.PlanTime;//Отминусуем утм 
                    if (diff>0)
                    {
                        dbWork.ExtraTime = diff;
                    }
                }
                dbWork.Update();
                f_dic_works[key] = dbWork;
            }
            else 
            {
                if (graphic!=null)
                {
                    // The record is looked up by the schedule's date, but a new one is stamped
                    // with today's date.
                    dbWork = f_db.StaffWork.Select(f_db.StaffWork.Filter(i => i.Date == graphic.DTDate && i.PersonID == graphic.PersonID)).FirstOrDefault();

                    if (dbWork == null)
                    {
                        dbWork = f_db.StaffWork.CreateEntityRecord();
                        dbWork.Date = DateTime.Now.Date;
                        dbWork.PersonID = db_staff.ID;
                        dbWork.PersonName = db_staff.Name;
                        dbWork.PlanTime = graphic.PlanWorkTime;
                        dbWork.FormatPeriod = graphic.Period;
                        dbWork.ZoneName = graphic.Zone;
                    }

                    if (zone_action == PSDBZoneAction.In)
                    {
                        dbWork.InCount++;

                        // Lateness is set only on the first entry of a day with nothing recorded
                        // yet. Example: start 09:00 and first entry 09:12 give LateTime 12. The
                        // cached branch above never sets it.
                        if ((cur_date > graphic.StartDate)&& dbWork.FactTime==0 && dbWork.LateTime==0)
                        {
                            dbWork.LateTime = (int)(cur_date-graphic.StartDate).TotalMinutes;
                        }
                    }
                    else if (zone_action == PSDBZoneAction.Out)
                    {
                        dbWork.OutCount++;
                        dbWork.FactTime += interval;
                        int diff=dbWork.FactTime - graphic.PlanWorkTime;
                        if (diff >0)
                        {
                            dbWork.ExtraTime = diff;
                        }
                    }
                    dbWork.InsertOrUpdate();
                    f_dic_works.Add(key, dbWork);
                }
            }
        }

        /// <summary>
        /// A cached schedule is reused until its end date has passed. It is then dropped together
        /// with the cached work record and reloaded for today. A person with no schedule is not
        /// cached, so the database is queried on every call for them.
        /// </summary>
        private Graphic GetGraphic(string person_id)
        {
            Graphic graph=null;
            if (f_dic_graphics.ContainsKey(person_id))
            {
                graph = f_dic_graphics[person_id];
                if (graph.EndDate.Date<DateTime.Now.Date)//Необходимо проверить обновление графика
                {
                    f_dic_graphics.Remove(person_id);
                    f_dic_works.Remove(person_id);
                    var dbgraph = f_db.StaffGraph.Select(f_db.StaffGraph.Filter(i => i.Date == DateTime.Now.Date && i.Person.TypedKey == person_id)).FirstOrDefault();
                    graph = GraphicFromDBStaffGraph(dbgraph);
                    if (graph!=null)
                        f_dic_graphics[person_id] = graph;
                }
            }
            else
            {
                var dbgraph = f_db.StaffGraph.Select(f_db.StaffGraph.Filter(i => i.Date == DateTime.Now.Date && i.Person.TypedKey == person_id)).FirstOrDefault();
                graph = GraphicFromDBStaffGraph(dbgraph);
                if (graph != null)
                    f_dic_graphics.Add(person_id, graph);
            }
            return graph;
        }

        
        /// <summary>
        /// Returns null for a missing database row. This lets callers treat "no schedule" as null.
        /// </summary>
        private Graphic GraphicFromDBStaffGraph(PSDBStaffGraph db_graph)
        {
            if (db_graph == null)
                return null;

            Graphic graph = new Graphic()
            {
                DTDate = db_graph.Date,
                PersonID = db_graph.Person.TypedKey,
                PersonName = db_graph.PersonName,
                PlanWorkTime = db_graph.TimeWork,
                Period = db_graph.FormatPeriod,
                Zone = db_graph.ZoneName,
                StartDate = db_graph.StartTime,
                EndDate = db_graph.EndTime,
                OneDay = db_graph.StartMin < db_graph.EndMin
            };
            return graph;
        }
    }
}
