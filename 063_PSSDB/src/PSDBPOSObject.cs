/*
 * Defines the database record for a point of sale that has its own POS-Security server. It is a
 * row in the pos_object table with a unique name, plus the object's code, network, region,
 * division, cluster, city and contact data. Cashes, cameras and layout groups are attached as
 * nested tables, linked through their pos_object column. The record also serves as an
 * IPSNamedItem, whose friendly name reads and writes the same Name column.
 */
using System;
using System.ComponentModel;

using TORDENO;
using TORDENO.DataModel;

using PS3Intrf;

namespace PSSDB
{
    /// <summary>
    /// Торговая точка
    /// </summary>
    [DMRecord("pos_object", friendly_name: "Объект", description: "Точка продаж, на которой стоит отдельный сервер POS-Security")]
    [DMIndex("name", is_unique: true)]
    public class PSDBPOSObject : PSDBIntRecord, IPSNamedItem
    {
        /// <summary>
        /// Наименование объекта
        /// </summary>
        [DMDataField("name", friendly_name: "Наименование", length: 50,
            allow_nulls: false)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string Name { get; set; }

        /// <summary>
        /// Код объекта в POS-Security
        /// </summary>
        [DMDataField("id", friendly_name: "Код объекта", length: 50,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string ID { get; set; }

        /// <summary>
        /// Торговая сеть
        /// </summary>
        [DMDataField("distributor", friendly_name: "Торговая сеть", length: 255,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string Distributor { get; set; }

        /// <summary>
        /// Регион
        /// </summary>
        [DMDataField("region", friendly_name: "Регион", length: 255,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string Region { get; set; }

        /// <summary>
        /// Дивизион
        /// </summary>
        [DMDataField("division", friendly_name: "Дивизион", length: 255,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string Division { get; set; }

        /// <summary>
        /// Кластер
        /// </summary>
        [DMDataField("cluster", friendly_name: "Кластер", length: 255,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string Cluster { get; set; }

        /// <summary>
        /// Город
        /// </summary>
        [DMDataField("city", friendly_name: "Город", length: 255,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string City { get; set; }

        /// <summary>
        /// Адрес точки
        /// </summary>
        [DMDataField("address", friendly_name: "Адрес", length: 1024,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string Address { get; set; }

        /// <summary>
        /// Контактное лицо
        /// </summary>
        [DMDataField("person", friendly_name: "Контактное лицо", length: 255,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string Person { get; set; }

        /// <summary>
        /// Телефон для связи
        /// </summary>
        [DMDataField("phone", friendly_name: "Телефон", length: 50,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string Phone { get; set; }

        /// <summary>
        /// Адрес для связи по e-mail
        /// </summary>
        [DMDataField("mail", friendly_name: "Электронная почта", length: 255,
           allow_nulls: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string Mail { get; set; }

        /// <summary>
        /// The attribute names the child table "cash" and its "pos_object" column. The setter is
        /// private, so code outside this class can read the table but never replace it with
        /// another.
        /// </summary>
        [DMNestedTable("cash", "pos_object")]
        public EntityTable<PSDBCash> Cashes { get; private set; }

        /// <summary>
        /// Same pattern for cameras: rows of the "camera" table, linked back through their
        /// "pos_object" column.
        /// </summary>
        [DMNestedTable("camera", "pos_object")]
        public EntityTable<PSDBCamera> Cameras { get; private set; }

        /// <summary>
        /// Layout groups of this object, taken from the "layout_group" table through its
        /// "pos_object" column.
        /// </summary>
        [DMNestedTable("layout_group", "pos_object")]
        public EntityTable<PSDBLayoutGroup> LayoutGroups { get; private set; }

        /// <summary>
        /// The wrapper goes to the base record unchanged; only Name gets a starting value here.
        /// </summary>
        public PSDBPOSObject(Record wrapper) : base(wrapper)
        {
            // The name column is non-null and has a unique index, so a new object starts with this
            // placeholder. Two objects both left with it would clash on that index.
            Name = "Новый объект";
        }

        /// <summary>
        /// The object's text form is its name; this returns null if Name was set to null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #region IPSNamedItem Members

        /// <summary>
        /// Explicit implementation: the friendly name is not a separate field but the Name column
        /// itself. Renaming through the interface therefore changes the stored, uniquely indexed
        /// name.
        /// </summary>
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
        /// Objects have no description column, so the getter always yields null.
        /// </summary>
        string IPSNamedItem.Description
        {
            get
            {
                return null;
            }
            set
            {
                // Any write through the interface throws, so code that edits IPSNamedItem values
                // generically must not set Description on this type.
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
