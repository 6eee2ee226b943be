/*
 * Declares the entity database: one typed table per record kind, plus the routines that fill and
 * refresh default data. CreateDatabase lets the base class build the schema first. Then, with
 * triggers switched on, it runs a fixed sequence of DefaultUpdate seeders whose order matters
 * because later rows reference codes written earlier, and raises table triggers loaded from
 * SvrPostTriggers.dll. Finally it stamps DB_VERSION and a database ID through the parameter
 * manager. The check_exists flag makes most seeders add only missing rows instead of writing
 * unconditionally, and several seeders read files from the working directory. CreateHeader and
 * CreateDBInfo export the version and reference data for synchronisation.
 */
using PS3Intrf;
using TORDENO.DataModel;
using LORSAVIO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Xml.Linq;

namespace PSSDB
{
    /// <summary>
    /// База данных POS-Security
    /// </summary>
    [DMDatabase("PSSDB", "База данных POS-Security")]
    public sealed class SELRABEXDatabase : EntityDatabase
    {
        /// <summary>
        /// Текущая версия базы данных
        /// Её нужно увеличивать на один перед
        /// каждым изменением базы
        /// </summary>
        public const int DB_VERSION = 12;

        /// <summary>
        /// Активный POS-комлекс для представления.
        /// Имеет значение только для представлений.
        /// </summary>
        public PSDBPOSObject ActivePOSObject { get; set; }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="defination">Описание БД</param>
        /// <param name="provider">Провайдер данных</param>
        public SELRABEXDatabase(EntityDatabaseDef defination, IDataProvider provider)
            : base(defination, provider)
        {
            // Starts with no active POS object until a caller assigns one.
            ActivePOSObject = null;
        }

        #region TABLES

        /// <summary>
        /// Таблица всех POS-комлексов
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBPOSObject> POSObjects { get; private set; }
       
        /// <summary>
        /// Таблица всех касс
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBCash> Cashes { get; private set; }

        /// <summary>
        /// Таблица титровальщиков
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBTitler> Titlers { get; private set; }

        /// <summary>
        /// Таблица камер
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBCamera> Cameras { get; private set; }

        /// <summary>
        /// Таблица кассиров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBCashier> Cashiers { get; private set; }

        /// <summary>
        /// Таблица товаров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBGood> Goods  { get; private set; }

        /// <summary>
        /// Таблица документов
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBDocument> Documents { get; private set; }

        /// <summary>
        /// Таблица операций
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBTransaction> Transactions { get; private set; }

        /// <summary>
        /// Таблица категорий операций
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBOperRisk> OperRisks { get; private set; }

        /// <summary>
        /// Таблица кодов валют
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBCurrencyTypeRecord> Currencies { get; private set; }

        /// <summary>
        /// Таблица типов названия товаров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBEditTypeRecord> EditTypes { get; private set; }

        /// <summary>
        /// Таблица видов сервисных операций
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBServiceCodeRecord> ServiceCodes { get; private set; }

        /// <summary>
        /// Таблица типов упаковок
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBBoxTypeRecord> BoxTypes { get; private set; }

        /// <summary>
        /// Таблица типов весовых PLU
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBPointTypeRecord> PointTypes { get; private set; }

        /// <summary>
        /// Таблица типов акций
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBPromoTypeRecord> PromoTypes { get; private set; }

        /// <summary>
        /// Таблица типов проверяемых позиций в документе
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBInspectionTypeRecord> InspectionTypes { get; private set; }

        /// <summary>
        /// Таблица с документами отчетов
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBReport> Reports { get; private set; }

        /// <summary>
        /// Таблица типов моделей касс
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBModelIDRecord> CashModels { get; private set; }

        /// <summary>
        /// Таблица типов операций
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBOper> Opers { get; private set; }

        /// <summary>
        /// Таблица типов категорий нарушений
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBViolationCategory> ViolationCategories { get; private set; }

        /// <summary>
        /// Таблица типов нарушений
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBViolationType> ViolationTypes { get; private set; }

        /// <summary>
        /// Таблица нарушений
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBViolation> Violations { get; private set; }

        /// <summary>
        /// Таблица тревог очереди
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBQueueAlarm> QueueAlarms { get; private set; }

        /// <summary>
        /// Таблица состояний очереди
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBQueueStatus> QueueStatus { get; private set; }

        /// <summary>
        /// Таблица состояний полки
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBShelfStatus> ShelfStatus { get; private set; }

        /// <summary>
        /// Таблица форм поиска
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBFilterForm> FilterForms { get; private set; }

        /// <summary>
        /// Таблица групп фильтров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBFilterGroup> FilterGroups { get; private set; }

        /// <summary>
        /// Таблица фильтров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBFilter> Filters { get; private set; }

        /// <summary>
        /// Таблица типов документов
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBDocumentTypeRecord> DocumentTypes { get; private set; }

        /// <summary>
        /// Таблица типов кассиров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBCashierTypeRecord> CashierTypes { get; private set; }

        /// <summary>
        /// Таблица типов товаров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBGoodTypeRecord> GoodTypes { get; private set; }

        /// <summary>
        /// Таблица типов карт
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBCardTypeRecord> CardTypes { get; private set; }

        /// <summary>
        /// Таблица типов операций по картам
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBCardOperationTypeRecord> CardOperationTypes { get; private set; }

        /// <summary>
        /// Таблица типов ввода кодов
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBInputKindRecord> InputKinds { get; private set; }

        /// <summary>
        /// Таблица типов проведения платежей
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBPayTypeRecord> PayTypes { get; private set; }

        /// <summary>
        /// Таблица типов режимов
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBModeTypeRecord> ModeTypes { get; private set; }

        /// <summary>
        /// Таблица типов положений ключей
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBKeyStateRecord> KeyStates { get; private set; }

        /// <summary>
        /// Таблица типов датчиков
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBDeviceRecord> Devices { get; private set; }

        /// <summary>
        /// Таблица состояний элементов получаемых с сервера
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBElementStatus> ElementStatus { get; private set; }

        /// <summary>
        /// Таблица заявок
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBTicket> Tickets { get; private set; }

        /// <summary>
        /// Таблица меток источников устройства расчета
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBSourceRecord> Sources { get; private set; }

        /// <summary>
        /// Таблица расхождений
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBActDiffRecord> ActDiffTypes { get; private set; }

        /// <summary>
        /// Таблица из перечней товаров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBGoodList> GoodLists { get; private set; }

        /// <summary>
        /// Таблица связи товаров и перечней
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBGoodReference> GoodRefs { get; private set; }

        /// <summary>
        /// Таблица параметров
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBParam> Params { get; private set; }

        /// <summary>
        /// Таблица ролей
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBRole> Roles { get; private set; }

        /// <summary>
        /// Таблица пользователей
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBUser> Users { get; private set; }

        /// <summary>
        /// Таблица действий активности
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBActivityAction> ActivityActions { get; private set; }

        /// <summary>
        /// Таблица действий пользователей
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBActivityLog> ActivityLog { get; private set; }

        /// <summary>
        /// Таблица пользовательских групп света
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBLayoutGroup> LayoutGroups { get; private set; }

        /// <summary>
        /// Таблица пользовательских схем света
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBLayout> Layouts { get; private set; }

        /// <summary>
        /// Таблица камер входящих в пользовательские схемы света
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBLayoutData> LayoutData { get; private set; }

        /// <summary>
        /// Таблица камер входящих в пользовательские схемы света, которые не привязаны к конкретной POS-точке
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBLayoutGroupData> LayoutGroupData { get; private set; }

        /// <summary>
        /// Таблица для сервисных организаций
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBServiceOrganization> ServiceOrganizations { get; private set; }

        /// <summary>
        /// Таблица для работников обслуживающей организации
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBStaff> Staff { get; private set; }

        /// <summary>
        /// Таблица для графиков работы
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBStaffGraph> StaffGraph { get; private set; }

        /// <summary>
        /// Таблица для периодов контроля
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBStaffControl> StaffControl { get; private set; }

        /// <summary>
        /// Таблица для записи графика работ
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBStaffWork> StaffWork { get; private set; }

        /// <summary>
        /// Таблица для регламентов обслуживания
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBPeriod> Periods { get; private set; }

        /// <summary>
        /// Таблица приборов(контроллеров) Болид
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBBolidConfig> BolidConfigs { get; private set; }

        /// <summary>
        /// Таблица элементов Болид
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBBolidElement> BolidElements { get; private set; }

        /// <summary>
        /// Таблица приоритетов задач
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBServicePriority> ServicePriority { get; private set; }

        /// <summary>
        /// Таблица типов элементов
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBElementType> ElementTypes { get; private set; }

        /// <summary>
        /// Таблица для хранения истории заявки
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBTicketHistory> TicketHistory { get; private set; }

        /// <summary>
        /// Регламенты обслуживания
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBServiceReglament> ServiceReglament { get; private set; }

        /// <summary>
        /// Таблица по нарушениям
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBStatViolation> StatViolation { get; private set; }

        /// <summary>
        /// Таблица кассира по нарушениям
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBStatViolationCashier> StatViolationCashier { get; private set; }

        /// <summary>
        /// Таблица по настройке задач для диспетчера
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBJobConfig> JobConfigs { get; private set; }

        /// <summary>
        /// Таблица по настройке рассылки для телеграм
        /// </summary>
        [DMTableEntry]
        public EntityTable<PSDBTelegramChat> TelegramChats { get; private set; }

        #endregion //TABLES

        /// <summary>
        /// Текущая конфигурация менеджера параметров.
        /// </summary>
        /// <param name="user_id">Код текущего пользователя</param>
        /// <returns>Менеджер параметров</returns>
        public PSDBParamManager CreateParamManager(Guid user_id)
        {
            // The manager works over the Params table for the given user id. Each call builds a
            // new manager object, so CreateDatabase and CreateHeader each get their own instance
            // over the same table.
            return new PSDBParamManager(Params, user_id);
        }

        /// <summary>
        /// Текущая конфигурация менеджера параметров для представлений и сервера
        /// </summary>
        /// <returns>Менеджер параметров</returns>
        public PSDBParamManager CreateParamManager()
        {
            // Delegates to the user-specific overload with Guid.Empty as the user id.
            // CreateDatabase and CreateHeader both use this overload, so the version one writes
            // and the other reads go through the same manager setup.
            return CreateParamManager(Guid.Empty);
        }

