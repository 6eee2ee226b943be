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
    [DMRecord("pos_object", DisplayName = "Объект", Comment = "Точка продаж, на которой стоит отдельный сервер POS-Security")]
    [DMIndex("name", Unique = true)]
    public class PSDBPOSObject : PSDBIntRecord, IPSNamedItem
    {
        /// <summary>
        /// Наименование объекта
        /// </summary>
        [DMDataField("name", DisplayName = "Наименование", MaxLength = 50,
            AllowEmptyString = false, Required = true)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string Name { get; set; }

        /// <summary>
        /// Код объекта в POS-Security
        /// </summary>
        [DMDataField("id", DisplayName = "Код объекта", MaxLength = 50,
           AllowEmptyString = false, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string ID { get; set; }

        /// <summary>
        /// Торговая сеть
        /// </summary>
        [DMDataField("distributor", DisplayName = "Торговая сеть", MaxLength = 255,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string Distributor { get; set; }

        /// <summary>
        /// Регион
        /// </summary>
        [DMDataField("region", DisplayName = "Регион", MaxLength = 255,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string Region { get; set; }

        /// <summary>
        /// Дивизион
        /// </summary>
        [DMDataField("division", DisplayName = "Дивизион", MaxLength = 255,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string Division { get; set; }

        /// <summary>
        /// Кластер
        /// </summary>
        [DMDataField("cluster", DisplayName = "Кластер", MaxLength = 255,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string Cluster { get; set; }

        /// <summary>
        /// Город
        /// </summary>
        [DMDataField("city", DisplayName = "Город", MaxLength = 255,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Default)]
        public string City { get; set; }

        /// <summary>
        /// Адрес точки
        /// </summary>
        [DMDataField("address", DisplayName = "Адрес", MaxLength = 1024,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Full)]
        public string Address { get; set; }

        /// <summary>
        /// Контактное лицо
        /// </summary>
        [DMDataField("person", DisplayName = "Контактное лицо", MaxLength = 255,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Full)]
        public string Person { get; set; }

        /// <summary>
        /// Телефон для связи
        /// </summary>
        [DMDataField("phone", DisplayName = "Телефон", MaxLength = 50,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Full)]
        public string Phone { get; set; }

        /// <summary>
        /// Адрес для связи по e-mail
        /// </summary>
        [DMDataField("mail", DisplayName = "Электронная почта", MaxLength = 255,
           AllowEmptyString = true, Required = false)]
        [DMColumn(VisualizationLevel = DMVisualizationLevel.Full)]
        public string Mail { get; set; }

        /// <summary>
        /// Tills of this store, nested under the "cash" table and linked back through its
        /// "pos_object" column. The setter is private, so callers work with the table and never
        /// replace it.
        /// </summary>
        [DMNestedTable("cash", "pos_object")]
        public EntityTable<PSDBCash> Cashes { get; private set; }

        /// <summary>
        /// Cameras of this store, nested under "camera" and linked by "pos_object" in the same way
        /// as the tills.
        /// </summary>
        [DMNestedTable("camera", "pos_object")]
        public EntityTable<PSDBCamera> Cameras { get; private set; }

        /// <summary>
        /// Layout groups of this store, nested under "layout_group" and linked by "pos_object".
        /// </summary>
        [DMNestedTable("layout_group", "pos_object")]
        public EntityTable<PSDBLayoutGroup> LayoutGroups { get; private set; }

        /// <summary>
        /// The default name keeps the required, non-empty "name" field valid as soon as the record
        /// is made. Because "name" has a unique index, a second new store keeping this default will
        /// clash until one of them is renamed.
        /// </summary>
        public PSDBPOSObject(Record wrapper) : base(wrapper)
        {
            Name = "Новый объект";
        }

        /// <summary>
        /// Lists and combo boxes show the store by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #region IPSNamedItem Members

        /// <summary>
        /// The friendly name maps straight onto Name, so renaming through the interface is bound by
        /// the same 50-character limit and uniqueness rule.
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
        /// A store has no description field. Reads always give null, and any write throws, so
        /// callers must not try to set it.
        /// </summary>
        string IPSNamedItem.Description
        {
            get
            {
                return null;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
