/*
 * Maps one alarm-event ("violation") row through the DataModel attributes: stored columns sit
 * beside lookups that follow the type, risk, cash, cashier, document, transaction and user
 * references, and getter-only columns that derive text and colors on each read. Related
 * transaction IDs are kept in one delimited string that GetRelatedTransactionID parses and
 * AddRelatedTrans and SetRelatedTrans rewrite. Color getters pick the type's or the risk's colors
 * by the looked-up UseSpecialColors flag, while the setters write both. The constructor sets
 * defaults, InitRecord attributes the record to the system user, and RiskLevel falls back to a
 * database lookup unless set explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORDENO.DataModel;
using System.Data;
using PS3Intrf;
using System.Windows.Media;

namespace PSSDB
{
    #region Тревожное событие

    /// <summary>
    /// Отображение таблицы тревожные события
    /// </summary>
    [DMRecord("violation", "Тревожные события")]
    [DMIndex("name")]
    [DMIndex("date")]
    [DMIndex("cash_id")]
    [DMIndex("cash_id;date")]
    [DMIndex("cashier_code")]
    [DMIndex("user")]
    [DMIndex("cashier_name")]
    [Serializable]
    [DefaultIsolationLevel(IsolationLevel.ReadUncommitted)]
    public class PSDBViolation : PSDBGUIDRecord, IPSNamedItem, IPSDBEvent, IPSDBRecord, IDMColorRecord, IPSDBRiskRecord
    {
        #region Поля

        /// <summary>
        /// Дата нарушения
        /// </summary>
        [DMDataField("date", "Дата", IncludeToFilters: NBOOL.True, FilterName: "Диапазон дат")]
        [DMColumn(string_format: "dd.MM.yyyy HH:mm:ss", visualization_level: DMVisualizationLevel.VisitCard)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Наименование типа нарушения
        /// </summary>
        [DMDataField("name", "Наименование", length: 255)]
        [DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
        public String Name { get; set; }

        /// <summary>
        /// Признак обновленности события
        /// </summary>
        [DMDataField("updated", "Обновлено", allow_nulls: false)]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public Boolean IsUpdated { get; set; }

        /// <summary>
        /// Список id, разделенный пробелами или зяпятыми или ;
        /// </summary>
        [DMDataField("related_transactions", "Связанные события", length: 1024, allow_nulls: true)]
        [DMColumn]
        public String RelatedTransactionsID { get; private set; }

        /// <summary>
        /// Parses RelatedTransactionsID into distinct Guids in first-seen order, returning null
        /// rather than an empty array when the string is null or empty. Example: "G1, G2 G1" splits
        /// into "G1", "", "G2", "G1"; the empty token is skipped and the repeated G1 dropped,
        /// giving [G1, G2].
        /// </summary>
        public Guid[] GetRelatedTransactionID()
        {
            if (String.IsNullOrEmpty(RelatedTransactionsID))
                return null;
            // Any of space, comma or semicolon separates tokens, so mixed separators in stored
            // data still parse; adjacent separators produce empty tokens.
            string[] ids = RelatedTransactionsID.Split(' ', ',', ';');
            List<Guid> list = new List<Guid>();
            Guid val;
            foreach (string s in ids)
            {
                if (!String.IsNullOrEmpty(s))
                {
                    // Tokens that are not valid Guids are dropped without error, and List.Contains
                    // keeps each Guid only once.
                    if (Guid.TryParse(s, out val))
                        if (!list.Contains(val))
                            list.Add(val);
                }
            }
            // Can be an empty, non-null array when the string held only separators or invalid
            // tokens, so callers must handle both null and empty.
            return list.ToArray();
        }


        /// <summary>
        /// Also exposed as IPSNamedItem.Description further down.
        /// </summary>
        [DMDataField("comment", "Комментарий", length: 4086, allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public String Comment { get; set; }

        /// <summary>
        /// Статус (код)
        /// </summary>
        [DMDataField("state", "Статус(код)", FilterName: "Статус тревожного события", ColumnName: "Статус",
            IncludeToFilters: NBOOL.True, special_filter: "PSClient2.ViolationStateFilter")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public Int32 DB_State { get; set; }

        /// <summary>
        /// Статус
        /// </summary>
        public PSDBViolationState State
        {
            get
            {
                // The enum cast is unchecked, so a stored code with no matching PSDBViolationState
                // member still comes back as that number instead of throwing.
                return (PSDBViolationState)DB_State;
            }
            set
            {
                // Writing State only changes DB_State; the enum has no storage of its own.
                DB_State = (int)value;
            }
        }

        /// <summary>
        /// Статус (название)
        /// </summary>
        [DMColumn("state_name", friendly_name: "Статус", select_name: "Статус(название)", visualization_level: DMVisualizationLevel.VisitCard)]
        public String StateName
        {
            get
            {
                // Not a stored field; the name is recomputed from State on every read.
                return PSDBEnumNames<PSDBViolationState>.TryGetName(State);
            }
        }

        /// <summary>
        /// Состояние (код)
        /// </summary>
        [DMDataField("resolve", "Состояние(код)", FilterName: "Состояние тревожного события", ColumnName: "Состояние",
            IncludeToFilters: NBOOL.True, special_filter: "PSClient2.ViolationResolveFilter")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public Int32 VResolve { get; set; }

        /// <summary>
        /// Состояние
        /// </summary>
        public PSDBViolationResolve Resolve
        {
            get
            {
                // As with State, an unknown stored code is cast through unchanged.
                return (PSDBViolationResolve)VResolve;
            }
            set
            {
                VResolve = (int)value;
            }
        }

        /// <summary>
        /// Состояние (название)
        /// </summary>
        [DMColumn("resolve_name", friendly_name: "Состояние", select_name: "Состояние(название)", visualization_level: DMVisualizationLevel.VisitCard)]
        public String ResolveName
        {
            get
            {
                // Recomputed from Resolve on every read.
                return PSDBEnumNames<PSDBViolationResolve>.TryGetName(Resolve);
            }
        }

        /// <summary>
        /// Идентификатор типа нарушения
        /// </summary>
        [DMMasterReference("violation_type", "type", name_column: "type_name",
            FilterName: "Тип тревожного события", ColumnName: "Код типа", SelectColumnName: "Тип(код)")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<Int32, PSDBViolationType> ViolationType { get; private set; }

        /// <summary>
        /// Наименование типа нарушения
        /// </summary>
        [DMLookup("type->name", "type_name", friendly_name: "Тип(название)")]
        [DMColumn(friendly_name: "Тип", visualization_level: DMVisualizationLevel.Compact)]
        public String TypeName { get; private set;}

        /// <summary>
        /// Кассовый аппарат
        /// </summary>
        [DMMasterReference("cash", "cash_id", allow_nulls: false,
            FilterName: "Касса", SelectColumnName: "Идентификатор кассы", name_column: "cash_no")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<Guid, PSDBCash> Cash { get; set; }

        /// <summary>
        /// Номер кассы
        /// </summary>
        [DMLookup("cash_id->code", "cash_no", friendly_name: "Касса")]
        [DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
        public Int32 CashNo { get; set; }

        /// <summary>
        /// Код кассира
        /// </summary>
        [DMMasterReference("cashier", "cashier_code", length: 50, allow_nulls: true, FilterName: "Кассир",
            name_column: "cashier_name", SelectColumnName: "Код кассира")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public EntityMasterReference<String, PSDBCashier> Cashier { get; private set; }

        /// <summary>
        /// Имя кассира
        /// </summary>
        [DMDataField("cashier_name", "Кассир", length: 255, allow_nulls: true,
            FilterName: "Имя кассира")]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public String CashierName { get; set; }

        /// <summary>
        /// Идентификатор документа
        /// </summary>
        [DMMasterReference("document", "document_id", SelectColumnName: "Идентификатор документа",
            allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<Guid, PSDBDocument> Document { get; set; }

        /// <summary>
        /// Сумма документа
        /// </summary>
        [DMColumn("document_total", friendly_name: "Сумма", visualization_level: DMVisualizationLevel.Compact)]
        public Decimal DocumentTotal
        {
            get
            {
                // Returns zero when there is no document, or it isn't stored yet, and when it has no total,
                // so a zero here does not by itself mean the receipt summed to zero.
                if (!Document.HasReference || Document.TypedRecord == null || (!Document.TypedRecord.Total.HasValue))
                    return Decimal.Zero;
                else
                    return Document.TypedRecord.Total.Value;
            }
        }

        /// <summary>
        /// Содержимое документа кратко
        /// </summary>
        [DMColumn("document_text")]
        public string DocumentText
        {
            get
            {
                // "Нет" is shown when no document is referenced; otherwise the referenced record's
                // own ToString supplies the text.
                if (!Document.HasReference)
                    return "Нет";
                return Document.TypedRecord.ToString();
            }
        }


        /// <summary>
        /// Содержимое документа кратко
        /// </summary>
        [DMColumn("document_text_content")]
        public string DocumentTextContent
        {
            get
            {
                // Same "Нет" convention as DocumentText, but shows the document's
                // DocumentTextContent instead of its ToString.
                if (!Document.HasReference)
                    return "Нет";
                return Document.TypedRecord.DocumentTextContent;
            }
        }

        /// <summary>
        /// Идентификатор операции
        /// </summary>
        [DMMasterReference("transaction", "transaction_id", SelectColumnName: "Идентификатор операции",
            allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<Guid, PSDBTransaction> Transaction { get; set; }

        /// <summary>
        /// Содержимое операции кратко
        /// </summary>
        [DMColumn("transaction_text")]
        public string TransactionText
        {
            get
            {
                // "Нет" when no operation is referenced; otherwise the transaction's ToString.
                if (!Transaction.HasReference)
                    return "Нет";
                return Transaction.TypedRecord.ToString();
            }
        }

    #region TypeRef

        /// <summary>
        /// Задает необходимость использования специальных цветов из типа события или от принадлежности к риску цвет
        /// </summary>
        [DMLookup("type->special_colors", "special_colors", friendly_name: "Спец. цвета")]
        [DMColumn]
        public bool UseSpecialColors { get; set; }

        /// <summary>
        /// Целочисленное представление цвета фона
        /// </summary>
        [DMLookup("type->back_color", "type_back_color", friendly_name: "Цвет фона(целочисленный)")]
        [DMColumn]
        public Int32 DB_TypeBackColor { get; private set;}

        /// <summary>
        /// Целочисленное представление цвета текста
        /// </summary>
        [DMLookup("type->fore_color", "type_fore_color", friendly_name: "Цвет(целочисленный)")]
		[DMColumn]
        public Int32 DB_TypeForeColor { get; private set;}

        /// <summary>
        /// Цвет фона (целочисленное)
        /// </summary>
        [DMLookup("type->risk->back_color", "risk_back_color", friendly_name: "Цвет фона")]
        [DMColumn]
        public Int32 DB_RiskBackColor { get; private set;}

        /// <summary>
        /// Цвет текста (целочисленное)
        /// </summary>
        [DMLookup("type->risk->fore_color", "risk_fore_color", friendly_name: "Цвет")]
        [DMColumn]
        public Int32 DB_RiskForeColor { get; private set;}

        #endregion

        #region IPSColoredItem Members

        /// <summary>
        /// Цвет фона
        /// </summary>
        [DMColumn]
        public Color BackColor
        {
            get
            {
                // UseSpecialColors comes from the violation type, so the type decides whether its
                // own colors or its risk's colors are shown.
                if (UseSpecialColors)
                    return ColorTools.ToColor(DB_TypeBackColor);
                else
                    return ColorTools.ToColor(DB_RiskBackColor);
            }
            set
            {
                // Both integers get the same value so the getter returns it whichever source
                // UseSpecialColors selects; the constructor relies on this for its white default.
                DB_TypeBackColor = ColorTools.ToInt32(value);
                DB_RiskBackColor = ColorTools.ToInt32(value);
            }
        }

        /// <summary>
        /// Цвет
        /// </summary>
        [DMColumn]
        public Color ForeColor
        {
            get
            {
                // Same selection rule as BackColor, using the fore-color lookups.
                if (UseSpecialColors)
                    return ColorTools.ToColor(DB_TypeForeColor);
                else
                    return ColorTools.ToColor(DB_RiskForeColor);
            }
            set
            {
                // Both integers are written for the same reason as in the BackColor setter.
                DB_TypeForeColor = ColorTools.ToInt32(value);
                DB_RiskForeColor = ColorTools.ToInt32(value);
            }
        }

        /// <summary>
        /// Идентификатор пользователя, определившего тревожное событие
        /// </summary>
        [DMMasterReference("user", "user", allow_nulls: true, SelectColumnName: "Пользователь",
            name_column: "user_name")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<Guid, PSDBUser> User { get; set; }

        /// <summary>
        /// Логин пользователя
        /// </summary>
        [DMLookup("user->login", "user_login", friendly_name: "Логин")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public String UserLogin { get; private set; }

        /// <summary>
        /// Имя пользователя
        /// </summary>
        [DMLookup("user->name", "user_name", friendly_name: "Пользователь")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public String UserName { get; private set; }

        #endregion

        /// <summary>
        /// Код риска
        /// </summary>
        [DMLookup("type->risk", "risk_code", friendly_name: "Риск")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public Int32 Risk { get; set; }

        /// <summary>
        /// -1 marks "not set explicitly", which makes RiskLevel query the database instead of
        /// returning this field.
        /// </summary>
        private int risk_level = -1;

        /// <summary>
        /// Уровень риска для сортировки
        /// </summary>
        public Int32 RiskLevel
        {
            get
            {
                if (risk_level < 0)
                {
                    // The lookup runs on every read while risk_level is negative; the result is
                    // not cached. Example: with Risk 3 whose Priority is 5 the getter returns 5, a
                    // missing risk gives 0, and after RiskLevel = 2 it returns 2 without any
                    // lookup.
                    PSDBOperRisk risk = Database.OperRisks.GetByKey(Risk);
                    if (risk != null)
                        return risk.Priority;
                    else
                        return 0;
                }
                else
                    return risk_level;
            }
            // Assigning a negative value brings back the database lookup on later reads.
            set { risk_level = value; }
        }
        #endregion

        #region Конструктор

        /// <summary>
        /// Defaults for a new record: white background, black text, a placeholder name and the
        /// current local time.
        /// </summary>
        public PSDBViolation(EntityRecord<PSDBViolation> wrapper)
            : base(wrapper)
        {
            BackColor = Colors.White;
            ForeColor = Colors.Black;
            Name = "Новое нарушение";
            Date = DateTime.Now;
        }

        #endregion

        #region Операции

        /// <summary>
        /// Инициализировать запись значениями по умолчанию.
        /// </summary>
        public override void InitRecord()
        {
            base.InitRecord();
            // Runs after the base initialization so the user reference starts at the system user's
            // key until a real user is assigned.
            User.TypedKey = PSDBUser.SYSTEM_UUID;
        }

        #endregion

        #region Отладка

        public override string ToString()
        {
            // Produces text such as "14:05:09: {Name}\r\nККМ №{CashNo}, {CashierName}", with the
            // time only and no date; any exception while formatting falls back to the base
            // ToString.
            try
            {
                return String.Format("{0}: {1}\r\nККМ №{2}, {3}", Date.ToString("HH:mm:ss"), Name,
                    CashNo, CashierName);
            }
            catch
            {
                return base.ToString();
            }
        }
        #endregion

        #region IPSDBEvent Members

        Guid IPSDBEvent.CashID
        {
            // Returns the cash reference's key only and does not load the cash record.
            get { return Cash.TypedKey; }
        }

        DateTime IPSDBEvent.Date
        {
            get { return Date; }
        }

        public System.Windows.Media.Brush BackColorBrush
        {
            // A new brush is built from the resolved BackColor on each read, so it follows
            // UseSpecialColors at that moment.
            get { return new System.Windows.Media.SolidColorBrush(BackColor); }
        }

        public System.Windows.Media.Brush ForeColorBrush
        {
            // Same as BackColorBrush, built from the resolved ForeColor.
            get { return new System.Windows.Media.SolidColorBrush(ForeColor); }
        }

        IPSDBCash IPSDBEvent.Cash
        {
            // Goes through TypedRecord, so the cash record itself is returned, unlike CashID.
            get { return Cash.TypedRecord; }
        }

        #endregion

        #region IPSDBRecord Members

        object IPSDBRecord.Wrapper
        {
            get { return Wrapper; }
        }

        object IPSDBRecord.Key
        {
            // The record key is the GUID ID from the base record.
            get { return ID; }
        }

        #endregion
        #region IPSNamedItem Members

        string IPSNamedItem.FriendlyName
        {
            get
            {
                // The friendly name is simply Name, so renaming through the interface renames the
                // violation.
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        string IPSNamedItem.Description
        {
            get
            {
                // The description is the Comment column.
                return Comment;
            }
            set
            {
                Comment = value;
            }
        }

        #endregion
        #region Внутренняя
        public bool UseDefaultBackColor
        {
            // Compares the resolved color, so it is also true when the type or risk explicitly
            // specifies white, not only for the constructor default.
            get { return BackColor == Colors.White; }
        }

        public bool UseDefaultForeColor
        {
            get { return ForeColor == Colors.Black; }
        }
        #endregion
        #region Операции
        /// <summary>
        /// Добавить связанные transaction
        /// </summary>
        /// <param name="id"></param>
        public void AddRelatedTrans(Guid[] id)
        {
            // A null result from the parser becomes an empty list, so the check below sees only an
            // empty list.
            var exs_trans_id = (GetRelatedTransactionID() ?? new Guid[0]).ToList();
            if (exs_trans_id == null || exs_trans_id.Count() == 0)
            {
                // With nothing stored yet, the input is joined as given, so duplicates inside id
                // are kept on this path.
                RelatedTransactionsID = String.Join(" ", id);
                return;
            }
            // Loops over a copy because removing from exs_trans_id during its own enumeration
            // would throw. IDs that are already stored and appear again are removed, then the
            // input is appended, so they move to the end. Example: stored [A, B, C] plus id [B, D]
            // gives [A, C] and then [A, C, B, D].
            foreach (var eit in exs_trans_id.ToList())
                if (id.Contains(eit))
                    exs_trans_id.Remove(eit);
            exs_trans_id.AddRange(id);
            // Always written space-separated, with each Guid in its default hyphenated form, which
            // GetRelatedTransactionID parses back.
            RelatedTransactionsID = String.Join(" ", exs_trans_id.ToArray());
        }

        /// <summary>
        /// Задает список связанных transaction
        /// </summary>
        /// <param name="id"></param>
        public void SetRelatedTrans(Guid[] id)
        {
            // Replaces the whole list with the input as given, with no removal of duplicates. An
            // empty array stores an empty string, which GetRelatedTransactionID reports as null.
            List<Guid> list = new List<Guid>();
            list.AddRange(id);
            RelatedTransactionsID = String.Join(" ", list.ToArray());
        }
        #endregion
    }
    #endregion
}
