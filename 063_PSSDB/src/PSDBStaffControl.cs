/*
 * Defines a staff-control event record, a log entry that is stored as it is and indexed by date,
 * zone and event name. Each entry holds a timestamp, a numeric event code with its name, the zone,
 * the person's personnel number, full name and groups, an optional entry time and a stay interval.
 * The class is marked serializable and declares ReadUncommitted as its default isolation level.
 * ZoneAction gives a typed enum view over the numeric Type field.
 */
using System;
using TORDENO.DataModel;


namespace PSSDB
{
    /// <summary>
    /// Контроль персонала
    /// </summary>
    [Serializable()]
    [DMRecord("staff_control", "Контроль персонала", null)]

    // Index
    [DMIndex("date", false, null)]
    [DMIndex("zone", false, null)]
    [DMIndex("type_name", false, null)]
    [DefaultIsolationLevel(System.Data.IsolationLevel.ReadUncommitted)]
    public class PSDBStaffControl : PSDBGUIDRecord
    {
        [DMDataField("date", "Дата", null, 0, false, false, false, false, false, true, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, "Диапазон дат")]
        [DMColumn(null, "dd.MM.yyyy HH:mm:ss")]
        public DateTime Date { get; set; }

        [DMDataField("type", "Код события", null, 0)]
        [DMColumn()]
        public int Type { get; set; }

        [DMDataField("type_name", "Событие", null, 255, true)]
        [DMColumn()]
        public string TypeName { get; set; }

        /// <summary>
        /// Has no storage of its own; it casts Type to the enum and back. An integer that
        /// PSDBZoneAction does not define comes back as an unnamed enum value, and no error is
        /// raised.
        /// </summary>
        public PSDBZoneAction ZoneAction
        {
            get
            {
                return (PSDBZoneAction)Type;
            }
            set
            {
                Type = (int)value;
            }
        }

        [DMDataField("zone", "Зона", null, 255, true)]
        [DMColumn()]
        public string ZoneName { get; set; }

        [DMDataField("person_id", "Таб.номер", null, 50, true)]
        [DMColumn()]
        public string PersonID { get; set; }

        [DMDataField("fio", "ФИО", null, 255, true)]
        [DMColumn()]
        public string FIO { get; set; }

        [DMDataField("groups", "Группы", null, 255, true)]
        [DMColumn()]
        public string Groups { get; set; }

        /// <summary>
        /// Nullable, so an event with no recorded entry time stores null here.
        /// </summary>
        [DMDataField("in_time", "Время входа", null, 0, true, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null)]
        [DMColumn()]
        public DateTime? TimeIn { get; set; }

        [DMDataField("interval", "Время пребывания", null, 0)]
        [DMColumn()]
        public int Interval { get; set; }

        public PSDBStaffControl(EntityRecord<PSDBStaffControl> wrapper)
            : base(wrapper)
        {
        }
    }
}