        /// <summary>
        /// Создать (если не существует) текущую конфигурацию базы данных
        /// </summary>
        public override void CreateDatabase(bool check_exists = false, string path_or_file = null, bool violation_default = false)
        {
            // The base call builds or checks the schema first, because every seeder below queries
            // or writes tables. The base always receives false for violation_default; the caller's
            // value is used only by DefaultUpdateViolationTypes further down.
            base.CreateDatabase(check_exists, path_or_file, false);
            // The caller's trigger setting is saved here and put back in the finally block, so the
            // flag is forced on only for the duration of seeding, even when a seeder throws.
            bool u = UseTriggers;
            UseTriggers = true;
            try
            {
                // Job configs come from embedded resources and read no other seeded table, so they
                // can run first.
                DefaultUpdateJobConfigs(check_exists);
                // The order of the next four calls is required when check_exists is true. Cameras
                // are seeded only when POS object 1 and titlers 1 and 2 exist, and cashes only
                // when POS object 1 has camera 1. Run out of order, those checks fail and the
                // dependent default rows are silently skipped.
                DefaultUpdatePOSObjects(check_exists);
                DefaultUpdateTitlers(check_exists);
                DefaultUpdateCameras(check_exists);
                DefaultUpdateCashes(check_exists);
                // Operation risks must be written before operations, since each operation row
                // stores a risk code from 1 to 5 that points at these rows.
                DefaultUpdateOperRisks(check_exists);
                DefaultUpdateOpers(check_exists);
                DefaultUpdateElTypes(check_exists);
                DefaultUpdateServicePriorities(check_exists);
                // This call takes violation_default rather than check_exists. True rewrites manual
                // and scenario violation types and their categories with default values; false
                // keeps existing rows and only refreshes their descriptive fields.
                DefaultUpdateViolationTypes(violation_default);
                DefaultUpdateGoodLists(check_exists);
                // Layouts link their group to POS object code 1, which DefaultUpdatePOSObjects
                // wrote earlier in this sequence.
                DefaultUpdateLayouts(check_exists);
                // Each reference table receives code/name pairs from the matching PSDBEnumNames
                // instance; DefaultUpdateReference decides when existing rows are rewritten.
                DefaultUpdateReference(check_exists, DocumentTypes, PSDBEnumNames<PSDBDocumentType>.Current);
                DefaultUpdateReference(check_exists, CashierTypes, PSDBEnumNames<PSDBCashierType>.Current);
                DefaultUpdateReference(check_exists, GoodTypes, PSDBEnumNames<PSDBGoodType>.Current);
                DefaultUpdateReference(check_exists, CardTypes, PSDBEnumNames<PSDBCardType>.Current);
                DefaultUpdateReference(check_exists, CardOperationTypes, PSDBEnumNames<PSDBCardOperationType>.Current);
                DefaultUpdateReference(check_exists, Devices, PSDBEnumNames<PSDBDeviceType>.Current);
                DefaultUpdateReference(check_exists, Sources, PSDBEnumNames<PSDBSourceType>.Current);
                DefaultUpdateReference(check_exists, ActDiffTypes, PSDBEnumNames<PSDBActDiffType>.Current);
                DefaultUpdateReference(check_exists, InputKinds, PSDBEnumNames<PSDBInputKind>.Current);
                DefaultUpdateReference(check_exists, PayTypes, PSDBEnumNames<PSDBPayType>.Current);
                DefaultUpdateReference(check_exists, ModeTypes, PSDBEnumNames<PSDBModeType>.Current);
                DefaultUpdateReference(check_exists, KeyStates, PSDBEnumNames<PSDBKeyState>.Current);
                DefaultUpdateReference(check_exists, ActivityActions, PSDBEnumNames<PSDBActivityActionType>.Current);
                DefaultUpdateReference(check_exists, Currencies, PSDBEnumNames<PSDBCurrencyType>.Current);
                DefaultUpdateReference(check_exists, ServiceCodes, PSDBEnumNames<PSDBServiceType>.Current);
                DefaultUpdateReference(check_exists, PromoTypes, PSDBEnumNames<PSDBPromoType>.Current);
                DefaultUpdateReference(check_exists, InspectionTypes, PSDBEnumNames<PSDBInspectionType>.Current);
                DefaultUpdateReference(check_exists, CashModels, PSDBEnumNames<PSDBModelType>.Current);
                DefaultUpdateReference(check_exists, EditTypes, PSDBEnumNames<PSDBEditType>.Current);
                DefaultUpdateReference(check_exists, BoxTypes, PSDBEnumNames<PSDBBoxType>.Current);
                DefaultUpdateReference(check_exists, PointTypes, PSDBEnumNames<PSDBPointType>.Current);
                // Filter forms, reports and periods do not depend on the rows above. Filter forms
                // and reports also read files from the working directory and leave their tables
                // alone when those files are absent.
                DefaultUpdateFilterForms(check_exists);
                
                DefaultUpdateReports(check_exists);
                DefaultUpdatePeriods(check_exists);

                // UseTriggers is still true here unless a seeder changed it. Only table-level
                // triggers are raised, once per table in Tables.OrderedList order. The first
                // GetTriggers call loads SvrPostTriggers.dll, and tables without registered
                // triggers return null and are skipped.
                if (UseTriggers)
                    foreach (BaseEntityTable t in Tables.OrderedList)
                    {
                        TableTriggers tt = GetTriggers(t);
                        if (tt != null)
                            tt.RaiseForTable();
                    }
            }
            finally
            {
                UseTriggers = u;
            }
            // Runs only after every seeder succeeded, since an exception leaves the try block
            // before this point; the version stamp therefore marks a database whose defaults were
            // fully applied.
            PSDBParamManager pm = CreateParamManager();
            pm.Version = DB_VERSION;
            // An ID that is already set is kept, so re-running CreateDatabase on an existing
            // database keeps its identity, and only a database without one gets a fresh Guid.
            if (pm.ID == Guid.Empty)
            {
                pm.ID = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Обновить информацию о задачах диспетчера
        /// </summary>
        public void DefaultUpdateJobConfigs(bool check_exists)
        {
            // Collects the schema name of every embedded job resource. The cleanup pass after the
            // loop deletes default configs whose schema is not in this list.
            var names = new List<string>();
            var ass = Assembly.GetExecutingAssembly();
            // Only manifest resources whose name ends with .xml are treated as job templates.
            var scnames = ass.GetManifestResourceNames().Where(i => i.EndsWith(".xml"));
            // all holds both default configs (IsDefault true), which mirror the embedded
            // templates, and user configs, which are copies with their own settings.
            EntityCompiledQuery<PSDBJobConfig> all = JobConfigs.SelectWithAutoSort();
            foreach (var res in scnames)
            {
                // The schema key is the last two dot-separated parts of the resource name. A
                // resource named Some.Namespace.PSDBCleaner.xml yields PSDBCleaner.xml, the same
                // form that is compared against the cleaner schema below.
                string[] parts = res.Split(new char[] { '.' });
                string shema = parts[parts.Length - 2] + "." + parts.Last();
                names.Add(shema);
                string xml = null;
                // The resource text is read fully and parsed; the root element must contain a
                // JobName child whose text becomes the config name.
                using (Stream fstream = ass.GetManifestResourceStream(res))
                    using (StreamReader sr = new StreamReader(fstream)) xml = sr.ReadToEnd();
                XDocument doc = XDocument.Parse(xml);
                var name = doc.Root.Element("JobName").Value;
                // The default record for this schema is reused when present, otherwise a new one
                // is created. Either way its name, XML and flags are overwritten from the
                // resource, and it is always left inactive.
                var scenario = all.FirstOrDefault(i => i.IsDefault && i.Shema == shema);
                if (scenario == null) scenario = JobConfigs.CreateEntityRecord();
                scenario.Shema = shema;
                scenario.Name = name;
                scenario.XMLSource = doc;
                scenario.IsActive = false;
                scenario.IsDefault = true;
                scenario.InsertOrUpdate();
                // Elements carrying an xid attribute are the merge points between the new template
                // and each user config of the same schema.
                var sync_keys = doc.Root.Descendants().Where(a => null != a.Attribute("xid"));
                // For every user config of this schema, values from the user's XML are copied onto
                // matching xid elements of the template, and the merged template then replaces the
                // user's XML. New template elements thus appear in user configs, while values the
                // user set on existing xid elements survive.
                foreach (var user in all.Where(i => !i.IsDefault && i.Shema == shema))
                {
                    var user_data = user.XMLSource.Root.Descendants().Where(a => null != a.Attribute("xid"));
                    foreach (var d in sync_keys)
                    {
                        string sync_key = d.Attribute("xid").Value;
                        // Matching is by xid value and takes the first user element with that
                        // value; template elements with no counterpart keep their template
                        // content.
                        XElement cur = user_data.FirstOrDefault(i => i.Attribute("xid").Value == sync_key);
                        if (null != cur)
                        {
                            // Text is copied only into leaf elements, so an element with children
                            // keeps its template structure. Attributes other than name are copied
                            // only when the user element has an attribute of the same name, so the
                            // template's name attributes are never overwritten.
                            if (!d.HasElements) d.Value = cur.Value;
                            foreach (var att in d.Attributes().Where(i => i.Name != "name"))
                            {
                                string aname = att.Name.LocalName;
                                XAttribute tm = cur.Attribute(aname);
                                if (null != tm)
                                {
                                    d.Attribute(aname).Value = tm.Value;
                                }
                            }
                        }
                    }
                    // The merged document is written back with InsertOrUpdate; the user config's
                    // IsActive and IsDefault values are not touched.
                    user.XMLSource = doc;
                    user.InsertOrUpdate();
                }
            }
            // Default configs whose schema no longer matches any embedded resource are deleted;
            // user configs are never removed here, even for schemas that no longer exist.
            foreach (var d in all.Where(i => i.IsDefault))
            {
                if (!names.Contains(d.Shema)) d.Delete();
            }
            // The cleaner job gets an active user copy when none exists: the default record for
            // PSDBCleaner.xml is cloned with a new ID, IsActive true and IsDefault false. If a
            // user copy already exists nothing changes, and if no record for that schema exists no
            // copy is made.
            string db_cleaner_shema = "PSDBCleaner.xml";
            if (all.Where(i => !i.IsDefault && i.Shema == db_cleaner_shema).FirstOrDefault() == null)
            {
                // At this point no user copy exists for the schema, so any record found is the
                // default one.
                PSDBJobConfig def = all.Where(i => i.Shema == db_cleaner_shema).FirstOrDefault();
                if (def != null)
                {
                    PSDBJobConfig copy = (PSDBJobConfig)def.CreateCopy();
                    copy.ID = Guid.NewGuid();
                    copy.IsActive = true;
                    copy.IsDefault = false;
                    copy.Insert();
                }
            }
        }

        /// <summary>
        /// Обновить информацию об отчётах
        /// </summary>
        public void DefaultUpdateReports(bool check_exists)
        {
            // ReportConfig.xml is resolved against the working directory; without it the Reports
            // table is left untouched.
            if (!File.Exists("ReportConfig.xml")) return;
            XDocument doc = XDocument.Load("ReportConfig.xml");
            // Every Report element must carry SName, Name and Hide attributes and have a parent
            // with a Name attribute, which is used as the report group.
            var reports = doc.Descendants("Report").ToList();
            PSDBReport rec;
            // The existing reports are read once before the loop, so records inserted during this
            // loop are not in this array.
            var db_reports = Reports.SelectWithAutoSort().ToArray();
            foreach (var report in reports)
            {
                string path = report.Attribute("SName").Value;
                // The file name is the text after the last '/'. For SName a/b/sales.rpt it is
                // sales.rpt; with no '/', LastIndexOf returns -1 and the whole SName is used. An
                // SName ending in '/' gives an empty name, and that entry is skipped.
                string rep_file = path.Substring(path.LastIndexOf('/') + 1);
                string name = report.Attribute("Name").Value;
                string hide = report.Attribute("Hide").Value;
                string group = report.Parent.Attribute("Name").Value;
                if (!String.IsNullOrEmpty(rep_file))
                {
                    // With check_exists false every entry is written from the XML; with true, only
                    // entries whose file name is not yet in the database are added.
                    if (!check_exists || db_reports.Count(i => i.FileName == rep_file) == 0)
                    {
                        rec = Reports.CreateEntityRecord();
                        rec.FileName = rep_file;
                        rec.Path = path;
                        rec.Name = name;
                        bool hiden;
                        // Hide is applied only when it parses as a boolean, such as True or false
                        // in any letter case; otherwise the record keeps its default value.
                        if (Boolean.TryParse(hide, out hiden))
                            rec.Hide = hiden;
                        rec.GroupName = group;
                        rec.InsertOrUpdate();
                    }
                    else
                    {
                        // For a known report the database is authoritative for Name, Path and
                        // Hide, which are copied back into the XML. The group from the XML is
                        // pushed into the database only when it differs.
                        rec = db_reports.Where(i => i.FileName == rep_file).First();
                        if (rec.GroupName != group)
                        {
                            rec.GroupName = group;
                            rec.Update();
                        }
                        report.Attribute("Name").Value = rec.Name;
                        report.Attribute("SName").Value = rec.Path;
                        report.Attribute("Hide").Value = rec.Hide.ToString();
                        // The file is saved after each matched report, so ReportConfig.xml is
                        // rewritten once per existing report rather than once per call.
                        doc.Save("ReportConfig.xml");
                    }
                }
            }
        }

        /// <summary>
        /// Обновить информацию о формах поиска
        /// FilterFormsBH.xml - Элемент - формат файла
        /// GrSearch, GrStat - Обязательные элементы с признаком IsReplace(Записи с таким признаком перезапишутся любым способом), с признаком IsDrop (Такие записи всегда удаляются)
        /// В случае если отсутствет элемент GrSearch, то файл forms_search.vmdata не перезапишет записи в базе,
        /// даже если в строке функции указано, что запись нужно перезаписать (check_exists = false).
        /// Аналогично для элемента GrStat(файл forms_stat.vmdata).
        /// </summary>
        public void DefaultUpdateFilterForms(bool check_exists)
        {
            // These are the values used when FilterFormsBH.xml is absent: check_exists alone
            // decides replacing, and nothing is cleared.
            bool ignore_check = false;
            bool replace = true;
            bool clear = false;
            if (File.Exists("FilterFormsBH.xml"))
            {
                // The root must be named FilterFormsBH. The explicit bool casts require
                // IgnoreCheckExists, Replace and Clear child elements with boolean text: a missing
                // element makes the cast throw ArgumentNullException, and unparsable text throws
                // FormatException.
                XElement xml = XDocument.Load("FilterFormsBH.xml").Root;
                if (xml.Name.LocalName != "FilterFormsBH") throw new FormatException("Неверный корневой элемент в FilterFormsBH.xml.");
                ignore_check = (bool)xml.Element("IgnoreCheckExists");
                replace = (bool)xml.Element("Replace");
                clear = (bool)xml.Element("Clear");
            }
            // Replace from the file counts only when IgnoreCheckExists is true; otherwise it is
            // overwritten by !check_exists. With check_exists true and no file, replace is false,
            // so only new forms are added; with IgnoreCheckExists and Replace both true, forms are
            // replaced even under check_exists. Clear is taken from the file in either case.
            if (!ignore_check) replace = !check_exists;
            UpdateFilterForms(replace, clear);
        }

        /// <summary>
        /// Обновтить информацию о формах поиска (forms_search.vmdata и forms_stat.vmdata)
        /// </summary>
        /// <param name="replace">true - перезаписывать имеющиеся. false - только добавлять новые</param>
        public void UpdateFilterForms(bool replace = true, bool clear = false)
        {
            // Clearing materialises all forms with ToArray before deleting, so rows are not
            // removed while the query is still being enumerated. It runs before either file is
            // read, so with clear true the files repopulate an empty table.
            if (clear)
                foreach (var i in FilterForms.Select().ToArray())
                    i.Delete();
            // The search file is applied before the stat file; each is optional and read from the
            // working directory.
            if (File.Exists("forms_search.vmdata"))
                UpdateFilterForms("forms_search.vmdata", replace);
            if (File.Exists("forms_stat.vmdata"))
                UpdateFilterForms("forms_stat.vmdata", replace);
        }

        /// <summary>
        /// Обновить информацию о формах поиска из указанного файла
        /// </summary>
        /// <param name="src_file">Файл данных</param>
        /// <param name="replace">true - перезаписывать имеющиеся. false - только добавлять новые</param>
        public void UpdateFilterForms(string src_file, bool replace = true)
        {
            // list buffers the records read since the previous form, such as filter groups, and
            // then the filters that follow a form. The file must be a stream of records in which
            // each filter form is preceded by its group and followed directly by its filters.
            var list = new List<PSDBRecord>();
            // rec is a one-record lookahead: when the inner loop reads a record that is not a
            // filter, that record stays in rec, and the outer loop handles it next without another
            // Read.
            PSDBRecord rec = null;
            using (DBReader reader = new DBReader(this, src_file))
            {
                while (true)
                {
                    if (rec == null)
                    {
                        var r = reader.Read();
                        // The end of the file was reached between forms, so buffered records that
                        // no form claimed are dropped.
                        if (r == null) return;
                        rec = (PSDBRecord)((BaseEntityRecord)r).UntypedValue;
                    }
                    if (rec is PSDBFilterForm)
                    {
                        var ff = (PSDBFilterForm)rec;
                        rec = null;
                        // An existing form matches by ID, or by the same Mode and Name, and
                        // SingleOrDefault throws if more than one form matches. With replace, the
                        // old form is deleted so the file's version is inserted; without replace,
                        // the file's form and its filters are read but skipped.
                        var old = ff.Database.FilterForms.Select(i => i.ID == ff.ID || (i.Mode == ff.Mode && i.Name == ff.Name)).SingleOrDefault();
                        if (old != null && replace)
                        {
                            old.Delete();
                            old = null;
                        }
                        // all records that the reader ran out while collecting filters, which ends
                        // the outer loop after this form is handled.
                        bool all = false;
                        while (true)
                        {
                            var r = reader.Read();
                            if (r == null)
                            {
                                all = true;
                                break;
                            }
                            rec = (PSDBRecord)((BaseEntityRecord)r).UntypedValue;
                            // The first record that is not a filter ends this form's run of
                            // filters and is kept in rec for the outer loop.
                            if (!(rec is PSDBFilter)) break;
                            list.Add(rec);
                            rec = null;
                        }
                        if (old == null)
                        {
                            // The form's group reference is bound to the buffered PSDBFilterGroup
                            // whose ID equals the group key. Single throws if the buffer holds no
                            // such group or several.
                            ff.Group.SetRecord(list.OfType<PSDBFilterGroup>().Single(i => i.ID == ff.Group.TypedKey));
                            ff.Group.TypedRecord.Delete();
                            ff.Insert();
                            // Only PSDBFilter records from the buffer are inserted, and only after
                            // the form they belong to.
                            foreach (var i in list.OfType<PSDBFilter>())
                            {
                                i.Insert();
                            }
                        }
                        // The buffer is cleared after each form, so groups read before one form
                        // are not available to the next.
                        list.Clear();
                        if (all) break;
                        continue;
                    }
                    // Records that are neither forms nor filters are buffered until the next form.
                    list.Add(rec);
                    rec = null;
                }
            }
        }

        private void DefaultUpdateReference(bool check_exists, BaseEntityTable table, IEnumerable<KeyValuePair<int, String>> values)
        {            
            // Each pair is a code and a display name. The code is the table's primary key and goes
            // into the code column; the name goes into the name column.
            foreach (var i in values)
            {
                // A row is written when check_exists is false, when no row with this code exists,
                // or always when values is one of the four listed name collections. Those four
                // tables therefore get their names rewritten on every run, while the others keep
                // edited names under check_exists.
                if (!check_exists || table.Count(table.Defination.PrimaryKey, table.PrimaryKeyFilter(i.Key)) <= 0 || values is PSDBDeviceTypes || values is PSDBDocumentTypes || values is PSDBPayTypes || values is PSDBCardOperationTypes)
                {
                    Record rec = table.CreateRecord();
                    rec["code"].Value = i.Key;
                    rec["name"].Value = i.Value;
                    table.InsertOrUpdate(rec);
                }
            }
        }

        /// <summary>
        /// Обновить информацию о перечнях товаров
        /// </summary>
        private void DefaultUpdateGoodLists(bool check_exists)
        {
            // Code 1005 is the only good list seeded.
            CreateGoodList(check_exists, 1005, "Товары подлежащие просмотру после инвентаризации");
        }

        private void CreateGoodList(bool check_exists, int code, string name)
        {
            // Under check_exists, a list is added only when no list with code 1005 exists.
            if (!check_exists || GoodLists.Count(GoodLists.GetFieldDef(i => i.Code), GoodLists.Filter(i => i.Code == 1005)) == 0)
            {
                PSDBGoodList list = GoodLists.CreateEntityRecord();
                list.Code = code;
                list.Name = name;
                list.InsertOrUpdate();
            }
        }

        /// <summary>
        /// Обновить информацию о типах нарушений
        /// </summary>
        private void DefaultUpdateViolationTypes(bool violation_default)
        {
            // Manual types are written first and report the offsets later added to scenario type
            // codes and category codes; both are 1 here.
            int cat_offset;
            int offset;
            DefaultUpdateManualViolationTypes(violation_default, out cat_offset, out offset);
            // PSStandartScenario.dll is loaded from the working directory. Without it only the
            // manual violation type is written.
            if (!File.Exists("PSStandartScenario.dll"))
                return;
            // LoadFrom loads the assembly from the working directory. GetTypes throws
            // ReflectionTypeLoadException if any type in it cannot be loaded, and that exception
            // propagates out of CreateDatabase.
            Assembly ass = Assembly.LoadFrom("PSStandartScenario.dll");
            foreach (Type t in ass.GetTypes())
            {
                // A scenario type qualifies when it implements both interfaces, looked up by
                // simple name, is not abstract, and has a public parameterless constructor, which
                // Activator.CreateInstance needs later.
                if (t.GetInterface("IPSScenario") != null && t.GetInterface("IPSScenarioPresentation") != null && !t.IsAbstract && null != t.GetConstructor(Type.EmptyTypes))
                {                    
                    // Only types marked with PSDBAutoCreateAttribute get a violation type; the
                    // attribute also supplies the initial IsOn value.
                    PSDBAutoCreateAttribute attr = t.GetCustomAttribute<PSDBAutoCreateAttribute>();
                    if (attr != null)
                    {
                        DefaultUpdateViolationType(violation_default, t, cat_offset, offset, attr);
                    }
                }
            }
        }



        /// <summary>
        /// Обновить информацию о типах "ручных" нарушений
        /// </summary>
        private void DefaultUpdateManualViolationTypes(bool violation_default, out int cat_offset, out int offset)
        {
            // Manual violation type code 1 is placed in category code 1.
            DefaultUpdateManualViolationType(violation_default, 1, "Ручные", 1, "Нарушение, регистрируемое оператором вручную", "");
            // The offsets shift scenario codes by one: a scenario whose DefaultCode is 5 and
            // DefaultCategoryCode is 2 is stored as type 6 in category 3.
            cat_offset = 1;
            offset = 1;
        }

        /// <summary>
        /// Обновить информацию об "ручном" нарушении
        /// </summary>
        private void DefaultUpdateManualViolationType(bool violation_default, int category_code, string category, int code, string name, string description)
        {
            PSDBViolationCategory cat = null;
            PSDBViolationType vt = null;
            // Unless defaults are forced, an existing category with this code is kept as it is;
            // with violation_default true the category is always rewritten with the default name.
            if (!violation_default)
            {
                cat = ViolationCategories.GetByKey(category_code);
            }
            if (cat == null) //Если категория отсутствует, то создаем её
            {
                cat = ViolationCategories.CreateEntityRecord();
                cat.Code = category_code;
                cat.Name = category;
                cat.InsertOrUpdate();
            }
            // A new or forced type starts switched off and off screen. An existing type in a
            // normal run only gets its name refreshed and keeps its comment, category and
            // switches.
            if (violation_default || ViolationTypes.Count(i => i.Code, i => i.Code == code) == 0)
            {
                vt = ViolationTypes.CreateEntityRecord();
                vt.Code = code;
                vt.Category.TypedKey = cat.Code;
                vt.Name = name;
                vt.Comment = description;
                vt.IsOn = false;
                vt.IsScreen = false;
                vt.InsertOrUpdate();
            }
            else
            {
                vt = ViolationTypes.GetByKey(code);
                if (vt != null)
                {
                    vt.Name = name;
                    vt.Update();
                }
            }
        }

        /// <summary>
        /// Обновить информацию о типе нарушения
        /// </summary>
        private void DefaultUpdateViolationType(bool violation_default, Type t, int cat_offset, int offset, PSDBAutoCreateAttribute attr)
        {
            PSDBViolationType vt = null;
            // The scenario is instantiated only to read its default code, name, description and
            // category and to serialise its default settings.
            IPSScenarioPresentation scn = (IPSScenarioPresentation)Activator.CreateInstance(t);
            // Same rule as for manual types: violation_default or a missing code rewrites the full
            // record; otherwise only descriptive fields are refreshed.
            if (violation_default || ViolationTypes.Count(i => i.Code, i => i.Code == scn.DefaultCode + offset) == 0)
            {
                vt = ViolationTypes.CreateEntityRecord();
                vt.Code = scn.DefaultCode + offset;
                vt.Name = scn.DefaultName;
                vt.Comment = scn.DefaultDescription;
                // The assembly is stored by file name only, and the type by its Type.ToString
                // text, which is the namespace-qualified name.
                vt.Assembly = Path.GetFileName(t.Assembly.Location);
                vt.Type = t.ToString();
                // The category is looked up by name but created with a code derived from
                // DefaultCategoryCode. A category with the same name under another code counts as
                // existing, and the type is still linked to the derived code.
                if (violation_default || ViolationCategories.Count(i => i.Code, i => i.Name == scn.DefaultCategory) == 0)
                {
                    PSDBViolationCategory cat = ViolationCategories.CreateEntityRecord();
                    cat.Code = scn.DefaultCategoryCode + cat_offset;
                    cat.Name = scn.DefaultCategory;
                    cat.InsertOrUpdate();
                }
                vt.Category.TypedKey = scn.DefaultCategoryCode + cat_offset;
                // Data holds the scenario's default settings as produced by PSBinaryConfig.Save.
                // It is written only on creation or forced reset.
                vt.Data = PSBinaryConfig.Save(scn);
                vt.IsOn = attr.IsOn;
                vt.InsertOrUpdate();
            }
            else
            {
                // The update branch refreshes name, comment and type name but leaves Data, IsOn,
                // Assembly and the category link as stored, so user settings survive.
                vt = ViolationTypes.GetByKey(scn.DefaultCode + offset);
                if (vt != null)
                {
                    vt.Name = scn.DefaultName;
                    vt.Comment = scn.DefaultDescription;
                    vt.Type = t.ToString();
                    vt.Update();
                }
            }
        }

        /// <summary>
        /// Обновить информацию о кассах
        /// </summary>
        private void DefaultUpdateCashes(bool check_exists)
        {
            // Under check_exists, the default cash is added only into an empty table and only when
            // POS object 1 exists with exactly one camera with code 1, the rows seeded just
            // before. Without check_exists it is inserted unconditionally, and the lookup on the
            // following lines throws if that camera is missing.
            if (!check_exists || (Cashes.Count() == 0 && POSObjects.Count(i => i.Code, i => i.Code == 1) == 1 && POSObjects.Select(i => i.Code == 1).Single().Cameras.Count(i => i.ID, i => i.Code == 1) == 1))
            {
                PSDBCash cash = Cashes.CreateEntityRecord();
                cash.Code = 1;
                cash.POSObject.TypedKey = 1;
                // The cash links to the camera by its ID, which is found through POS object 1's
                // camera collection.
                cash.Camera.TypedKey = POSObjects.Select(i => i.Code == 1).Single().Cameras.Select(i => i.Code == 1).Single().ID;
                cash.Insert();
            }
        }

        /// <summary>
        /// Обновить информацию о перечнях периодов
        /// </summary>
        private void DefaultUpdatePeriods(bool check_exists)
        {
            // The period named Нет is added whenever no period with that name exists.
            if (!check_exists || (Periods.Count() == 0 || Periods.Count(i => i.Period, i => i.Period == "Нет") == 0))
            {
                PSDBPeriod list = Periods.CreateEntityRecord();
                list.Period = "Нет";
                list.Insert();
            }
        }

        /// <summary>
        /// Обновить информацию о камерах
        /// </summary>
        private void DefaultUpdateCameras(bool check_exists)
        {
            // Under check_exists, the default camera needs an empty camera table, POS object 1,
            // and titlers 1 and 2; both titler links are set to titler 1.
            if (!check_exists || (Cameras.Count() == 0 && POSObjects.Count(i => i.Code, i => i.Code == 1) == 1 && Titlers.Count(i => i.Code, i => i.Code == 1) == 1 && Titlers.Count(i => i.Code, i => i.Code == 2) == 1))
            {
                PSDBCamera camera = Cameras.CreateEntityRecord();
                camera.Code = 1;
                camera.Name = "Камера 1";
                camera.POSObject.TypedKey = 1;
                camera.CornerTitler.TypedKey = 1;
                camera.OverlayTitler.TypedKey = 1;
                camera.Insert();
            }
        }

        /// <summary>
        /// Обновить информацию о титровальщиках
        /// </summary>
        private void DefaultUpdateTitlers(bool check_exists)
        {
            // Each of the three default titlers is checked by its own key, so a deleted one is
            // recreated without touching the others.
            if (!check_exists || Titlers.GetByKey(1) == null)
            {
                PSDBTitler titler = Titlers.CreateEntityRecord();
                titler.Code = 1;
                titler.Name = "Основной боковой титрователь";
                titler.UseSpecialColors = true;
                titler.Font = new Typeface("Arial");
                titler.Color = Colors.Black;
                titler.Left = 0;
                titler.Right = 30;
                titler.Top = 0;
                titler.Bottom = 100;
                titler.Insert();
            }
            if (!check_exists || Titlers.GetByKey(2) == null)
            {
                PSDBTitler titler = Titlers.CreateEntityRecord();
                titler.Code = 2;
                titler.Name = "Основной наложенный титрователь";
                titler.UseSpecialColors = false;
                titler.Font = new Typeface("Arial");
                titler.Color = Colors.Red;
                titler.Left = 10;
                titler.Right = 90;
                titler.Top = 10;
                titler.Bottom = 90;
                titler.Insert();
            }
            if (!check_exists || Titlers.GetByKey(3) == null)
            {
                PSDBTitler titler = Titlers.CreateEntityRecord();
                titler.Code = 3;
                titler.Name = "Глобальный титрователь";
                titler.UseSpecialColors = true;
                titler.Font = new Typeface("Arial");
                titler.Color = Colors.Black;
                titler.Left = 0;
                titler.Right = 33;
                titler.Top = 0;
                titler.Bottom = 100;
                titler.Insert();
            }
        }

        /// <summary>
        /// Обновить информацию о POS-комлексах
        /// </summary>
        private void DefaultUpdatePOSObjects(bool check_exists)
        {
            // The default POS object, code 1, is added only into an empty table; cameras, cashes
            // and layouts all reference this code.
            if (!check_exists || POSObjects.Count() == 0)
            {
                PSDBPOSObject obj = POSObjects.CreateEntityRecord();
                obj.Code = 1;
                obj.Name = "Точка продаж";
                obj.ID = "ID0001";
                obj.Insert();
            }
        }

        /// <summary>
        /// Обновить информацию о категориях операций
        /// </summary>
        public void DefaultUpdateOperRisks(bool check_exists)
        {            
            // The first three levels pass update true, so on existing rows their names and
            // priorities are reset to these values; levels 4 and 5 are only inserted when missing.
            // Colours are set only on insert, so edited colours survive.
            DefaultUpdateOperRisk(check_exists, 1, "Обычная", Colors.White, Colors.Black, 10, true);
            DefaultUpdateOperRisk(check_exists, 2, "Опасная", Colors.White, Colors.Blue, 20, true);
            DefaultUpdateOperRisk(check_exists, 3, "Критическая", Colors.White, Colors.Red, 30, true);
            DefaultUpdateOperRisk(check_exists, 4, "Опасная 1", Colors.White, Colors.Orange, 19);
            DefaultUpdateOperRisk(check_exists, 5, "Обычная 1", Colors.White, Colors.DeepSkyBlue, 0);
        }

        /// <summary>
        /// Обновить информацию о категории операций
        /// </summary>
        private void DefaultUpdateOperRisk(bool check_exists, int code, string name, Color back_color, Color fore_color, int priority, bool update = false)
        {
            // When the row exists and update is set, GetByKey is expected to find it, because the
            // count just confirmed the code.
            if (!check_exists || OperRisks.Count(i => i.Code, i => i.Code == code) == 0)
            {
                PSDBOperRisk risk = OperRisks.CreateEntityRecord();
                risk.Code = code;
                risk.Name = name;
                risk.BackColor = back_color;
                risk.ForeColor = fore_color;
                risk.Priority = priority;
                risk.Insert();
            }
            else
            {
                if (update)
                {
                    PSDBOperRisk risk = OperRisks.GetByKey(code);
                    risk.Name = name;
                    risk.Priority = priority;
                    risk.Update();
                }
            }
        }

        /// <summary>
        /// Обновить информацию о типах операций
        /// </summary>
        public void DefaultUpdateOpers(bool check_exists)
        {
            // Each entry gives an operation code, a name, a risk code pointing at OperRisks rows 1
            // to 5, and a message format with placeholders in braces. Codes 14, 30, 6037 and 30012
            // set the hidden-titler flag, and 30 and 30012 also set not-save. Under check_exists
            // existing operations are never changed, so edited formats survive.
            DefaultUpdateOper(check_exists, 1, "Авторизация пользователя", 2, "{date}: Авторизация кассира\r\nКассир №{cashier_code}\r\n{cashier_name}\n\n\n\n");
            DefaultUpdateOper(check_exists, 2, "Разрегистрация пользователя", 2, "{date}: Разрегистрация кассира\r\nКассир №{cashier_code}\r\n{cashier_name}\n\n\n\n");
            DefaultUpdateOper(check_exists, 3, "Начало документа", 5, "\n\n{source_name} {date}:\r\n Начало документа\r\n №{document_number} {document_type_name}");
            DefaultUpdateOper(check_exists, 4, "Конец документа", 5, "{source_name} {date}:\r\nЗакрыт документ\r\n{document_type_name} №{document_number}\n\n\n");
            DefaultUpdateOper(check_exists, 5, "Добавление товара в документ", 1, "{source_name} {name}[{good_code}]\r\n{price} X {quantity} = {total}");
            DefaultUpdateOper(check_exists, 6, "Изменение количества товара", 2, "{date}: Изменение количества\r\n{name}[{good_code}]\r\n{price} X {quantity} = {total}");
            DefaultUpdateOper(check_exists, 7, "Удаление товара из документа", 3, "{source_name} {date}: {cashier_name}\r\nУдаление товара\r\n{name}[{good_code}]\r\n{price} X {quantity} = {total}");
            DefaultUpdateOper(check_exists, 8, "Изменение цены товара в документе", 3, "{date}: Изменение цены\r\n{name}[{good_code}]\r\n{price} X {quantity} = {total}");
            DefaultUpdateOper(check_exists, 9, "Назначение скидки (наценки) на товар", 1, "{date}: Назначение скидки на товар {discount}");            
            DefaultUpdateOper(check_exists, 10, "Аннулирование документа", 3, "{date}: Аннулирование чека №{document_number} (ФО: {fo_document_number}, ФР: {fiscal_document_number})\r\n\n\n\n");            
            DefaultUpdateOper(check_exists, 11, "Предварительный Итог", 1, "Предварительный итог {total_doc}\r\nСкидка {discount}");
            DefaultUpdateOper(check_exists, 12, "Итог", 1, "Итого {total_doc}\r\nСкидка {discount}");
            DefaultUpdateOper(check_exists, 13, "Оплата (Выплата)", 1, "{date}: Оплата {payment}\r\n{pay_type_name}\r\nСдача {payback}");
            DefaultUpdateOper(check_exists, 14, "Печать документа", 1, "{date}: Печать финансового документа\r\n{text}", true);
            DefaultUpdateOper(check_exists, 15, "Назначение скидки (наценки) на документ", 1, "{date}: Назначение скидки на документ {discount}");
            DefaultUpdateOper(check_exists, 16, "Открыт кассовый ящик", 1, "{date}: Открыт кассовый ящик");
            DefaultUpdateOper(check_exists, 17, "Изъятие денег из кассы (инкассация)", 1, "\n\n{date} {cashier_name} \r\n Инкассация {total_doc}\n\n");
            DefaultUpdateOper(check_exists, 18, "Внесение денег в кассу", 1, "\n\n{date} {cashier_name}\r\nВнесение в кассу: {total_doc}\n\n");
            DefaultUpdateOper(check_exists, 19, "Возврат", 3, "{date}: Возврат №{document_number} на сумму {total}");
            DefaultUpdateOper(check_exists, 20, "Отчет ФР", 2, "{date}: Отчет ФР\r\nОстаток в кассе: {cash_box_amount}");
            DefaultUpdateOper(check_exists, 21, "Регистрация карты", 1, "{date}: Регистрация карты\r\n{card_type_name} {card_number}\r\n{card_holder_name}");
            DefaultUpdateOper(check_exists, 22, "Разрегистрация карты", 1, "{date}: Разрегистрация карты\r\n{card_type_name} {card_number}\r\n{card_holder_name}");
            DefaultUpdateOper(check_exists, 23, "Расхождение при пересчете", 2, "\n\n!!!!!!!!!!!!\r\nРасхождение при пересчете\r\nСумма : {total}\r\n!!!!!!!!!!!!\n\n");
            DefaultUpdateOper(check_exists, 24, "Внесение предоплаты", 1, "Внесение предоплаты : {total}");
            DefaultUpdateOper(check_exists, 25, "Возврат предоплаты", 2, "\n\nВозврат предоплаты : {total}\n\n");
            DefaultUpdateOper(check_exists, 26, "Печать строки", 1, "{text}");
            DefaultUpdateOper(check_exists, 28, "Уменьшение количества товара", 2, "{date}: Уменьшение количества\r\n{name}[{good_code}]\r\n{price} X {quantity} = {total}");
            DefaultUpdateOper(check_exists, 29, "Взвешивание", 2, "{date}: Вес: {weight_total}, нетто: {weight_netto}, тара: {weight_tara}");
            DefaultUpdateOper(check_exists, 30, "Состояние очереди", 1, "{date}: Очередь {text} чел.", true, true);
            DefaultUpdateOper(check_exists, 31, "Отмена пречека", 2, "\n\nОтмена пречека\r\n на сумму : {total_doc}\n\n");
            DefaultUpdateOper(check_exists, 32, "Подозрительное действие", 3, "{extra_info}\n\n{text}");
            DefaultUpdateOper(check_exists, 75, "Начисление бонусов", 2, "Начисление бонусов\r\n '{card_number}'");
            DefaultUpdateOper(check_exists, 57, "Запрос мягкого чека", 1, "Запрос мягкого чека №{document_number}");
            DefaultUpdateOper(check_exists, 84, "Запрос баланса", 1, "Запрос баланса\r\n {card_type_name} '{card_number}'");
            DefaultUpdateOper(check_exists, 86, "Применение карты", 2, "Примение карты '{card_number}'\r\n{card_type_name}\r\nСумма {payment}");
            DefaultUpdateOper(check_exists, 1050, "Сдача", 1, "Сдача {payback}");
            DefaultUpdateOper(check_exists, 1051, "Печать товарного чека", 1, "{date}: Печать товарного чека");
            DefaultUpdateOper(check_exists, 1052, "Скидка", 1, "{date}: Назначение скидки {discount}");
            DefaultUpdateOper(check_exists, 2001, "Запуск системы", 1, "{date}: Запуск системы\n\n\n\n");
            DefaultUpdateOper(check_exists, 2002, "Выключение станции", 1, "{date}: Выключение станции\n\n\n\n");
            DefaultUpdateOper(check_exists, 2003, "Выход в ОС", 1, "{date}: Выход в ОС\n\n\n\n");
            DefaultUpdateOper(check_exists, 2006, "Отмена оплаты", 3, "Отмена оплаты : {payment}");
            DefaultUpdateOper(check_exists, 2015, "Скидочный купон", 2, "Скидочный купон '{text}'");
            DefaultUpdateOper(check_exists, 2102, "Блокировка системы", 1, "{date}: Блокировка системы\n\n\n\n");
            DefaultUpdateOper(check_exists, 2103, "Карта не опознана", 1, "{date}: Карта не опознана");
            DefaultUpdateOper(check_exists, 2204, "Запись документа", 1, "{date}: Запись документа");
            DefaultUpdateOper(check_exists, 2206, "Вход в заказ", 1, "{date}: Вход в заказ");
            DefaultUpdateOper(check_exists, 2222, "Выход из заказа", 1, "{date}: Выход из заказа");
            DefaultUpdateOper(check_exists, 3005, "Карта клиента", 1, "{date}: Карта {card_type_name}\r\n{card_number}\r\n{card_holder_name}");
            DefaultUpdateOper(check_exists, 5006, "Начало заправки", 1, "{date}: Начало заправки");
            DefaultUpdateOper(check_exists, 5007, "Конец заправки", 1, "{date}: Конец заправки");
            DefaultUpdateOper(check_exists, 5013, "Начало смены", 1, "{date}: Начало смены\n\n\n\n");
            DefaultUpdateOper(check_exists, 5014, "Отмена скидки", 1, "{date}: Отмена скидки");
            DefaultUpdateOper(check_exists, 5015, "Разделение чека", 2, "Разделение чека: блок {block_number}\r\n{good_code} {name}\r\n{price} X {quantity} = {total}");
            DefaultUpdateOper(check_exists, 6036, "Сканирование без добавления позиции в чек", 3, "{date}:\r\nСканирование без добавления позиции\r\n{device_data}");
            DefaultUpdateOper(check_exists, 6037, "Служебная информация", 3, "Служебная информация: {text}", true);
            DefaultUpdateOper(check_exists, 6055, "Документ отложен", 1, "{date}: Отложение чека №{document_number}");
            DefaultUpdateOper(check_exists, 6056, "Документ восстановлен", 1, "{date}: Восстановление чека №{document_number}");
            DefaultUpdateOper(check_exists, 7004, "Ввод информации", 1, "{source_name} Ввод информации");
            DefaultUpdateOper(check_exists, 70051, "Продолжение сканирования", 1, "{date} {cashier_name}\r\nОткрыт буфер: {document_number}");
            DefaultUpdateOper(check_exists, 7006, "Ввод товара", 1, "Ввод товара:\r\n{good_code}: {name}");
            DefaultUpdateOper(check_exists, 7008, "Очистка буфера", 1, "Очистка буфера");
            DefaultUpdateOper(check_exists, 7009, "Обнуление количества товара", 1, "Обнуление количества:\r\n{good_code}: {name}");
            DefaultUpdateOper(check_exists, 8002, "Добавление позиции из буфера", 1, "Добавление позиции [{good_code}]:\r\n{price} X {quantity} = {total}");
            DefaultUpdateOper(check_exists, 8006, "Редактирование буфера", 4, "{source_name} {cashier_name}\r\nРедактирование: {edit_name}\r\n{old_value} => {current_value}");
            DefaultUpdateOper(check_exists, 8009, "Пересчет шапки буфера", 1, "Пересчет шапки буфера");
            DefaultUpdateOper(check_exists, 8011, "Скопировать количество товара", 1, "{source_name} Скопировать количество из заказа");
            DefaultUpdateOper(check_exists, 9005, "Ввод паллеты", 1, "\n{source_name} Ввод паллеты - {input_kind_name}\r\n{cashier_name}\r\nДокумент №{document_number}\r\nSSCC код  [{plt_code}]\r\nКод поставщика: {shipper_id}\r\nНомер П.Д. : {num_pd}\n");
            DefaultUpdateOper(check_exists, 9006, "Признак \"Вскрытие\"", 2, "{source_name} SSCC код [{plt_code}]\r\nПризнак \"Вскрытие\" = {plt_open_new}");
            DefaultUpdateOper(check_exists, 9007, "Признак \"Развал\"", 2, "{source_name} SSCC код [{plt_code}]\r\n Признак \"Развал\" = {plt_wreck_new}");
            DefaultUpdateOper(check_exists, 9008, "Ввод фактического значения", 1, "{source_name} Ввести факт:\r\nДокумент №{document_number}\r\nSSCC код  [{plt_code}]\r\nНомер П.Д. : {num_pd}\r\nНаличие - {plt_exst_new}\r\nРассхождение - {plt_diff_new}\r\n{quantity_old} <=> {quantity}\n");
            DefaultUpdateOper(check_exists, 9009, "Завершение приемки паллет", 5, "{source_name} Паллет №{plt_id} принят.\n\n\n");
            DefaultUpdateOper(check_exists, 10000, "Завершение приемки товара", 5, "{source_name} Приемка на ТСД завершена\n\n\n");
            DefaultUpdateOper(check_exists, 10001, "Закрытие смены", 2, "{date}: Закрытие смены {shift_number}\n\n\n\n");
            DefaultUpdateOper(check_exists, 10002, "Добавление заказа E5 в документ", 1, "{date}: Добавление заказа E5");
            DefaultUpdateOper(check_exists, 10003, "Продажа розничного платежного сертификата", 1, "Продажа розничного сертификата на сумму {total}");
            DefaultUpdateOper(check_exists, 10004, "Отмена безналичного платежа", 2, "{date}: Отмена безналичного платежа");
            DefaultUpdateOper(check_exists, 10005, "Декларация денежного ящика", 2, "{date}: Декларация денежного ящика\r\nРасхождение: {cash_box_difference}");
            DefaultUpdateOper(check_exists, 10006, "Сверка итогов с банком", 1, "{date}: Сверка итогов с банком");
            DefaultUpdateOper(check_exists, 10007, "Копия чека", 2, "{date}: Копия чека");
            DefaultUpdateOper(check_exists, 10008, "Копия слипа", 2, "{date}: Копия слипа");
            DefaultUpdateOper(check_exists, 10009, "Вход в режим", 1, "{source_name} {date} {retailer}\r\n{cashier_name} ({cashier_code})\r\nВход в режим:\r\n{mode_name}\r\nДокумент №{document_number}");
            DefaultUpdateOper(check_exists, 10010, "Выход из режима", 1, "{source_name} {date}:r\n Выход из режима:\r\n{mode_name}\r\nДокумент №{document_number}");
            DefaultUpdateOper(check_exists, 10011, "Печать слипа", 2, "{date}: Печать слипа");
            DefaultUpdateOper(check_exists, 10012, "Уценка товара (Markdown)", 3, "{date}: Уценка товара");
            DefaultUpdateOper(check_exists, 10013, "Проверка положения ключа администратора", 1, "{date}: Положение ключа: {key_state_name}");
            DefaultUpdateOper(check_exists, 10014, "Отказ в выполнении операции (ошибка)", 3, "Отказ операции: {text}");
            DefaultUpdateOper(check_exists, 10015, "Идентификация платежного сертификата", 2, "{date}: Идентификация платежного сертификата");
            DefaultUpdateOper(check_exists, 10017, "Старт программы", 2, "{date}: Старт программы\n\n\n\n");
            DefaultUpdateOper(check_exists, 10018, "Выход из программы", 3, "{date}: Выход из программы\n\n\n\n");
            DefaultUpdateOper(check_exists, 10019, "Перезагрузка кассы", 3, "{date}: Перезагрузка кассы\n\n\n\n");
            DefaultUpdateOper(check_exists, 10020, "Сообщение", 2, "{source_name} {date}: {text}");
            DefaultUpdateOper(check_exists, 10021, "Продажа услуги Альфа-страхование", 2, "{date}: Продажа услуги Альфа-страхование");
            DefaultUpdateOper(check_exists, 10022, "Применение скидки на итог по промо+категории", 2, "Скидка на итог по промо+категории:  {discount}");
            DefaultUpdateOper(check_exists, 10023, "Применение скидки на итог по округлению копеек", 2, "Скидка на итог по округлению копеек:  {discount}");
            DefaultUpdateOper(check_exists, 10024, "Применение скидки на итог по лояльности", 2, "Скидка на итог по лояльности: {discount}");
            DefaultUpdateOper(check_exists, 10025, "Выполнение операции на доп.устройстве", 1, "");
            DefaultUpdateOper(check_exists, 10026, "Ввод количества кассиром", 1, "Ввод количества: {quantity}");
            DefaultUpdateOper(check_exists, 10027, "Техпролив", 2, "{date}: Техпролив");
            DefaultUpdateOper(check_exists, 10030, "Калькулятор", 2, @"Режим ""Калькулятор""");
            DefaultUpdateOper(check_exists, 10031, "Продажа услуги оплаты мобильной связи (Билайн, МТС, Мегафон, Теле-2, Скайлинк)", 2, "Продажа услуги оплаты мобильной связи\r\nна сумму {total}");
            DefaultUpdateOper(check_exists, 10032, "Вход в режим \"Возврат\"", 2, @"Режим ""Возврат""");
            DefaultUpdateOper(check_exists, 10033, "Вход в режим \"Оплата услуг\"", 2, @"Режим ""Оплата услуг""");
            DefaultUpdateOper(check_exists, 10034, "Вход в режим \"Продажа\"", 2, @"Режим ""Продажа""");
            DefaultUpdateOper(check_exists, 10035, "Выход из режима \"Возврат\"", 2, @"Выход из режима ""Возврат""");
            DefaultUpdateOper(check_exists, 10036, "Выход из режима \"Информация о товаре\"", 2, @"Выход из режима ""Информация о товаре""");
            DefaultUpdateOper(check_exists, 10037, "Выход из режима \"Калькулятор\"", 2, @"Выход из режима ""Калькулятор""");
            DefaultUpdateOper(check_exists, 10038, "Выход из режима \"Оплата услуг\"", 2, @"Выход из режима ""Оплата услуг""");
            DefaultUpdateOper(check_exists, 10039, "Выход из режима \"Продажа\"", 2, @"Выход из режима ""Продажа""");
            DefaultUpdateOper(check_exists, 10040, "Информация о товаре", 2, "Информация о товаре");
            DefaultUpdateOper(check_exists, 10041, "Изменение цены товара в буфере", 3, "{date}: {cashier_name}\r\nИзменение цены [{good_code}] {name}\r\n{old_value} => {current_value}");
            DefaultUpdateOper(check_exists, 10042, "Изменение количества товара в буфере", 3, "{date}: {cashier_name}\r\nИзменение количества [{good_code}] {name}\r\n{old_value} => {current_value}");
            DefaultUpdateOper(check_exists, 10043, "Паллетная приемка", 1, "{source_name} {date}: {cashier_name}\r\nПаллетная приемка\n");
            DefaultUpdateOper(check_exists, 10044, "Поиск", 1, "{source_name} {date}: {cashier_name}\r\nПоиск паллеты '{plt_code}'\r\nНаличие: {plt_exst_new}\r\n{quantity_old} => {quantity}\n\n");
            DefaultUpdateOper(check_exists, 10045, "Обработка товаров", 1, "\r\n{source_name} Начало обработки товаров");
            DefaultUpdateOper(check_exists, 10046, @"Нажатие клавиши ""ESC""", 2, "{source_name} {cashier_name}\r\nНажата клавиша \"ESC\"");
            DefaultUpdateOper(check_exists, 10047, "Ввод найденного количества PLU", 1, "{source_name} Ввод найденного кол-ва PLU\r\n[{good_code}] {name}\r\nФакт : {quantity}\r\nПоДокументу : {quantity_old}\n");
            DefaultUpdateOper(check_exists, 10048, "Удаление позиции из буфера", 3, "{source_name} {date}: {cashier_name}\r\nУдаление позиции\r\nБуфер №{document_number}\r\n{name}[{good_code}]\r\n{price} X {quantity} = {total}");
            DefaultUpdateOper(check_exists, 10049, "Удаление паллеты", 3, "{source_name} {date}: {cashier_name}\r\nУдаление паллеты\r\nБуфер №{document_number}");
            DefaultUpdateOper(check_exists, 10050, "Добавление паллеты", 1, "Добавление паллеты [{plt_id}]");
            DefaultUpdateOper(check_exists, 20002, "Редактирование паллеты", 4, "\n\n{source_name} [{date}]\r\nРедактирование паллеты:\r\nНаличие {plt_exst_old} => {plt_exst_new}\r\nРазвал {plt_wreck_old} => {plt_wreck_new}\r\nВскрытие {plt_open_old} => {plt_open_new}\n\n");
            DefaultUpdateOper(check_exists, 30001, "Буфер документа ARQ", 3, "\n{source_name} {date}\r\nСоздан буфер документа ARQ\r\n№{document_number}");
            DefaultUpdateOper(check_exists, 30002, "Открытие документа", 5, "\n\n{source_name} {date}: Открытие документа\r\n{document_type_name} №{document_number}\r\n{actdiff_type_name}\n");
            DefaultUpdateOper(check_exists, 30011, "Удаление карточки", 3, "\n\n{source_name} {date} {retailer}\r\n{cashier_name}\r\nУдаление карточки буфера №{document_number}\r\nПоставщик : {shipper_id}\r\nНомер П.Д. : {num_pd}\r\nОтсутствующие паллеты:\r\n{plt_uncounted}\n\n");
            DefaultUpdateOper(check_exists, 30012, "Состояние полки", 1, "Полка заполнена на {quantity}%", true, true);
            DefaultUpdateOper(check_exists, 30013, "Выдача карты", 1, "Выдана карта №{card_number}");
            DefaultUpdateOper(check_exists, 30014, "Пополнение карты", 2, "Пополнена карта №{card_number}\r\nна сумму {total}");
            DefaultUpdateOper(check_exists, 30015, "Регистрация клиента", 1, "Зарегистрирован клиент:\r\n[{client_id}] {client_name}");
            DefaultUpdateOper(check_exists, 30016, "Обновление информации", 2, "Обновлена информация\r\n{old_value} --> {client_name}");
            DefaultUpdateOper(check_exists, 30017, "Оплата услуг арендатора", 1, "Оплата услуг арендатора\r\nна сумму {total_doc}");
            DefaultUpdateOper(check_exists, 30018, "Возврат оплаты услуги арендатора", 3, "Возврат оплаты арендатору\r\nна сумму {total_doc}");
            DefaultUpdateOper(check_exists, 30019, "Начисление штрафа", 3, "Начислен штраф {total_doc}");
            DefaultUpdateOper(check_exists, 27, "Отмена строки товара", 3, "{date}: Отмена строки товара\r\n{good_code} {name}\r\nКоличество {quantity}");
        }

        /// <summary>
        /// Обновить информацию о типе операции
        /// </summary>
        private void DefaultUpdateOper(bool check_exists, int code, string name, int risk, string msgformat, bool hidden_titler = false, bool not_save = false)
        {
            // An operation is inserted only when check_exists is false or its code is missing;
            // unlike risks, there is no refresh branch.
            if (!check_exists || Opers.Count(i => i.Code, i => i.Code == code) == 0)
            {
                PSDBOper risk_new = Opers.CreateEntityRecord();
                risk_new.Code = code;
                risk_new.Name = name;
                risk_new.Risk.TypedKey = risk;
                risk_new.MessageFormat = msgformat;
                risk_new.IsHiddenTitler = hidden_titler;
                risk_new.NotSave = not_save;
                risk_new.Insert();
            }
        }

        /// <summary>
        /// Обновить информацию о типах элементов
        /// </summary>
        public void DefaultUpdateElTypes(bool check_exists)
        {            
            // Six element types, codes 1 to 6, each inserted only when missing under check_exists.
            DefaultUpdateElType(check_exists, 1, "Видеокамера");
            DefaultUpdateElType(check_exists, 2, "Видеорегистратор/Сервер видеонаблюдения");
            DefaultUpdateElType(check_exists, 3, "Касса");
            DefaultUpdateElType(check_exists, 4, "Прибор Болид");
            DefaultUpdateElType(check_exists, 5, "Элемент Болид");
            DefaultUpdateElType(check_exists, 6, "Сервер мониторинга");
        }

        /// <summary>
        /// Обновить информацию о категории элементов
        /// </summary>
        private void DefaultUpdateElType(bool check_exists, int code, string name)
        {
            if (!check_exists || ElementTypes.Count(i => i.Code, i => i.Code == code) == 0)
            {
                PSDBElementType type = ElementTypes.CreateEntityRecord();
                type.Code = code;
                type.Name = name;
                type.Insert();
            }
        }

        /// <summary>
        /// Обновить информацию о приоритетах задач
        /// </summary>
        public void DefaultUpdateServicePriorities(bool check_exists)
        {
            // Priorities are seeded all at once: under check_exists only into an empty table, and
            // the helper inserts without a per-code check. For example, codes 1 to 4 get times 3,
            // 8, 16 and 32.
            if (!check_exists || ServicePriority.Count() == 0)
            {
                DefaultUpdateServicePriority(check_exists, 1, "Highest", 3);
                DefaultUpdateServicePriority(check_exists, 2, "High", 8);
                DefaultUpdateServicePriority(check_exists, 3, "Medium", 16);
                DefaultUpdateServicePriority(check_exists, 4, "Low", 32);
            }
        }

        /// <summary>
        /// Добавить приоритет задачи
        /// </summary>
        private void DefaultUpdateServicePriority(bool check_exists, int code, string name, int hours)
        {
            // The value passed as hours is stored in Time.
            PSDBServicePriority type = ServicePriority.CreateEntityRecord();
            type.Code = code;
            type.Name = name;
            type.Time = hours;
            type.Insert();
        }

        /// <summary>
        /// Обновить информацию о групах схем размещения
        /// </summary>
        private void DefaultUpdateLayouts(bool check_exists)
        {
            // One layout group for POS object 1, shared with all users, is added only into an
            // empty group table. The group is inserted first because each layout stores its ID.
            if (!check_exists || LayoutGroups.Count() == 0)
            {
                PSDBLayoutGroup group = LayoutGroups.CreateEntityRecord();
                group.POSObject.TypedKey = 1;
                group.AllUsers = true;
                group.IndividualCameras = true;
                group.Name = "Кассовые зоны";
                group.User = Guid.Empty;
                group.Insert();
                // Layouts are square grids: i from 1 to 4 gives 1x1, 2x2, 3x3 and 4x4, each named
                // and sorted by its cell count of 1, 4, 9 or 16.
                for (int i = 1; i <= 4; i++)
                {
                    PSDBLayout layout = Layouts.CreateEntityRecord();
                    layout.Height = i;
                    layout.LayoutGroup.TypedKey = group.ID;
                    layout.Name = (i * i).ToString();
                    layout.Width = i;
                    layout.Sorter = i * i;
                    layout.Insert();
                }
            }
        }        

        /// <summary>
        /// Текущий заголовок для обновления структуры базы данных
        /// </summary>
        /// <returns>Заголовок</returns>
        public string CreateHeader()
        {
            // The header is a single SELRABEXDatabase element with a version attribute read
            // through the parameter manager, for example version 12 once CreateDatabase has
            // stamped DB_VERSION. XDocument.ToString emits no XML declaration.
            XDocument doc = new XDocument(new XElement("SELRABEXDatabase", new XAttribute("version", CreateParamManager().Version)));
            return doc.ToString();
        }

        /// <summary>
        /// Информация для синхронизации структуры базы данных
        /// с обновляемой, в т.ч. разбор ссылочных типов и имён файлов 
        /// </summary>
        /// <param name="include_db_meta">Включать данные по структуре базы данных</param>
        /// <param name="include_ref_codes">Включать только коды ссылочных таблиц</param>
        /// <param name="include_ref_names">Включать коды и имена ссылочных таблиц</param>
        /// <returns>Информация для синхронизации</returns>
        public PSDBInfo CreateDBInfo(bool include_db_meta = false, bool include_ref_codes = false, bool include_ref_names = false)
        {
            // With include_db_meta the result starts from the definition's structure info;
            // otherwise it is an empty info with Regenerate false. When neither reference flag is
            // set, nothing else is added.
            PSDBInfo info = include_db_meta ? Defination.CreateDBInfo() : new PSDBInfo() { Regenerate = false };
            if (!include_ref_codes && !include_ref_names) return info;
            // Only tables whose records derive from PSDBReferenceRecord, plus the operation and
            // operation risk tables, are exported.
            foreach (var t in Tables.OrderedList.OfType<BaseEntityTable>().Where(i => i.RecordType.IsSubclassOf(typeof(PSDBReferenceRecord)) || i.RecordType == typeof(PSDBOper) || i.RecordType == typeof(PSDBOperRisk)))
            {
                PSTableInfo inf = null;
                // An existing entry for the table, such as one from the structure info, is reused,
                // so reference data is added to it rather than duplicated.
                if (info.Contains(t.Name))
                {
                    inf = info[t.Name];
                }
                else
                {
                    inf = new PSTableInfo(t.Name);
                    info.Add(inf);
                }
                List<int> allow = null;
                if (include_ref_codes) allow = new List<int>();
                Dictionary<int, string> names = null;
                // Message formats are collected only for the operation table; for every other
                // table, Values ends up as an empty dictionary.
                Dictionary<int, string> mfs = new Dictionary<int, string>();
                // Names are collected only when requested and when the record type implements
                // IPSNamedItem; otherwise RefNames is set to null, replacing any earlier value.
                if (include_ref_names && typeof(IPSNamedItem).IsAssignableFrom(t.RecordType)) names = new Dictionary<int, string>();
                // Every record is cast to PSDBIntRecord for its Code, and Dictionary.Add throws if
                // two records share a code.
                foreach (PSDBIntRecord i in t.TypedSelectWithAutoSort())
                {
                    if (allow != null) allow.Add(i.Code);
                    if (names != null) names.Add(i.Code, ((IPSNamedItem)i).FriendlyName);
                    if (t.RecordType == typeof(PSDBOper)) mfs.Add(i.Code, ((PSDBOper)i).MessageFormat);
                }
                // AllowedCodes is set only when codes were requested, so with names alone the
                // entry keeps whatever it already had. The set is sorted, so codes 30, 1 and 5
                // become 1, 5, 30.
                if (allow != null) inf.AllowedCodes = new SortedSet<int>(allow);
                inf.RefNames = names;
                inf.Values = mfs;                
            }
            return info;
        }

        #region TRIGGERS

        /// <summary>
        /// Read by CreateDatabase after seeding to decide whether table triggers are raised;
        /// CreateDatabase forces it on and restores the previous value afterwards.
        /// </summary>
        internal bool UseTriggers { get; set; }

        /// <summary>
        /// Holds the triggers of one table in two lists: table triggers take the table object, and
        /// record triggers take a record of the table's record type. Both lists stay sorted by
        /// ascending DbTrigger priority and are invoked in that order.
        /// </summary>
        internal class TableTriggers
        {
            /// <summary>
            /// The table this set belongs to; it is also the key in TableTriggersCollection.
            /// </summary>
            public BaseEntityTable Table { get; private set; }

            private List<MethodInfo> f_table_triggers = new List<MethodInfo>();

            private List<MethodInfo> f_record_triggers = new List<MethodInfo>();

            public TableTriggers(BaseEntityTable table)
            {
                Table = table;
            }

            /// <summary>
            /// Validates a trigger method and files it into the right list. The method must carry
            /// DbTriggerAttribute, return void and take exactly one parameter.
            /// </summary>
            public void AddTrigger(MethodInfo mi)
            {
                DbTriggerAttribute attr = mi.GetCustomAttribute<DbTriggerAttribute>();
                if (attr == null)
                    throw new InvalidOperationException(String.Format("{0} не помечен аттрибутом DbTrigger.", mi.Name));
                if (mi.ReturnType != typeof(void))
                    throw new InvalidOperationException(String.Format("{0} не должен возвращать значение.", mi.Name));
                var pars = mi.GetParameters();
                if (pars.Length != 1)
                    throw new InvalidOperationException(String.Format("{0} должен иметь один параметр.", mi.Name));
                var par = pars[0];
                List<MethodInfo> list;
                // A parameter type that the table object can be assigned to, such as its own type
                // or a base type, makes a table trigger; only the exact record type makes a record
                // trigger.
                if (par.ParameterType.IsAssignableFrom(Table.GetType()))
                {
                    list = f_table_triggers;
                }
                else if (par.ParameterType == Table.RecordType)
                {
                    list = f_record_triggers;
                }
                else
                {
                    throw new InvalidOperationException(String.Format("{0} должен иметь один параметр, который должен иметь тип {1} или приводится от {2}.", 
                        mi.Name, Table.RecordType, Table.GetType()));
                }
                // The insertion point is after every entry whose priority is less than or equal to
                // the new one, so equal priorities keep registration order. For example,
                // priorities 1, 5, 5, 9 and a new 5 give index 3. A method that was already added
                // has the same priority, so this scan always reaches it and rejects it as a
                // duplicate.
                int index = 0;
                while (index < list.Count && list[index].GetCustomAttribute<DbTriggerAttribute>().Priority <= attr.Priority)
                {
                    if (list[index].Equals(mi))
                        throw new InvalidOperationException(String.Format("Триггер {0} уже был добавлен.", mi.Name));
                    index++;
                }
                list.Insert(index, mi);
            }

            /// <summary>
            /// Runs the table triggers in priority order; CreateDatabase calls this once per table
            /// after seeding.
            /// </summary>
            public void RaiseForTable()
            {
                foreach (var mi in f_table_triggers)
                {
                    // Triggers are static methods, so the target is null. An exception inside one
                    // arrives wrapped in TargetInvocationException and stops the remaining
                    // triggers.
                    mi.Invoke(null, new object[] { Table });
                }
            }

            /// <summary>
            /// Runs the record triggers for one record in priority order. A null record, or a
            /// record of another table, is rejected before any trigger runs.
            /// </summary>
            public void RaiseForRecord(PSDBRecord record)
            {
                if (record == null)
                    throw new ArgumentNullException("record");
                // The record must belong to this very table instance, compared by reference.
                if (record.Table != Table)
                    throw new ArgumentOutOfRangeException("record");
                foreach (var mi in f_record_triggers)
                {
                    mi.Invoke(null, new object[] { record });
                }
            }

        }

        /// <summary>
        /// Built lazily on the first GetTriggers call; null means the triggers are not loaded yet.
        /// </summary>
        private TableTriggersCollection f_triggers;

        /// <summary>
        /// Keyed by table, so a table's trigger set is found directly and each table has at most
        /// one entry.
        /// </summary>
        private class TableTriggersCollection : KeyedCollection<Table, TableTriggers>
        {
            protected override Table GetKeyForItem(TableTriggers item)
            {
                return item.Table;
            }
        }

        internal TableTriggers GetTriggers(BaseEntityTable table)
        {
            if (f_triggers == null)
                InitTriggers();
            // Returns null for tables that have no trigger, so callers must check the result.
            return f_triggers.Contains(table) ? f_triggers[table] : null;
        }

        private void InitTriggers()
        {
            // The collection is assigned before the DLL check, so without SvrPostTriggers.dll it
            // stays empty and later calls do not try again. If loading throws partway, the partly
            // filled collection is kept as well.
            f_triggers = new TableTriggersCollection();
            if (!File.Exists("SvrPostTriggers.dll"))
                return;
            foreach(var type in Assembly.LoadFrom("SvrPostTriggers.dll").GetTypes().Where(i => i.IsClass))
            {
                // Only public static methods declared directly on each class are considered;
                // inherited ones are skipped.
                foreach(MethodInfo mi in type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod))
                {
                    if (mi.GetCustomAttribute<DbTriggerAttribute>() != null)
                    {
                        var pars = mi.GetParameters();
                        if (pars.Length != 1)
                            throw new InvalidOperationException(String.Format("{0}, помеченный DbTrigger должен иметь один параметр.", mi.Name));
                        Type par = pars[0].ParameterType;
                        // A parameter of type EntityTable<T> is reduced to T, so table triggers
                        // and record triggers for the same record type find the same table. A
                        // method taking EntityTable<PSDBCash> and one taking PSDBCash both attach
                        // to Cashes.
                        if (par.IsGenericType && par.GetGenericTypeDefinition() == typeof(EntityTable<>))
                            par = par.GetGenericArguments()[0];
                        BaseEntityTable table;
                        // The record type must derive from PSDBRecord, and SingleOrDefault throws
                        // if two tables use it; no matching table raises KeyNotFoundException.
                        if (par.IsSubclassOf(typeof(PSDBRecord)))
                        {
                            table = Tables.OrderedList.OfType<BaseEntityTable>().SingleOrDefault(i => i.RecordType == par);
                        }
                        else
                            throw new InvalidOperationException(String.Format("{0} имеет неверный тип параметра.", mi.Name));
                        if (table == null)
                            throw new KeyNotFoundException(String.Format("Не найдена таблица для {0}.", par));
                        TableTriggers trgs;
                        // A TableTriggers entry is created on the first trigger for a table and
                        // reused after that. AddTrigger then repeats the signature checks and
                        // chooses between the table and record lists.
                        if (f_triggers.Contains(table))
                        {
                            trgs = f_triggers[table];
                        }
                        else
                        {
                            trgs = new TableTriggers(table);
                            f_triggers.Add(trgs);
                        }
                        trgs.AddTrigger(mi); 
                    }
                }
            }
        }

        #endregion //TRIGGERS
    }
}
