/*
 * Groups each source channel's stream of database transactions into documents. PSDocumentProcessor
 * creates one PSDocumentContextProcessor per channel. That processor keeps the open document,
 * links every transaction to it and counts transactions and positions. It also tracks the fiscal
 * number and total, and measures scanner intervals. On close it sends an update with duration,
 * total, risk and counts. Some operations arriving with no document open each get a closed
 * one-transaction document instead. PSDocumentContext separately tracks net quantities per good
 * for the current document number.
 */
using PS3Intrf;
using PSBase;
using TORDENO.DataModel;
using PSServerBase;
using PSServerIntrf;
using PSSDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PSServer3
{
    /// <summary>
    /// Keeps net quantities per good code for one document number and clears them when the number
    /// changes or the document ends.
    /// </summary>
    public sealed class PSDocumentContext
    {
        /// <summary>
        /// Null outside a document; StartDocument creates a fresh dictionary.
        /// </summary>
        private Dictionary<string, decimal> f_good_quants;

		public string Number { get; private set; }
		public string FiscalNumber { get; private set; }
		public string FONumber { get; private set; }

        public bool IsInDocumnet { get { return !string.IsNullOrWhiteSpace(Number); } }

        public void Process(PSDBTransaction trans)
        {
            // A transaction without a document number leaves the state unchanged.
            if (string.IsNullOrWhiteSpace(trans.DocumentNumber))
                return;

            // A different number, compared ignoring case, closes the current document and opens a
            // new one: "a12" after "A12" continues, while "A13" starts again with empty
            // quantities.
            if (!IsInDocumnet || !Number.Equals(trans.DocumentNumber, StringComparison.InvariantCultureIgnoreCase))
            {
                if (IsInDocumnet)
                    FinishDocument(trans);

                StartDocument(trans);
            }

            if (IsInDocumnet)
            {
                switch (trans.OperType)
                {
                    case OperType.ПечатьФинансовогоДокумента:
                    case OperType.ПечатьТоварногоЧека:
                        break;

                    case OperType.ДобавлениеТовараВДокумент:
                        AddQuantity(trans.Good.TypedKey, trans.GetQuantity(this));
                        break;

                    case OperType.УдалениеТовараИзДокумента:
                    case OperType.ОтменаСтрокиТовара:
                        // Removal and line cancel subtract the same quantity that an add would
                        // contribute.
                        AddQuantity(trans.Good.TypedKey, -trans.GetQuantity(this));
                        break;

                    case OperType.ИзменениеКоличестваТовара:
                        // A quantity change overwrites the running value instead of adding to it.
                        SetQuantity(trans.Good.TypedKey, trans.GetQuantity(this));
                        break;

                    case OperType.КонецДокумента:
                    case OperType.ОтчетФР:
                        // After this, a later transaction with the same number opens a new
                        // document.
                        FinishDocument(trans);
                        break;
                }
            }
        }

        public decimal GetQuantity(string good_code)
        {
            if (good_code == null)
                return 0;

            decimal result;
            // Codes never seen read as zero.
            if (f_good_quants.TryGetValue(good_code, out result))
                return result;
            else
                return 0;
        }

        private void SetQuantity(string good_code, decimal quantity)
        {
            if (good_code == null)
                return;

            f_good_quants[good_code] = quantity;
        }

        private void AddQuantity(string good, decimal quantity)
        {
            if (good == null)
                return;

            decimal cur_quant;
            if (!f_good_quants.TryGetValue(good, out cur_quant))
                cur_quant = 0;

            // Add 2, then remove 1, leaves 1. A removal first leaves -1, because negative values
            // are kept.
            f_good_quants[good] = cur_quant + quantity;
        }

        private void StartDocument(PSDBTransaction trans)
        {
            f_good_quants = new Dictionary<string, decimal>();
            Number = trans.DocumentNumber;
            FiscalNumber = trans.FiscalDocumentNumber;
            FONumber = trans.FODocumentNumber;
        }

        private void FinishDocument(PSDBTransaction trans)
        {
            f_good_quants = null;
            Number = null;
            FiscalNumber = null;
            FONumber = null;
        }
    }

    public sealed class PSDocumentProcessor : PSCDTransformFilter
    {
        public PSDocumentProcessor() : base("DocumentProcessor")
        {
        }

        protected override IPSDestinationFilter CreateChild(PSChannelIdent ident)
        {
            return new PSDocumentContextProcessor(this, ident);
        }
    }

    /// <summary>
    /// Update that blends a new scan interval into the cashier's stored value.
    /// </summary>
    class CashierScanTimeUpdate : EntityRecordUpdate<PSDBCashier>
    {
        public CashierScanTimeUpdate(object key, EntityDatabaseDef db_def, TimeSpan? scan_time)
            : base(key, db_def)
        {
            ScanTime = scan_time;
        }

        public TimeSpan? ScanTime;

        protected override bool UpdateRecord(PSDBCashier r)
        {
            if (ScanTime != null)
            {
                // Each new interval moves the stored value halfway: stored 4 s and new 2 s give 3
                // s. With a null interval, false is returned and nothing changes.
                r.ScanTime = TimeSpan.FromTicks((r.ScanTime.Ticks + ScanTime.Value.Ticks) / 2);
                return true;
            }
            else
                return false;
        }
    }

    public sealed class PSDocumentContextProcessor : PSContextTransformFilter
    {
        private PSSourceIDIdent f_ident;
        private PSDBDocument f_document;
        /// <summary>
        /// The input being processed; SendRecord copies its SaveData flag onto every record sent
        /// for it.
        /// </summary>
        private PSData f_cur_data;
        /// <summary>
        /// Operations that each get their own closed document when no document is open; the
        /// function picks the document type.
        /// </summary>
        private static Dictionary<OperType, Func<PSDBTransaction, PSDBDocumentType>> f_single_doc_opers =
            new Dictionary<OperType, Func<PSDBTransaction, PSDBDocumentType>>();

        static PSDocumentContextProcessor()
        {
            f_single_doc_opers[OperType.РегистрацияКарты] = (i => PSDBDocumentType.DepCard);
            f_single_doc_opers[OperType.РазрегистрацияКарты] = (i => PSDBDocumentType.WrdCard);
            f_single_doc_opers[OperType.АвторизацияПользователя] = (i => PSDBDocumentType.Operator);
            // Encashment keeps its own type only if it is one of the two encashment types; any
            // other type becomes CashOutcome.
            f_single_doc_opers[OperType.Инкассация] = (i =>
                (i.DocumentType == PSDBDocumentType.EncashmentByOperator ||
                i.DocumentType == PSDBDocumentType.CashOutcome) ?
                i.DocumentType : PSDBDocumentType.CashOutcome);
        }

        public PSDocumentContextProcessor(PSDocumentProcessor owner, PSChannelIdent ident)
            : base(owner, @"DCProcessor")
        {
            // Only source-ID channels are accepted, and the source ID becomes part of this
            // instance's name.
            if (!(ident is PSSourceIDIdent))
                throw new ArgumentException(@"Переданный идентификатор канала не является PSSourceIDIdent.", @"ident");

            f_ident = ident as PSSourceIDIdent;
            f_name = @"DCProcessor_" + f_ident.SourceID.ToString();
        }

        private void SendRecord(PSDBRecord record)
        {
            SendData(new PSData(record, f_ident, f_cur_data.SaveData));
        }

        /// <summary>
        /// Carries the closing values computed in FinishDocument onto the stored document.
        /// </summary>
        class DocumentFinishUpdate : EntityRecordUpdate<PSDBDocument>
        {
            public DocumentFinishUpdate(object key, EntityDatabaseDef db_def)
                : base(key, db_def)
            {
            }

            public TimeSpan? Duration;
            public bool IsClosed;
            public decimal? Total;
            public int Risk;
            public int TransactionCount;
            public int PositionCount;

            protected override bool UpdateRecord(PSDBDocument r)
            {
                r.Duration = Duration;
                r.IsClosed = IsClosed;
                r.Total = Total;
                r.Risk.TypedKey = Risk;
                r.PositionCount = PositionCount;
                r.TransactionCount = TransactionCount;

                return true;
            }
        }

        class DocumentFiscalNumberUpdate : EntityRecordUpdate<PSDBDocument>
        {
            public DocumentFiscalNumberUpdate(object key, EntityDatabaseDef db_def)
                : base(key, db_def)
            {
            }

            public string FiscalNumber;

            protected override bool UpdateRecord(PSDBDocument r)
            {
                r.FiscalNumber = FiscalNumber;

                return true;
            }
        }

        protected override bool ProcessData(PSData input)
        {
            // Items that are not packets, or not transactions, are left unhandled and return
            // false.
            if (!(input.Data is IPSPacket))
                return false;

            f_cur_data = input;
            var packet = input.Data as IPSPacket;
            if (!(packet is PSDBTransaction))
                return false;

            var trans = packet as PSDBTransaction;
            var db = trans.Table.Database as PSSDB.SELRABEXDatabase;

            Func<PSDBTransaction, PSDBDocumentType> get_type;
            // These operations get a single document only while no document is open; inside one,
            // they join it like any other transaction.
            if (f_document == null && f_single_doc_opers.TryGetValue(trans.OperType, out get_type))
            {
                // The single document is sent before the transaction, so the transaction's
                // document key refers to a record already sent.
                trans.Document.TypedKey = SendSingletonDocument(trans, get_type(trans)).ID;
                SendRecord(trans);
                return true;
            }

            // A document start, or the raw operation code 30002, first closes any open document,
            // dated by this transaction, and then opens a new one.
            if (trans.OperType == OperType.НачалоДокумента || (int)trans.OperType == 30002)
            {
                if (f_document != null)
                    FinishDocument(trans);

                StartDocument(trans);
            }

            if (f_document != null)
            {
                trans.Document.Key = f_document.ID;
                f_document.f_transactions.Add(trans);
                f_document.TransactionCount++;

                // A new non-blank fiscal number is stored and sent as its own update, because the
                // document row went out at the start. A blank one inherits the document's number:
                // with document number "123", a blank transaction gets "123".
                if (!string.IsNullOrWhiteSpace(trans.FiscalDocumentNumber))
                {
                    if (f_document.FiscalNumber != trans.FiscalDocumentNumber)
                    {
                        f_document.FiscalNumber = trans.FiscalDocumentNumber;

                        var upd = new DocumentFiscalNumberUpdate(f_document.ID, db.Defination);
                        upd.FiscalNumber = f_document.FiscalNumber;
                        SendData(new PSData(upd, f_ident));
                    }
                }
                else if (string.IsNullOrWhiteSpace(trans.FiscalDocumentNumber) &&
                    !string.IsNullOrWhiteSpace(f_document.FiscalNumber))
                {
                    trans.FiscalDocumentNumber = f_document.FiscalNumber;
                }

                switch (trans.OperType)
                {
                    case OperType.ДобавлениеТовараВДокумент:
                        f_document.PositionCount++;

                        if (trans.InputKind == PSDBInputKind.Scanner)
                        {
                            // Walks back from the previous transaction. The nearest earlier add
                            // must also be scanned to yield an interval: a scan at 10:00:05 after
                            // one at 10:00:02 gives 3 s. Code 10025 is stepped over, and any other
                            // operation ends the search.
                            for (int i = f_document.f_transactions.Count - 2; i >= 0; i--)
                            {
                                var prev_trans = f_document.f_transactions[i];
                                if (prev_trans.OperType == OperType.ДобавлениеТовараВДокумент)
                                {
                                    if (prev_trans.InputKind != PSDBInputKind.Scanner)
                                        break;

                                    trans.ScanTime = trans.Date - prev_trans.Date;

                                    // The cashier average is updated only when the transaction
                                    // names a cashier.
                                    if (!string.IsNullOrWhiteSpace(trans.Cashier.TypedKey))
                                    {
                                        SendData(new PSData(
                                            new CashierScanTimeUpdate(
                                                trans.Cashier.TypedKey,
                                                trans.Database.Defination,
                                                trans.ScanTime),
                                            f_ident));
                                    }

                                    break;
                                }
                                else if ((int)prev_trans.OperType != 10025)
                                {
                                    break;
                                }
                            }
                        }
                        break;

                    case OperType.Итог:
                        // Remembered so that the closing step can use it when the closing
                        // transaction lacks its own total.
                        f_document.Total = trans.TotalDoc;
                        break;

                    case OperType.КонецДокумента:
                    case OperType.ОтчетФР:
                        // A zero total on the closing transaction is replaced by the remembered
                        // total, which may be null.
                        if (trans.TotalDoc == 0.0m)
                            trans.TotalDoc = f_document.Total;

                        FinishDocument(trans);
                        break;
                }
            }

            // Every transaction is forwarded, whether or not a document is open.
            SendRecord(trans);

            return true;
        }

        private PSDBDocument SendSingletonDocument(PSDBTransaction trans, PSDBDocumentType type)
        {
            // Builds a closed document from one transaction's fields with a count of one, sends it
            // and returns it so the caller can read its ID.
            var doc = (trans.Table.Database as PSSDB.SELRABEXDatabase).Documents.CreateEntityRecord();
            doc.f_transactions = new List<PSDBTransaction>();
            doc.f_transactions.Add(trans);
            doc.TransactionCount = doc.f_transactions.Count;
            doc.Number = trans.DocumentNumber;
            doc.FONumber = trans.FODocumentNumber;
            doc.FiscalNumber = trans.FiscalDocumentNumber;
            doc.ShiftNumber = trans.ShiftNumber;
            doc.Cash.Key = trans.Cash.Key;
            doc.Cashier.TypedKey = trans.Cashier.TypedKey;
            doc.CashierName = trans.CashierName;
            doc.CashierType = trans.CashierType;
            doc.Date = trans.Date;
            doc.Type = type;
            doc.IsClosed = true;

            SendRecord(doc);

            return doc;
        }

        private void StartDocument(PSDBTransaction trans)
        {
            var db = trans.Table.Database as PSSDB.SELRABEXDatabase;
            f_document = db.Documents.CreateEntityRecord();
            f_document.f_transactions = new List<PSDBTransaction>();
            f_document.Number = trans.DocumentNumber;
            f_document.FONumber = trans.FODocumentNumber;
            f_document.FiscalNumber = trans.FiscalDocumentNumber;
            f_document.ShiftNumber = trans.ShiftNumber;
            f_document.Cash.Key = trans.Cash.Key;
            f_document.Cashier.TypedKey = trans.Cashier.TypedKey;
            f_document.CashierName = trans.CashierName;
            f_document.CashierType = trans.CashierType;
            f_document.Date = trans.Date;
            f_document.Type = trans.DocumentType;
            f_document.IsClosed = false;

            // The running counts and total kept on f_document reach downstream only through the
            // update that FinishDocument sends.
            SendRecord(f_document.CreateCopy());
        }

        private void FinishDocument(PSDBTransaction trans)
        {
            var db = trans.Table.Database as PSSDB.SELRABEXDatabase;

            var upd = new DocumentFinishUpdate(f_document.ID, db.Defination);
            // Duration runs from the opening transaction's date to the closing transaction's date.
            upd.Duration = trans.Date - f_document.Date;
            upd.IsClosed = true;
            // The closing transaction's own total wins; otherwise the total remembered from the
            // total step is used.
            if (trans.TotalDoc != null)
                upd.Total = trans.TotalDoc.Value;
            else
                upd.Total = f_document.Total;
            if (f_document.f_transactions.Count > 0)
            {
                // Risk is the RiskCode of the transaction with the highest RiskLevel; ties go to
                // the earliest, since OrderByDescending keeps arrival order. With no transactions
                // the risk is 1.
                var max_rt = f_document.f_transactions.OrderByDescending(i => i.RiskLevel).First();
                upd.Risk = max_rt.RiskCode;
            }
            else
                upd.Risk = 1;
            upd.TransactionCount = f_document.TransactionCount;
            upd.PositionCount = f_document.PositionCount;
            SendData(new PSData(upd, f_ident));

            // Cleared only after the update is sent, because that update needs f_document's ID.
            Reset();
        }

        protected override void FilterStart()
        {
            Reset();
        }

        private void Reset()
        {
            f_document = null;
        }

        protected override void FilterAskStop()
        {
        }

        protected override void FilterStop()
        {
            // An open document is dropped here without a finish update.
            Reset();
        }
    }
}
