/*
 * Defines attributed records for a data-model framework that maps them to tables, indexes, lookups
 * and nested tables: a cash-register document (receipt, return or report), a generic registry of
 * enum code names, a work-period record and a service-priority record. The document resolves
 * display values from referenced records: the type and cashier-type names come from lookup helpers
 * created in InitRecord, and the risk colors come from integer lookup columns converted to WPF
 * colors. Before the document is inserted or upserted, its cashier code is written to the cashier
 * table. The enum-name registry finds its single instance per enum type by reflection, in its
 * static constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;

using PS3Intrf;
using TORDENO.DataModel;
using System.Windows.Media;

namespace PSSDB {
    #region Записи с идентификаторами

    /// <summary>
    /// Документ (чека, возврат, отчет)
    /// </summary>
    [Serializable]
    [DMRecord("document", "Документы")]
    [DMIndex("date", false)]
    [DMIndex("cash_id", false)]
    [DMIndex("number", false)]
    [DMIndex("fo_number", false)]
    [DMIndex("fiscal_number", false)]
    [DMIndex("total", false)]
    [DMIndex("type", false)]
    [DMIndex("shift_number", false)]
    [DMIndex("duration", false)]
    [DMIndex("risk", false)]
    [DefaultIsolationLevel(IsolationLevel.ReadUncommitted)]
    public class PSDBDocument : 
        PSDBGUIDRecord, PS3Intrf.IPSDBEvent, PS3Intrf.IPSDBRecord, TORDENO.DataModel.IDMColorRecord, IPSDBRiskRecord {
        /// <summary>
        /// Дата и время чека
        /// </summary>
        [DMDataField("date", "Дата", IncludeToFilters: NBOOL.True)]
        [DMColumn(string_format: "dd.MM.yyyy HH:mm:ss")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Идентификатор кассы
        /// </summary>
        [DMMasterReference("cash", "cash_id", "Идентификатор кассы", name_column: "cash_no")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<Guid, PSDBCash> Cash { get; set; }

        /// <summary>
        /// Номер кассы
        /// </summary>
        [DMLookup("cash_id->code", "cash_no", "Касса")]
        [DMColumn]
        public int CashNo { get; private set; }
        
        /// <summary>
        /// Номер чека
        /// </summary>
        [DMDataField("number", "Номер", length: 32, allow_nulls: true)]
        [DMColumn]
        public string Number { get; set; }

        /// <summary>
        /// Номер FO
        /// </summary>
        [DMDataField("fo_number", "Номер FO", length: 32, allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string FONumber { get; set; }

        /// <summary>
        /// Фискальный номер чека
        /// </summary>
        [DMDataField("fiscal_number", "Фискальный номер", length: 32, allow_nulls: true)]
        [DMColumn]
        public string FiscalNumber { get; set; }

        /// <summary>
        /// Тип
        /// </summary>
        [DMMasterReference("document_type", "type", "Тип(код)", allow_nulls: true, name_column: "document_type_name")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBDocumentTypeRecord> _Type { get; set;}
        /// <summary>
        /// Casts the integer key of the _Type reference to the PSDBDocumentType enum and back, so
        /// the stored key is the enum's underlying number.
        /// </summary>
        public PSDBDocumentType Type { get { return (PSDBDocumentType)_Type.TypedKey; } set { _Type.TypedKey = (int)value; } }

        /// <summary>
        /// Тип (наименование)
        /// </summary>
        [DMLookup("type->name", "document_type_name", "Тип(название)")]
        [DMColumn(friendly_name: "Тип")]
        public string TypeName {
            // Reads through f_lookup_type_name, which is only assigned in InitRecord; until then
            // the field is null and this getter throws NullReferenceException.
            get { return f_lookup_type_name.Value; }
            private set { f_lookup_type_name.Value = value; }
        }
        /// <summary>
        /// Bound to the _Type reference in InitRecord, and resolves the name of the referenced
        /// document type.
        /// </summary>
        private PSReferenceLookup<int, PSDBDocumentTypeRecord> f_lookup_type_name;

        /// <summary>
        /// Номер кассовой смены
        /// </summary>
        [DMDataField("shift_number", friendly_name: "№ смены", allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int? ShiftNumber { get; set; }

        /// <summary>
        /// Кассир (код)
        /// </summary>
        [DMMasterReference("cashier", "cashier_code", "Код кассира", length: 50, allow_nulls: true, name_column: "cashier_name" )]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public EntityMasterReference<string, PSDBCashier> Cashier { get; private set;}

        /// <summary>
        /// Кассир (имя)
        /// </summary>
        [DMDataField("cashier_name", "Кассир", length: 255, allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string CashierName { get; set; }

        /// <summary>
        /// Кассир (тип)
        /// </summary>
        [DMMasterReference("cashier_type", "cashier_type", "Тип кассира", allow_nulls: true, name_column: "cashier_type_name")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBCashierTypeRecord> _CashierType { get; set; }
        /// <summary>
        /// Same enum-to-key mapping as Type, applied to the integer key of the _CashierType
        /// reference.
        /// </summary>
        public PSDBCashierType CashierType { get { return (PSDBCashierType)_CashierType.TypedKey; } set { _CashierType.TypedKey = (int)value; } }

        [DMLookup("cashier_type->name", "cashier_type_name")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart, friendly_name: "Тип кассира")]
        public string CashierTypeName {
            // Depends on f_lookup_cashier_type_name, which InitRecord creates; accessing it before
            // that throws NullReferenceException.
            get { return f_lookup_cashier_type_name.Value; }
            private set { f_lookup_cashier_type_name.Value = value; }
        }
        private PSReferenceLookup<int, PSDBCashierTypeRecord> f_lookup_cashier_type_name;

        /// <summary>
        /// Сумма по всем операциям
        /// </summary>
        [DMDataField("total", "Сумма", allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact, string_format: "F2")]
        public decimal? Total { get; set; }

        /// <summary>
        /// Продолжительность документа
        /// </summary>
        [DMDataField("duration", "Продолжительность", allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact, string_format: @"hh\:mm\:ss")]
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// Закрыт
        /// </summary>
        [DMDataField("closed", "Закрыт")]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public bool IsClosed { get; set; }

        /// <summary>
        /// Количество операций
        /// </summary>
        [DMDataField("transaction_count", "Количество операций", allow_nulls: false)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int TransactionCount { get; set; }

        /// <summary>
        /// Количество позиций в документе
        /// </summary>
        [DMDataField("position_count", "Количество позиций", allow_nulls: false)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int PositionCount { get; set; }

        /// <summary>
        /// Степень риска
        /// </summary>
        [DMMasterReference("oper_risk", "risk", "Код опасности(целочисленный)", name_column: "risk_name")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBOperRisk> Risk { get; private set; }

        /// <summary>
        /// Наименование степени риска
        /// </summary>
        [DMLookup("risk->name", "risk_name", "Степень опасности")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string RiskName { get; private set; }

        /// <summary>
        /// Цвет фона
        /// </summary>
        [DMLookup("risk->back_color", "risk_back_color", "Цвет фона(целочисленный)")]
        [DMColumn(visualization_level: DMVisualizationLevel.System)]
        public int DB_RiskBackColor { get; private set; }

        /// <summary>
        /// Цвет
        /// </summary>
        [DMLookup("risk->fore_color", "risk_fore_color", "Цвет(целочисленный)")]
        [DMColumn(visualization_level: DMVisualizationLevel.System)]
        public int DB_RiskForeColor { get; private set; }

        /// <summary>
        /// Цвет фона
        /// </summary>
        [DMColumn(name: "typed_back_color", visualization_level: DMVisualizationLevel.System, friendly_name: "Цвет фона")]
        public Color BackColor { get { return ColorTools.ToColor(DB_RiskBackColor); } set { DB_RiskBackColor = ColorTools.ToInt32(value); } }

        /// <summary>
        /// Цвет
        /// </summary>
        [DMColumn(name: "typed_fore_color", visualization_level: DMVisualizationLevel.System, friendly_name: "Цвет")]
        public Color ForeColor { get { return ColorTools.ToColor(DB_RiskForeColor); } set { DB_RiskForeColor = ColorTools.ToInt32(value); } }

        #region Вложенные таблицы

        /// <summary>
        /// Таблица операций
        /// </summary>
        [DMNestedTable("transaction", "document_id")]
        public EntityTable<PSDBTransaction> TransactionsTable {
            get { return f_transactions_table; }
            private set { f_transactions_table = value; }
        }
        /// <summary>
        /// Excluded from binary serialization, so this field is null in a deserialized copy.
        /// </summary>
        [NonSerialized]
        private EntityTable<PSDBTransaction> f_transactions_table;

        /// <summary>
        /// Операции документа одним текстом
        /// </summary>
        [DMColumn(name: "document_text_content", visualization_level: DMVisualizationLevel.System)]
        public string DocumentTextContent {
            // Joins the string form of each transaction, in the order SelectWithAutoSort returns
            // them, one per line; for example, two transactions printing as "A" and "B" give "A" +
            // Environment.NewLine + "B".
            get { return String.Join(Environment.NewLine, TransactionsTable.SelectWithAutoSort()); }
        }

        /// <summary>
        /// Переносимые операции
        /// </summary>
        [NonSerialized]
        public List<PSDBTransaction> f_transactions;

        /// <summary>
        /// Нарушения, которые были зафиксированы для данного документа
        /// </summary>
        [DMNestedTable("violation", "document_id")]
        public EntityTable<PSDBViolation> Violations {
            // Nested table of violations, linked to this document by the document_id column.
            get { return f_violations; }
            private set { f_violations = value; }
        }
        [NonSerialized]
        private EntityTable<PSDBViolation> f_violations;

        #endregion

        #region IPS3Event Members

        /// <summary>
        /// Exposes the Guid key of the Cash reference as the event's cash ID, without loading the
        /// cash record.
        /// </summary>
        Guid IPSDBEvent.CashID { get { return Cash.TypedKey; } }

        DateTime IPSDBEvent.Date { get { return Date; } }

        #endregion

        #region IRiskRecord Members

        /// <summary>
        /// Цвет фона
        /// </summary>
        public Brush BackColorBrush { get { return new SolidColorBrush(BackColor); } }

        /// <summary>
        /// Цвет вывода текста
        /// </summary>
        public Brush ForeColorBrush { get { return new SolidColorBrush(ForeColor); } }

        /// <summary>
        /// Уровень риска
        /// </summary>
        public int RiskLevel { get { return Risk.TypedRecord.Priority; } }

        #endregion

        #region IPSDBEvent Members

        /// <summary>
        /// Returns the referenced cash record itself through TypedRecord, rather than just its key.
        /// </summary>
        IPSDBCash IPSDBEvent.Cash {
            get { return Cash.TypedRecord; }
        }

        #endregion

        #region IPSDBRecord Members

        object IPSDBRecord.Wrapper { get { return Wrapper; } }

        /// <summary>
        /// The event key is the record ID inherited from PSDBGUIDRecord.
        /// </summary>
        object IPSDBRecord.Key { get { return ID; } }

        #endregion

        #region IDMColorRecord Members

        /// <summary>
        /// Reports the default background only when the risk background color is exactly white; any
        /// other color, even one close to white, counts as custom.
        /// </summary>
        public bool UseDefaultBackColor { get{ return BackColor == Colors.White;} }

        /// <summary>
        /// Reports the default foreground only when the risk text color is exactly black.
        /// </summary>
        public bool UseDefaultForeColor { get { return ForeColor == Colors.Black; } }

        #endregion

        /// <summary>
        /// A new document is stamped with the local current time, and keeps it until a caller sets
        /// Date.
        /// </summary>
        public PSDBDocument(EntityRecord<PSDBDocument> wrapper) : base(wrapper) { 
            Date = DateTime.Now;            
        }

        /// <summary>
        /// Runs the base initialization first. The lookups wrap this._Type and this._CashierType as
        /// they are at this point, so those references must already be assigned.
        /// </summary>
        public override void InitRecord() {
            base.InitRecord();
            f_lookup_type_name = new PSReferenceLookup<int, PSDBDocumentTypeRecord>(this._Type);
            f_lookup_cashier_type_name = new PSReferenceLookup<int, PSDBCashierTypeRecord>(this._CashierType);
            // Every initialized document starts with risk key 1 until a caller sets another risk.
            Risk.TypedKey = 1;
        }

        /// <summary>
        /// Copies the record through the base, then replaces the pending transaction list with a
        /// new list of per-item CreateCopy results, so the copy and the original share no
        /// transaction objects.
        /// </summary>
        public override PSDBRecord CreateCopy() {
            PSDBDocument result = (PSDBDocument)base.CreateCopy();
            if (f_transactions != null) {
                result.f_transactions =
                    new List<PSDBTransaction>(f_transactions.Select(
                    i => (PSDBTransaction)i.CreateCopy()));
            }
            return result;
        }

        public override string ToString() {
            // The placeholders are out of order: {5} (Number) comes before {2} (Total). A null
            // Total leaves an empty string after "на". Any exception thrown while formatting, such
            // as one from the TypeName lookup, falls back to base.ToString().
            try {
                return String.Format("{0}: {1} №{5} на {2}\r\nККМ №{3}\r\nКассир {4}",
                    Date.ToString("dd.MM.yyyy HH:mm:ss"), TypeName,
                    Total.HasValue ? Total.Value.ToString("F2") : "", 
                    CashNo, CashierName, Number);
            }
            catch {
                return base.ToString();
            }
        }

        /// <summary>
        /// Saves the cashier reference before the document row, so the cashier record is written
        /// first.
        /// </summary>
        public override object Insert() {
            UpdateReferences();
            return base.Insert();
        }

        /// <summary>
        /// Same cashier upsert as Insert, run before the base insert-or-update.
        /// </summary>
        public override void InsertOrUpdate() {
            UpdateReferences();
            base.InsertOrUpdate();
        }

        private void UpdateReferences() {
            UpdateCashiers();
        }

        /// <summary>
        /// Skips work unless the cashier code parses as a positive integer: "15" proceeds, while
        /// "0", "-3", "A12", an empty string and null return at once. Matches an existing cashier
        /// on both code and name, so the same code with a different name creates another cashier
        /// record. InsertOrUpdate runs in both branches, so a matched cashier is also written
        /// again.
        /// </summary>
        private void UpdateCashiers(){
            // Если указан код кассира, проверить в базе, и если такого кассира там нет, то добавить
            int ck;
            if(String.IsNullOrEmpty(this.Cashier.TypedKey) || 
                !int.TryParse(this.Cashier.TypedKey, out ck) || ck <= 0)
                return;
            // Assumes the owning database is a SELRABEXDatabase; any other database type makes
            // this cast throw InvalidCastException.
            var db = (SELRABEXDatabase)Wrapper.Table.Database;
            var cashier = db.Cashiers.Select(i => i.Code == this.Cashier.TypedKey && i.Name == this.CashierName).SingleOrDefault();
            if (cashier == null) {
                cashier = db.Cashiers.CreateEntityRecord();
                cashier.Code = this.Cashier.TypedKey;
                cashier.Name = this.CashierName;
                cashier.Type = this.CashierType;
            }
            cashier.InsertOrUpdate();            
        }
    }

    /// <summary>
    /// Набор для реализации доступа к именам кодов
    /// перечислений
    /// </summary>
    public class PSDBEnumNames<TEnum> : IEnumerable<KeyValuePair<int, string>> {
        #region Текущий набор

        /// <summary>
        /// Текущий набор
        /// </summary>
        public static PSDBEnumNames<TEnum> Current { get { return f_current; } }
        // Текущий набор
        private static PSDBEnumNames<TEnum> f_current;

        /// <summary>
        /// Runs once for each closed TEnum. It scans the executing assembly for a non-generic type
        /// whose direct base class is PSDBEnumNames&lt;TEnum&gt;, creates the first one found with
        /// its parameterless constructor, and stops. Indirect subclasses are ignored. If none is
        /// found, Current stays null and GetName throws.
        /// </summary>
        static PSDBEnumNames() {
            #region Получить все типы, неуниверсальные потомки данного класса

            foreach (Type i in System.Reflection.Assembly.GetExecutingAssembly().GetTypes()) {
                if (i.BaseType != null && !i.IsGenericType &&i.BaseType.Equals(typeof(PSDBEnumNames<TEnum>))) {
                    f_current = (PSDBEnumNames<TEnum>)Activator.CreateInstance(i);
                    return;
                }
            }

            #endregion
        }

        /// <summary>
        /// Получить имя типа переноса
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string GetName(TEnum index) {
            // Converts the enum value through the typed indexer; a code with no name throws
            // KeyNotFoundException.
            return f_current[index];
        }

        /// <summary>
        /// Получить имя типа
        /// </summary>
        /// <param name="index"></param>
        public static string TryGetName(TEnum index) {
            // Catches any failure, including a missing registry or an unnamed code, and falls back
            // to the enum's own ToString, so an unregistered value prints as its member name or
            // number.
            try {
                return GetName(index);
            }
            catch {
                return index.ToString();
            }
        }

        /// <summary>
        /// Получить перечень всех типов и их имен
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<KeyValuePair<int, string>> GetItems() {
            // Returns the registry itself, so enumeration goes through GetEnumerator and lists
            // only codes that have names.
            return f_current;
        }

        #endregion

        #region Реализации

        /// <summary>
        /// Создать набор имен перечисления
        /// </summary>
        /// <param name="capacity"></param>
        public PSDBEnumNames(int capacity) {
            // Capacity is only the initial array size. The setter grows the array as needed, so
            // zero is valid.
            if (capacity < 0)
                throw new ArgumentOutOfRangeException("capacity");
            f_names = new string[capacity];
        }

        /// <summary>
        /// Имя перечисления целочисленного типа
        /// </summary>
        public string this[int index] {
            get {
                // An index out of range and an unnamed slot inside the range both give the same
                // KeyNotFoundException.
                if (index < 0 || index >= f_names.Length || f_names[index] == null)
                    throw new KeyNotFoundException(String.Format("Не найдено наименование для кода {0}.", index));
                return f_names[index];
            }
            set {
                // Null is rejected because a null slot means "no name", both for the getter and
                // for the enumerator.
                if (value == null) throw new ArgumentNullException("value");
                if (index < 0) throw new ArgumentOutOfRangeException("index");
                // Grows the array to exactly index + 1. For example, with capacity 3, setting
                // index 5 resizes it to 6 and leaves slots 3 and 4 null, so they read as missing.
                if (index >= f_names.Length) Array.Resize(ref f_names, index + 1);
                f_names[index] = value;
            }
        }

        /// <summary>
        /// Имя для типизированного индекса перечисления
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string this[TEnum index] {
            // Convert.ToInt32 turns the boxed enum into its underlying number, so enum values
            // index the array directly.
            get { return this[Convert.ToInt32(index)]; }
            set { this[Convert.ToInt32(index)] = value; }
        }

        // Список наименований
        private string[] f_names;

        /// <summary>
        /// Получить перечислитель
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<int, string>> GetEnumerator() {
            // Yields the named codes in ascending order, skipping null slots; for example, names
            // at 0 and 2 give (0, name0) then (2, name2).
            for (int i = 0; i < f_names.Length; i++) {
                if (f_names[i] != null) yield return new KeyValuePair<int, string>(i, f_names[i]);
            }
        }

        /// <summary>
        /// The non-generic enumerator delegates to the typed one, so both skip the same empty
        /// slots.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Периоды работы (Рабочие, исключенные из рабочих)
    /// Используются для оперативного построения графиков работы.
    /// </summary>
    [DMRecord("period_work", "Рабочие периоды")] 
    public class PSDBPeriod : PSDBGUIDRecord {
        public PSDBPeriod(EntityRecord<PSDBPeriod> wrapper) : base(wrapper) { }

        /// <summary>
        /// Код периода
        /// </summary>
        [DMDataField("period", friendly_name: "Период", length: 20)]
        [DMColumn]
        public string Period { get; set; }

        /// <summary>
        /// Shows the period code; this is null while Period has not been set.
        /// </summary>
        public override string ToString() {
            return Period;
        }
    }

    /// <summary>
    /// Приоритет обслуживания объекта ЗМ
    /// </summary>
    [DMRecord("service_priority", "Приоритеты обслуживания")]
    [DMIndex("name", true)]
    public class PSDBServicePriority : PSDBIntRecord, IPSNamedItem, IDMColorRecord {
        /// <summary>
        /// Название
        /// </summary>
        [DMDataField("name", friendly_name: "Наименование", length: 50, is_name_field: true)]
        [DMColumn]
        public string Name { get; set; }

        /// <summary>
        /// Время реагирования
        /// </summary>
        [DMDataField("time", friendly_name: "Время реагирования(час.)")]
        [DMColumn]
        public int Time { get; set; }
        
        /// <summary>
        /// Приоритет обслуживания объекта ЗМ
        /// </summary>
        public PSDBServicePriority(EntityRecord<PSDBServicePriority> wrapper)
            : base(wrapper) {
            // Each new row gets the same default name. Because the name index is declared unique,
            // rows need distinct names before saving.
            Name = "Приоритет";
        }

        /// <summary>
        /// В виде строки
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return Name;
        }

        #region IPSNamed Members

        /// <summary>
        /// The friendly name reads and writes the same Name column.
        /// </summary>
        string IPSNamedItem.FriendlyName {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// No description is stored: reading it always gives null, and setting it throws
        /// NotSupportedException.
        /// </summary>
        string IPSNamedItem.Description {
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region IDMColorRecord Members

        /// <summary>
        /// Always reports custom colors, unlike PSDBDocument, which reports its default when the
        /// colors are exactly white and black; here the fixed white and black are returned as
        /// explicit colors.
        /// </summary>
        public bool UseDefaultBackColor {
            get { return false; }
        }

        public bool UseDefaultForeColor {
            get { return false; }
        }

        public Color BackColor { get { return Colors.White; } }

        public Color ForeColor { get { return Colors.Black; } }

        /// <summary>
        /// Returns the shared WPF Brushes instances, whereas PSDBDocument builds a new
        /// SolidColorBrush on every access.
        /// </summary>
        public Brush BackColorBrush { get { return Brushes.White; } }

        public Brush ForeColorBrush { get { return Brushes.Black; } }

        #endregion
    }
    #endregion
}
