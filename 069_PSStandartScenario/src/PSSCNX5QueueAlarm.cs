/*
 * Watches the queue sizes reported by cashes and raises a violation when the total stays above a
 * per-cash limit across several checks, then tracks whether the incident clears. Each cash's
 * Context passes СостояниеОчереди transactions to AnalyseContext on the shared owner. As a result,
 * the queue map, State and the stored transaction, violation and alarm record are common to all
 * cashes. AnalyseContext updates the map, limits how often it evaluates, and moves State through
 * Start, Monitoring, Waiting and StartControl. On a confirmed incident it stores a queue alarm
 * record, may play a sound and sends the record to the configured server.
 */
namespace PSStandartScenario
{
    using PSBase;
    using SELRABEX;
    using PSSDB;
    using PSServerBase;
    using LORSAVIO;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text;

    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5QueueAlarm : PSSCNStream
    {
        /// <summary>
        /// Whole minutes from db_trans's date to now, refreshed on each evaluated sample.
        /// </summary>
        private int interval;
        private bool is_alarm;
        /// <summary>
        /// Over-limit samples in the current Monitoring or StartControl phase; the sample that
        /// opens Monitoring is not counted.
        /// </summary>
        private int count_alarm;
        /// <summary>
        /// Transaction that opened the current phase; on a confirmed incident it is saved and the
        /// violation is created on it, after its Quantity, ExtraInfo and QuantityOld have been
        /// overwritten.
        /// </summary>
        private PSDBTransaction db_trans;
        /// <summary>
        /// Violation and alarm record of the last confirmed incident, kept so that StartControl can
        /// mark both as resolved.
        /// </summary>
        private PSDBViolation db_violation;
        private PSDBQueueAlarm db_alarm;
        private int soundPlayCount;
        /// <summary>
        /// Replaced on every AnalyseContext call; UpdateQueue reads its active interval, so it must
        /// be set before UpdateQueue runs.
        /// </summary>
        private PSDBParamManager manager;
        /// <summary>
        /// Starts an hour back, so the first incident can sound whenever TimeReaction is 60 minutes
        /// or less.
        /// </summary>
        private DateTime lastPlaySoundDate = DateTime.Now.AddHours(-1);

        /// <summary>
        /// Created on the first COM alarm and kept for later alarms.
        /// </summary>
        private System.IO.Ports.SerialPort serial_port;
        private List<int> keys;
        
        public PSSCNX5QueueAlarm() : base("PSSCNX5QueueAlarm", 0x406, "Превышение людей в очереди", 1, "Автоматические", "Превышено допустимое количество людей в очереди")
        {
            this.TimeScan = 1;
            this.MaxQueue = 3;
            this.PreAlarmCount = 3;
            this.TimeReaction = 15;
            this.SoundFile = "";
            SoundNotificationSkipCount = 0;
            // Sets the minimum gap between two queue evaluations to 5 seconds.
            TimeGetData = f_time_request_sec;
            SoundTypeName = null;
            SoundIntervalDeactivate = "00:00-08:00";
            SoundCommand = "Mode=UDP;Host=127.0.0.1;Port=2009;Command=S=0;COM=10;BaudRate=9600;Parity=None;DataBits=8;StopBits=One;Encoding=1251";
            // Every new instance begins in Start, with no incident in progress.
            this.State = StateObj.Start;
        }

        private PSDBViolation AnalyseContext(PSDBTransaction Transaction, PSDBViolationType ViolationType)
        {
            manager = Transaction.Database.CreateParamManager();
            int act_cash_cnt = PSServerStatic.ActiveCashCount(manager.CashActiveInterval);
            // With no active cash at all, the map is emptied and nothing is evaluated; an inactive
            // reporting cash only loses its own entry.
            if (act_cash_cnt == 0)
            {
                f_dic_queues.Clear();
                return null;
            }
            if (!PSServerStatic.CashIsActive(Transaction.CashNo, manager.CashActiveInterval))
            {
                RemoveQueue(Transaction.CashNo);
                return null;
            }
            // The reported queue length is the transaction's Quantity truncated to an integer, or
            // 0 when Quantity is null.
            UpdateQueue(Transaction.CashNo, Transaction.Quantity != null ? (int)Transaction.Quantity.Value : 0);
            // The sum is taken at most once every TimeGetData seconds; samples in between only
            // update the map.
            if (!IsAccessReguest)
            {
                return null;
            }
            int cur_count = GetQueueValue();
            // Example: 2 active cashes with MaxQueue 3 give a limit of 6, so a total of 7 people
            // is over the limit and 6 is not.
            is_alarm = cur_count > (act_cash_cnt * MaxQueue);
            if (db_trans != null)
            {
                // Measured against the clock, not against the current transaction's date. Before
                // any incident db_trans is null and interval keeps its previous value, which is
                // initially 0.
                interval = (int)(DateTime.Now - db_trans.Date).TotalMinutes;
            }
            if (State == StateObj.Start)
            {
                if (is_alarm)
                {
                    State = StateObj.Monitoring;
                    db_trans = Transaction;
                    db_trans.Quantity = cur_count;
                    db_trans.ExtraInfo = GetQueueInfo();
                    db_trans.QuantityOld = act_cash_cnt;
                }
            }
            else if (State == StateObj.Monitoring)
            {
                // Within TimeScan minutes of the opening sample, each further over-limit sample
                // counts. Example: PreAlarmCount 3 needs three more over-limit samples, each at
                // least TimeGetData seconds apart, before TimeScan runs out.
                if (interval < this.TimeScan)
                {
                    if (is_alarm)
                    {
                        count_alarm++;
                    }
                    if (count_alarm >= this.PreAlarmCount)
                    {
                        // Once the incident is confirmed, State moves to Waiting, so no new
                        // violation can be raised until Waiting and StartControl have run.
                        db_trans.InsertOrUpdate();
                        db_violation = this.CreateViolation(ViolationType, db_trans);
                        State = StateObj.Waiting;
                        // The alarm record takes the object's identity from the active POS object
                        // and the cash counts from the manager.
                        db_alarm = Transaction.Database.QueueAlarms.CreateEntityRecord();
                        db_alarm.Date = Transaction.Date;
                        db_alarm.CashNo = Transaction.CashNo;
                        db_alarm.MaxCount = MaxQueue;
                        db_alarm.TimeWait = TimeReaction;
                        db_alarm.IsResolved = false;
                        PSDBPOSObject obj = PSStatic.GetDatabase(true).ActivePOSObject;
                        db_alarm.IDObject = obj.ID;
                        db_alarm.NameObject = obj.Name;
                        db_alarm.Region = obj.Region;
                        db_alarm.Division = obj.Division;
                        db_alarm.WorkCashesCount = manager.CashWorkCount;
                        db_alarm.ActiveCashesCount = act_cash_cnt;
                        db_alarm.CashesCount = manager.CashCount;
                        db_alarm.InsertOrUpdate();

                        // Sound failures, including the exception thrown for missing Barix
                        // parameters, are only logged; the record is still sent and the violation
                        // is still returned.
                        try
                        {
                            if (!String.IsNullOrEmpty(SoundTypeName))
                            {
                                // Sound plays at most once every TimeReaction minutes, and only
                                // when more cashes are working than are active.
                                if ((DateTime.Now - lastPlaySoundDate).TotalMinutes >= TimeReaction)
                                {
                                    var soundActive = manager.CashWorkCount > act_cash_cnt;
                                    bool needPlaySound = false;
                                    // Example with SoundNotificationSkipCount 2: the first
                                    // incident plays and sets the count to 1. The next two
                                    // incidents raise the count to 2 and then 3 without playing.
                                    // The fourth finds 3 > 2, resets the count to 0, plays, and
                                    // sets it to 1 again. So one in every N+1 eligible incidents
                                    // sounds.
                                    if (SoundNotificationSkipCount > 0 && soundActive)
                                    {
                                        if (soundPlayCount > 0)
                                        {
                                            if (soundPlayCount <= SoundNotificationSkipCount)
                                            {
                                                soundActive = false;
                                                soundPlayCount++;
                                            }
                                            else
                                            {
                                                soundPlayCount = 0;
                                            }
                                        }
                                    }
                                    if (soundActive && !NeedSoundDeactivate())
                                    {
                                        if (SoundTypeName == "WindowsPlayer")
                                        {
                                            if (!String.IsNullOrEmpty(SoundFile))
                                            {
                                                PlaySoundUtils.PlayWindowPlayer(SoundFile);
                                                needPlaySound = true;
                                            }
                                        }
                                        else  if (SoundTypeName == "Barix")
                                        {
                                            // SoundCommand is parsed again on each alarm.
                                            SoundCommandParameters cmdParams = PlaySoundUtils.StringToCommandParameters(SoundCommand);
                                            if (cmdParams.Mode == SoundAlertMode.Unknown || String.IsNullOrEmpty(cmdParams.Command))
                                            {
                                                throw new Exception("Ошибка PlaySound! Не указаны параметры системы звукового оповещения");
                                            }

                                            if (cmdParams.Mode == SoundAlertMode.UDP)
                                            {
                                                PlaySoundUtils.PlayCommandPlayerUDP(cmdParams.Host, cmdParams.Port, cmdParams.Command, cmdParams.CodePage);
                                                needPlaySound = true;
                                            }
                                            else if (cmdParams.Mode == SoundAlertMode.TCP)
                                            {
                                                PlaySoundUtils.PlayCommandPlayerTCP(cmdParams.Host, cmdParams.Port, cmdParams.Command, cmdParams.CodePage);
                                                needPlaySound = true;
                                            }
                                            else if (cmdParams.Mode == SoundAlertMode.COM)
                                            {
                                                // The port is built once and reopened if it is
                                                // closed; each write may block for up to 5000 ms
                                                // before it times out.
                                                if (serial_port == null)
                                                {
                                                    serial_port = new System.IO.Ports.SerialPort(cmdParams.PortName, cmdParams.BaudRate, cmdParams.Parity, cmdParams.DataBits, cmdParams.StopBits);
                                                    serial_port.WriteTimeout = 5000;
                                                    serial_port.Encoding = System.Text.Encoding.GetEncoding(cmdParams.CodePage);
                                                }
                                                if (!serial_port.IsOpen)
                                                {
                                                    serial_port.Open();
                                                }
                                                serial_port.Write(cmdParams.Command);
                                                needPlaySound = true;
                                            }
                                        }

                                        // Only an actual play moves lastPlaySoundDate, advances
                                        // soundPlayCount and marks the alarm as notified.
                                        if (needPlaySound)
                                        {
                                            lastPlaySoundDate = DateTime.Now;
                                            soundPlayCount++;
                                            db_alarm.IsPlayNotification = true;
                                            db_alarm.Update();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogError(string.Format("PlaySoundError {0}{1}{2}", Environment.NewLine, ex.Message, ex.StackTrace));
                        }

                        // The record goes to the server only when Host parses into an address and
                        // a port.
                        if (EndPoint != null)
                        {
                            PSServerStatic.SendRecord(EndPoint, db_alarm);
                        }
                        return db_violation;
                    }
                }
                else
                {
                    // TimeScan ran out before enough confirmations, so the candidate is dropped
                    // and the map emptied; the next over-limit sample starts a new Monitoring
                    // phase.
                    this.count_alarm = 0;
                    f_dic_queues.Clear();
                    State = StateObj.Start;
                }
            }
            else if (State == StateObj.Waiting)
            {
                // Waiting lasts TimeReaction minutes from the transaction that opened Monitoring;
                // the first sample after that opens StartControl, which is timed from that sample.
                if (interval >= TimeReaction)
                {
                    State = StateObj.StartControl;
                    db_trans = Transaction;
                    count_alarm = 0;
                    f_dic_queues.Clear();
                }
            }
            else if (State == StateObj.StartControl)
            {
                if (interval < this.TimeScan)
                {
                    if (is_alarm)
                    {
                        count_alarm++;
                    }
                    // The queue is still over the limit often enough, so the state returns to
                    // Start without resolving, which lets a new incident be raised.
                    if (count_alarm >= this.PreAlarmCount)
                    {
                        count_alarm = 0;
                        State = StateObj.Start;
                        f_dic_queues.Clear();
                    }
                }
                else
                {
                    // TimeScan passed without enough over-limit samples, so the last violation and
                    // alarm are marked resolved and the updated alarm is sent.
                    db_violation.Resolve = PSDBViolationResolve.Resolved;
                    db_violation.InsertOrUpdate();
                    db_alarm.IsResolved = true;
                    db_alarm.InsertOrUpdate();
                    if (EndPoint != null)
                    {
                        PSServerStatic.SendRecord(EndPoint, db_alarm);
                    }
                    State = StateObj.Start;
                    f_dic_queues.Clear();
                    count_alarm = 0;
                }
            }
            // Only a newly confirmed incident returns a violation; every other path returns null.
            return null;
        }

        private bool NeedSoundDeactivate()
        {
            try
            {
                if (string.IsNullOrEmpty(SoundIntervalDeactivate))
                {
                    return false;
                }

                TimeSpan now = DateTime.Now.TimeOfDay;
                string[] splitTime = SoundIntervalDeactivate.Replace(" ", "").Split('-');
                TimeSpan startTime = TimeSpan.Parse(splitTime[0]);
                TimeSpan endTime = TimeSpan.Parse(splitTime[1]);
                // A start later than the end wraps past midnight, so 22:00-06:00 mutes sound at
                // both 23:00 and 05:00. Otherwise both ends are exclusive, so the default
                // 00:00-08:00 mutes at 03:00 but not at exactly 00:00 or 08:00.
                if (startTime > endTime)
                {
                    return now > startTime || now < endTime;
                }
                if (now > startTime && now < endTime)
                {
                    return true;
                }
            }
            catch
            {
                // A value with no dash or with an unparsable time is logged, and sound stays
                // enabled.
                LogError("Неверно задан интервал деактивации звукового уведомления");
            }

            return false;
        }

        public StateObj State { get; set; }
        /// <summary>
        /// States of one incident: Start has none, Monitoring confirms it, Waiting pauses after it
        /// is raised, and StartControl checks whether the queue has cleared.
        /// </summary>
        public enum StateObj
        {

            Start,
            Monitoring,
            Waiting,
            StartControl

        }

        public bool IsAccessReguest
        {
            get
            {
                // Only GetQueueValue resets this timer.
                return (DateTime.Now - f_last_request).TotalSeconds > TimeGetData;
            }
        }

        public int GetQueueValue()
        {
            // Restarts the IsAccessReguest timer; the result is the sum of the last reported queue
            // of every cash in the map.
            f_last_request = DateTime.Now;
            return f_dic_queues.Values.Sum();
        }

        public void UpdateQueue(int cash_no, int queue_cnt)
        {
            if (f_dic_queues.ContainsKey(cash_no))
                f_dic_queues[cash_no] = queue_cnt;
            else
                f_dic_queues.Add(cash_no, queue_cnt);

            // Entries for cashes that are no longer active are dropped. The keys are copied first
            // because a dictionary cannot be changed while it is being enumerated.
            int act_cash_interval = manager.CashActiveInterval;
            keys = new List<int>(f_dic_queues.Keys);
            foreach (int key in keys)
            {
                if (!PSServerStatic.CashIsActive(key, act_cash_interval))
                    f_dic_queues.Remove(key);
            }
        }

        public void RemoveQueue(int cash_no)
        {
            if (f_dic_queues.ContainsKey(cash_no))
                f_dic_queues.Remove(cash_no);
        }
        
        public string GetQueueInfo()
        {
            // Each pair prints as [cash, count], so two cashes give, for example, [1, 4];[2, 3].
            return String.Join(";", f_dic_queues);
        }

        /// <summary>
        /// Допустимое количество людей в очереди
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Допустимое количество людей в очереди", null)]
        public int MaxQueue { get; set; }
        /// <summary>
        /// Период мониторинга
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Период мониторинга, мин.", null)]
        public int TimeScan { get; set; }
        /// <summary>
        /// Количество подтверждений инцидента
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Количество подтверждений инцидента", null)]
        public int PreAlarmCount { get; set; }
        /// <summary>
        /// Период ожидания
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Период ожидания, мин.", null)]
        public int TimeReaction { get; set; }
        /// <summary>
        /// Период запроса данных
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Частота обработки данных, сек.", null)]
        public int TimeGetData { get; set; }
        /// <summary>
        /// Пропуск звукового оповещения
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Вывод звукового уведомления (через N раз)", null)]
        public int SoundNotificationSkipCount { get; set; }
        /// <summary>
        /// Интервал деактивации звукового оповещения
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.TextBox, "Период деактивации звукового уведомления (формат 00:00-08:00)", null)]
        public string SoundIntervalDeactivate { get; set; }
        /// <summary>
        /// Тип системы звукового оповещения
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.Combo, "Система звукового оповещения", null, Parameters = new object[] { "WindowsPlayer", "Barix" })]
        public string SoundTypeName { get; set; }
        /// <summary>
        /// Звуковой файл
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.FileSelector, "Файл звукового уведомления (для WindowsPlayer)", null)]
        public string SoundFile { get; set; }
        /// <summary>
        /// Параметры системы звукового оповещения
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.TextBox, "Параметры системы звукового оповещения (для Barix)", null)]
        public string SoundCommand { get; set; }

        /// <summary>
        /// Адрес глобального сервера
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.TextBox, "Глобальный сервер (формат 127.0.0.1:1000)", null)]
        public string Host { get; set; }

        /// <summary>
        /// Last reported queue length by cash number, shared by all cash contexts.
        /// </summary>
        private Dictionary<int, int> f_dic_queues = new Dictionary<int, int>();
        /// <summary>
        /// Set at construction, so the first evaluation waits TimeGetData seconds.
        /// </summary>
        private DateTime f_last_request = DateTime.Now;
        private const int f_time_request_sec = 5;

        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        private sealed class Context : PSSCNStreamContext
        {
            public new PSSCNX5QueueAlarm Owner
            {
                get
                {
                    return (PSSCNX5QueueAlarm)base.Owner;
                }
            }

            public Context(PSSCNX5QueueAlarm owner, PSDBCash cash) : base(owner, cash)
            {
            }

            protected override PSDBViolation Run()
            {
                while (true)
                {
                    if (!Owner.IsStarted)
                    {
                        return null;
                    }
                    this.Wait();
                    // Other operation types are ignored; the loop ends only when a violation is
                    // returned or the scenario stops.
                    if ((int)this.Transaction.OperType == (int)OperType.СостояниеОчереди)
                    {
                        PSDBViolation result = Owner.AnalyseContext(this.Transaction, this.ViolationType);
                        if(result != null)
                        {
                            return result;
                        }
                    }
                }
            }

        }

        private System.Net.IPEndPoint EndPoint
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(Host))
                        return null;

                    IPEndPoint endPoint = null;
                    IPAddress ip;
                    int port;
                    // Host with no port makes the split one element short, and the catch turns
                    // that into null. An unparsable address, or a port with a sign or spaces, also
                    // gives null.
                    string[] str = Host.Trim().Split(':');
                    if (IPAddress.TryParse(str[0], out ip) && Int32.TryParse(str[1], NumberStyles.None, NumberFormatInfo.CurrentInfo, out port))
                        endPoint = new IPEndPoint(ip, port);
                    return endPoint;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

    }
}
