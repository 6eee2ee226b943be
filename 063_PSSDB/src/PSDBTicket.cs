/*
 * Describes a service ticket record whose stored fields are declared through DM attributes, plus
 * display-only properties computed from them. State and ticket type are kept as raw integers and
 * exposed as TicketState and TicketType casts. Element type and priority names come from PSLookup
 * objects built in InitRecord over the matching master references, while the organization name is
 * loaded lazily under a lock. SetExternalID builds a short code from ServerID and the record GUID,
 * and SaveTicketChange appends a PSDBTicketHistory row holding the current state. The color
 * members report fixed white and black for every ticket.
 */
using System;
using System.Linq;
using SELRABEX;
using TORDENO.DataModel;
using System.Windows.Media;
using System.Data;

namespace PSSDB
{
    [DMRecordAttribute("ticket", "Заявки на обслуживание")]
    [DMIndexAttribute("srv_id;state")]
    [DMIndexAttribute("srv_id;t_type;state")]
    [DMIndexAttribute("state")]
    [DefaultIsolationLevelAttribute(IsolationLevel.ReadUncommitted)]
    public class PSDBTicket : PSDBGUIDRecord, IDMColorRecord
    {
        /// <summary>
        /// Lookup for the element type name over _Type; it stays null until InitRecord assigns it,
        /// so reading TypeName before InitRecord throws a NullReferenceException.
        /// </summary>
        private PSLookup<int, PSDBElementType, string> f_lookup_eltype_name;
        /// <summary>
        /// Lookup for the priority name over Priority; like the element type lookup, it is null
        /// until InitRecord runs.
        /// </summary>
        private PSLookup<int, PSDBServicePriority, string> f_lookup_priority_name;

