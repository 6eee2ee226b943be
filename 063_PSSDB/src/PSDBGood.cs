/*
 * Maps a good row: the code, name, barcode, last price and type of a product, plus its main group.
 * The type and main-group colors are not stored on the good itself; they are read through lookups
 * on the type and main_group references. When no main group is set, the colors fall back to white
 * background and black foreground. Brushes for display are built from those colors on each read,
 * and the transactions and list memberships that point at this good are exposed as nested tables.
 */
namespace PSSDB
{
    using System;
    using System.Linq.Expressions;
    using System.Windows.Media;
    using System.Security.Cryptography;
    using System.ComponentModel;

    using TORDENO.DataModel;
    using PS3Intrf;
    
    /// <summary>
    /// Товар
    /// </summary>
    [DMRecord("good", "Товары")]
    [DMIndex(fields: "name", is_unique: false)]
    [DMIndex(fields: "bar_code", is_unique: false)]
    public class PSDBGood : PSDBRecord, IPSNamedItem, IDMColorRecord
    {
        /// <summary>
        /// Created in InitRecord over DB_Type; until then TypeName has no lookup to read from.
        /// </summary>
        private PSReferenceLookup<int, PSDBGoodTypeRecord> f_lookup_type_name;

        /// <summary>
        /// Код товара
        /// </summary>
        [DMDataField("code", "Код товара", "Код кассира внутри данной точки продаж.", 50, false, true, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact)]
        public string Code { get; set; }

        /// <summary>
        /// Nullable reference to good_type; Type reinterprets its int key as a PSDBGoodType value.
        /// </summary>
        [DMMasterReference("good_type", "type", "Тип", name_column: "type_name", allow_nulls: true)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBGoodTypeRecord> DB_Type { get; set; }

        [DMMasterReference("good_list", "main_group", "Группа", allow_nulls: true)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBGoodList> MainGroup { get; set; }

        /// <summary>
        /// Тип товара
        /// </summary>
        public PSDBGoodType Type
        {
            // The key number is cast directly, so the int values in good_type must line up with
            // the PSDBGoodType enum values.
            get { return (PSDBGoodType)this.DB_Type.TypedKey; }
            set { this.DB_Type.TypedKey = (int)value; }
        }

        /// <summary>
        /// Имя типа
        /// </summary>
        /// <value>Значение этого поля берется в справочнике из таблицы good_type.</value>
        [DMLookup("type->name", "type_name", "Тип")]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public string TypeName
        {
            get { return this.f_lookup_type_name.Value; }
            private set { this.f_lookup_type_name.Value = value; }
        }

        /// <summary>
        /// Имя товара
        /// </summary>
        [DMDataField("name", "Имя", null, 255, false, false, false, false, true, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string Name { get; set; }

        /// <summary>
        /// Штрихкод
        /// </summary>
        [DMDataField("bar_code", "Штрих-код", null, 15, true, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public string BarCode { get; set; }

        /// <summary>
        /// Последняя цена товара
        /// </summary>
        [DMDataField("price", "Последняя цена", null, 0, true, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Compact)]
        public decimal? Price { get; set; }

        /// <summary>
        /// Filled from the main group's back_color column rather than a column of this table;
        /// BackColor converts it for display.
        /// </summary>
        [DMLookup("main_group->back_color", "back_color", "Цвет фона(целочисленный)")]
        [DMColumn(null, null, DMVisualizationLevel.System)]
        public int DB_BackColor { get; private set; }

        [DMLookup("main_group->fore_color", "fore_color", "Цвет(целочисленный)")]
        [DMColumn(null, null, DMVisualizationLevel.System)]
        public int DB_ForeColor { get; private set; }

        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public Color BackColor
        { 
            get
            {
                // Without a main group the stored int is ignored and white is returned.
                if(this.MainGroup.HasReference == false)
                    return Colors.White;

                return ColorTools.ToColor(this.DB_BackColor);
            }
            set
            {
                this.DB_BackColor = ColorTools.ToInt32(value);
            }
        }

        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public Color ForeColor
        { 
            get
            {
                // Likewise, black is returned when no main group is set.
                if(this.MainGroup.HasReference == false)
                    return Colors.Black;

                return ColorTools.ToColor(this.DB_ForeColor);
            }
            set
            {
                this.DB_ForeColor = ColorTools.ToInt32(value);
            }
        }

        /// <summary>
        /// Transactions whose good_code column refers to this good.
        /// </summary>
        [DMNestedTable("transaction", "good_code")]
        public EntityTable<PSDBTransaction> Transactions { get; private set; }

        /// <summary>
        /// Memberships of this good in good lists, one PSDBGoodReference per list.
        /// </summary>
        [DMNestedTable("good_ref", "good")]
        public EntityTable<PSDBGoodReference> GoodRefs { get; private set; }

        public PSDBGood(EntityRecord<PSDBGood> wrapper) : base(wrapper)
        {
        }

        public override void InitRecord()
        {
            base.InitRecord();

            // The lookup is built after base initialisation, using the DB_Type reference, and it
            // supplies TypeName.
            f_lookup_type_name = new PSReferenceLookup<int, PSDBGoodTypeRecord>(this.DB_Type);
        }
        
        public override string ToString()
        {
            return this.Name;
        }

        #region IPSNamedItem Members

        /// <summary>
        /// FriendlyName is the same value as Name; setting one changes the other.
        /// </summary>
        string IPSNamedItem.FriendlyName
        {
            get { return Name; }
            set { Name = value; }
        }

        string IPSNamedItem.Description
        {
            get { return null; }
            // Goods have no description: reading gives null and writing throws.
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region IDMColorRecord Members

        /// <summary>
        /// Always false, so color-aware consumers use this good's colors even when they are the
        /// white or black fallback.
        /// </summary>
        public bool UseDefaultBackColor
        {
            get { return false; }
        }

        public bool UseDefaultForeColor
        {
            get { return false; }
        }

        /// <summary>
        /// A new brush is created on each read from the current BackColor.
        /// </summary>
        public Brush BackColorBrush
        {
            get { return new SolidColorBrush(this.BackColor); }
        }

        public Brush ForeColorBrush
        {
            get { return new SolidColorBrush(this.ForeColor); }
        }
        #endregion
    }
}
