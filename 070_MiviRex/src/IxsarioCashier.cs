/*
 * Builds one row of the cashier report from a cashier record and the report that owns it. The
 * constructor only stores the two. Every public property runs its own query against the report's
 * database each time it is read, so no figure is cached. Transaction figures start from
 * GetFiltersTransaction and document figures from GetFiltersDocument; both limit rows to this
 * cashier's Code and the report's inclusive date range, and each property then adds its own
 * operation, type or pay-type key. Durations are turned into text by TimeSpanToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PSSDB;
using LORSAVIO;
using TORDENO.DataModel;
using System.Data.SqlClient;

namespace MiviRex
{
    /// <summary>
    /// Сведения о кассире. Строка отчета PSRPTIxsarioCashier.
    /// </summary>
    public sealed class IxsarioCashier
    {
        #region Методы

        /// <summary>
        /// Преобразует достаточно стандартным способом временной период в строку.
        /// </summary>
        public static string TimeSpanToString(TimeSpan value)
        {
            // Writes the whole days followed by a Russian noun form chosen by the number, then the
            // rest as hours without a leading zero, minutes and seconds. For example, 1 day 2 h 3
            // min 4 s gives "1 день 2:03:04", and anything under one day gives only "2:03:04".
            StringBuilder result = new StringBuilder();
            int days = value.Days;
            if(days > 0) {
                // Strips the whole days so that only the part under one day reaches the time
                // format.
                value -= TimeSpan.FromDays(days);
                result.Append(days);
                result.Append(' ');
                int last_day = days % 10;
                // Numbers from 11 to 19, and numbers ending in 0 or 5–9, take "дней" (12, 25,
                // 110). Otherwise a number ending in 1 takes "день" (1, 21), and one ending in 2–4
                // takes "дня" (3, 22).
                if(
                    (days >= 11 && days <= 19) ||
                    (last_day == 0 || last_day >= 5)
                )
                {
                    result.Append("дней");
                } else if(last_day == 1) {
                    result.Append("день");
                } else {
                    result.Append("дня");
                }
                result.Append(' ');
            }
            result.Append(value.ToString(@"h\:mm\:ss"));
            return result.ToString();
        }

        #endregion Методы

        #region Свойства

        /// <summary>
        /// Отчет, в котором данные текущего кассира.
        /// </summary>
        PSRPTIxsarioCashier f_report;

        /// <summary>
        /// Запись справочника кассиров.
        /// </summary>
        PSDBCashier f_record;

        /// <summary>
        /// База данных текущего отчета.
        /// </summary>
        SELRABEXDatabase DB
        {
            // Casts the report's database to SELRABEXDatabase. A report bound to any other
            // database type makes every property that uses DB throw InvalidCastException.
            get {return (SELRABEXDatabase)f_report.DB;}
        }

        /// <summary>
        /// Возвращает фильтры, необходимые, чтобы получить список транзакций по текущей записи.
        /// </summary>
        private object[] GetFiltersTransaction()
        {
            // The cashier filter is always present. The date bounds are added only when the
            // report's range has them, and both are inclusive, so a null From or Till leaves that
            // side open. The capacity of 3 matches the most filters that can be added.
            List<object> filters = new List<object>(3);
            filters.Add(DB.Transactions.Filter(i => i.Cashier.TypedKey == Code));
            if(f_report.Date.From.HasValue) {
                filters.Add(DB.Transactions.Filter(i => i.Date >= f_report.Date.From.Value));
            }
            if(f_report.Date.Till.HasValue) {
                filters.Add(DB.Transactions.Filter(i => i.Date <= f_report.Date.Till.Value));
            }
            return filters.ToArray();
        }

        /// <summary>
        /// Возвращает сортировку, необходимую, для получения списка транзакций по текущей записи.
        /// </summary>
        private object[] GetAutoSortOrderTransaction()
        {
            // The auto-sorters are returned as objects so they can share one argument array with
            // the filters passed to Select.
            return DB.Transactions.Defination.GetAutoSorters().OfType<object>().ToArray();
        }

        /// <summary>
        /// Возвращает фильтры, необходимые, чтобы получить список документов по текущей записи.
        /// </summary>
        private object[] GetFiltersDocument()
        {
            // Follows the same rules as GetFiltersTransaction, applied to the document table and
            // its Cashier and Date fields.
            List<object> filters = new List<object>(3);
            filters.Add(DB.Documents.Filter(i => i.Cashier.TypedKey == Code));
            if(f_report.Date.From.HasValue) {
                filters.Add(DB.Documents.Filter(i => i.Date >= f_report.Date.From.Value));
            }
            if(f_report.Date.Till.HasValue) {
                filters.Add(DB.Documents.Filter(i => i.Date <= f_report.Date.Till.Value));
            }
            return filters.ToArray();
        }

        /// <summary>
        /// Возвращает сортировку, необходимую, для получения списка документов по текущей записи.
        /// </summary>
        private object[] GetAutoSortOrderDocument()
        {
            return DB.Documents.Defination.GetAutoSorters().OfType<object>().ToArray();
        }

        #endregion Методы

        #region Свойства

        /// <summary>
        /// Код данных.
        /// </summary>
        public string Code
        {
            // This is the value the transaction and document filters compare against each row's
            // cashier key.
            get {return f_record.Code;}
        }

        /// <summary>
        /// Имя записи.
        /// </summary>
        public string Name
        {
            get {return f_record.Name;}
        }

        /// <summary>
        /// Сводное время кассира по регистрациям/открытиям-закрытиям смен в выбранном периоде (сумма продолжительностей регистраций).
        /// </summary>
        public string WorkTimeByRegister
        {
            get {
                // Pairs each authorization with the next deregistration and adds up the gaps
                // between them. Rows arrive in the order set by the transaction auto-sorters, and
                // the pairing depends on that order.
                TimeSpan work_time = TimeSpan.Zero;
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                // Only operation keys 1 and 2 are fetched; inside the loop, rows are told apart by
                // OperType.
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 1 || i.Oper.TypedKey == 2));
                filters.AddRange(GetAutoSortOrderTransaction());

                var q = DB.Transactions.Select(filters.ToArray());

                // Starting from From counts a session that was already open when the period began.
                // For example, with From at 00:00, a deregistration at 09:30 with no earlier
                // authorization adds 9 h 30 min. With no From, the start is DateTime.MinValue, so
                // such a deregistration adds nothing.
                DateTime br_date = f_report.Date.From.HasValue ? f_report.Date.From.Value : DateTime.MinValue;
                foreach(PSDBTransaction tr in q) {
                    if(tr.OperType == OperType.АвторизацияПользователя) {
                        // регистрация
                        br_date = tr.Date;
                    } else if(tr.OperType == OperType.РазрегистрацияПользователя) {
                        // отключение
                        if(br_date > DateTime.MinValue) {
                            work_time += tr.Date - br_date;
                        }
                        // The reset makes a second deregistration in a row add nothing. An
                        // authorization with no later deregistration also adds nothing.
                        br_date = DateTime.MinValue;
                    }
                }

                return TimeSpanToString(work_time);
            }
        }

        /// <summary>
        /// Сводное время кассира по документам в выбранном периоде, на основании сумм продолжительностей пробиваний документов кассиром.
        /// </summary>
        public string WorkTimeByDocument
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersDocument());
                // Sums Duration over the cashier's documents in the period; OfType passes only
                // IDataFilter entries into the And filter. A result that is not a TimeSpan, such
                // as an empty result, counts as zero.
                object o = DB.Documents.Sum(DB.Documents.GetFieldDef(i => i.Duration), new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
                return TimeSpanToString(o is TimeSpan ? (TimeSpan)o : TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Кассы, с которых работал кассир.
        /// </summary>
        public string Cashes
        {
            get {
                // Groups the cashier's transactions by cash number in ascending order and joins
                // the first value of each group with commas, giving for example "1,3,7". With no
                // transactions the result is an empty string.
                GroupTable table_view = new GroupTable(DB.Transactions);
                table_view.AddGroupFieldDef(DB.Transactions.GetFieldDef(i => i.CashNo));
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(new SortFieldIdentInfo(DB.Transactions.GetFieldIdent<int>(i => i.CashNo), SortOrder.Ascending));
                return string.Join(",", from i in table_view.Select(filters.ToArray()) select i[0].Value.ToString());
            }
        }

        /// <summary>
        /// Количество пробитых документов.
        /// </summary>
        public int DocumentNumber
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersDocument());
                // Counts documents by primary key without any type filter, unlike SaleSum.
                return DB.Documents.Count(DB.Documents.Defination.PrimaryKey, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }

        /// <summary>
        /// Количество отложенных документов.
        /// </summary>
        public int SuspendedDocumentNumber
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                // Each counter below adds one key filter to the cashier's transaction filters and
                // counts the matching rows.
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 6055));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }

        /// <summary>
        /// Количество удаленных позиций.
        /// </summary>
        public int DeletedGoods
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                // Keys 7 and 27 are counted together. DeleteSum uses the same pair, so this count
                // and that sum cover the same rows.
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 7 || i.Oper.TypedKey == 27));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }

        /// <summary>
        /// Количество аннулированных документов.
        /// </summary>
        public int CanceledDocuments
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                // Uses key 10, the same key CancelDocSum sums over.
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 10));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }

        /// <summary>
        /// Количество уменьшений количества строки чека.
        /// </summary>
        public int DecreaseCount
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 28));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }

        /// <summary>
        /// Количество изменений цены (изменений суммарного скидочного эквивалента)
        /// </summary>
        public int PriceChangeCount
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 8));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }

        /// <summary>
        /// Количество ручных вводов штрихкодов.
        /// </summary>
        public int ManualInputCount
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                // A row matches only when it has operation key 5 together with one of the five
                // listed input-kind keys.
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 5 && (
                    i._InputKind.TypedKey == 2 ||
                    i._InputKind.TypedKey == 6 ||
                    i._InputKind.TypedKey == 5 ||
                    i._InputKind.TypedKey == 3 ||
                    i._InputKind.TypedKey == 7
                )));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }

        /// <summary>
        /// Количество операций оплаты пластиковой картой.
        /// </summary>
        public int CardPayCount
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                // Filters only on pay type key 4, with no operation key.
                filters.Add(DB.Transactions.Filter(i => i._PayType.TypedKey == 4));
                return DB.Transactions.Count(null, new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
            }
        }

        /// <summary>
        /// Сумма продаж.
        /// </summary>
        public decimal SaleSum
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersDocument());
                // Only documents of type key 1 are summed, the same filter DocumentSumAvg uses.
                // Convert.ToDecimal turns a null result into 0.
                filters.Add(DB.Documents.Filter(i => i._Type.TypedKey == 1));
                return Convert.ToDecimal(DB.Documents.Sum(DB.Documents.GetFieldDef(i => i.Total), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }

        /// <summary>
        /// Сумма удаленных позиций.
        /// </summary>
        public decimal DeleteSum
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 7 || i.Oper.TypedKey == 27));
                return Convert.ToDecimal(DB.Transactions.Sum(DB.Transactions.GetFieldDef(i => i.Total), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }

        /// <summary>
        /// Сумма документов отмены.
        /// </summary>
        public decimal CancelDocSum
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                filters.Add(DB.Transactions.Filter(i => i.Oper.TypedKey == 10));
                // Sums TotalDoc rather than Total, over the same rows that CanceledDocuments
                // counts.
                return Convert.ToDecimal(DB.Transactions.Sum(DB.Transactions.GetFieldDef(i => i.TotalDoc), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }

        /// <summary>
        /// Сумма скидок.
        /// </summary>
        public decimal DiscountSum
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersTransaction());
                // Adds no operation filter, so it sums Discount over every transaction of the
                // cashier in the period.
                return Convert.ToDecimal(DB.Transactions.Sum(DB.Transactions.GetFieldDef(i => i.Discount), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }

        /// <summary>
        /// Средняя сумма документа.
        /// </summary>
        public decimal DocumentSumAvg
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersDocument());
                filters.Add(DB.Documents.Filter(i => i._Type.TypedKey == 1));
                // Averages Total over the same type-1 documents that SaleSum adds up.
                return Convert.ToDecimal(DB.Documents.Avg(DB.Documents.GetFieldDef(i => i.Total), new DataFilters.And(filters.OfType<IDataFilter>().ToArray())));
            }
        }

        /// <summary>
        /// Средняя длительность пробития документа.
        /// </summary>
        public string DocumentDurationAvg
        {
            get {
                List<object> filters = new List<object>();
                filters.AddRange(GetFiltersDocument());
                // Averages Duration over all the cashier's documents, with no type filter. A
                // result that is not a TimeSpan becomes zero.
                object o = DB.Documents.Avg(DB.Documents.GetFieldDef(i => i.Duration), new DataFilters.And(filters.OfType<IDataFilter>().ToArray()));
                return TimeSpanToString(o is TimeSpan ? (TimeSpan)o : TimeSpan.Zero);
            }
        }

        #endregion Свойства

        /// <summary>
        /// Stores only the report and the record. Because every figure is queried on each read,
        /// changing the report's Date between reads changes the figures read afterwards.
        /// </summary>
        public IxsarioCashier(PSRPTIxsarioCashier report, PSDBCashier record)
        {
            // Определяем переменные
            f_report = report;
            f_record = record;
        }
    }
}
