/*
 * Stores one entry of a ticket's state history: the time, the referenced PSDBTicket by its GUID,
 * and the state as a raw integer. PSDBTicket.SaveTicketChange creates these rows and sets the
 * state through StateType, because StateNum has a private setter.
 */
using System;
using SELRABEX;
using TORDENO.DataModel;
using System.Data;

namespace PSSDB
{
    [DMRecordAttribute("ticket_history", "Цикл заявки")]
    [DMIndexAttribute("ticket_id")]
    [DefaultIsolationLevelAttribute(IsolationLevel.ReadUncommitted)]
    public class PSDBTicketHistory : PSDBGUIDRecord
    {
        [DMDataField("date", "Дата", null, 0, false, false, false, false, false, true, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null,
            "Диапазон дат")]
        [DMColumn(null, "dd.MM.yyyy HH:mm:ss", DMVisualizationLevel.Standart)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Keyed by Guid to match the GUID ID of PSDBTicket.
        /// </summary>
        [DMMasterReference("ticket", "ticket_id", "Идентификатор заявки", null, 0, false, false, false, false, false, NBOOL.True,
            NBOOL.Null, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public EntityMasterReference<Guid, PSDBTicket> Ticket { get; set; }

        [DMDataField("state", "Код статуса", null, 0, false, false, false, false, false, false, NBOOL.True, NBOOL.Null,
            NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public int StateNum { get; private set; }

        /// <summary>
        /// Computed from StateNum on each read; an undefined number is still cast and passed on.
        /// </summary>
        [DMColumn(null, null, DMVisualizationLevel.Standart, "Статус заявки")]
        public string StateName { get { return EnumUtils.GetDescription((TicketState)this.StateNum); } }

        /// <summary>
        /// The only public way to set StateNum; the casts in both directions accept any integer
        /// without checking that the enum defines it.
        /// </summary>
        public TicketState StateType { get { return (TicketState)this.StateNum; } set { this.StateNum = (int)value; } }



        public PSDBTicketHistory(EntityRecord<PSDBTicketHistory> wrapper)
            : base(wrapper)
        {

        }
    }
}
