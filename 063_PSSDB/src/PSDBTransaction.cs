/*
 * Maps one row of the "transaction" table to a typed record built on an EntityRecord wrapper, with
 * columns, indexes and reference lookups declared through DM attributes. InitRecord must run
 * before the reference-name properties are read, because it builds the PSReferenceLookup objects
 * they delegate to; the operation name, cash number and message format are instead cached lazily
 * in fields guarded by a per-record lock. Before Insert or InsertOrUpdate reach the base class,
 * the referenced cashier and good rows are created or refreshed. InitRiskAndColors copies risk
 * colours and priority from a static operation dictionary shared by all records. The record also
 * exposes its fields through the IPSPacket and IPSDBEvent interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using PS3Intrf;
using TORDENO.DataModel;
using LORSAVIO;
using System.Data;

namespace PSSDB
{
    /// <summary>
    /// Описывает записи в таблице транзакций
    /// </summary>
    [DMRecord("transaction", "Операции", null, ShowContainedFilter = false)]
    [DMIndex("date", false, null)]
    [DMIndex("cash_id", false, null)]
    [DMIndex("cash_id;date", false, null)]
    [DMIndex("cash_no", false, null)]
    [DMIndex("cashier_code", false, null)]
    [DMIndex("oper", false, null)]
    [DMIndex("document_id", false, null)]
    [DMIndex("document_number", false, null)]
    [DMIndex("bar_code", false, null)]
    [DMIndex("price", false, null)]
    [DMIndex("quantity", false, null)]
    [DMIndex("total", false, null)]
    [DMIndex("payment", false, null)]
    [DMIndex("card_number", false, null)]

    [DefaultIsolationLevel(IsolationLevel.ReadUncommitted)]
    [Serializable]
    public class PSDBTransaction : PSDBGUIDRecord, IPSPacket, IPSDBEvent, IPSNamedItem, IDMColorRecord, IPSDBRiskRecord
    {
        #region

        /// <summary>
        /// Инициализация записи.
        /// </summary>
        public override void InitRecord()
        {
            // The base initialisation runs first, and only then are the lookup objects created, so
            // everything the base sets up is already in place when each lookup is bound to its
            // reference.
            base.InitRecord();

            // Each lookup is bound to one int-keyed master reference, and the matching *Name
            // property reads and writes only through it. Until this method has run, those fields
            // are null, so reading DocumentTypeName, PayTypeName or any other lookup-backed name
            // throws NullReferenceException.
            f_lookup_card_operation_type_name = new PSReferenceLookup<int, PSDBCardOperationTypeRecord>(this._CardOperationType);
            f_lookup_card_type_name = new PSReferenceLookup<int, PSDBCardTypeRecord>(this._CardType);
            f_lookup_cashier_type_name = new PSReferenceLookup<int, PSDBCashierTypeRecord>(this._CashierType);
            f_lookup_document_type_name = new PSReferenceLookup<int, PSDBDocumentTypeRecord>(this._DocumentType);
            f_lookup_good_type_name = new PSReferenceLookup<int, PSDBGoodTypeRecord>(this._GoodType);
            f_lookup_input_kind_name = new PSReferenceLookup<int, PSDBInputKindRecord>(this._InputKind);
			// Key state is bound here like the others; its name is read by KeyStateName, which is
			// declared further down next to _KeyState rather than in the lookup-field region.
			f_lookup_key_state_name = new PSReferenceLookup<int,PSDBKeyStateRecord>(this._KeyState); 
            f_lookup_mode_name = new PSReferenceLookup<int, PSDBModeTypeRecord>(this._Mode);
            f_lookup_pay_type_name = new PSReferenceLookup<int, PSDBPayTypeRecord>(this._PayType);

            // This second group binds the device, source, act, currency, edit, inspection, box and
            // point references. Their names are served by DeviceName, SourceName, ActDiffName,
            // EditName, InspectionTypeName, BoxName and PointTypeName.
            f_lookup_device_name = new PSReferenceLookup<int, PSDBDeviceRecord>(this._Device);
            f_lookup_source_name = new PSReferenceLookup<int, PSDBSourceRecord>(this._Source);
            f_lookup_actdiff_name = new PSReferenceLookup<int, PSDBActDiffRecord>(this._ActDiff);
            f_lookup_currency_name = new PSReferenceLookup<int, PSDBCurrencyTypeRecord>(this._Currency);
            f_lookup_edit_type_name = new PSReferenceLookup<int, PSDBEditTypeRecord>(this._EditType);
			f_lookup_inspection_type_name = new PSReferenceLookup<int, PSDBInspectionTypeRecord>(this._InspectionType);
			f_lookup_box_type_name = new PSReferenceLookup<int, PSDBBoxTypeRecord>(this._BoxType);
			f_lookup_point_type_name = new PSReferenceLookup<int, PSDBPointTypeRecord>(this._PointType);
        }

        /// <summary>
        /// Fills ForeColor, BackColor, RiskLevel and RiskCode from the risk record of this
        /// transaction's operation, which is taken from a static dictionary keyed by operation code
        /// and shared by every record. Any exception along the way, such as an unknown code, two
        /// operations with the same code during the load, or a null risk record, ends in the catch.
        /// That path gives black text on white with RiskCode 1 and leaves RiskLevel at whatever
        /// value it already had.
        /// </summary>
        public void InitRiskAndColors()
        {
            try
            {
                PSDBOper oper;

                // f_oper_lock is static, so reloading the dictionary and reading an entry from it
                // are serialised across all records in the process, not just within this one.
                lock (f_oper_lock)
                {
                    // Reloads when the shared dictionary has never been built or when more than
                    // five minutes have passed since f_opers_load_date. For example, a load at
                    // 10:00 followed by a call at 10:06 rebuilds it, while a call at 10:04 reuses
                    // it. The timestamp is a field of this record, while the dictionary is static.
                    if (f_opers == null || DateTime.Now - f_opers_load_date > TimeSpan.FromMinutes(5))
                    {
                        // ToDictionary throws if two operations share a Code. The dictionary and
                        // the load time are only replaced after it succeeds, so on failure the
                        // previous dictionary stays and the catch applies the default colours.
                        f_opers = Database.Opers.Select().ToDictionary(i => i.Code);
                        f_opers_load_date = DateTime.Now;
                    }

                    // The indexer throws KeyNotFoundException when Oper.TypedKey has no entry, for
                    // example an operation added after the last load but still within the
                    // five-minute window. The catch then applies the defaults.
                    oper = f_opers[Oper.TypedKey];
                }

                // The PSDBOper instance is shared through the static dictionary, so locking on it
                // keeps records that point at the same operation from resolving its Risk reference
                // at the same time. Records with different operations do not block each other.
                lock (oper)
                {
                    PSDBOperRisk risk = oper.Risk.TypedRecord;

                    ForeColor = risk.ForeColor;
                    BackColor = risk.BackColor;
                    RiskLevel = risk.Priority;
                    RiskCode = risk.Code;
                }
            }
            catch
            {
                // Fallback values: UseDefaultBackColor and UseDefaultForeColor both report true
                // after this path, because they compare against exactly these two colours.
                ForeColor = Colors.Black;
                BackColor = Colors.White;
                RiskCode = 1;
            }
        }

        /// <summary>
        /// The text comes from the operation's message format, applied by SELRABEXFormatter to this
        /// record. There are three fallbacks. A null format gives base.ToString(). A formatter
        /// failure gives its message in angle brackets. A failure while reading MessageFormat
        /// itself, for example while loading the Oper record, gives "Операция" followed by the
        /// operation code.
        /// </summary>
        public override string ToString()
        {
            try
            {
                // The first read goes through the MessageFormat getter, which may load
                // Oper.TypedRecord under f_lookup_lock; any exception there lands in the outer
                // catch, not the inner one.
                string format = MessageFormat;

                if (format == null)
                    return base.ToString();

                // The inner try covers only building and running the formatter, so a bad format
                // string produces a readable error text instead of the operation-code fallback.
                try
                {
                    SELRABEXFormatter formatter = new SELRABEXFormatter(Defination, format, true);

                    return formatter.ToString(this);
                }
                catch (Exception e)
                {
                    return string.Format("<Ошибка форматирования: {0}>", e.Message);
                }
            }
            catch
            {
                return string.Format("Операция {0}", Oper.TypedKey);
            }
        }

        /// <summary>
        /// Вставляет запись
        /// </summary>
        public override object Insert()
        {
            // The cashier and good rows are written before the transaction row, so an exception
            // from either one propagates and base.Insert is never reached.
            UpdateReferences();
            return base.Insert();
        }

        /// <summary>
        /// Вставляет или обновляет запись
        /// </summary>
        public override void InsertOrUpdate()
        {
            // Same order as Insert: the referenced rows are written first and the transaction row
            // last, and a failure in either reference step skips the base call.
            UpdateReferences();
            base.InsertOrUpdate();
        }

        /// <summary>
        /// Cashiers are handled before goods; the two steps do not depend on each other, but an
        /// exception in UpdateCashiers skips UpdateGoods.
        /// </summary>
        private void UpdateReferences()
        {
            UpdateCashiers();
            UpdateGoods();
        }

        /// <summary>
        /// Ensures a good row exists for the code in Good, using this transaction's Name, Price and
        /// GoodType only when the row is new. It returns without touching the database when there
        /// is no good reference or when Name is null.
        /// </summary>
        private void UpdateGoods()
        {
            if (!Good.HasReference)
                return;

            // Если имя не задано, добавлять в справочник нет смысла

            if (Name == null)
                return;

            // The cast throws InvalidCastException if the wrapper's table belongs to a database of
            // another type, which in turn aborts the Insert or InsertOrUpdate that called this.
            SELRABEXDatabase database = (SELRABEXDatabase)Wrapper.Table.Database;

            // SingleOrDefault yields null when no good has this code and throws
            // InvalidOperationException when more than one does.
            PSDBGood good = database.Goods
                .Select(i => i.Code == Good.TypedKey)
                .SingleOrDefault();

            // Only a newly created good takes Name, Price and GoodType from this transaction. An
            // existing good keeps its stored values, so a changed price on a later transaction
            // does not reach the goods table through this method.
            if (good == null)
            {
                good = database.Goods.CreateEntityRecord();
                good.Code = Good.TypedKey;
                good.Name = Name;
                good.Price = Price;
                good.Type = GoodType;
            }

            // InsertOrUpdate runs for both branches, so an existing good is written back with the
            // values it was read with.
            good.InsertOrUpdate();
        }

        /// <summary>
        /// Ensures a cashier row exists for the code in Cashier. A new cashier takes CashierName
        /// and CashierType, while an existing one is only renamed. Nothing is written when the
        /// reference is empty or when the stored name already equals CashierName.
        /// </summary>
        private void UpdateCashiers()
        {
            if (!Cashier.HasReference)
                return;

            SELRABEXDatabase database = (SELRABEXDatabase)Wrapper.Table.Database;

            PSDBCashier cashier = database.Cashiers
                .Select(i => i.Code == Cashier.TypedKey)
                .SingleOrDefault();

            // A new cashier is inserted directly with Insert, unlike goods, which go through
            // InsertOrUpdate.
            if (cashier == null)
            {
                cashier = database.Cashiers.CreateEntityRecord();
                cashier.Code = Cashier.TypedKey;
                cashier.Name = CashierName;
                cashier.Type = CashierType;
                cashier.Insert();
            }

            else if (cashier.Name != CashierName)
            {
                // The comparison is ordinal string inequality, so a null CashierName counts as
                // different and overwrites a stored name with null; CashierType is not copied to
                // an existing cashier here.
                cashier.Name = CashierName;
                cashier.Update();
            }
        }

        #endregion
        #region PS3Intrf.IPSPacket, PS3Intrf.IPSDBEvent

        /// <summary>
        /// Event maps straight onto the Oper key. Setting it does not clear the cached OperName or
        /// MessageFormat, so both keep the values of the previous operation once they have been
        /// read.
        /// </summary>
        int IPSPacket.Event
        {
            get { return Oper.TypedKey; }
            set { Oper.TypedKey = value; }
        }

        /// <summary>
        /// The source id is the integer Code of the referenced cash record, not the Guid key of the
        /// Cash reference. The setter throws, so the source can only change through Cash.
        /// </summary>
        int IPSPacket.SouceID
        {
            get { return Cash.TypedRecord.Code; }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// DateTime reads and writes the same Date property that backs the "date" column and
        /// IPSDBEvent.Date.
        /// </summary>
        DateTime IPSPacket.DateTime
        {
            get { return Date; }
            set { this.Date = value; }
        }

        /// <summary>
        /// Count comes from the wrapper, the same collection the two enumerators below walk.
        /// </summary>
        int IPSPacket.Count
        {
            get { return Wrapper.Count; }
        }

        /// <summary>
        /// The packet always reports itself writable, and the setter throws rather than allowing it
        /// to be frozen.
        /// </summary>
        bool IPSPacket.IsReadOnly
        {
            get { return false; }
            set { throw new NotImplementedException("Невозможно сделать PSDBTransaction доступным только для чтения."); }
        }

        /// <summary>
        /// Every access wraps the wrapper field in a new TransactionPacketField, so two reads of
        /// the same name return different objects that share one underlying field.
        /// </summary>
        IPSField IPSPacket.this[string ident]
        {
            get { return new TransactionPacketField(Wrapper[ident]); }
        }

        IPSField IPSPacket.this[int index]
        {
            get { return new TransactionPacketField(Wrapper[index]); }
        }


        /// <summary>
        /// Membership is checked against the table definition's field list, not against the
        /// wrapper, so the answer depends only on the declared columns.
        /// </summary>
        bool IPSPacket.ContainsField(string ident)
        {
            return Table.Defination.FieldDefs.ContainsKey(ident);
        }

        /// <summary>
        /// The set of fields is fixed by the attributes on this class, so adding one always throws.
        /// </summary>
        IPSField IPSPacket.Add(string name, object value, PSFieldType type)
        {
            throw new NotImplementedException("Невозможно добавить поле к PSDBTransaction.");
        }

        /// <summary>
        /// Copying is not supported through either MakeCopy or ICloneable.Clone; both throw
        /// NotImplementedException.
        /// </summary>
        IPSPacket IPSPacket.MakeCopy(bool make_read_only)
        {
            throw new NotImplementedException("Невозможно сделать копию PSDBTransaction.");
        }

        object ICloneable.Clone()
        {
            throw new NotImplementedException("Невозможно сделать копию PSDBTransaction.");
        }

        /// <summary>
        /// Both enumerators project the wrapper's fields lazily, creating a new
        /// TransactionPacketField for each step of the iteration.
        /// </summary>
        IEnumerator<IPSField> IEnumerable<IPSField>.GetEnumerator()
        {
            return Wrapper.Select(i => new TransactionPacketField(i)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Wrapper.Select(i => new TransactionPacketField(i)).GetEnumerator();
        }

        /// <summary>
        /// CashID returns the Guid key of the Cash reference, while IPSDBEvent.Cash returns the
        /// referenced record itself.
        /// </summary>
        Guid IPSDBEvent.CashID { get { return Cash.TypedKey; } }

        DateTime IPSDBEvent.Date { get { return Date; } }

        IPSDBCash IPSDBEvent.Cash { get { return Cash.TypedRecord; } }

        /// <summary>
        /// The record key is the ID property, and the wrapper is exposed as a plain object.
        /// </summary>
        object IPSDBRecord.Wrapper { get { return Wrapper; } }

        object IPSDBRecord.Key
        {
            get { return ID; }
        }

        /// <summary>
        /// FriendlyName reads and writes Name, the "name" column that UpdateGoods also uses as the
        /// name of a newly created good.
        /// </summary>
        string IPSNamedItem.FriendlyName { get { return Name; } set { Name = value; } }

        /// <summary>
        /// Description is always null, and setting it throws NotSupportedException.
        /// </summary>
        string IPSNamedItem.Description
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region Внутреннее

        /// <summary>
        /// Static counter shared by every PSDBTransaction in the process. The constructor
        /// increments it with Interlocked, so concurrently created records still get distinct
        /// Sorter values: the first record gets 1, the second 2, and so on.
        /// </summary>
        private static long f_current_sorter = 0;

        #endregion

        #region Ресурсы

        /// <summary>
        /// Блокировка доступа к f_oper_name, f_cash_no и т.д.
        /// </summary>
        private object f_lookup_lock = new object();

        /// <summary>
        /// Static lock object guarding f_opers and the reload check in InitRiskAndColors.
        /// </summary>
        private static object f_oper_lock = new object();

        /// <summary>
        /// Operation dictionary keyed by code, shared by all records; it stays null until the first
        /// InitRiskAndColors call and is then replaced, never cleared.
        /// </summary>
        private static Dictionary<int, PSDBOper> f_opers = null;

        /// <summary>
        /// Time of the last dictionary load done by this record. It is an instance field while
        /// f_opers is static, and it starts at DateTime.MinValue.
        /// </summary>
        private DateTime f_opers_load_date = DateTime.MinValue; //загружено последний раз

        #endregion

        #region Вычисляемые лукап-поля.
        //поле
        private string f_oper_name;

        /// <summary>
        /// Lazily caches the operation name. When the cache is null and Oper has a reference, the
        /// Oper record is loaded. If that record's Name is null, the load repeats on every read.
        /// Without a reference the getter returns "Не задана". Once a name is cached, changing Oper
        /// does not refresh it.
        /// </summary>
        [DMLookup("oper->name", null)]
        [DMColumn("oper_name", null, DMVisualizationLevel.VisitCard, "Тип операции", null, "Тип операции(название)")]
        public string OperName
        {
            get
            {
                lock (f_lookup_lock)
                {
                    if (f_oper_name == null && Oper.HasReference)
                    {
                        f_oper_name = Oper.TypedRecord.Name;
                    }

                    return f_oper_name != null ? f_oper_name : "Не задана";
                }
            }
            // Writes the cache under the same lock; writing null makes the next read load the name
            // from Oper again.
            private set
            {
                lock (f_lookup_lock)
                {
                    f_oper_name = value;
                }
            }
        }

        private PSReferenceLookup<int, PSDBDocumentTypeRecord> f_lookup_document_type_name;

        /// <summary>
        /// Reads and writes go straight to the lookup built in InitRecord. Unlike OperName there is
        /// no lock and no default text here, so the result is whatever the lookup returns.
        /// </summary>
        [DMLookup("document_type->name", null)]
        [DMColumn("document_type_name", null, DMVisualizationLevel.Standart, "Тип документа", null, "Тип документа(название)")]
        public string DocumentTypeName
        {
            get { return f_lookup_document_type_name.Value; }
            private set { f_lookup_document_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBCashierTypeRecord> f_lookup_cashier_type_name;

        /// <summary>
        /// The path "cashier_type-&gt;name" starts with the column of _CashierType, the same
        /// pairing every lookup in this region follows with its master reference.
        /// </summary>
        [DMLookup("cashier_type->name", "cashier_type_name", null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, "Тип кассира", null, "Тип кассира(название)")]
        public string CashierTypeName
        {
            get { return f_lookup_cashier_type_name.Value; }
            private set { f_lookup_cashier_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBGoodTypeRecord> f_lookup_good_type_name;

        [DMLookup("good_type->name", "good_type_name", null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, "Тип товара", null, "Тип товара(название)")]
        public string GoodTypeName
        {
            get { return f_lookup_good_type_name.Value; }
            private set { f_lookup_good_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBInputKindRecord> f_lookup_input_kind_name;

        /// <summary>
        /// The input-kind, pay-type, mode and card-type names follow the same pattern: a private
        /// setter and a lookup field created in InitRecord.
        /// </summary>
        [DMLookup("input_kind->name", "input_kind_name", "Метод ввода(название)", null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, "Метод ввода", null, null)]
        public string InputKindName
        {
            get { return f_lookup_input_kind_name.Value; }
            private set { f_lookup_input_kind_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBPayTypeRecord> f_lookup_pay_type_name;

        [DMLookup("pay_type->name", "pay_type_name", "Тип оплаты(название)", null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, "Тип оплаты", null, null)]
        public string PayTypeName
        {
            get { return f_lookup_pay_type_name.Value; }
            private set { f_lookup_pay_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBModeTypeRecord> f_lookup_mode_name;

        [DMLookup("mode->name", "mode_name", null, null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, "Режим ККМ", null, "Режим ККМ(название)")]
        public string ModeName
        {
            get { return f_lookup_mode_name.Value; }
            private set { f_lookup_mode_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBCardTypeRecord> f_lookup_card_type_name;

        [DMLookup("card_type->name", "card_type_name", "Тип карты(название)", null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, "Тип карты", null, null)]
        public string CardTypeName
        {
            get { return f_lookup_card_type_name.Value; }
            private set { f_lookup_card_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBCurrencyTypeRecord> f_lookup_currency_name;

        private PSReferenceLookup<int, PSDBEditTypeRecord> f_lookup_edit_type_name;

        /// <summary>
        /// EditName reads through f_lookup_edit_type_name, which is bound to _EditType; its lookup
        /// column is named "edit_name".
        /// </summary>
        [DMLookup("edit_type->name", "edit_name", null, null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, "Изменения", null, "Изменения")]
        public string EditName
        {
            get { return f_lookup_edit_type_name.Value; }
            private set { f_lookup_edit_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBBoxTypeRecord> f_lookup_box_type_name;

        [DMLookup("box_type->name", "box_name", null, null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, "Упаковка", null, "Упаковка")]
        public string BoxName
        {
            get { return f_lookup_box_type_name.Value; }
            private set { f_lookup_box_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBInspectionTypeRecord> f_lookup_inspection_type_name;

        /// <summary>
        /// The inspection-type lookup is bound to _InspectionType in InitRecord, like the box-type
        /// lookup just above it.
        /// </summary>
        [DMLookup("inspection_type->name", "inspection_type_name", "Тип приемки(название)", null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, "Тип приемки(название)", null, null)]
        public string InspectionTypeName
        {
            get { return f_lookup_inspection_type_name.Value; }
            private set { f_lookup_inspection_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBCardOperationTypeRecord> f_lookup_card_operation_type_name;

        /// <summary>
        /// Unlike the lookup names above, this setter is public, so callers outside the class can
        /// write the card-operation name directly.
        /// </summary>
        [DMLookup("card_operation_type->name", "card_operation_type_name", "Тип операции по карте(название)", null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, "Тип операции по карте", null, null)]
        public string CardOperationTypeName
        {
            get { return f_lookup_card_operation_type_name.Value; }
            set { f_lookup_card_operation_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBDeviceRecord> f_lookup_device_name;

        /// <summary>
        /// The device, source, point and act names also have public setters, each writing through
        /// its lookup object.
        /// </summary>
        [DMLookup("device->name", "device_name", "Внешнее устройство", null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string DeviceName
        {
            get { return f_lookup_device_name.Value; }
            set { f_lookup_device_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBSourceRecord> f_lookup_source_name;

        [DMLookup("source->name", "source_name", "Источник данных", null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string SourceName
        {
            get { return f_lookup_source_name.Value; }
            set { f_lookup_source_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBPointTypeRecord> f_lookup_point_type_name;

        [DMLookup("point_type->name", "point_type_name", "Тип поста (название)", null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PointTypeName
        {
            get { return f_lookup_point_type_name.Value; }
            set { f_lookup_point_type_name.Value = value; }
        }

        private PSReferenceLookup<int, PSDBActDiffRecord> f_lookup_actdiff_name;

        /// <summary>
        /// "actdiff_type" matches the column of the _ActDiff reference declared further down.
        /// </summary>
        [DMLookup("actdiff_type->name", "actdiff_type_name", "Тип акта (название)", null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string ActDiffName
        {
            get { return f_lookup_actdiff_name.Value; }
            set { f_lookup_actdiff_name.Value = value; }
        }
        #endregion

        #region Простые комлексные поля.

        /// <summary>
        /// The card-type reference stores an int key; the CardType property below exposes the same
        /// key as an enum.
        /// </summary>
        [DMMasterReference("card_type", "card_type", "Тип скидочной карты", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBCardTypeRecord> _CardType { get; set; }

        /// <summary>
        /// Casts between the int key and the enum without a range check. A stored key with no
        /// matching enum member still comes through, so key 99 reads as (PSDBCardType)99, and the
        /// setter stores whatever int the enum value holds.
        /// </summary>
        public PSDBCardType CardType
        {
            get { return (PSDBCardType)_CardType.TypedKey;}
            set { _CardType.TypedKey = (int)value; }
        }

        [DMMasterReference("card_operation_type", "card_operation_type", "Тип операции по карте", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "card_operation_type_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBCardOperationTypeRecord> _CardOperationType { get; set; }

        /// <summary>
        /// Same int-to-enum cast as CardType: setting CardOperationType changes only the key of
        /// _CardOperationType.
        /// </summary>
        public PSDBCardOperationType CardOperationType
        {
            get { return (PSDBCardOperationType)_CardOperationType.TypedKey;}
            set { _CardOperationType.TypedKey = (int)value; }
        }

        [DMMasterReference("document_type", "document_type", "Тип документа(код)", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, "Тип документа", null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "document_type_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBDocumentTypeRecord> _DocumentType { get; private set; }

        /// <summary>
        /// _DocumentType has a private setter, so outside this class the document type changes only
        /// through this key, never by replacing the reference object.
        /// </summary>
        public PSDBDocumentType DocumentType
        {
            get { return (PSDBDocumentType)_DocumentType.TypedKey; }
            set { _DocumentType.TypedKey = (int)value; }
        }

        /// <summary>
        /// The cashier reference is keyed by a string code, and UpdateCashiers uses that key to
        /// find or create the cashier row.
        /// </summary>
        [DMMasterReference("cashier", "cashier_code", "Код кассира", null, 50, true, false, false, false, false,
            NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, "Кассир", null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "cashier_name")]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<string, PSDBCashier> Cashier { get; private set; }

        [DMMasterReference("cashier_type", "cashier_type", "Тип кассира", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "cashier_type_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBCashierTypeRecord> _CashierType { get; set; }

        public PSDBCashierType CashierType
        {
            get { return (PSDBCashierType)_CashierType.TypedKey; }
            set { _CashierType.TypedKey = (int)value; }
        }

        /// <summary>
        /// The good reference is keyed by a string code; UpdateGoods uses it together with Name,
        /// Price and GoodType.
        /// </summary>
        [DMMasterReference("good", "good_code", "Код товара", null, 50, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.True, "Товар", null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "name")]
        [DMColumn(null, null, DMVisualizationLevel.Compact, null, null, null)]
        public EntityMasterReference<string, PSDBGood> Good { get; set; }

        [DMMasterReference("good_type", "good_type", "Тип товара", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "good_type_name")]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<int, PSDBGoodTypeRecord> _GoodType { get; set; }

        /// <summary>
        /// GoodType is copied into a newly created good by UpdateGoods, so it matters only for the
        /// first transaction that introduces a good code.
        /// </summary>
        public PSDBGoodType GoodType
        {
            get { return (PSDBGoodType)_GoodType.TypedKey; }
            set { _GoodType.TypedKey = (int)value; }
        }

        [DMMasterReference("input_kind", "input_kind", "Метод ввода", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "input_kind_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBInputKindRecord> _InputKind { get; set; }

        public PSDBInputKind InputKind
        {
            get { return (PSDBInputKind)_InputKind.TypedKey; }
            set { _InputKind.TypedKey = (int)value; }
        }

        [DMMasterReference("pay_type", "pay_type", "Тип оплаты", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "pay_type_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBPayTypeRecord> _PayType { get; set; }

        public PSDBPayType PayType
        {
            get { return (PSDBPayType)_PayType.TypedKey; }
            set { _PayType.TypedKey = (int)value; }
        }

        /// <summary>
        /// The "mode_type" reference is stored in the "mode" column and exposed as the Mode enum
        /// below.
        /// </summary>
        [DMMasterReference("mode_type", "mode", "Режим ККМ", null, 0, true, false, false, false, false,
            NBOOL.False, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, "Режим работы кассы(код)", null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "mode_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBModeTypeRecord> _Mode { get; set; }

        public PSDBModeType Mode
        {
            get { return (PSDBModeType)_Mode.TypedKey; }
            set { _Mode.TypedKey = (int)value; }
        }

        [DMMasterReference("currency", "currency", "Валюта", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<int, PSDBCurrencyTypeRecord> _Currency { get; set; }

        public PSDBCurrencyType Currency
        {
            get { return (PSDBCurrencyType)_Currency.TypedKey; }
            set { _Currency.TypedKey = (int)value; }
        }

        [DMMasterReference("edit_type", "edit_type", "Тип редактирования", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<int, PSDBEditTypeRecord> _EditType { get; set; }

        public PSDBEditType EditType
        {
            get { return (PSDBEditType)_EditType.TypedKey; }
            set { _EditType.TypedKey = (int)value; }
        }

        [DMMasterReference("box_type", "box_type", "Тип упаковки", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<int, PSDBBoxTypeRecord> _BoxType { get; set; }

        public PSDBBoxType BoxType
        {
            get { return (PSDBBoxType)_BoxType.TypedKey; }
            set { _BoxType.TypedKey = (int)value; }
        }

        [DMMasterReference("service_code", "service_code", "Код услуги", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<int, PSDBServiceCodeRecord> _ServiceCode { get; set; }

        /// <summary>
        /// The service-code reference points at PSDBServiceCodeRecord rows, but this property
        /// exposes the key as PSDBServiceType.
        /// </summary>
        public PSDBServiceType ServiceCode
        {
            get { return (PSDBServiceType)_ServiceCode.TypedKey; }
            set { _ServiceCode.TypedKey = (int)value; }
        }

        [DMMasterReference("promo_type", "promo_type", "Тип промо на товар", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<int, PSDBPromoTypeRecord> _PromoType { get; set; }

        public PSDBPromoType PromoType
        {
            get { return (PSDBPromoType)_PromoType.TypedKey; }
            set { _PromoType.TypedKey = (int)value; }
        }

        [DMMasterReference("inspection_type", "inspection_type", "Тип приемки", null, 0, true, false, false, false, false,
            NBOOL.False, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBInspectionTypeRecord> _InspectionType { get; set; }

        public PSDBInspectionType InspectionType
        {
            get { return (PSDBInspectionType)_InspectionType.TypedKey; }
            set { _InspectionType.TypedKey = (int)value; }
        }

        /// <summary>
        /// The "cash_type" column is exposed as _ModelType and ModelType, keyed into
        /// PSDBModelIDRecord rows.
        /// </summary>
        [DMMasterReference("cash_type", "cash_type", "Идентификатор модели", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<int, PSDBModelIDRecord> _ModelType { get; set; }

        public PSDBModelType ModelType
        {
            get { return (PSDBModelType)_ModelType.TypedKey; }
            set { _ModelType.TypedKey = (int)value; }
        }

        /// <summary>
        /// _Device, _Source, _PointType and _ActDiff have private setters; their keys are changed
        /// through DeviceType, SourceType, PointType and ActDiffType.
        /// </summary>
        [DMMasterReference("device", "device", "Тип внешнего устройства", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBDeviceRecord> _Device { get; private set; }

        public PSDBDeviceType DeviceType
        {
            get { return (PSDBDeviceType)_Device.TypedKey; }
            set { _Device.TypedKey = (int)value; }
        }

        [DMMasterReference("source", "source", "Тип источника данных", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBSourceRecord> _Source { get; private set; }

        public PSDBSourceType SourceType
        {
            get { return (PSDBSourceType)_Source.TypedKey; }
            set { _Source.TypedKey = (int)value; }
        }

        [DMMasterReference("point_type", "point_type", "Тип поста", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public EntityMasterReference<int, PSDBPointTypeRecord> _PointType { get; private set; }

        public PSDBPointType PointType
        {
            get { return (PSDBPointType)_PointType.TypedKey; }
            set { _PointType.TypedKey = (int)value; }
        }
        [DMMasterReference("actdiff_type", "actdiff_type", "Тип акта", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBActDiffRecord> _ActDiff { get; private set; }

        public PSDBActDiffType ActDiffType
        {
            get { return (PSDBActDiffType)_ActDiff.TypedKey; }
            set { _ActDiff.TypedKey = (int)value; }
        }

        /// <summary>
        /// The key-state reference and its name lookup sit together here; the lookup field is
        /// created in InitRecord like the others.
        /// </summary>
        [DMMasterReference("key_state", "key_state", "Положение ключа", null, 0, true, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "key_state_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int,PSDBKeyStateRecord> _KeyState { get; set; } 

        public PSDBKeyState KeyState
        {
            get { return (PSDBKeyState)_KeyState.TypedKey; }
            set { _KeyState.TypedKey = (int)value;}
        }
		
		private PSReferenceLookup<int,PSDBKeyStateRecord> f_lookup_key_state_name;

		[DMLookup("key_state->name", "key_state_name", "Положение ключа(название)",null)]
		[DMColumn(null, null, DMVisualizationLevel.Standart, "Положение ключа", null, null)]
		public string KeyStateName
		{
			// Delegates to f_lookup_key_state_name, so reading it before InitRecord throws
			// NullReferenceException.
			get { return f_lookup_key_state_name.Value; }
			private set { f_lookup_key_state_name.Value = value; }
		} 

        #endregion

        #region Простые поля, не относящиеся к справочникам

        /// <summary>
        /// Displayed as day.month.year with 24-hour time and seconds; the same value is exposed as
        /// IPSPacket.DateTime and IPSDBEvent.Date.
        /// </summary>
        [DMDataField("date", "Дата", null, 0, false, false, false, false, false, true,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, "Диапазон дат", null, null, null)]
        [DMColumn(null, "dd.MM.yyyy HH:mm:ss", DMVisualizationLevel.VisitCard, null, null, null)]
        public DateTime Date { get; set; }

        /// <summary>
        /// The operation reference drives OperName, MessageFormat, ToString, IPSPacket.Event and
        /// the risk lookup in InitRiskAndColors.
        /// </summary>
        [DMMasterReference("oper", "oper", "Тип операции", null, 0, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, "Тип операции", null, "Тип операции(код)", null, SqlTypeCode.Auto, NBOOL.False, NBOOL.Null, "oper_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBOper> Oper { get; private set; }

        /// <summary>
        /// Setting OperType changes only the key and does not clear the cached OperName or
        /// MessageFormat.
        /// </summary>
        public OperType OperType
        {
            get { return (OperType)Oper.TypedKey; }
            set { Oper.TypedKey = (int)value; }
        }

        /// <summary>
        /// The cash reference is keyed by Guid. CashNo, IPSPacket.SouceID and IPSDBEvent.Cash read
        /// the referenced record, while IPSDBEvent.CashID reads the key.
        /// </summary>
        [DMMasterReference("cash", "cash_id", "Идентификатор кассы", null, 0, false, false, false, false, false,
            NBOOL.False, NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, "Касса", null, null, null, SqlTypeCode.Auto, NBOOL.False, NBOOL.Null, "cash_no")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<Guid, PSDBCash> Cash { get; set; }

        /// <summary>
        /// int.MinValue in f_cash_no means "not yet known". The getter then loads
        /// Cash.TypedRecord.Code once, if a reference is set, and caches it. Without a reference it
        /// returns int.MinValue. Changing Cash later leaves a cached number in place.
        /// </summary>
        [DMDataField("cash_no", "Код кассы", null, 0, false, false, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int CashNo
        {
            get
            {
                lock (f_lookup_lock)
                {
                    // For example, an unset field with a cash whose Code is 7 caches and returns
                    // 7, and later reads return 7 without touching the cash record.
                    if (f_cash_no == int.MinValue && Cash.HasReference)
                    {
                        f_cash_no = Cash.TypedRecord.Code;
                    }

                    return f_cash_no;
                }
            }
            // Any value other than int.MinValue stops the lazy lookup, while writing int.MinValue
            // makes the next read load from Cash again.
            set
            {
                lock (f_lookup_lock)
                {
                    f_cash_no = value;
                }
            }
        }

        /// <summary>
        /// The document reference is keyed by Guid; DocumentNumber, FODocumentNumber and
        /// FiscalDocumentNumber are separate text columns kept alongside it.
        /// </summary>
        [DMMasterReference("document", "document_id", "Идентификатор документа", null, 0, true, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<Guid, PSDBDocument> Document { get; set; }

        [DMDataField("document_number", "Номер документа", null, 32, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.True, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string DocumentNumber { get; set; }

        [DMDataField("fo_document_number", "Номер документа FO", null, 32, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.True, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string FODocumentNumber { get; set; }

        [DMDataField("fiscal_document_number", "Фискальный номер документа", null, 32, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.True, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string FiscalDocumentNumber { get; set; }

        /// <summary>
        /// CashierName is copied into the cashier table by UpdateCashiers, either for a new cashier
        /// or as a rename of an existing one.
        /// </summary>
        [DMDataField("cashier_name", "Кассир", null, 255, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.True, NBOOL.True, NBOOL.Null, NBOOL.Null, "Имя кассира")]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string CashierName { get; set; }

        [DMDataField("shift_number", "№ смены", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.True, NBOOL.Null, "№ смены")]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? ShiftNumber { get; set; }

        /// <summary>
        /// Sorter is filled from the static counter in the constructor; because the property is
        /// publicly settable, any later assignment replaces that value.
        /// </summary>
        [DMDataField("sorter", "Индексатор", null, 0, false, false, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.System, null, null, null)]
        public long Sorter { get; set; }

        /// <summary>
        /// Position is nullable; GetPosition turns a missing value into an exception instead of a
        /// default.
        /// </summary>
        [DMDataField("position", "Позиция", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? Position { get; set; }

        /// <summary>
        /// Returns Position or throws KeyNotFoundException naming the caller's type. When no caller
        /// is passed, the message names the runtime type of this record, for example
        /// "PSSDB.PSDBTransaction: В транзакции не задано Position.".
        /// </summary>
        public int GetPosition(object caller = null)
        {
            if (Position.HasValue)
                return Position.Value;

            // Only the Type of the caller ends up in the message, so any object can be passed, and
            // null falls back to this record's own type.
            object source = caller != null ? caller.GetType() : GetType();
            throw new KeyNotFoundException(string.Format("{0}: В транзакции не задано {1}.", source, "Position"));
        }

        [DMDataField("bar_code", "Штрих-код", null, 15, true, false, false, false, false, false,
          NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, null, null, null)]
        public string BarCode { get; set; }

        /// <summary>
        /// Name is the product name used by UpdateGoods, which skips the goods table when it is
        /// null, and by IPSNamedItem.FriendlyName.
        /// </summary>
        [DMDataField("name", "Наименование товара", null, 255, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard, null, null, null)]
        public string Name { get; set; }

        /// <summary>
        /// The F2 format shows two decimals, so 12.5 is displayed as 12.50 with the current
        /// culture's separator.
        /// </summary>
        [DMDataField("price", "Цена", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F2", DMVisualizationLevel.Compact, null, null, null)]
        public decimal? Price { get; set; }

        /// <summary>
        /// Same contract as GetPosition: returns Price or throws KeyNotFoundException naming the
        /// caller's type and "Price".
        /// </summary>
        public decimal GetPrice(object caller = null)
        {
            if (Price.HasValue)
                return Price.Value;

            object source = caller != null ? caller.GetType() : GetType();
            throw new KeyNotFoundException(string.Format("{0}: В транзакции не задано {1}.", source, "Price"));
        }

        [DMDataField("quantity", "Количество", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F4", DMVisualizationLevel.Compact, null, null, null)]
        public decimal? Quantity { get; set; }

        /// <summary>
        /// Same contract for Quantity; GetTotal calls this and GetPrice with its own caller, so a
        /// missing value is reported against that caller.
        /// </summary>
        public decimal GetQuantity(object caller = null)
        {
            if (Quantity.HasValue)
                return Quantity.Value;

            object source = caller != null ? caller.GetType() : GetType();
            throw new KeyNotFoundException(string.Format("{0}: В транзакции не задано {1}.", source, "Quantity"));
        }

        [DMDataField("total", "Всего", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F2", DMVisualizationLevel.VisitCard, null, null, null)]
        public decimal? Total { get; set; }

        /// <summary>
        /// Returns the stored Total when set. Otherwise it multiplies price by quantity and rounds
        /// to two places, which throws if either one is missing.
        /// </summary>
        public decimal GetTotal(object caller = null)
        {
            if (Total.HasValue)
                return Total.Value;

            // Math.Round on decimal rounds midpoints to the even digit: price 3.35 times quantity
            // 1.5 is 5.025 and becomes 5.02, while 3.35 times 1.7 is 5.695 and becomes 5.70.
            return Math.Round(GetPrice(caller) * GetQuantity(caller), 2);
        }

        [DMDataField("total_doc", "Всего по документу", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F2", DMVisualizationLevel.Compact, null, null, null)]
        public decimal? TotalDoc { get; set; }

        /// <summary>
        /// Payment, Payback and Discount are stored as given; nothing in this class derives them
        /// from Total or TotalDoc.
        /// </summary>
        [DMDataField("payment", "Оплата", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F2", DMVisualizationLevel.Compact, null, null, null)]
        public decimal? Payment { get; set; }

        [DMDataField("payback", "Сдача", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F2", DMVisualizationLevel.Compact, null, null, null)]
        public decimal? Payback { get; set; }

        [DMDataField("discount", "Скидка", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F2", DMVisualizationLevel.Compact, null, null, null)]
        public decimal? Discount { get; set; }

        [DMDataField("discount_code", "Код скидки", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? DiscountCode { get; set; }

        /// <summary>
        /// Netto, tara and total weights are three independent columns shown with four decimals,
        /// and this class does not compute one from the others.
        /// </summary>
        [DMDataField("weight_netto", "Вес нетто, кг.", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F4", DMVisualizationLevel.Standart, null, null, null)]
        public decimal? WeightNetto { get; set; }

        [DMDataField("weight_tara", "Вес тары, кг.", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F4", DMVisualizationLevel.Standart, null, null, null)]
        public decimal? WeightTara { get; set; }

        [DMDataField("weight_total", "Вес, кг.", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "F4", DMVisualizationLevel.Compact, null, null, null)]
        public decimal? WeightTotal { get; set; }

        [DMDataField("card_number", "Номер карты", null, 50, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.False,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string CardNumber { get; set; }

        [DMDataField("card_holder_name", "Держатель карты", null, 255, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string CardHolderName { get; set; }

        [DMDataField("certificate_number", "№ сертификата", null, 50, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string CertificateNumber { get; set; }

        [DMDataField("device_data", "Данные внешнего устройства", null, 255, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string DeviceData { get; set; }

        [DMDataField("block_number", "Блок", null, 0, true, false, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? BlockNumber { get; set; }

        /// <summary>
        /// The format shows the hours, minutes, seconds and milliseconds of the TimeSpan; 62.5
        /// seconds is displayed as 0:01:02.500, and any whole days are not shown.
        /// </summary>
        [DMDataField("scan_time", "Время сканирования", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, @"h\:mm\:ss\.fff", DMVisualizationLevel.Compact, null, null, null)]
        public TimeSpan? ScanTime { get; set; }

        [DMDataField("text", "Текст", null, 4086, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string Text { get; set; }

        /// <summary>
        /// OldValue and CurrentValue are separate text columns that are stored as given; this class
        /// does not compare them.
        /// </summary>
        [DMDataField("old_value", "Предыдущее значение", null, 2048, true, false, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.True,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string OldValue { get; set; }


        [DMDataField("current_value", "Текущее значение", null, 2048, true, false, false, false, false, false,
           NBOOL.True, NBOOL.Null, NBOOL.True,
           NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string CurrentValue { get; set; }

        #endregion

        #region Переносимые из sh_spv
        /// <summary>
        /// The sh_spv columns come in old/new pairs of short strings for existence, difference,
        /// wreck and open states; nothing here compares or derives one from the other.
        /// </summary>
        [DMDataField("plt_exst_old", "Наличие (old)", null, 5, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.True,
        NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PltExistOld { get; set; }

        [DMDataField("plt_exst_new", "Наличие", null, 5, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.True,
        NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PltExistNew { get; set; }

        [DMDataField("plt_diff_old", "Расхождение (old)", null, 5, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.True,
        NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PltDiffOld { get; set; }

        [DMDataField("plt_diff_new", "Расхождение", null, 5, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.True,
        NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PltDiffNew { get; set; }

        [DMDataField("plt_wreck_old", "Развал (old)", null, 5, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.True,
        NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PltWreckOld { get; set; }

        [DMDataField("plt_wreck_new", "Развал", null, 5, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.True,
        NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PltWreckNew { get; set; }

        [DMDataField("plt_open_old", "Вскрытие (old)", null, 5, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.True,
        NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PltOpenOld { get; set; }

        [DMDataField("plt_open_new", "Вскрытие", null, 5, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.True,
        NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PltOpenNew { get; set; }

        /// <summary>
        /// QuantityOld is stored separately from Quantity and is not used by GetQuantity or
        /// GetTotal.
        /// </summary>
        [DMDataField("quantity_old", "Количество (old)", null, 0, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public decimal? QuantityOld { get; set; }

        #endregion

        #region Переносимые из computers eqp_barcode_labels при IsBC = 1

        /// <summary>
        /// The pallet, box, article and order columns below are plain stored values with no lookups
        /// or derived logic in this class.
        /// </summary>
        [DMDataField("plt_code", "SSCC код паллеты", null, 32, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.False, NBOOL.Null, NBOOL.Null, NBOOL.Null, "SSCC код паллеты")]
        [DMColumn(null, null, DMVisualizationLevel.Compact, null, null, null)]
        public string PalletSSCC { get; set; }

        [DMDataField("plt_id", "Код паллеты", null, 32, true, false, false, false, false, false,
        NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, null, null, null)]
        public string PalletID { get; set; }

        [DMDataField("plt_uncounted", "Непросчитанные паллеты", null, 256, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, null, null, null)]
        public string PalletUncounted { get; set; }

        [DMDataField("num_pd", "Номер П.Д.", null, 32, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, null, null, null)]
        public string NumberPD { get; set; }

        [DMDataField("shipper_id", "Код поставщика", null, 32, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact, null, null, null)]
        public string ShipperID { get; set; }

        [DMDataField("retailer", "Наименование торгового предприятия", null, 255, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public string Retailer { get; set; }

        [DMDataField("cell_num", "Номер ячейки", null, 10, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string CellNum { get; set; }

        [DMDataField("box_num", "Номер короба", null, 20, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string BoxNum { get; set; }

        [DMDataField("ean", "EAN", null, 20, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string EAN { get; set; }

        [DMDataField("article", "Артикул", null, 20, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string Article { get; set; }

        [DMDataField("size", "Размер", null, 3, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string Size { get; set; }

        [DMDataField("pack_no", "Номер упак. листа", null, 20, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string PackNo { get; set; }

        [DMDataField("site_order", "Номер заказа на сайте", null, 20, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string SiteOrder { get; set; }

        /// <summary>
        /// Number is a separate "num" column and is independent of Position and GetPosition.
        /// </summary>
        [DMDataField("num", "Порядковый номер", null, 0, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? Number { get; set; }

        [DMDataField("rfid", "RFID", null, 255, true, false, false, false, false, false,
        NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string RFID { get; set; }

        #endregion

        /// <summary>
        /// Client, error, sum and limit columns are plain nullable values, stored and read without
        /// any checks in this class.
        /// </summary>
        [DMDataField("client_id", "ID Клиента", null, 16, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string ClientID { get; set; }

        [DMDataField("client_name", "ФИО клиента", null, 128, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string ClientName { get; set; }

        [DMDataField("error_code", "Код ошибки", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? ErrorCode { get; set; }

        [DMDataField("sum_return", "Сумма возвратов", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public decimal? SumReturn { get; set; }

        [DMDataField("sum_bonus", "Сумма  в бонусах", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public decimal? SumBonus { get; set; }

        [DMDataField("inn", "ИНН", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? INN { get; set; }

        [DMDataField("limit_out", "Превышение лимита", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? LimitOut { get; set; }

        [DMDataField("cash_box_amount", "Сумма в кассе", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public decimal? CashBoxAmount { get; set; }

        [DMDataField("cash_box_difference", "Разница с отчетом", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public decimal? CashBoxDifference { get; set; }

        /// <summary>
        /// CashRegisterMode is shown only at the Administration level.
        /// </summary>
        [DMDataField("cash_register_mode", "Тип регистрации", null, 0, true, false, false, false, false, false,
            NBOOL.True, NBOOL.True, NBOOL.True, NBOOL.True, NBOOL.True)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public int? CashRegisterMode { get; set; }

        [DMDataField("key_code", "Код клавиши", null, 0, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public int? KeyCode { get; set; }

        /// <summary>
        /// A second reference into the same operation table, stored in the "denied_oper" column and
        /// cached separately from Oper.
        /// </summary>
        [DMMasterReference("oper", "denied_oper", "Тип отказанной операции", null, 0, true, false, false, true, false,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, "Тип отказанной операции", null, "Тип отказанной операции(код)", null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null, "denied_oper_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public EntityMasterReference<int, PSDBOper> DeniedOper { get; private set; }

        /// <summary>
        /// Cache for DeniedOperName, guarded by f_lookup_lock like the other lazily filled fields.
        /// </summary>
        private string f_denied_oper_name;

        [DMLookup("denied_oper->name", null)]
        [DMColumn("denied_oper_name", null, DMVisualizationLevel.Standart, "Тип отказанной операции", null, "Тип отказанной операции(название)")]
        public string DeniedOperName
        {
            // Same pattern as OperName: it loads DeniedOper.TypedRecord.Name while the cache is
            // null and the reference is set, and falls back to "Не задана".
            get
            {
                lock (f_lookup_lock)
                {
                    if (f_denied_oper_name == null && DeniedOper.HasReference)
                    {
                        f_denied_oper_name = DeniedOper.TypedRecord.Name;
                    }

                    return f_denied_oper_name != null ? f_denied_oper_name : "Не задана";
                }
            }
            private set
            {
                lock (f_lookup_lock)
                {
                    f_denied_oper_name = value;
                }
            }
        }

        [DMDataField("extra_info", "Дополнительная информация", null, 1024, true, false, false, false, false, false,
            NBOOL.Null, NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
        public string ExtraInfo { get; set; }

        /// <summary>
        /// This public field backs MessageFormat. Code that writes it directly bypasses
        /// f_lookup_lock, which the property's getter and setter both take.
        /// </summary>
        public string f_message_format;

        /// <summary>
        /// Lazily caches the operation's message format used by ToString. A null format from the
        /// operation is not cached, so every read reloads it and ToString keeps falling back to
        /// base.ToString().
        /// </summary>
        [DMLookup("oper->msgformat", "msgformat", null, null)]
        public string MessageFormat
        {
            get
            {
                lock (f_lookup_lock)
                {
                    if (f_message_format == null && Oper.HasReference)
                    {
                        f_message_format = Oper.TypedRecord.MessageFormat;
                    }

                    return f_message_format;
                }
            }
            private set
            {
                lock (f_lookup_lock)
                {
                    f_message_format = value;
                }
            }
        }

        #region Риск

        /// <summary>
        /// RiskCode is filled either by the "oper-&gt;risk" lookup or by InitRiskAndColors, whose
        /// catch path sets it to 1.
        /// </summary>
        [DMLookup("oper->risk", "risk", "Риск", null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public int RiskCode { get; private set; }

        /// <summary>
        /// The DB_ colour fields hold colours as integers, converted to and from Color by
        /// ColorTools in BackColor and ForeColor.
        /// </summary>
        [DMLookup("oper->risk->back_color", "risk_back_color", "Цвет фона(целочисленный)", null)]
        [DMColumn(null, null, DMVisualizationLevel.System, null, null, null)]
        public int DB_RiskBackColor { get; private set; }

        [DMLookup("oper->risk->fore_color", "risk_fore_color", "Цвет(целочисленный)", null)]
        [DMColumn(null, null, DMVisualizationLevel.System, null, null, null)]
        public int DB_RiskForeColor { get; private set; }

        /// <summary>
        /// The good colours come from the good's main group, but the BackColor and ForeColor
        /// setters overwrite them with the risk colour.
        /// </summary>
        [DMLookup("good_code->main_group->back_color", "good_back_color", "Цвет фона", null)]
        [DMColumn(null, null, DMVisualizationLevel.System, null, null, null)]
        public int DB_GoodBackColor { get; private set; }

        [DMLookup("good_code->main_group->fore_color", "good_fore_color", "Цвет", null)]
        [DMColumn(null, null, DMVisualizationLevel.System, null, null, null)]
        public int DB_GoodForeColor { get; private set; }

        /// <summary>
        /// RiskLevel takes the risk priority; the catch path in InitRiskAndColors does not reset
        /// it.
        /// </summary>
        [DMLookup("oper->risk->priority", "risk_priority", "Риск", null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
        public int RiskLevel { get; private set; }

        /// <summary>
        /// int.MinValue marks the cash number as not loaded; CashNo fills it on first read.
        /// </summary>
        private int f_cash_no = int.MinValue;

        /// <summary>
        /// The getter reads only DB_RiskBackColor, while the setter writes the same value into both
        /// the risk and the good background fields, so a good colour loaded from the database never
        /// shows through this property.
        /// </summary>
        [DMColumn(null, null, DMVisualizationLevel.System, null, null, null)]
        public Color BackColor
        {
            get { return ColorTools.ToColor(DB_RiskBackColor); }
            set
            {
                DB_RiskBackColor = ColorTools.ToInt32(value);
                DB_GoodBackColor = ColorTools.ToInt32(value);
            }
        }

        /// <summary>
        /// Same split as BackColor: the getter reads the risk foreground only, and the setter
        /// writes the risk and good foregrounds together.
        /// </summary>
        [DMColumn(null, null, DMVisualizationLevel.System, null, null, null)]
        public Color ForeColor
        {
            get { return ColorTools.ToColor(DB_RiskForeColor); }
            set
            {
                DB_RiskForeColor = ColorTools.ToInt32(value);
                DB_GoodForeColor = ColorTools.ToInt32(value);
            }
        }

        /// <summary>
        /// True only when the background is exactly opaque white, which includes the fallback path
        /// of InitRiskAndColors.
        /// </summary>
        public bool UseDefaultBackColor
        {
            get { return BackColor == Colors.White; }
        }

        public bool UseDefaultForeColor
        {
            get { return ForeColor == Colors.Black; }
        }

        /// <summary>
        /// Each read creates a new SolidColorBrush from the current colour, so a brush obtained
        /// earlier does not follow later colour changes.
        /// </summary>
        public Brush BackColorBrush
        {
            get { return new SolidColorBrush(BackColor); }
        }

        public Brush ForeColorBrush
        {
            get { return new SolidColorBrush(ForeColor); }
        }

        #endregion

        /// <summary>
        /// Nested violation rows linked through their "transaction_id" column.
        /// </summary>
        [DMNestedTable("violation", "transaction_id", null)]
        public EntityTable<PSDBViolation> Violations
        {
            get { return f_violations; }
            private set { f_violations = value; }
        }
        /// <summary>
        /// Marked NonSerialized, so after binary deserialization Violations is null.
        /// </summary>
        [NonSerialized]
        private EntityTable<PSDBViolation> f_violations;

        /// <summary>
        /// Create a wrapper for an EntityRecord. Should be internal, but garantiying disposable semantics requires it to be public.
        /// </summary>
        public PSDBTransaction(EntityRecord<PSDBTransaction> wrapper) : base(wrapper)
        {
            // Each constructed record takes the next value of the static counter, so Sorter
            // follows creation order within the process.
            Sorter = Interlocked.Increment(ref f_current_sorter);
        }
    }
}
