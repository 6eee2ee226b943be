/*
 * Defines a card-events report that lists individual transactions. The constructor presets today's
 * full-day date range, card type 1 and an _Oper value of 15. The base report supplies the loaded
 * transactions as data_obj. EditSortOrder replaces any incoming sort with card number then date.
 * TransformAutoDataObject turns the sequence into PSRPTCardEventsRecord rows, whose properties
 * read straight through to the wrapped PSDBTransaction.
 */
#region Using Directives

using System;
using TORDENO.DataModel;
using System.Linq;
using LORSAVIO;
using PSSDB;
using PSReport;

#endregion

namespace MiviRex
{

#region public sealed class PSRPTCardEvents : PSRDLCReport

    [PSReportAttribute("transaction", "Основные", "MainDS")]
    public sealed class PSRPTCardEvents : PSRDLCReport
    {
        #region Parameters

        #region Date Parameter

        [PSReportParameterAttribute(false,
                                    "date",
                                    "Дата",
                                    null,
                                    "MainDS",
                                    null, "date")]
        [PSReportParameterAttribute(false, "rpt_date", null, null, null, null, null, true)]
        public PSRange<DateTime> Date { get; set; }

        #endregion

        #region CardType Parameter

        [PSReportParameterAttribute(false,
                                    "card_type",
                                    "Тип карты",
                                    null,
                                    "MainDS",
                                    null, "card_type")]
        [PSReportParameterAttribute(false, "rpt_card_type", null, null, null, null, null, true)]
        public Int32? CardType { get; set; }

        #endregion

        #region CashNo Parameter

        [PSReportParameterAttribute(false,
                                    "cash",
                                    "Касса",
                                    null,
                                    "MainDS",
                                    null,
                                    "cash_id->code")]
        [PSReportParameterAttribute(false, "rpt_cash", null, null, null, null, null, true)]
        public Int32? CashNo { get; set; }

        #endregion

        #region Cashier Parameter

        [PSReportParameterAttribute(false,
                                    "cashier",
                                    "Кассир",
                                    null,
                                    "MainDS",
                                    null,
                                    "cashier_code")]
        [PSReportParameterAttribute(false, "rpt_cashier", null, null, null, null, null, true)]
        public String Cashier { get; set; }

        #endregion

        #region _Oper Parameter

        /// <summary>
        /// Unlike the other parameters, _Oper passes true as its first attribute argument. The
        /// constructor sets it to 15, the same operation key that PSRPTCardsSource filters on.
        /// </summary>
        [PSReportParameterAttribute(true,
                                    "_oper",
                                    "_oper",
                                    null,
                                    "MainDS",
                                    null, "oper", true)]
        public Int32 _Oper { get; set; }

        #endregion

        #endregion

        #region Constructor

        public PSRPTCardEvents()
            : base("События по картам", "MiviRex.CardEvents.rdlc", true, "MiviRex.dll")
        {
            // The default range covers the whole current day. With today at midnight, From is
            // 00:00:00 and Till is 23:59:59 of the same day, one second short of the next
            // midnight, so no instant of the following day falls inside.
            DateTime now = DateTime.Now.Date;
            Date = new PSRange<DateTime>(now, now + TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1));
            CardType = 1;
            _Oper = 15;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Discards whatever sorters the caller passed and sorts by card number, then date, both
        /// ascending, so each card's events come out together and in time order. The cast requires
        /// DB to be a SELRABEXDatabase; any other type throws InvalidCastException.
        /// </summary>
        public override void EditSortOrder(System.Collections.Generic.ICollection<TORDENO.DataModel.SortFieldIdentInfo> sorters)
        {
            SELRABEXDatabase db = (SELRABEXDatabase)DB;
            sorters.Clear();
            sorters.Add(new SortFieldIdentInfo(db.Transactions.GetFieldIdent(i => i.CardNumber), System.Data.SqlClient.SortOrder.Ascending, null));
            sorters.Add(new SortFieldIdentInfo(db.Transactions.GetFieldIdent(i => i.Date), System.Data.SqlClient.SortOrder.Ascending, null));
        }

        public override object TransformAutoDataObject(object data_obj)
        {
            // The cast requires data_obj to be a sequence of PSDBTransaction. LINQ Select is
            // deferred, so one record is created per transaction only as the result is enumerated.
            return ((System.Collections.Generic.IEnumerable<PSDBTransaction>)data_obj).Select(i => new PSRPTCardEventsRecord(i));
        }

        #endregion
    }

    #endregion

    #region public sealed class PSRPTCardEventsRecord

    /// <summary>
    /// A read-only row for the report layout. Every property reads the wrapped transaction at the
    /// moment it is accessed, so a row reflects the transaction object's current values rather than
    /// a copy taken at construction.
    /// </summary>
    public sealed class PSRPTCardEventsRecord
    {
        #region Properties

        public PSDBTransaction Transaction { get; private set; }

        public string CardNumber
        {
            get { return Transaction.CardNumber; }
        }

        public DateTime Date
        {
            get { return Transaction.Date; }
        }

        public string DocumentNumber
        {
            get { return Transaction.DocumentNumber; }
        }

        public decimal? Discount
        {
            get { return Transaction.Discount; }
        }

        /// <summary>
        /// Exposes the transaction's CashierName, not a cashier code.
        /// </summary>
        public string Cashier
        {
            get { return Transaction.CashierName; }
        }

        #endregion

        #region Constructor

        public PSRPTCardEventsRecord(PSDBTransaction t)
        {
            Transaction = t;
        }

        #endregion
    }
    #endregion
}
