/*
 * Declares the card summary report. Its parameters point at the MainDataSet source, and the
 * constructor presets today's full-day range and card type 1. Instead of overriding
 * TransformAutoDataObject like PSRPTCardEvents, it overrides CreateDataSources and registers a
 * PSRPTCardsSource. That source is handed this report instance, reads its DB and yields one
 * grouped row per card.
 */
#region Using Directives

using System;
using TORDENO.DataModel;
using LORSAVIO;
using PSSDB;
using PSReport;
using static TORDENO.DataModel.DataFilters;

#endregion

namespace MiviRex
{
    #region public sealed class PSRPTCards : PSRDLCReport

    [PSReportAttribute(null, "Основные", null)]
    public sealed class PSRPTCards : PSRDLCReport
    {
        #region Parameters

        #region Date Parameter

        [PSReportParameterAttribute(false,
                                    "date",
                                    "Дата",
                                    null,
                                    "MainDataSet",
                                    null, "date")]
        [PSReportParameterAttribute(false, "rpt_date", null, null, null, null, null, true)]
        public PSRange<DateTime> Date { get; set; }

        #endregion

        #region CardType Parameter

        [PSReportParameterAttribute(false,
                                    "card_type",
                                    "Тип карты",
                                    null,
                                    "MainDataSet",
                                    null, "card_type")]
        [PSReportParameterAttribute(false, "rpt_card_type", null, null, null, null, null, true)]
        public Int32? CardType { get; set; }

        #endregion

        #region CashNo Parameter

        [PSReportParameterAttribute(false,
                                    "cash",
                                    "Касса",
                                    null,
                                    "MainDataSet",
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
                                    "MainDataSet",
                                    null,
                                    "cashier_code")]
        [PSReportParameterAttribute(false, "rpt_cashier", null, null, null, null, null, true)]
        public String Cashier { get; set; }

        #endregion

        #endregion

        #region Constructor

        public PSRPTCards()
            : base("Карты", "MiviRex.Cards.rdlc", true, "MiviRex.dll")
        {
            // Same whole-day default as the other reports: midnight today through 23:59:59.
            DateTime now = DateTime.Now.Date;
            Date = new PSRange<DateTime>(now, now + TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1));
            // There is no _Oper parameter here; the operation condition is fixed inside
            // PSRPTCardsSource instead.
            CardType = 1;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Registers exactly one source, named MainDataSet by its own constructor. That constructor
        /// reads report.DB and casts it at once, so DB has to be set before this method runs.
        /// </summary>
        protected override void CreateDataSources()
        {
            Sources.Add(new PSRPTCardsSource(this));
        }

        #endregion
    }

    #endregion
}