        [DMDataField("date", "Дата", null, 0, false, false, false, false, false, true,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, "Диапазон дат")]
        [DMColumn(null, "dd.MM.yyyy HH:mm:ss", DMVisualizationLevel.VisitCard)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Computed from StateNum on every read, so it always follows the stored state and needs no
        /// update of its own.
        /// </summary>
        [DMColumn(null, null, DMVisualizationLevel.VisitCard, "Состояние")]
        public string StateTypeName { get { return EnumUtils.GetDescription(StateType); } }

        [DMDataField("external_id", "Код", null, 20, false, false, false, false, false, false, NBOOL.Null, NBOOL.True, NBOOL.Null,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string ExternalID { get; set; }

        /// <summary>
        /// Derives ExternalID from ServerID and the record's own ID, so ID and ServerID must be set
        /// before calling; calling again overwrites the previous code.
        /// </summary>
        public void SetExternalID()
        {
            string str = "";
            // The prefix and hyphen are added only when ServerID has text; with a null or empty
            // ServerID the code is just the eight GUID characters.
            if (!String.IsNullOrEmpty(this.ServerID)) str += this.ServerID + "-";
            // Format "N" gives 32 hex digits with no hyphens, and the first 8 are kept; e.g.
            // ServerID "srv1" and a GUID starting 3f2504e0 give "SRV1-3F2504E0", since the
            // upper-casing below also applies to the ServerID part.
            str += this.ID.ToString("N").Substring(0, 8);
            this.ExternalID = str.ToUpper();
        }


        [DMDataField("srv_name", "Имя объекта", null, 50, false, false, false, false, false, false, NBOOL.True, NBOOL.Null, NBOOL.False,
            NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string ServerName { get; set; }

        [DMDataField("el_name", "Название элемента", null, 255, false, false, false, false, false, false, NBOOL.True, NBOOL.Null, NBOOL.Null,
            NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string Name { get; set; }
        /// <summary>Путь к владельцу (не лучшее решение хранить в заявке, но сделано на будущее, чтобы всегда было понятно
        /// где именно находятся неисправности
        /// </summary>
        [DMDataField("el_owner", "Родительский элемент", null, 255, true, false, false, false, false, false, NBOOL.True, NBOOL.Null,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public string ElementOwner { get; set; }

        [DMMasterReference("element_type", "el_type", "Тип элемента", null, 0, true, false, false, false, false, NBOOL.Null, NBOOL.Null,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, (SqlTypeCode)(-1), NBOOL.Null, NBOOL.Null, "type_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBElementType> _Type { get; set; }

        /// <summary>
        /// Casts the int key of _Type without checking that the enum defines that value; the setter
        /// changes the referenced key, so TypeName then follows the new reference.
        /// </summary>
        public ElementType ElementType
        {
            get { return (ElementType)this._Type.TypedKey; }
            set { this._Type.TypedKey = (int)value; }
        }

        [DMLookup("el_type->name", "type_name", "Тип элемента")]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public string TypeName
        {
            // The private setter writes into the lookup object rather than a field of this class,
            // so it also needs InitRecord to have run.
            get { return this.f_lookup_eltype_name.Value; }
            private set { this.f_lookup_eltype_name.Value = value; }
        }

        [DMDataField("el_status", "Статус элемента", null, 0, false, false, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public int ElementStatus { get; set; }

        [DMDataField("date_closed", "Закрытие", null, 0, true, false, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, "dd.MM.yyyy HH:mm:ss", DMVisualizationLevel.Standart)]
        public DateTime? DateClosed { get; set; }

        /// <summary>
        /// The cast accepts any stored integer, so an undefined TicketTypeNum still reaches
        /// EnumUtils.GetDescription.
        /// </summary>
        [DMColumn(null, null, DMVisualizationLevel.VisitCard, "Тип")]
        public string TicketTypeName { get { return EnumUtils.GetDescription((TicketType)TicketTypeNum); } }

        [DMDataField("interval", "Реагирование (мин.)", null, 0, false, false, false, false, false, false,
                     NBOOL.True,NBOOL.Null,NBOOL.Null,NBOOL.Null, NBOOL.Null)]
        [DMColumn(null,null,DMVisualizationLevel.Standart)]
        public int Interval { get; set; }

        [DMDataField("comment", "Комментарий", null, 255, true, false, false, false, false, false, NBOOL.True, NBOOL.Null,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string Comment { get; set; }

        [DMDataField("late_hours", "Отклонение (час)", null, 0, false, false, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public int LateHours { get; set; }

        [DMDataField("srv_id", "ID объекта", null, 50, false, false, false, false, false, false, NBOOL.Null, NBOOL.Null,
            NBOOL.False, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public string ServerID { get; set; }

        [DMDataField("state", "Статус заявки", null, 0, false, false, false, false, false, false, NBOOL.True, NBOOL.Null, NBOOL.Null,
            NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public int StateNum { get; set; }

        [DMDataField("t_type", "Тип заявки", null, 0, false, false, false, false, false, false, NBOOL.True, NBOOL.Null, NBOOL.Null,
            NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public int TicketTypeNum { get; set; }

        [DMDataField("el_code", "Код элемента", null, 50, false, false, false, false, false, false, NBOOL.True, NBOOL.Null,
            NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string ElementCode { get; set; }

        [DMDataField("extra_info", "Доп.инфо", "Доп.инфо", 255, true, false, false, false, false, false, NBOOL.True, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public string ExtraInfo { get; set; }

        [DMDataField("need_send_close", "Отправить состояние Закрыта", null, 0, false, false, false, false, false, false,
            NBOOL.True, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public bool NeedSendClose { get; set; }

        [DMMasterReference("service_organization", "org_id", "Код организации", null, 0, true, false, false, false, false, 
            NBOOL.False, NBOOL.True,NBOOL.Null, NBOOL.Null, NBOOL.Null, "Обслуживающая организация", null, null, null, (SqlTypeCode)(-1), NBOOL.False,NBOOL.Null,
            "org_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBServiceOrganization> ServiceOrg { get; private set; }

        /// <summary>
        /// Shared by the OrgName getter and setter, so the check-then-load step and an assignment
        /// cannot interleave.
        /// </summary>
        private object f_lookup_lock = new object();
        private string f_org_name;
        [DMLookup("org_id->name")]
        [DMColumn("org_name", null, DMVisualizationLevel.VisitCard, "Обслуживающая организация")]
        public string OrgName
        {
            get
            {
                lock (this.f_lookup_lock)
                {
                    // Loads only while the cache is null and a reference exists; if the loaded
                    // name is itself null, the cache stays null and the next read tries again.
                    if (this.f_org_name == null && this.ServiceOrg.HasReference) this.f_org_name = this.ServiceOrg.TypedRecord.Name;
                    // When there is no reference or no name, the fixed text "Не задана" is
                    // returned but not cached.
                    return this.f_org_name ?? "Не задана";
                }
            }
            private set
            {
                // Assigning null clears the cache, so the next read loads the name from ServiceOrg
                // again.
                lock (this.f_lookup_lock) this.f_org_name = value;
            }
        }

        [DMMasterReference("service_priority", "priority", "Приоритет", null, 0, true, false, false, false, false, NBOOL.True, NBOOL.Null,
            NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, (SqlTypeCode)(-1), NBOOL.Null, NBOOL.Null, "priority_name")]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBServicePriority> Priority { get; private set; }

        [DMLookup("priority->name", "priority_name", "Приоритет обслуживания")]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public string PriorityName
        {
            get { return this.f_lookup_priority_name.Value; }
            private set { this.f_lookup_priority_name.Value = value; }
        }

        [DMDataField("reg_code", "Код реглам. работы", null, 0, false, false, false, false, false, false, NBOOL.True, NBOOL.Null,
            NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public int ReglamentCode { get; set; }
        
        /// <summary>
        /// Both casts accept any stored integer, and neither has a setter, so state and type are
        /// changed only through StateNum and TicketTypeNum.
        /// </summary>
        public TicketState StateType { get { return (TicketState)this.StateNum; } }
        public TicketType TicketType { get { return (TicketType)this.TicketTypeNum; } }

        public PSDBTicket(EntityRecord<PSDBTicket> wrapper)
            : base(wrapper)
        {}

        /// <summary>
        /// base.InitRecord runs first. The two lookups then capture the _Type and Priority
        /// reference objects as they are at this point, so those references must already exist
        /// here.
        /// </summary>
        public override void InitRecord()
        {
            base.InitRecord();

            this.f_lookup_eltype_name = new PSLookup<int, PSDBElementType, string>(this._Type, delegate(PSDBElementType el_type) { return el_type.Name; });

            this.f_lookup_priority_name = new PSLookup<int, PSDBServicePriority, string>(this.Priority, delegate(PSDBServicePriority priority) { return priority.Name; });
        }

        /// <summary>
        /// Records the state as it is at call time, so call it after StateNum changes or the row
        /// repeats the old state; every call inserts a new history row, even when the state is
        /// unchanged.
        /// </summary>
        public void SaveTicketChange()
        {
            PSDBTicketHistory t_h = (PSDBTicketHistory)this.Database.TicketHistory.CreateEntityRecord();
            t_h.Date = DateTime.Now;
            t_h.StateType = this.StateType;
            // The history row is linked through this ticket's GUID ID, which must already be
            // assigned.
            t_h.Ticket.TypedKey = this.ID;
            t_h.Insert();
        }
        #region --- IDMColorRecord Members ---

        /// <summary>
        /// Both UseDefault flags return false, and the four color members below return fixed
        /// values, so every ticket reports the same white background and black text whatever its
        /// state.
        /// </summary>
        public bool UseDefaultBackColor
        {
            get
            {
                return false;
            }
        }

        public bool UseDefaultForeColor
        {
            get
            {
                return false;
            }
        }

        public Color BackColor
        {
            get { return System.Windows.Media.Colors.White; }
        }

        public Color ForeColor
        {
            get { return System.Windows.Media.Colors.Black; }
        }

        public Brush BackColorBrush
        {
            get { return System.Windows.Media.Brushes.White; }
        }

        public Brush ForeColorBrush
        {
            get { return System.Windows.Media.Brushes.Black; }
        }
        #endregion
    }
}
