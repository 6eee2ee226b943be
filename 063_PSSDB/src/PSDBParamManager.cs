/*
 * Holds settings from a database table as named byte arrays in two in-memory caches: one for
 * global entries, stored with an empty user Guid, and one for the current user's entries. Both
 * caches are filled when the manager is built or LoadData is called. Each typed property turns its
 * value into bytes through Serialize and back through Deserialize, and falls back to its own
 * default only when the key is absent. Writes go through WriteGlobal or WriteUser, which call
 * InsertOrUpdate on a new entity record at once or, while DelayedMode is on, park it in a change
 * log until SaveData runs or DelayedMode is turned off. Properties read with ReadUser or written
 * with WriteUser need a non-empty user id; without one they throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace PSSDB
{
    /// <summary>
    /// Класс реализует работу с настройками.
    /// </summary>
    public sealed class PSDBParamManager
    {
        /// <summary>
        /// While true, writes are collected in f_change_log instead of being stored one by one, so
        /// a batch of setting changes reaches the table only when SaveData runs or this is set back
        /// to false.
        /// </summary>
        public bool DelayedMode { get { return f_delayed_mode; }
            set 
            {
                // Assigning the current value does nothing, so setting true twice keeps the
                // pending log instead of replacing it with an empty one.
                if (f_delayed_mode != value)
                {
                    // Switching on creates a fresh log, which InternalWriteGlobal and
                    // InternalWriteUser need because they index into it whenever f_delayed_mode is
                    // true.
                    if (value)
                        f_change_log = new Dictionary <string , PSDBParam>();
                    else
                    {
                        // SaveData must run before the log is set to null; the other way round,
                        // SaveData would see null and every pending change would be lost.
                        SaveData();
                        f_change_log = null;
                    }
                    // The flag is updated last, so during the flush above the manager still counts
                    // as being in delayed mode.
                    f_delayed_mode = value;
                }
            } 
        }

        // 
        // Значения общих параметров.
        //

        // Версия БД.
        public int Version
        {
            // Missing key gives 0; the int is stored as the four bytes produced by
            // BitConverter.GetBytes.
            get { return ReadGlobal<int>("VERSION", 0); }
            set { WriteGlobal<int>("VERSION", value); }
        }

        // Идентификатор базы.
        public Guid ID
        {
            // An unset database id reads as Guid.Empty. A Guid matches none of the explicit
            // branches in Serialize and Deserialize, so it goes through the IsSerializable
            // fallback.
            get { return ReadGlobal<Guid>("ID", Guid.Empty); }
            set { WriteGlobal<Guid>("ID", value); }
        }

        // Запрашивать подтверждение перед выходом.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool ConfirmExit
        {
            // Unlike Version and ID, this and most of the following settings carry the
            // PSPublicParam attribute with the Global type.
            get { return ReadGlobal<bool>("CONFIRM_EXIT", true); }
            set { WriteGlobal<bool>("CONFIRM_EXIT", value); }
        }

        // Смещение видеопотока в миллисекундах.
        [PSPublicParam(PSPublicParamType.Global)]
        public int VideoAdvance
        {
            // The default of 3000 milliseconds is an offset of three seconds.
            get { return ReadGlobal<int>("VIDEO_ADVANCE", 3000); }
            set { WriteGlobal<int>("VIDEO_ADVANCE", value); }
        }

        // Шаг при переходе к следующей/предыдущей дате.
        [PSPublicParam(PSPublicParamType.Global)]
        public int DateInterval
        {
            get { return ReadGlobal<int>("DATE_INTERVAL", 1); }
            set { WriteGlobal<int>("DATE_INTERVAL", value); }
        }

        // Использовать текущую дату.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool DateNowUse
        {
            get { return ReadGlobal<bool>("DATE_NOW_USE", true); }
            set { WriteGlobal<bool>("DATE_NOW_USE", value); }
        }

        // Показывать нарушения в реальном времени.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool ShowViolationsLive
        {
            get { return ReadGlobal<bool>("SHOW_VIOLATIONS_LIVE", true); }
            set { WriteGlobal<bool>("SHOW_VIOLATIONS_LIVE", value); }
        }

        // Показывать нарушения из архива.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool ShowViolationsArchive
        {
            get { return ReadGlobal<bool>("SHOW_VIOLATIONS_ARCHIVE", true); }
            set { WriteGlobal<bool>("SHOW_VIOLATIONS_ARCHIVE", value); }
        }

        // Показывать всплывающие подсказки для нарушений архива.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool ShowToolTipArchive
        {
            get { return ReadGlobal<bool>("SHOW_TOOLTIP_ARCHIVE", false); }
            set { WriteGlobal<bool>("SHOW_TOOLTIP_ARCHIVE", value); }
        }

        // Идентификатор титров глобального уровня.
        [PSPublicParam(PSPublicParamType.Global)]
        public int GlobalTitlerCode
        {
            // GetGlobalTitler looks up the titler by this code, so with nothing stored it asks for
            // key 3.
            get { return ReadGlobal<int>("GLOBAL_TITLER_CODE", 3); }
            set { WriteGlobal<int>("GLOBAL_TITLER_CODE", value); }
        }

        // Автоматически подтверждать отредактированные нарушения.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool ApproveEditedViolation
        {
            get { return ReadGlobal<bool>("APPROVE_EDITED_VIOLATION", false); }
            set { WriteGlobal<bool>("APPROVE_EDITED_VIOLATION", value); }
        }
        // Использовать контекст документа.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool UseDocumentContext
        {
            get { return ReadGlobal<bool>("USE_DOCUMENT_CONTEXT", false); }
            set { WriteGlobal<bool>("USE_DOCUMENT_CONTEXT", value); }
        }

        // Параметры линий на временной шкале
        // Цвет, выделения нарушений видеоконтроля в реальном времени.
        [PSPublicParam(PSPublicParamType.Global)]
        public Color LineLiveColor
        {
            // Colors are kept as the UTF-8 text of Color.ToString, for example "#FFFFA500" for the
            // default orange, and parsed back with ColorConverter.
            get { return ReadGlobal<Color>("LINE_LIVE_COLOR", Colors.Orange); }
            set { WriteGlobal<Color>("LINE_LIVE_COLOR", value); }
        }

        // Толщина линии, выделения нарушений видеоконтроля в реальном времени.
        [PSPublicParam(PSPublicParamType.Global)]
        public int LineLiveThickness
        {
            get { return ReadGlobal<int>("LINE_LIVE_THICKNESS", 5); }
            set { WriteGlobal<int>("LINE_LIVE_THICKNESS", value); }
        }

        // Использовать линию для нарушений видеоконтроля из архива.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool UseLineArchive
        {
            get { return ReadGlobal<bool>("USE_LINE_ARCHIVE", false); }
            set { WriteGlobal<bool>("USE_LINE_ARCHIVE", value); }
        }

        // Цвет, выделения нарушений видеоконтроля из архива.
        [PSPublicParam(PSPublicParamType.Global)]
        public Color LineArchColor
        {
            get { return ReadGlobal<Color>("LINE_ARCHIVE_COLOR", Colors.Brown); }
            set { WriteGlobal<Color>("LINE_ARCHIVE_COLOR", value); }
        }

        // Толщина линии, выделения нарушений видеоконтроля из архива.
        [PSPublicParam(PSPublicParamType.Global)]
        public int LineArchThickness
        {
            get { return ReadGlobal<int>("LINE_ARCHIVE_THICKNESS", 5); }
            set { WriteGlobal<int>("LINE_ARCHIVE_THICKNESS", value); }
        }


        // Сглаживание стыка данных видеоконтроля из архива и в реальном вермени, сек.
        [PSPublicParam(PSPublicParamType.Global)]
        public int LiveToArchiveDeltaS
        {
            // Value is in seconds, as the S suffix of the key says; default 15.
            get { return ReadGlobal<int>("LIVE_TO_ARCHIVE_DELTA_S", 15); }
            set { WriteGlobal<int>("LIVE_TO_ARCHIVE_DELTA_S", value); }
        }

        // Сглаживание конца фрагмента данных видеоконтроля,сек.
        [PSPublicParam(PSPublicParamType.Global)]
        public int FragmentEndDeltaS
        {
            // Value is in seconds; default 30, twice the live-to-archive smoothing above.
            get { return ReadGlobal<int>("FRAGMENT_END_DELTA_S", 30); }
            set { WriteGlobal<int>("FRAGMENT_END_DELTA_S", value); }
        }

        // Выводить отчеты за интервал времени.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool SaveServerReportsTime
        {
            get { return ReadGlobal<bool>("SAVE_SERVER_REPORTS_TIME", false); }
            set { WriteGlobal<bool>("SAVE_SERVER_REPORTS_TIME", value); }
        }

        // Время начала и окончания интервала отчетов.
        public TimeSpan ServerReportsTimeStart
        {
            // Reads from the user cache, so this throws InvalidOperationException when the manager
            // was built with an empty user id.
            get { return ReadUser<TimeSpan>("SERVER_REPORTS_START", TimeSpan.Zero); }
            set { WriteUser<TimeSpan>("SERVER_REPORTS_START", value); }
        }
        /// <summary>
        /// Same per-user storage rule as ServerReportsTimeStart; both default to TimeSpan.Zero and
        /// are stored as tick counts.
        /// </summary>
        public TimeSpan ServerReportsTimeEnd
        {
            get { return ReadUser<TimeSpan>("SERVER_REPORTS_END", TimeSpan.Zero); }
            set { WriteUser<TimeSpan>("SERVER_REPORTS_END", value); }
        }

        // Скрывать в списке нарушений ручные.
        [PSPublicParam(PSPublicParamType.Global)]
        public bool HideManualViolation
        {
            get { return ReadGlobal<bool>("HIDE_MANUAL_VIOLATION", false); }
            set { WriteGlobal<bool>("HIDE_MANUAL_VIOLATION", value); }
        }

        // Интервал поиска кадров для оповещения о сбое работы видеоподсистемы (в минутах).
        [PSPublicParam(PSPublicParamType.Global)]
        public int SearchCheckIntervalM
        {
            // Interval in minutes, default 30, read like every other global int.
            get { return ReadGlobal<int>("SEARCH_CHECK_INTERVAL_M", 30); }
            set { WriteGlobal<int>("SEARCH_CHECK_INTERVAL_M", value); }
        }

        // Кол-во касс
        [PSPublicParam(PSPublicParamType.Global)]
        public int CashCount
        {
            get { return ReadGlobal<int>("CASH_COUNT", 1); }
            set { WriteGlobal<int>("CASH_COUNT", value); }
        }
        // Кол-во кассовых терминалов в каждой кассе        
        [PSPublicParam(PSPublicParamType.Global)]
        public int CashWorkCount
        {
            get { return ReadGlobal<int>("CASH_WORK_COUNT", 1); }
            set { WriteGlobal<int>("CASH_WORK_COUNT", value); }
        }

        // интервал проверки статуса терминала
        [PSPublicParam(PSPublicParamType.Global)]
        public int CashActiveInterval
        {
            get { return ReadGlobal<int>("CASH_ACTIVE_INTERVAL", 1); }
            set { WriteGlobal<int>("CASH_ACTIVE_INTERVAL", value); }
        }
        // URL, для отправки отчетов о работе кассового терминала
        [PSPublicParam(PSPublicParamType.Global)]
        public String ReportURL
        {
            // Strings are stored as UTF-8 bytes; an absent key returns the empty-string default
            // given here.
            get { return ReadGlobal<string>("REPORT_URL", ""); }
            set { WriteGlobal<string>("REPORT_URL", value); }
        }
        // Аутенфикация для входа в панель отчетов
        [PSPublicParam(PSPublicParamType.Global)]
        public String ReportCredentials
        {
            get { return ReadGlobal<string>("REPORT_CREDENTIALS", ""); }
            set { WriteGlobal<string>("REPORT_CREDENTIALS", value); }
        }

        // SQL сервер Orion
        [PSPublicParam(PSPublicParamType.Global)]
        public String OrionDB
        {
            get { return ReadGlobal<string>("ORION_DB", ""); }
            set { WriteGlobal<string>("ORION_DB", value); }
        }
        // COM сервер Orion
        [PSPublicParam(PSPublicParamType.Global)]
        public String OrionCOM
        {
            get { return ReadGlobal<string>("ORION_COM", ""); }
            set { WriteGlobal<string>("ORION_COM", value); }
        }

        // Список отслеживаемых событий контроллеров (Orion)
        private int[] ALARM_EVENTS = new[] { 2, 37, 40, 46, 149, 187, 189, 198, 190, 202, 214, 215, 217, 219, 250, 5000 };
        [PSPublicParam(PSPublicParamType.Global)]
        public string OrionAlarmEvents
        {
            // With nothing stored, the default is ALARM_EVENTS joined with commas and no spaces,
            // so "2,37,40,…" is returned. Callers receive text, not the array, and must split it
            // themselves.
            get { return ReadGlobal<string>("ORION_ALARM_EVENTS", String.Join(",", ALARM_EVENTS)); }
            set { WriteGlobal<string>("ORION_ALARM_EVENTS", value); }
        }

        // Модуль Orion активен
        [PSPublicParam(PSPublicParamType.Global)]
        public bool OrionIsActive
        {
            get { return ReadGlobal<bool>("ORION_IS_ACTIVE", false); }
            set { WriteGlobal<bool>("ORION_IS_ACTIVE", value); }
        }

        // Модуль Видеоконтроль активен
        [PSPublicParam(PSPublicParamType.Global)]
        public bool VideoIsActive
        {
            get { return ReadGlobal<bool>("VIDEO_IS_ACTIVE", false); }
            set { WriteGlobal<bool>("VIDEO_IS_ACTIVE", value); }
        }

        // Модуль Касса активен
        [PSPublicParam(PSPublicParamType.Global)]
        public bool CashIsActive
        {
            get { return ReadGlobal<bool>("CASH_IS_ACTIVE", false); }
            set { WriteGlobal<bool>("CASH_IS_ACTIVE", value); }
        }

        // Модуль Пинг серверов активен
        [PSPublicParam(PSPublicParamType.Global)]
        public bool SrvPingIsActive
        {
            get { return ReadGlobal<bool>("SRVPING_IS_ACTIVE", false); }
            set { WriteGlobal<bool>("SRVPING_IS_ACTIVE", value); }
        }

        // Модуль Регламентные работы активен
        [PSPublicParam(PSPublicParamType.Global)]
        public bool ReglamentIsActive
        {
            get { return ReadGlobal<bool>("REGLAMENT_IS_ACTIVE", false); }
            set { WriteGlobal<bool>("REGLAMENT_IS_ACTIVE", value); }
        }

        // Сылать Тикеты активен
        [PSPublicParam(PSPublicParamType.Global)]
        public bool SendTicketsActive
        {
            get { return ReadGlobal<bool>("SEND_TICKETS", false); }
            set { WriteGlobal<bool>("SEND_TICKETS", value); }
        }
        // Адрес модуля, который отправляет Тикеты
        [PSPublicParam(PSPublicParamType.Global)]
        public String TicketSenderAddress
        {
            get { return ReadGlobal<string>("TICKET_SENDER_ADDRESS", ""); }
            set { WriteGlobal<string>("TICKET_SENDER_ADDRESS", value); }
        }
        // Адреса сервисов, куда отправляеются тикеты
        [PSPublicParam(PSPublicParamType.Global)]
        public String TicketAddresses
        {
            get { return ReadGlobal<string>("TICKET_ADDRESSES", ""); }
            set { WriteGlobal<string>("TICKET_ADDRESSES", value); }
        }
        // IP для доступа к сервису который отправляет подтверждения
        [PSPublicParam(PSPublicParamType.Global)]
        public String TicketIPConfirm
        {
            get { return ReadGlobal<string>("TICKET_IP_CONFIRM", ""); }
            set { WriteGlobal<string>("TICKET_IP_CONFIRM", value); }
        }
        // Использовать дополнительные адреса
        [PSPublicParam(PSPublicParamType.Global)]
        public bool UseAdditionalAddresses
        {
            get { return ReadGlobal<bool>("USE_ADDITIONAL_ADDR", false); }
            set { WriteGlobal<bool>("USE_ADDITIONAL_ADDR", value); }
        }
        // Отправка подтверждения о закрытии тикетов
        [PSPublicParam(PSPublicParamType.Global)]
        public bool TicketClosedSend
        {
            get { return ReadGlobal<bool>("TICKET_CLOSED_SEND", false); }
            set { WriteGlobal<bool>("TICKET_CLOSED_SEND", value); }
        }

        // Сервер, отправляющий уведомления
        [PSPublicParam(PSPublicParamType.Global)]
        public String NTFSenderServer
        {
            get { return ReadGlobal<string>("NOTIFICATION_SENDER_SRV", ""); }
            set { WriteGlobal<string>("NOTIFICATION_SENDER_SRV", value); }
        }

        // Время начала работы уведомлений
        [PSPublicParam(PSPublicParamType.Global)]
        public DateTime NTFStartTime
        {
            // Default is a DateTime on DateTime.MinValue's date with a time of day of 08:00.
            // DateTime values are stored through ToBinary, so their Kind is kept together with the
            // ticks.
            get { return ReadGlobal<DateTime>("NOTIFICATION_START_TIME", DateTime.MinValue.Date + TimeSpan.FromHours(8)); }
            set { WriteGlobal<DateTime>("NOTIFICATION_START_TIME", value); }
        }
        // Время окончания работы уведомлений
        [PSPublicParam(PSPublicParamType.Global)]
        public DateTime NTFEndTime
        {
            // Default is the same minimum date at 20:00, twelve hours after the start default.
            get { return ReadGlobal<DateTime>("NOTIFICATION_END_TIME", DateTime.MinValue.Date + TimeSpan.FromHours(20)); }
            set { WriteGlobal<DateTime>("NOTIFICATION_END_TIME", value); }
        }
        // Модуль Нотификаций о нарушениях Видеоконтроля активен
        [PSPublicParam(PSPublicParamType.Global)]
        public bool NTFViolationIsActive
        {
            get { return ReadGlobal<bool>("NOTIFICATION_VIOL_ISACTIVE", false); }
            set { WriteGlobal<bool>("NOTIFICATION_VIOL_ISACTIVE", value); }
        }
        // Отпрака Нотификаций о нарушениях Видеоконтроля: каждое нарушение
        [PSPublicParam(PSPublicParamType.Global)]
        public bool NTFViolationSendEach
        {
            get { return ReadGlobal<bool>("NOTIFICATION_VIOL_EACH", true); }
            set { WriteGlobal<bool>("NOTIFICATION_VIOL_EACH", value); }
        }
        // Отпрака Нотификаций о нарушениях Видеоконтроля: статистика
        [PSPublicParam(PSPublicParamType.Global)]
        public bool NTFViolationSendStat
        {
            get { return ReadGlobal<bool>("NOTIFICATION_VIOL_STAT", false); }
            set { WriteGlobal<bool>("NOTIFICATION_VIOL_STAT", value); }
        }
        // Отпрака Нотификаций о нарушениях Видеоконтроля: интервал отправки статистики (в минутах)
        [PSPublicParam(PSPublicParamType.Global)]
        public int NTFViolationSendStatMin
        {
            get { return ReadGlobal<int>("NOTIFICATION_VIOL_STATMIN", 30); }
            set { WriteGlobal<int>("NOTIFICATION_VIOL_STATMIN", value); }
        }
        // İîòèôèêàöèè Telegram ChatID(-Êè) â ôîðìàòå: 123456789, -987654321, 987654321
        [PSPublicParam(PSPublicParamType.Global)]
        public string NTFViolationTelegram
        {
            get { return ReadGlobal<string>("NOTIFICATION_VIOL_TELEGRAM", ""); }
            set { WriteGlobal<string>("NOTIFICATION_VIOL_TELEGRAM", value); }
        }
        // İîòèôèêàöèè E-Mail â ôîðìàòå: name1@mail.com, name2@mail.com
        [PSPublicParam(PSPublicParamType.Global)]
        public string NTFViolationEMail
        {
            get { return ReadGlobal<string>("NOTIFICATION_VIOL_EMAIL", ""); }
            set { WriteGlobal<string>("NOTIFICATION_VIOL_EMAIL", value); }
        }

        // Устройства реле для уведомлений
        [PSPublicParam(PSPublicParamType.Global)]
        public string NTFRelayDevices
        {
            get { return ReadGlobal<string>("NOTIFICATION_RELAY_DEVICES", ""); }
            set { WriteGlobal<string>("NOTIFICATION_RELAY_DEVICES", value); }
        }
        // Время (в секундах), которое будет активно реле
        [PSPublicParam(PSPublicParamType.Global)]
        public int NTFRelayActiveSec
        {
            get { return ReadGlobal<int>("NOTIFICATION_RELAY_ACTIVE", 15); }
            set { WriteGlobal<int>("NOTIFICATION_RELAY_ACTIVE", value); }
        }
        // ôèëüòð âèäååíàðóøåíèé*@* äëÿ NRToPs èç ìîäóëÿ ServiceBroker
        [PSPublicParam(PSPublicParamType.Global)]
        public string NTFRelayViolations
        {
            // Default is a comma-separated list of four codes kept as one string; the manager does
            // not parse it.
            get { return ReadGlobal<string>("NOTIFICATION_RELAY_VIOL", "1018,1021,1022,1035"); }
            set { WriteGlobal<string>("NOTIFICATION_RELAY_VIOL", value); }
        }
        // ôèëüòð âèäååíàðóøåíèé*@* äëÿ NRFlp èç ìîäóëÿ ServiceBroker
        [PSPublicParam(PSPublicParamType.Global)]
        public string NTFRelayViolationsFlicker
        {
            get { return ReadGlobal<string>("NOTIFICATION_RELAY_VIOL_FLICKER", "1021"); }
            set { WriteGlobal<string>("NOTIFICATION_RELAY_VIOL_FLICKER", value); }
        }
        // ÊÎÌÏÀÍÈß:+1+ÒÎÐÃªß;+2+ÀÇÑ;+F1+ªæ0;+F2+×0 - äëÿ NRToPe èç ìîäóëÿ ServiceBroker
        [PSPublicParam(PSPublicParamType.Global)]
        public string NTFRelayMap
        {
            get { return ReadGlobal<string>("NOTIFICATION_RELAY_MAP", ""); }
            set { WriteGlobal<string>("NOTIFICATION_RELAY_MAP", value); }
        }

        // Каталог с обновлениями
        [PSPublicParam(PSPublicParamType.Global)]
        public String RemoteDirectoryWithUpdates
        {
            get { return ReadGlobal<string>("REMOTE_DIRECTORY_WITH_UPDATES", ""); }
            set { WriteGlobal<string>("REMOTE_DIRECTORY_WITH_UPDATES", value); }
        }
        //
        // Значения пользовательских параметров.
        //

        // Последняя выбранная расскладка.
        public Guid LayoutGroupID
        {
            // Per-user value, stored under the current user's Guid rather than the empty Guid, so
            // each user keeps a separate layout group.
            get { return ReadUser<Guid>("LAYOUT_GROUP", Guid.Empty); }
            set { WriteUser<Guid>("LAYOUT_GROUP", value); }
        }

        // Отображение камер.
        public bool CamsShown
        {
            // Per-user flag, default true; like the other user settings, it throws if no user data
            // was loaded.
            get { return ReadUser<bool>("CAMS_SHOWN", true); }
            set { WriteUser<bool>("CAMS_SHOWN", value); }
        }

        /// <summary>
        /// Table that every read and write goes through; the constructor rejects null, so it is
        /// always set.
        /// </summary>
        TORDENO.DataModel.EntityTable<PSDBParam> f_table;
        /// <summary>
        /// Guid.Empty means no user: user data is then never loaded and user-level writes are
        /// refused.
        /// </summary>
        Guid f_user_id;
        /// <summary>
        /// Cache of global entries keyed by parameter id, compared case-insensitively as built in
        /// LoadData(Guid).
        /// </summary>
        Dictionary<string, byte[]> f_global_data;
        /// <summary>
        /// Cache for the current user; stays null when f_user_id is Guid.Empty.
        /// </summary>
        Dictionary<string, byte[]> f_user_data;
        bool f_delayed_mode;
        /// <summary>
        /// Pending records keyed by parameter id. The log exists only while f_delayed_mode is true
        /// and is null otherwise.
        /// </summary>
        Dictionary<string, PSDBParam> f_change_log;

        /// <summary>
        /// Loads both caches right away, so every getter works from memory after construction and
        /// reads do not query the table again until LoadData is called.
        /// </summary>
        public PSDBParamManager(TORDENO.DataModel.EntityTable<PSDBParam> table, Guid user_id)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            f_table = table;
            f_user_id = user_id;
            // f_delayed_mode is still false here, so LoadData skips clearing the change log, which
            // does not exist yet.
            LoadData();
        }

        // Получение титлера глобального уровня
        public PSDBTitler GetGlobalTitler()
        {
            // Casts the table's Database to SELRABEXDatabase and fetches the titler whose key is
            // the GlobalTitlerCode setting. This only works when the table belongs to that
            // database type; otherwise the cast throws.
            var titler = ((SELRABEXDatabase)f_table.Database).Titlers.GetByKey(GlobalTitlerCode);
            return titler;
        }

        // Действие над записью при открытии
        public PSDBRecordOpenAction VideoRecordOpenAction
        {
            // Fixed value, not read from storage, so it cannot be changed through the settings
            // table.
            get { return PSDBRecordOpenAction.Snapshot; }
        }

        // Загрузка настроек БД.
        public void LoadData()
        {
            // Global entries are the records whose User is Guid.Empty; each call replaces the
            // cache with a new dictionary instead of merging into it.
            f_global_data = LoadData(Guid.Empty);
            // The user cache is reloaded only when a user id is set; with an empty id it stays as
            // it was, which is null.
            if (f_user_id != Guid.Empty)
                f_user_data = LoadData(f_user_id);
            // Reloading discards any pending delayed writes, because the freshly loaded caches
            // would otherwise disagree with the log; the mode itself stays on.
            if (f_delayed_mode)
                f_change_log.Clear();
        }
        
        // Принудительное сохранение всех отложенных изменений, в режиме f_delayed_mode.
        public void SaveData()
        {
            // Runs only when a log exists. Otherwise, for example outside delayed mode, it does
            // nothing.
            if (f_change_log != null)
                foreach (var id in new List <string>(f_change_log.Keys))
                {
                    // Keys are copied into a list first because removing entries from a Dictionary
                    // while enumerating its key collection throws. Each entry is removed only
                    // after its InsertOrUpdate returns, so if one throws, it and the later entries
                    // remain in the log.
                    f_change_log[id].InsertOrUpdate();
                    f_change_log.Remove(id);
                }
        }
        
        // Чтение глобального параметра.
        public T ReadGlobal <T>(string id, T defa)
        {
            // Blank or whitespace ids are rejected before any lookup.
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentOutOfRangeException("id");
            byte[] data;
            // Lookup ignores case because of the comparer used in LoadData(Guid), so "version"
            // finds the entry stored as "VERSION".
            if (!f_global_data.TryGetValue(id, out data))
                return defa;
            // A key that is present but holds zero bytes does not return defa: Deserialize then
            // yields default(T) for value types, for example false for a bool, and null otherwise.
            return Deserialize<T>(data);
        }

        // Чтение пользовательского параметра.
        public T ReadUser<T>(string id, T defa)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentOutOfRangeException("id");
            // Reached when the manager was built with Guid.Empty as the user id, since the user
            // cache is then never loaded.
            if (f_user_data == null)
                throw new InvalidOperationException("Данные пользователей не загружены.");
            byte[] data;
            if (!f_user_data.TryGetValue(id, out data))
                return defa;
            return Deserialize <T>(data);
        }

        // Запись глобального параметра.
        public void WriteGlobal<T>(string id, T value)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentOutOfRangeException("id");
            // The record is written or logged before the cache is updated, so if InsertOrUpdate
            // throws, the in-memory value keeps its old contents.
            var data = Serialize <T>(value);
            InternalWriteGlobal(id, data);
            // Updating the cache right away means a read straight after a delayed write already
            // returns the new value, even though the table has not been written yet.
            f_global_data[id] = data;
        }

        // Запись пользовательского параметра.
        public void WriteUser <T>(string id, T value)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentOutOfRangeException("id");
            // Checks the user id as well as the cache, so a user record is never created with an
            // empty user Guid.
            if (f_user_data == null || f_user_id == Guid.Empty)
                throw new InvalidOperationException("Данные пользователеей не загружены.");
            var data = Serialize<T>(value);
            InternalWriteUser(id, data);
            f_user_data[id] = data;
        }

        // Внутренняя запись данных в БД.
        private void InternalWriteUser(string id, byte[] data)
        {
            // A new record is built on each write instead of reusing a loaded one; InsertOrUpdate
            // is relied on to overwrite the existing row for the same id and user.
            var entity = f_table.CreateEntityRecord();
            entity.ID = id;
            entity.User = f_user_id;
            entity.Data = data;
            // In delayed mode, a later write to the same id replaces the earlier record in the
            // log, so only the last value of that id is flushed.
            if (f_delayed_mode)
                f_change_log[id] = entity;
            else
                entity.InsertOrUpdate();
        }

        // Внутренняя запись данных в БД.
        private void InternalWriteGlobal(string id, byte[] data)
        {
            var entity = f_table.CreateEntityRecord();
            entity.ID = id;
            // An empty user Guid marks the record as global, which is how LoadData(Guid.Empty)
            // finds it again.
            entity.User = Guid.Empty;
            entity.Data = data;
            if (f_delayed_mode)
                f_change_log[id] = entity;
            else
                entity.InsertOrUpdate();
        }

        // Загрузка данных пользователя.
        private Dictionary<string, byte[]> LoadData(Guid guid)
        {
            // Ignoring case makes ids that differ only in letter case land on one entry; if the
            // table holds several such rows, the one read last wins.
            var result = new Dictionary<string, byte[]>(StringComparer.InvariantCultureIgnoreCase);
            // Selects only the rows whose User equals the given Guid, so global and user entries
            // never mix in one result.
            foreach (var entity in f_table.Select(i => i.User == guid))
            {
                result[entity.ID] = entity.Data;
            }
            return result;
        }

        //
        // Внутренние функции.
        //
        static T dynamic_cast <T>(object source)
        {
            // Plain cast through object. When T is a value type it unboxes, so the boxed value
            // must be exactly of type T or an InvalidCastException is thrown.
            return (T)source;
        }
        /// <summary>
        /// Reverses Serialize by testing typeof(T) against a fixed chain of types. Numbers, bool
        /// and char go through BitConverter, DateTime through FromBinary, TimeSpan through ticks,
        /// decimal through OA currency, strings and colors through UTF-8 text, and other
        /// serializable types through LORSAVIO.PSBinary.
        /// </summary>
        T Deserialize <T>(byte[] data)
        {
            // The branches depend only on the static type T, not on the stored bytes, so data
            // written as one type and read as another is read without any check.
            var sourceType = typeof(T);
            // Null or zero-length data never reaches the converters below, which would fail on an
            // empty array.
            if (data == null || data.Length == 0)
            {
                // Gives default(T) for value types (0, false, TimeSpan.Zero, a zero Color) and
                // null for reference types, regardless of the default the caller passed to
                // ReadGlobal or ReadUser.
                return sourceType.IsValueType ?
                    default(T) :
                    dynamic_cast<T>(null);
            }
            else if (sourceType.Equals(typeof(byte[])))
                return dynamic_cast <T>(data);
            else if (sourceType.Equals(typeof(byte)) || sourceType.Equals(typeof(sbyte)))
                return dynamic_cast <T>(data[0]);
            else if (sourceType.Equals(typeof(string)))
                return dynamic_cast<T>(System.Text.Encoding.UTF8.GetString(data));
            else if (sourceType.Equals(typeof(decimal)))
                return dynamic_cast<T>(decimal.FromOACurrency(BitConverter.ToInt64(data, 0)));
            else if (sourceType.Equals(typeof(bool)))
                return dynamic_cast<T>(BitConverter.ToBoolean(data, 0));
            else if (sourceType.Equals(typeof(char)))
                return dynamic_cast<T>(BitConverter.ToChar(data, 0));
            else if (sourceType.Equals(typeof(double)))
                return dynamic_cast<T>(BitConverter.ToDouble(data, 0));
            else if (sourceType.Equals(typeof(short)))
                return dynamic_cast<T>(BitConverter.ToInt16(data, 0));
            else if (sourceType.Equals(typeof(int)))
                return dynamic_cast<T>(BitConverter.ToInt32(data, 0));
            else if (sourceType.Equals(typeof(long)))
                return dynamic_cast<T>(BitConverter.ToInt64(data, 0));
            else if (sourceType.Equals(typeof(float)))
                return dynamic_cast<T>(BitConverter.ToSingle(data, 0));
            else if (sourceType.Equals(typeof(ushort)))
                return dynamic_cast<T>(BitConverter.ToUInt16(data, 0));
            else if (sourceType.Equals(typeof(uint)))
                return dynamic_cast<T>(BitConverter.ToUInt32(data, 0));
            else if (sourceType.Equals(typeof(ulong)))
                return dynamic_cast<T>(BitConverter.ToUInt64(data, 0));
            else if (sourceType.Equals(typeof(DateTime)))
                return dynamic_cast<T>(DateTime.FromBinary(BitConverter.ToInt64(data, 0)));
            else if (sourceType.Equals(typeof(TimeSpan)))
                return dynamic_cast<T>(TimeSpan.FromTicks(BitConverter.ToInt64(data, 0)));
            else if (sourceType.Equals(typeof(Color)))
                return dynamic_cast<T>(System.Windows.Media.ColorConverter.ConvertFromString(System.Text.Encoding.UTF8.GetString(data)));
            else if (sourceType.IsSerializable)
                return dynamic_cast<T>(LORSAVIO.PSBinary.Deserialize(data));
            // Reached only for a type that is neither in the list above nor marked serializable,
            // so such types cannot be stored by this class.
            throw new InvalidCastException(string.Format("Невозможно сеариализовать {0}.", sourceType));
        }
        /// <summary>
        /// Order of the checks matters: byte[] and string are also serializable types, so their
        /// explicit branches must come before the IsSerializable fallback. Example for decimal:
        /// 1.5m becomes OA currency 15000, stored as eight bytes, and Deserialize divides by 10000
        /// to give 1.5 again.
        /// </summary>
        byte[] Serialize <T>(T value)
        {
            // Values go through Convert.ToXxx because T is not known to be that type at compile
            // time; the type test above guarantees the conversion does not change the value.
            var sourceType = typeof(T);
            // Null reference values are stored as an empty array. Deserialize turns that back into
            // null, so a null written here reads back as null, not as the caller's default.
            if (!sourceType.IsValueType && value == null)
                return new byte[0];
            else if (sourceType.Equals(typeof(byte[])))
                return (byte[])(object)value;
            else if (sourceType.Equals(typeof(byte)) || sourceType.Equals(typeof(sbyte)))
                return new byte[1] { Convert.ToByte(value) };
            else if (sourceType.Equals(typeof(string)))
                return System.Text.Encoding.UTF8.GetBytes(value.ToString());
            else if (sourceType.Equals(typeof(decimal)))
                return BitConverter.GetBytes(Decimal.ToOACurrency(Convert.ToDecimal(value)));
            else if (sourceType.Equals(typeof(bool)))
                return BitConverter.GetBytes(Convert.ToBoolean(value));
            else if (sourceType.Equals(typeof(char)))
                return BitConverter.GetBytes(Convert.ToChar(value));
            else if (sourceType.Equals(typeof(double)))
                return BitConverter.GetBytes(Convert.ToDouble(value));
            else if (sourceType.Equals(typeof(short)))
                return BitConverter.GetBytes(Convert.ToInt16(value));
            else if (sourceType.Equals(typeof(int)))
                return BitConverter.GetBytes(Convert.ToInt32(value));
            else if (sourceType.Equals(typeof(long)))
                return BitConverter.GetBytes(Convert.ToInt64(value));
            else if (sourceType.Equals(typeof(float)))
                return BitConverter.GetBytes(Convert.ToSingle(value));
            else if (sourceType.Equals(typeof(ushort)))
                return BitConverter.GetBytes(Convert.ToUInt16(value));
            else if (sourceType.Equals(typeof(uint)))
                return BitConverter.GetBytes(Convert.ToUInt32(value));
            else if (sourceType.Equals(typeof(ulong)))
                return BitConverter.GetBytes(Convert.ToUInt64(value));
            else if (sourceType.Equals(typeof(DateTime)))
                return BitConverter.GetBytes(Convert.ToDateTime(value).ToBinary());
            else if (sourceType.Equals(typeof(TimeSpan)))
                return BitConverter.GetBytes(((TimeSpan)(object)value).Ticks);
            else if (sourceType.Equals(typeof(Color)))
                return System.Text.Encoding.UTF8.GetBytes(value.ToString());
            else if (sourceType.IsSerializable)
                return LORSAVIO.PSBinary.Serialize(value);
            // Any other type fails here, before InternalWriteGlobal or InternalWriteUser runs, so
            // neither the table nor the caches are touched.
            throw new InvalidCastException(string.Format("Невозможно сеариализовать {0}.", sourceType));
        }
    }
}
