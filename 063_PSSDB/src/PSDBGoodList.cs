/*
 * Maps a good_list row: a named, colored list of goods that can nest under a parent list. Colors
 * are stored as int columns and exposed as Color and Brush values converted on each access. Goods
 * read these colors through their main_group reference, while list membership itself is kept in
 * good_ref rows. The default colors are white and black, and the UseDefault flags report whether a
 * list still has them.
 */
namespace PSSDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Media;
    using System.Security.Cryptography;

    using TORDENO.DataModel;
    using PS3Intrf;
    using System.ComponentModel;

    /// <summary>
    /// Names are unique across all lists, including nested ones.
    /// </summary>
    [DMRecord("good_list", "Списки товаров")]
    [DMIndex(fields: "name", is_unique: true)]
    [PSRefEditor(PSRefShowType.Grid, true, "PSClient2.Editors.GoodListEditor")]
    public class PSDBGoodList : PSDBIntRecord, IPSNamedItem, IDMColorRecord
    {
        [DMDataField("name", "Наименование", null, 255, false, false, false, false, true, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string Name { get; set; }

        /// <summary>
        /// Parent list; null for a top-level list, and ChildGroups is the reverse side of this
        /// reference.
        /// </summary>
        [DMMasterReference("good_list", "list", "Родитель", allow_nulls: true)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBGoodList> List { get; private set; }

        /// <summary>
        /// Packed color column that PSDBGood reads through its back_color lookup; BackColor
        /// converts it on every get and set.
        /// </summary>
        [DMDataField("back_color", "Цвет фона(целочисленный)", null, 0, false, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.System)]
        public int _BackColor { get; private set; }

        [DMColumn("typed_back_color", null, DMVisualizationLevel.Administration, "Цвет фона")]
        public Color BackColor
        {
            get { return ColorTools.ToColor(this._BackColor); }
            set { this._BackColor = ColorTools.ToInt32(value); }
        }

        /// <summary>
        /// Цвет(целочисленный)
        /// </summary>
        [DMDataField("fore_color", "Цвет(целочисленный)", null, 0, false, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.System)]
        public int _ForeColor { get; private set; }

        [DMColumn("typed_fore_color", null, DMVisualizationLevel.Administration, "Цвет")]
        public Color ForeColor
        {
            get { return ColorTools.ToColor(this._ForeColor); }
            set { this._ForeColor = ColorTools.ToInt32(value); }
        }

        /// <summary>
        /// A new brush is built on each read, so it reflects the current BackColor.
        /// </summary>
        public Brush BackColorBrush
        {
            get { return new SolidColorBrush(this.BackColor); }
        }

        public Brush ForeColorBrush
        {
            get { return new SolidColorBrush(this.ForeColor); }
        }

        /// <summary>
        /// Membership rows linking goods to this list; a good may appear in many lists.
        /// </summary>
        [DMNestedTable("good_ref", "list")]
        public EntityTable<PSDBGoodReference> GoodRefs { get; private set; }

        [DMNestedTable("good_list", "list")]
        public EntityTable<PSDBGoodList> ChildGroups { get; private set; }

        /// <summary>
        /// Goods whose main group is this list, which is a different relation from GoodRefs.
        /// </summary>
        [DMNestedTable("good", "main_group")]
        public EntityTable<PSDBGood> Goods { get; private set; }

        /// <summary>
        /// Sets the defaults that UseDefaultBackColor and UseDefaultForeColor test for. Since names
        /// are unique, a second new list must be renamed before it is saved.
        /// </summary>
        public PSDBGoodList(EntityRecord<PSDBGoodList> wrapper) : base(wrapper)
        {
            this.BackColor = Colors.White;
            this.ForeColor = Colors.Black;
            this.Name = "Новый список товаров";
        }

        public override string ToString()
        {
            return this.Name;
        }

        #region IPSNamedItem Members

        string IPSNamedItem.FriendlyName
        {
            get { return Name; }
            set { Name = value; }
        }

        string IPSNamedItem.Description
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }
        #endregion

        #region IDMColorRecord Members

        /// <summary>
        /// True while the background is white, the constructor default; any other color marks the
        /// list as custom.
        /// </summary>
        public bool UseDefaultBackColor
        {
            get { return this.BackColor == Colors.White; }
        }

        public bool UseDefaultForeColor
        {
            get { return this.ForeColor == Colors.Black; }
        }
        #endregion
    }
}
