/*
 * Turns violation data into outgoing notices and relay signals. FilterStart must run before any
 * push, because it sets the database, parameter manager and formatter that InternalPushData and
 * its helpers read. On each push, CheckViolationActive decides whether notices are on. If they
 * are, a PSViolationNotification is built, either for this single violation or for today's
 * violations at a minute interval, and is serialized and sent to the configured sender server.
 * Violations whose cash and type appear in the relay settings then fire the mapped relay lines,
 * limited by a licensed count of cashes, and any exception is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using static SELRABEX.SendersClass;
using PSBase;
using PSServerBase;
using PSServerIntrf;
using PSSDB;
using SELRABEX;
using TORDENO.DataModel;

namespace PSServer3
{
    sealed internal class PSNotificationBroadcaster : PSDestinationFilter
    {
        private SELRABEXDatabase database;
        private PSDBParamManager parManager;
        private BinaryFormatter formatter;
        private PSLic lic;
        /// <summary>
        /// This starts at construction time, so the first statistics notice waits a full
        /// NTFViolationSendStatMin interval after the filter is built.
        /// </summary>
        private DateTime lastSendStat = DateTime.Now ;
        /// <summary>
        /// Holds the cash numbers that have taken a relay license slot. It is only ever added to,
        /// so once the licensed count is filled, new cashes stay refused for the life of this
        /// instance.
        /// </summary>
        private List<int> licCashesCounter = new List<int>();

        public PSNotificationBroadcaster()
            : base("NotificationBroadcaster")
        {
            // lic may be null; the relay part checks for that and returns before using it.
            this.lic = PSServerStatic.GetLicense(false);
        }
        
        protected override void InternalPushData(PSData data)
        {
            try
            {
                // Оповещения на почту или телеграм
                if (CheckViolationActive())
                {
                    PSViolationNotification noti = null;

                    string[] emails = null;
                    string[] telegrams = null;
                    // Both lists drop spaces and split on ';' or ',', so "a; b" becomes two
                    // entries; an empty setting leaves the array null.
                    if (!String.IsNullOrEmpty(parManager.NTFViolationEMail))
                        emails = parManager.NTFViolationEMail.Trim().Replace(" ", "").Split(';', ',');
                    if (!String.IsNullOrEmpty(parManager.NTFViolationTelegram))
                        telegrams = parManager.NTFViolationTelegram.Trim().Replace(" ", "").Split(';', ',');

                    // Per-event mode takes priority over statistics mode. With per-event mode on,
                    // data that is not a violation still falls through to the statistics branch.
                    if (parManager.NTFViolationSendEach && data.Data is PSDBViolation)
                    {
                        // Отправка каждого события
                        PSDBViolation vilation = (PSDBViolation)data.Data;
                        noti = new PSViolationNotification(database.ActivePOSObject,
                                                           new PSDBViolation[] { vilation },
                                                           emails, telegrams);
                    }
                    else if (parManager.NTFViolationSendStat)
                    {
                        // Отправка статистики за сегодня
                        TimeSpan diffTime = DateTime.Now - lastSendStat;
                        // Minutes are truncated: with an interval of 15, 14.9 minutes since the
                        // last send gives 14, so it keeps waiting.
                        if ((int)diffTime.TotalMinutes >= parManager.NTFViolationSendStatMin) // delay in minute
                        {
                            // Takes violations dated after today's midnight. The timer resets only
                            // when at least one is found, so an empty day rechecks on every push.
                            PSDBViolation[] viols = database.Violations.Select(i => i.Date > DateTime.Now.Date).ToArray();
                            if (viols.Count() > 0)
                            {
                                noti = new PSViolationNotification(database.ActivePOSObject, viols, emails, telegrams);
                                lastSendStat = DateTime.Now;
                            }
                        }
                    }

                    // noti stays null when neither mode produced a notice, for example when the
                    // statistics interval has not yet passed.
                    if (noti != null)                    
                        SendObject(noti);
                }

                #region Реле по нарушениям
                // The relay part runs on its own, whether or not a notice was sent above. It needs
                // a violation, all three relay settings, and a license with the relay module
                // active.
                if (String.IsNullOrEmpty(parManager.NTFRelayDevices) ||
                    String.IsNullOrEmpty(parManager.NTFRelayMap) ||
                    String.IsNullOrEmpty(parManager.NTFRelayViolations) ||
                    !(data.Data is PSDBViolation) ||
                    lic == null ||
                    !lic.CheckActiveModule(LicModuleType.DeviceNetPing))
                    return;
                
                int violationTypeID = (data.Data as PSDBViolation).ViolationType.TypedKey;
                int cashNo = (data.Data as PSDBViolation).CashNo;

                Dictionary<int, string> cashsMap = new Dictionary<int, string>();
                foreach (string map in parManager.NTFRelayMap.Replace(" ", "").Replace(Environment.NewLine,"").Split(',', ';'))
                {
                    string[] tmp = map.Split('=');
                    cashsMap.Add(Int32.Parse(tmp[0]), tmp[1]);
                }

                // These type ids are compared with the violation's ViolationType.TypedKey; a
                // non-numeric id throws.
                string[] notiViolationsListStr = parManager.NTFRelayViolations.Replace(" ", "").Replace(Environment.NewLine, "").Split(',', ';');
                List<int> notiViolationsList = new List<int>();
                notiViolationsList.AddRange(notiViolationsListStr.Select(i => Int32.Parse(i)));

                // Если касса привязана к серверу реле инвентор и нарушение входит в список
                if (cashsMap.ContainsKey(cashNo) &&
                    notiViolationsList.Contains(violationTypeID))
                {
                    // Получаем список реле
                    string[] relayDevices = parManager.NTFRelayDevices.Replace(" ", "").Replace(Environment.NewLine, "").Split(',', ';');
                    // Получаем сервер и номер линии для кассы
                    string[] serAndLineAndDelay = cashsMap[cashNo].Split('_');

                    // Перебираем реле
                    foreach (string dev in relayDevices)
                    {
                        // Each device entry is id+type+address+login+password. Only entries whose
                        // id equals the server id from the cash's map value are used, and every
                        // matching entry fires.
                        string[] param = dev.Split('+');
                        // Сравниваем id сервера
                        if (param[0] == serAndLineAndDelay[0])
                        {
                            // The type text must match a RelayDeviceType member name exactly, or
                            // Enum.Parse throws.
                            RelayDeviceType devType = (RelayDeviceType)Enum.Parse(typeof(RelayDeviceType), param[1]);
                            string ipAddr = param[2];
                            string login = param[3];
                            string passwd = param[4];

                            // The optional third part of the map value is a delay in seconds, 0 by
                            // default. Only the SendInvertLine path uses it.
                            int linesNumber = Int32.Parse(serAndLineAndDelay[1]);
                            int delaySendSec = 0;
                            if (serAndLineAndDelay.Count() == 3)
                                delaySendSec = Int32.Parse(serAndLineAndDelay[2]);

                            string errMsg;

                            // Проверим лицензию на количество реле
                            LicModuleInfo license = lic.GetModuleInfo(LicModuleType.DeviceNetPing);
                            bool licOk = false;
                            #region Проверка лицензии
                            // A cash keeps its slot once taken. For example, with ModCount 2,
                            // cashes 3 and 7 take the slots; cash 9 is then logged as over the
                            // limit on each violation, while 3 and 7 keep working.
                            if (licCashesCounter.Contains(cashNo))
                                licOk = true; // Была отправка ранее, работает
                            else
                            {
                                if (licCashesCounter.Count < license.ModCount)
                                {
                                    licCashesCounter.Add(cashNo);
                                    licOk = true;
                                }
                                else
                                {
                                    LogError(String.Format("RelayDevice for cash={0} not work! License limit error!",
                                                           cashNo));
                                }
                            }
                            #endregion

                            if (licOk)
                            {
                                // Включаем реле по линиям
                                if (devType == RelayDeviceType.NetPing)
                                {
                                    // This device type is given NTFRelayActiveSec and the delay;
                                    // the other branch sends an impulse with neither.
                                    if (!SendersClass.NetPingSender.SendInvertLine(ipAddr, login, passwd, linesNumber,
                                                                                   parManager.NTFRelayActiveSec, out errMsg,
                                                                                   delaySendSec))
                                    {
                                        LogError(String.Format("Send error: {0}", errMsg));
                                    }
                                }
                                else
                                {
                                    if (!RodosRelaySender.SendImpulseRelay(ipAddr, login, passwd, linesNumber, out errMsg))
                                    {
                                        LogError(String.Format("Send error: {0}", errMsg));
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                // Every error, including parse failures from the settings, is logged with its
                // stack trace and does not leave InternalPushData.
                LogError(String.Format("PSNotificationBroadcaster: {0}", e.Message + e.StackTrace));
            }
        }

        /// <summary>
        /// Serializes the object with BinaryFormatter and passes the bytes to UDPSender for the
        /// host:port in NTFSenderServer. A value without ':' or with a non-numeric port throws.
        /// </summary>
        void SendObject(Object obj)
        {
            // Отправляем содержимое
            if (obj == null)
                return;

            string[] sAddr = parManager.NTFSenderServer.Trim().Split(':');
            string ip = sAddr[0];
            int port = Int32.Parse(sAddr[1]);

            using (MemoryStream ms = new MemoryStream())
            {
                formatter.Serialize(ms, obj);
                UDPSender.Send(ip, port, ms.ToArray());
            }
        }

        
        /// <summary>
        /// Notices are active only with a sender server set, the active flag on, at least one
        /// recipient list set, and the current minute inside the start–end window; seconds are
        /// ignored.
        /// </summary>
        bool CheckViolationActive()
        {
            string ip = parManager.NTFSenderServer;
            string tg = parManager.NTFViolationTelegram;
            string emails = parManager.NTFViolationEMail;
            DateTime startTime = parManager.NTFStartTime;
            DateTime endTime = parManager.NTFEndTime;
            DateTime currentTime = DateTime.Now;

            bool timeActive = false;
            TimeSpan startSpan = new TimeSpan(startTime.Hour, startTime.Minute, 0);
            TimeSpan endSpan = new TimeSpan(endTime.Hour, endTime.Minute, 0);
            TimeSpan currentSpan = new TimeSpan(currentTime.Hour, currentTime.Minute, 0);

            // When start and end have the same hour, the window is the whole day, whatever the
            // minutes. When the start hour is later than the end hour, the window crosses
            // midnight: 22:00–06:30 is active at 23:15 and 05:00 but not at 12:00.
            if (startTime.Hour == endTime.Hour)
                timeActive = true;
            else if (startTime.Hour < endTime.Hour)
                timeActive = (currentSpan >= startSpan) && (currentSpan <= endSpan);
            else
            {
                TimeSpan zeroSpan = new TimeSpan(0, 0, 0);
                TimeSpan dayEndSpan = new TimeSpan(24, 0, 0);
                timeActive = (currentSpan >= startSpan) && (currentSpan < dayEndSpan) ||
                             (currentSpan >= zeroSpan) && (currentSpan <= endSpan);
            }

            return !String.IsNullOrEmpty(ip) &&
                   parManager.NTFViolationIsActive &&
                   timeActive &&
                   ( !String.IsNullOrEmpty(tg) || !String.IsNullOrEmpty(emails));
        }

        protected override void FilterAskStop() {}

        /// <summary>
        /// This must run before the first push, because InternalPushData reads the parameter
        /// manager's properties on every call.
        /// </summary>
        protected override void FilterStart()
        {
            database = PSStatic.GetDatabase(true);
            parManager = database.CreateParamManager();
            formatter = new BinaryFormatter();
        }

        protected override void FilterStop() {}

        protected override void StartChildren() {}

    }
}
