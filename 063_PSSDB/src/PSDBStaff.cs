/*
 * Defines a staff record holding a personnel number, full name, an optional extra ID, type,
 * position and unit, with a unique index on the name. The record implements IPSNamedItem by
 * mapping both Name and FriendlyName onto the same stored Name field. Description has no storage
 * behind it. The same file also defines PSDBZoneActions, which gives a display string for each
 * PSDBZoneAction value.
 */
using TORDENO.DataModel;
using PS3Intrf;

namespace PSSDB
{
    /// <summary>
    /// Персонал
    /// </summary>
    [DMRecord("staff", "Персонал", null)]

    // Index
    [DMIndex("name", true, null)]

    public class PSDBStaff : PSDBRecord, IPSNamedItem
    {
        [DMDataField("id", "Табельный номер", null, 50, false, true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public string ID { get; set; }

        [DMDataField("name", "ФИО", null, 255, false, false, false, false, true)]
        [DMColumn()]
        public string Name { get; set; }

        [DMDataField("extra_id", "Доп. ID", null, 50, true)]
        [DMColumn()]
        public string ExtraID { get; set; }

        [DMDataField("type", "Тип", null, 50, true)]
        [DMColumn()]
        public string StaffType { get; set; }

        [DMDataField("position", "Должность", null, 50, true)]
        [DMColumn()]
        public string Position { get; set; }

        [DMDataField("unit", "Подразделение", null, 50, true)]
        [DMColumn()]
        public string Unit { get; set; }

        public PSDBStaff(EntityRecord<PSDBStaff> wrapper)
            :base(wrapper)
        {
        }

        public override string ToString()
        {
            return Name;
        }

        #region IPSNamedItem Members

        /// <summary>
        /// Name and FriendlyName both read and write the same Name property, so setting either one
        /// changes the other as well.
        /// </summary>
        string IPSNamedItem.Name
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        string IPSNamedItem.FriendlyName
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        /// <summary>
        /// Nothing backs Description: reading it always returns null, and assigning it throws
        /// NotSupportedException.
        /// </summary>
        string IPSNamedItem.Description
        {

            get
            {
                return null;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        #endregion
    }

    public class PSDBZoneActions : PSDBEnumNames<PSDBZoneAction>
    {
        /// <summary>
        /// The base constructor receives 3, which matches the three entries filled in below:
        /// Default, In and Out.
        /// </summary>
        public PSDBZoneActions()
            : base(3)
        {
            this[PSDBZoneAction.Default] = "Неизвестно";
            this[PSDBZoneAction.In] = "Вход";
            this[PSDBZoneAction.Out] = "Выход";
        }
    }
}
