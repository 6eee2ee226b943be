/*
 * Holds the figures for one row of the goods report and computes all of them once, in the
 * constructor, from transactions in the report's date range. A shared list of date and goods
 * filters is copied three times, each copy adding its own operation key. The results go into
 * properties that can only be set inside the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PSSDB;
using TORDENO.DataModel;

namespace MiviRex
{
    /// <summary>
    /// Сведения по товару.
    /// </summary>
    public sealed class IxsarioGood
    {
        #region Свойства

        /// <summary>
        /// Ссылка на отчет.
        /// </summary>
        public PSRPTIxsarioGood Report { get; private set; }

        /// <summary>
        /// Запись в справочнике товаров.
        /// </summary>
        public PSDBGood Good { get; private set; }

        /// <summary>
        /// Код записи.
        /// </summary>
        public string Code
        {
            get {return Good.Code;}
        }

        /// <summary>
        /// Имя записи.
        /// </summary>
        public string Name
        {
            get {return Good.Name;}
        }

        /// <summary>
        /// Количество продаж.
        /// </summary>
        public decimal SaleCount { get; private set; }

        /// <summary>
        /// Кол.-во удаленных позиций.
        /// </summary>
        public decimal DeleteCount { get; private set; }

        /// <summary>
        /// Количество уменьшений кол.-ва строки чека.
        /// </summary>
        public int DowncountQuantityCount { get; private set; }

        #endregion Свойства

        #region Конструкторы

        public IxsarioGood(PSDBGood good, PSRPTIxsarioGood report)
        {
            Good = good;
            Report = report;

            SELRABEXDatabase db = (SELRABEXDatabase)Report.DB;

            // The base list holds the optional inclusive date bounds and a match of the
            // transaction's good key against the report's Code parameter.
            List<IDataFilter> filters = new List<IDataFilter>();
            if(Report.Date.From.HasValue) {
                filters.Add(db.Transactions.Filter(i => i.Date >= Report.Date.From.Value));
            }
            if(Report.Date.Till.HasValue) {
                filters.Add(db.Transactions.Filter(i => i.Date <= Report.Date.Till.Value));
            }
            filters.Add(db.Transactions.Filter(i => i.Good.TypedKey == Report.Code));

            // Copying the list keeps each added operation key out of the other two filter sets.
            List<IDataFilter> filters1 = new List<IDataFilter>(filters);
            filters1.Add(db.Transactions.Filter(i => i.Oper.TypedKey == 5));
            // Sums Quantity rather than counting rows. A null sum converts to 0.
            SaleCount = Convert.ToDecimal(db.Transactions.Sum(db.Transactions.GetFieldDef(i => i.Quantity), new DataFilters.And(filters1.ToArray())));

            List<IDataFilter> filters2 = new List<IDataFilter>(filters);
            filters2.Add(db.Transactions.Filter(i => i.Oper.TypedKey == 7));
            DeleteCount = Convert.ToDecimal(db.Transactions.Sum(db.Transactions.GetFieldDef(i => i.Quantity), new DataFilters.And(filters2.ToArray())));

            List<IDataFilter> filters3 = new List<IDataFilter>(filters);
            filters3.Add(db.Transactions.Filter(i => i.Oper.TypedKey == 28));
            // Counts rows over the Quantity field instead of summing it, which is why this figure
            // is an int.
            DowncountQuantityCount = db.Transactions.Count(db.Transactions.GetFieldDef(i => i.Quantity), new DataFilters.And(filters3.ToArray()));
        }

        #endregion Конструкторы
    }
}
