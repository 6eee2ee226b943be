/*
 * Builds the rows for the card summary report. The constructor sets up a GroupTable over
 * transactions, grouped by card number and holder name, with a sum of Discount and a count of
 * Document. CreateDataObject adds the base source's filters, a fixed operation condition and a
 * card-number sort, then maps each grouped row into a PSRPTCard. The order of calls in the
 * constructor fixes the positions PSRPTCard reads.
 */
#region Using Directives

using System;
using TORDENO.DataModel;
using System.Collections.Generic;
using System.Linq;
using PSReport;
using static TORDENO.DataModel.DataFilters;
using LORSAVIO;
using PSSDB;
using System.Data.SqlClient;

#endregion

namespace MiviRex
{
    #region public sealed class PSRPTCardsSource : PSReportBaseTableSource

    public sealed class PSRPTCardsSource : PSReportBaseTableSource
    {

        private SELRABEXDatabase f_db;
        private GroupTable f_gt;

        #region Properties

        public PSRPTCards Report { get; private set; }
        public override Table Table { get { return f_db.Transactions; } }

        #endregion

        #region Constructor

        /// <summary>
        /// PSRPTCard reads the grouped record by position: 0 card number, 1 holder name, 2 discount
        /// sum, 3 document count, matching the order of the calls below. Reordering them here means
        /// changing PSRPTCard to match.
        /// </summary>
        public PSRPTCardsSource(PSRPTCards report)
            : base("MainDataSet")
        {
            this.Report = report;
            f_db = (SELRABEXDatabase)report.DB;
            f_gt = new GroupTable(f_db.Transactions);
            f_gt.AddGroupFieldDef(f_db.Transactions.GetFieldDef(i => i.CardNumber));
            f_gt.AddGroupFieldDef(f_db.Transactions.GetFieldDef(i => i.CardHolderName));
            f_gt.AddAggregate(f_db.Transactions.GetFieldDef(i => i.Discount), DMAggregateFunction.Sum);
            f_gt.AddAggregate(f_db.Transactions.GetFieldDef(i => i.Document), DMAggregateFunction.Count);
        }

        #endregion
        #region Methods

        public override object CreateDataObject()
        {
            List<object> filters = new List<object>();
            AddFilters(filters);
            // Includes only operation key 15, the same value PSRPTCardEvents sets as its _Oper
            // default.
            filters.Add(f_db.Transactions.Filter(i => i.Oper.TypedKey == 15));
            filters.Add(new SortFieldIdentInfo(f_db.Transactions.GetFieldIdent(i => i.CardNumber), SortOrder.Ascending));

            // Deferred mapping: one PSRPTCard per card-number and holder-name group, in ascending
            // card-number order.
            return f_gt.Select(filters.ToArray()).Select(i => new PSRPTCard(i));
        }

        #endregion
    }

    #endregion

    #region public sealed class PSRPTCard

    public sealed class PSRPTCard
    {
        #region Properties

        public string Number { get; private set; }
        public string HolderName { get; private set; }
        public decimal Sum { get; private set; }
        public int Count { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// HolderName falls back to an empty string when null, and Convert turns a null sum or
        /// count into 0.
        /// </summary>
        public PSRPTCard(Record record)
        {
            Number = record[0].Value.ToString();
            HolderName = record[1].Value != null ? record[1].Value.ToString() : "";
            Sum = Convert.ToDecimal(record[2].Value);
            Count = Convert.ToInt32(record[3].Value);
        }

        #endregion
    }
    #endregion
}
