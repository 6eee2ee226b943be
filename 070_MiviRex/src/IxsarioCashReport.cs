/*
 * Produces per-cash-register statistics. The base report delivers PSDBCash records,
 * TransformAutoDataObject wraps each one in an IxsarioCash, and each IxsarioCash property computes
 * one figure when read. Every figure starts from one of two filter sets built from the report's
 * Date range and the record's own cash code: one over transactions, one over documents. A property
 * may add an operation, input-kind, payment-type or document-type condition and then call Select,
 * Count, Sum or Avg on the database. Nothing is cached, so each property read runs a fresh query.
 * TimeSpanToString renders durations with a Russian day word.
 */
#region Using Directives

using System;
using TORDENO.DataModel;
using System.Collections.Generic;
using System.Linq;
using LORSAVIO;
using PSSDB;
using PSReport;
using System.Text;
using static TORDENO.DataModel.DataFilters;
using System.Collections;
using System.Data.SqlClient;
using DataFilters = TORDENO.DataModel.DataFilters;

#endregion

namespace MiviRex
{
    #region public sealed class PSRPTIxsarioCash : PSRDLCReport

    [PSReportAttribute("cash", "Основные", "CashDataSet")]
    public sealed class PSRPTIxsarioCash : PSRDLCReport
    {
        #region Parameters

        #region Date Parameter

        [PSReportParameterAttribute(false,
                                    "rpt_date",
                                    "Дата")]
        public PSRange<DateTime> Date { get; set; }

        #endregion

        #region Code Parameter

        [PSReportParameterAttribute(false,
                                    "code",
                                    "Касса",
                                    null,
                                    "CashDataSet",
                                    "cash",
                                    "code")]
        public Int32? Code { get; set; }

        #endregion

        #endregion
        #region Constructor

        public PSRPTIxsarioCash()
            : base("Отчет по кассе(ам)", "MiviRex.IxsarioCashReport.rdlc", true, "MiviRex.dll")
        {
            // Whole-day default for today; Code is left null.
            DateTime now = DateTime.Now.Date;
            Date = new PSRange<DateTime>(now, now + TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1));
        }

        #endregion
        #region Methods

        public override object TransformAutoDataObject(object data_obj)
        {
            // The cast requires a sequence of PSDBCash, and Select is deferred. Each IxsarioCash
            // keeps a reference to this report, so its queries use Date as it stands when a
            // property is read, not when the row was made.
            return ((System.Collections.Generic.IEnumerable<PSDBCash>)data_obj).Select(i => new IxsarioCash(this, i));
        }

