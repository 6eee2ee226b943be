/*
 * Defines two linked reference tables for the data model: operation types and their risk levels.
 * An operation points at one risk through a required master reference and shows that risk's name
 * through a lookup built in InitRecord. A risk stores its colours as integers and exposes them as
 * WPF colours and brushes. Both types return Name from ToString and expose it as
 * IPSNamedItem.FriendlyName.
 */
using System;
using System.Windows.Media;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSSDB
{
    /// <summary>
    /// Тип операции: название, степень опасности и шаблон сообщения титров.
    /// </summary>
    [DMRecord("oper", "Типы операций")]
    [DMIndex("name")]
    [PSRefEditor(PSRefShowType.Grid, true, "PSClient2.Editors.OperEditor")]
    public class PSDBOper : PSDBIntRecord, IPSNamedItem
    {
        [DMDataField("name", "Наименование", null, 255, false, is_name_field: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
        public string Name { get; set; }

        /// <summary>
        /// A required reference to oper_risk. Its name_column is the same risk_name column that the
        /// RiskName lookup fills.
        /// </summary>
        [DMMasterReference("oper_risk", "risk", "Степень опасности(код)", allow_nulls: false, name_column: "risk_name")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public EntityMasterReference<int, PSDBOperRisk> Risk { get; private set; }

        /// <summary>
        /// Reads and writes go through f_lookup_risk_name, which exists only after InitRecord;
        /// using RiskName before then throws NullReferenceException.
        /// </summary>
        [DMLookup("risk->name", "risk_name", "Степень опасности")]
        [DMColumn(visualization_level: DMVisualizationLevel.Compact)]
        public string RiskName { get { return f_lookup_risk_name.Value; } private set { f_lookup_risk_name.Value = value; } }

        /// <summary>
        /// Шаблон текста титров; {поле} заменяется значением поля операции (SELRABEXFormatter).
        /// </summary>
        [DMDataField("msgformat", "Формат сообщения", null, 1024, true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string MessageFormat { get; set; }

        /// <summary>
        /// Скрытая операция: не предлагается в выборе операций (фильтры клиента).
        /// </summary>
        [DMDataField("is_hidden", "Скрытая")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public bool IsHidden { get; set; }

        [DMDataField("is_hidden_titler", "Скрыть в титрах")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public bool IsHiddenTitler { get; set; }

        [DMDataField("not_save", "Не сохранять")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public bool NotSave { get; set; }

        /// <summary>
        /// Created in InitRecord from Risk, mapping the referenced risk to its Name.
        /// </summary>
        private PSLookup<int, PSDBOperRisk, String> f_lookup_risk_name;

        public PSDBOper(EntityRecord<PSDBOper> wrapper)
            : base(wrapper)
        {
            // Default name for a new record. The other fields keep their type defaults: false for
            // the flags, null for the format and the lookup.
            Name = "Операция";
        }

        public override void InitRecord()
        {
            // Base initialisation runs first, so the lookup is built from Risk as it stands after
            // the base setup.
            base.InitRecord();
            f_lookup_risk_name = new PSLookup<int, PSDBOperRisk, String>(Risk, r => r.Name);
        }

        public override string ToString()
        {
            return Name;
        }

        #region IPSNamedItem Members

        string IPSNamedItem.FriendlyName
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Description maps to the message template, so editing the description through
        /// IPSNamedItem changes MessageFormat.
        /// </summary>
        string IPSNamedItem.Description
        {
            get { return MessageFormat; }
            set { MessageFormat = value; }
        }

        #endregion
    }

    /// <summary>
    /// Степень опасности операции: приоритет и цвета строк.
    /// </summary>
    [DMRecord("oper_risk", "Степени опасности операций")]
    [DMIndex("name", true)]
    [PSRefEditor(PSRefShowType.Grid, true, "PSClient2.Editors.OperRiskEditor")]
    public class PSDBOperRisk : PSDBIntRecord, IPSNamedItem, IDMColorRecord
    {
        [DMDataField("name", "Наименование", null, 255, false, is_name_field: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
        public string Name { get; set; }

        /// <summary>
        /// Чем больше, тем опаснее.
        /// </summary>
        [DMDataField("priority", "Приоритет")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int Priority { get; set; }

        /// <summary>
        /// Integer storage behind BackColor; ColorTools converts between the two in both
        /// directions.
        /// </summary>
        [DMDataField("back_color", "Цвет фона(целочисленный)")]
        [DMColumn(visualization_level: DMVisualizationLevel.System)]
        public int _BackColor { get; private set; }

        [DMDataField("fore_color", "Цвет(целочисленный)")]
        [DMColumn(visualization_level: DMVisualizationLevel.System)]
        public int _ForeColor { get; private set; }

        public PSDBOperRisk(EntityRecord<PSDBOperRisk> wrapper)
            : base(wrapper)
        {
            Name = "Степень опасности";
            // Assigning through the typed properties fills _BackColor and _ForeColor, so a new
            // risk defaults to black text on white.
            BackColor = Colors.White;
            ForeColor = Colors.Black;
        }

        public override string ToString()
        {
            return Name;
        }

        #region IDMColorRecord Members

        /// <summary>
        /// Both return false, so the record never asks for default colours.
        /// </summary>
        public bool UseDefaultBackColor { get { return false; } }

        public bool UseDefaultForeColor { get { return false; } }

        [DMColumn(friendly_name: "Цвет фона", name: "typed_back_color", visualization_level: DMVisualizationLevel.Standart)]
        public Color BackColor
        {
            get { return ColorTools.ToColor(_BackColor); }
            set { _BackColor = ColorTools.ToInt32(value); }
        }

        [DMColumn(friendly_name: "Цвет", name: "typed_fore_color", visualization_level: DMVisualizationLevel.Standart)]
        public Color ForeColor
        {
            get { return ColorTools.ToColor(_ForeColor); }
            set { _ForeColor = ColorTools.ToInt32(value); }
        }

        /// <summary>
        /// Builds a new brush from the current colour on every read; nothing is cached, so later
        /// colour changes show up.
        /// </summary>
        public Brush BackColorBrush { get { return new SolidColorBrush(BackColor); } }

        public Brush ForeColorBrush { get { return new SolidColorBrush(ForeColor); } }

        #endregion

        #region IPSNamedItem Members

        string IPSNamedItem.FriendlyName
        {
            get { return Name; }
            set { Name = value; }
        }

        string IPSNamedItem.Description
        {
            // A risk has no description: reads return null and writes throw NotSupportedException.
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        #endregion
    }
}