        #endregion
    }

    #endregion

    #region public sealed class IxsarioCash

    /// <summary>
    /// One output row per cash register. f_report supplies DB and the Date range; f_record supplies
    /// Code and Name.
    /// </summary>
    public sealed class IxsarioCash
    {
        private PSRPTIxsarioCash f_report;
        private PSDBCash f_record;

        /// <summary>
        /// Writes whole days first, with a Russian noun form chosen from the count, then the
        /// leftover time as h:mm:ss. Counts from 11 to 19, or ending in 0 or 5 to 9, take "дней";
        /// counts ending in 1 take "день"; counts ending in 2 to 4 take "дня". For example, 3 days
        /// 4 h 5 min 6 s gives "3 дня 4:05:06", 21 days gives "21 день 0:00:00", and 45 minutes
        /// gives "0:45:00" with no day part.
        /// </summary>
        public static string TimeSpanToString(TimeSpan value)
        {
            StringBuilder sb = new StringBuilder();
            int days = value.Days;
            if (days > 0)
            {
                value -= TimeSpan.FromDays(days);
                sb.Append(days);
                sb.Append(' ');
                int index = days % 10;
                if ((days >= 11 && days <= 19) || index == 0 || index >= 5)
                    sb.Append("дней");
                else
                    if (index == 1)
                        sb.Append("день");
                    else
                        sb.Append("дня");
                sb.Append(' ');
            }
            sb.Append(value.ToString(@"h\:mm\:ss"));
            return sb.ToString();
        }

        /// <summary>
        /// Re-casts the report's DB on every access, so the report must run against a
        /// SELRABEXDatabase.
        /// </summary>
        private SELRABEXDatabase DB { get { return (SELRABEXDatabase)f_report.DB; } }

        /// <summary>
        /// Transaction filters for this row: the cash number must equal this record's Code property
        /// (not the report's Code parameter), plus the From and Till bounds when each is set. If
        /// both bounds are null, only the cash filter remains.
        /// </summary>
        private object[] GetFiltersTransaction()
        {
            List<Object> filters = new List<Object>(3);
            filters.Add(DB.Transactions.Filter(i => i.CashNo == Code));
            if (f_report.Date.From != null)
                filters.Add(DB.Transactions.Filter(i => i.Date >= f_report.Date.From.Value));
            if (f_report.Date.Till != null)
                filters.Add(DB.Transactions.Filter(i => i.Date <= f_report.Date.Till.Value));

            return filters.ToArray();
        }

        /// <summary>
        /// Returns the Transactions table's automatic sorters as plain objects so they can be
        /// appended to the same list that Select receives alongside the filters.
        /// </summary>
        private object[] GetAutoSortOrderTransaction()
        {
            return ((TableDef)DB.Transactions.Defination).GetAutoSorters().OfType<object>().ToArray();
        }

        /// <summary>
        /// Document-side counterpart of GetFiltersTransaction. The cash condition is placed on the
        /// Cashes table by Code, while the date bounds are placed on Documents, so this list mixes
        /// filters from two tables.
        /// </summary>
        private object[] GetFiltersDocument()
        {
            List<Object> filters = new List<Object>(3);
            filters.Add(DB.Cashes.Filter(i => i.Code == Code));
            if (f_report.Date.From != null)
                filters.Add(DB.Documents.Filter(i => i.Date >= f_report.Date.From.Value));
            if (f_report.Date.Till != null)
                filters.Add(DB.Documents.Filter(i => i.Date <= f_report.Date.Till.Value));

            return filters.ToArray();
        }

        private object[] GetAutoSortOrderDocument()
        {
            return ((TableDef)DB.Documents.Defination).GetAutoSorters().OfType<object>().ToArray();
        }

        #region Properties

        public Int32 Code
        {
            get { return f_record.Code; }
        }
        public String Name
        {
            get { return f_record.Name; }
        }
        /// <summary>
        /// Adds up the time between each user authorization and the next deregistration at this
        /// cash, reading both event types in the order the auto sorters give. last_open starts at
        /// the report's From, so a session already open when the range begins counts from From.
        /// Without From, last_open starts at MinValue, and a deregistration with no earlier
        /// authorization adds nothing. A trailing authorization with no deregistration also adds
        /// nothing. Example: From 00:00, deregistration 01:00, authorization 09:00, deregistration
        /// 17:30 gives 1:00 + 8:30 = "9:30:00".
        /// </summary>
        public String WorkTimeByRegister
        {
            get
            {
                TimeSpan range = TimeSpan.Zero;
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == (int)OperType.АвторизацияПользователя
                    || i.Oper.TypedKey == (int)OperType.РазрегистрацияПользователя));
                filters.AddRange(GetAutoSortOrderTransaction());
                EntityCompiledQuery<PSDBTransaction> query = DB.Transactions.Select(filters.ToArray());
                DateTime last_open = f_report.Date.From.HasValue ? f_report.Date.From.Value : DateTime.MinValue;
                foreach (PSDBTransaction entity in query)
                {
                    // A second authorization before any deregistration overwrites the first, so
                    // only the later opening time counts.
                    if (entity.OperType == OperType.АвторизацияПользователя)
                        last_open = entity.Date;
                    if (entity.OperType == OperType.РазрегистрацияПользователя)
                    {
                        if (last_open > DateTime.MinValue)
                            range += (entity.Date - last_open);
                        // Resetting to MinValue means a repeated deregistration with no new
                        // authorization adds no time.
                        last_open = DateTime.MinValue;
                    }
                }

                return TimeSpanToString(range);
            }
        }
        /// <summary>
        /// Sums Duration over this cash's documents in range. A result that is not a TimeSpan,
        /// including null, is shown as zero.
        /// </summary>
        public String WorkTimeByDocument
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersDocument());
                // OfType<IDataFilter> keeps only the list items that implement IDataFilter, then
                // And combines them; the aggregate properties below use the same pattern.
                object result = DB.Documents.Sum(DB.Documents.GetFieldDef(i => i.Duration), new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
                return TimeSpanToString(result is TimeSpan ? (TimeSpan)result : TimeSpan.Zero);
            }
        }
        /// <summary>
        /// Lists each grouped cashier code and name pair with transactions at this cash, sorted by
        /// name and joined with ", ". Groups where either value is null are skipped, and with none
        /// left the result is an empty string.
        /// </summary>
        public String Cashiers
        {
            get
            {
                GroupTable table = new GroupTable(DB.Transactions);
                table.AddGroupFieldDef(DB.Transactions.GetFieldDef(i => i.Cashier));
                table.AddGroupFieldDef(DB.Transactions.GetFieldDef(i => i.CashierName));
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(new SortFieldIdentInfo(DB.Transactions.GetFieldIdent(i => i.CashierName), SortOrder.Ascending));
                // Format argument 0 is the name from i[1] and argument 1 is the code from i[0], so
                // "{1}: {0}" prints the code first, as in "12: name".
                return "" + String.Join(", ",
                    table.Select(filters.ToArray()).Where(i => i[0].Value != null && i[1].Value != null).Select(i => String.Format("{1}: {0}", i[1].Value.ToString(), i[0].Value.ToString())));
            }
        }
        /// <summary>
        /// Counts this cash's documents in range by primary key, whatever their type.
        /// </summary>
        public Int32 DocumentNumber
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersDocument());
                return DB.Documents.Count(((TableDef)DB.Documents.Defination).PrimaryKey, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }
        /// <summary>
        /// This and the following Count properties share one shape: the transaction filters plus
        /// one extra condition, ANDed and counted. Only the condition changes; here it is the
        /// ОтложениеЧека operation.
        /// </summary>
        public Int32 SuspendedDocumentNumber
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == (int)OperType.ОтложениеЧека));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }
        /// <summary>
        /// Counts both УдалениеТовараИзДокумента and ОтменаСтрокиТовара operations; DeleteSum
        /// applies the same pair of operations.
        /// </summary>
        public Int32 DeletedGoods
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == (int)OperType.УдалениеТовараИзДокумента || i.Oper.TypedKey == (int)OperType.ОтменаСтрокиТовара));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }
        public Int32 CanceledDocuments
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == (int)OperType.АннулированиеДокумента));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }
        public Int32 DecreaseCount
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == (int)OperType.УменьшениеКоличестваТовара));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }
        public Int32 PriceChangeCount
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == (int)OperType.ИзменениеЦеныТовараВДокументе));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }
        /// <summary>
        /// Counts ДобавлениеТовараВДокумент transactions only when their input kind is one of the
        /// five listed; any other input kind is left out.
        /// </summary>
        public Int32 ManualInputCount
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i =>
                    i.Oper.TypedKey == (int)OperType.ДобавлениеТовараВДокумент
                    && (i._InputKind.TypedKey == (int)PSDBInputKind.Manual
                    || i._InputKind.TypedKey == (int)PSDBInputKind.ManuaBarcode
                    || i._InputKind.TypedKey == (int)PSDBInputKind.ManualCode
                    || i._InputKind.TypedKey == (int)PSDBInputKind.Selection
                    || i._InputKind.TypedKey == (int)PSDBInputKind.SpeedButton)));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }
        /// <summary>
        /// Uses no operation condition at all, so every transaction at this cash whose pay type is
        /// Card counts.
        /// </summary>
        public Int32 CardPayCount
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i._PayType.TypedKey == (int)PSDBPayType.Card));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }
        /// <summary>
        /// Sums Total over sale-type documents only; Convert.ToDecimal turns a null sum into 0.
        /// </summary>
        public Decimal SaleSum
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersDocument());
                filters.Add(DB.Documents.Filter(i => i._Type.TypedKey == (int)PSDBDocumentType.Sale));
                return Convert.ToDecimal(DB.Documents.Sum(DB.Documents.GetFieldDef(i => i.Total), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }
        public Decimal DeleteSum
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == (int)OperType.УдалениеТовараИзДокумента || i.Oper.TypedKey == (int)OperType.ОтменаСтрокиТовара));
                return Convert.ToDecimal(DB.Transactions.Sum(DB.Transactions.GetFieldDef(i => i.Total), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }
        /// <summary>
        /// Uses TotalDoc, not Total, for the cancellation transactions.
        /// </summary>
        public Decimal CancelDocSum
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == (int)OperType.АннулированиеДокумента));
                return Convert.ToDecimal(DB.Transactions.Sum(DB.Transactions.GetFieldDef(i => i.TotalDoc), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }
        /// <summary>
        /// Sums Discount over every transaction at this cash in range, with no operation condition.
        /// </summary>
        public Decimal DiscountSum
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersTransaction());
                return Convert.ToDecimal(DB.Transactions.Sum(DB.Transactions.GetFieldDef(i => i.Discount), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }
        /// <summary>
        /// Averages Total over sale documents only; a null average becomes 0 through
        /// Convert.ToDecimal.
        /// </summary>
        public Decimal DocumentSumAvg
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersDocument());
                filters.Add(DB.Documents.Filter(i => i._Type.TypedKey == (int)PSDBDocumentType.Sale));
                return Convert.ToDecimal(DB.Documents.Avg(DB.Documents.GetFieldDef(i => i.Total), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }
        /// <summary>
        /// Averages Duration over all of this cash's documents whatever their type, unlike
        /// DocumentSumAvg, which is limited to sales. A non-TimeSpan result shows as zero.
        /// </summary>
        public String DocumentDurationAvg
        {
            get
            {
                List<Object> filters = new List<Object>();
                filters.AddRange(GetFiltersDocument());
                object result = DB.Documents.Avg(DB.Documents.GetFieldDef(i => i.Duration), new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
                return TimeSpanToString(result is TimeSpan ? (TimeSpan)result : TimeSpan.Zero);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Stores both references as given; every property later reads through them.
        /// </summary>
        public IxsarioCash(PSRPTIxsarioCash report, PSDBCash record)
        {
            f_report = report;
            f_record = record;
        }

        #endregion
    }

    #endregion
}
