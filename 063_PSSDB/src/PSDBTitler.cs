/*
 * Defines two stored records: a titler holding the font, colour and placement of captions, and a
 * named settings parameter. The titler keeps font, size and colour in storable forms (serialized
 * bytes, a decimal and an integer) and converts them through the typed Font, FontSize and Color
 * properties. Its edges are percentages. A parameter is keyed by a string name and a user Guid and
 * keeps its value as raw bytes.
 */
using System;
using System.Windows.Media;
using LORSAVIO;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSSDB
{
    /// <summary>
    /// Титрователь: шрифт, цвет и место титров на кадре; края задаются в процентах кадра.
    /// </summary>
    [DMRecord("titler", "Титрователи")]
    [DMIndex("name", true)]
    [PSRefEditor(PSRefShowType.Grid, true, "PSClient2.TitlerEditor")]
    public class PSDBTitler : PSDBIntRecord, IPSNamedItem
    {
        [DMDataField("name", "Наименование", null, 255, false, is_name_field: true)]
        [DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
        public string Name { get; set; }

        /// <summary>
        /// Раскрашивать ли строки цветами степени опасности операции.
        /// </summary>
        [DMDataField("special_colors", "Цвета по опасности")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public bool UseSpecialColors { get; set; }

        /// <summary>
        /// Serialized typeface bytes. Null means no font is chosen, and Font then returns null
        /// instead of deserializing.
        /// </summary>
        [DMDataField("font", "Шрифт(данные)", null, 0, true)]
        [DMColumn(visualization_level: DMVisualizationLevel.System)]
        public byte[] _Font { get; private set; }

        /// <summary>
        /// Decimal storage behind FontSize. Setting FontSize to NaN, an infinity or a value beyond
        /// decimal range throws OverflowException in the cast.
        /// </summary>
        [DMDataField("font_size", "Размер шрифта")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public decimal _FontSize { get; private set; }

        [DMDataField("color", "Цвет(целочисленный)")]
        [DMColumn(visualization_level: DMVisualizationLevel.System)]
        public int _Color { get; private set; }

        [DMDataField("left", "Слева, %")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public int Left { get; set; }

        /// <summary>
        /// The edges start at 0 for left and top (type defaults) and 100 for right and bottom (set
        /// in the constructor).
        /// </summary>
        [DMDataField("right", "Справа, %")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public int Right { get; set; }

        [DMDataField("top", "Сверху, %")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public int Top { get; set; }

        [DMDataField("bottom", "Снизу, %")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public int Bottom { get; set; }

        /// <summary>
        /// Доля ширины окна камеры (из 100), отводимая боковому титру (клиент 040: VideoHost, TitlerEditor).
        /// </summary>
        [DMDataField("width", "Ширина, %")]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public int Width { get; set; }

        public double FontSize
        {
            get { return (double)_FontSize; }
            set { _FontSize = (decimal)value; }
        }

        public Typeface Font
        {
            get { return _Font == null ? null : _Font.DeserializeTypeface(); }
            set { _Font = value == null ? null : value.Serialize(); }
        }

        [DMColumn(friendly_name: "Цвет", name: "typed_color", visualization_level: DMVisualizationLevel.Standart)]
        public Color Color
        {
            // Integer storage converted by ColorTools; the constructor's Colors.Black goes through
            // the setter into _Color.
            get { return ColorTools.ToColor(_Color); }
            set { _Color = ColorTools.ToInt32(value); }
        }

        public PSDBTitler(EntityRecord<PSDBTitler> wrapper)
            : base(wrapper)
        {
            Name = "Титрователь";
            // FontSize and Color are set through their typed setters, which fill _FontSize and
            // _Color; Width 33 out of 100 gives the side titler about a third of the window.
            FontSize = 12;
            Color = Colors.Black;
            Right = 100;
            Bottom = 100;
            Width = 33;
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

        string IPSNamedItem.Description
        {
            // A titler has no description: reads return null and writes throw
            // NotSupportedException.
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        #endregion
    }

    /// <summary>
    /// Параметр настроек: общий (User = Guid.Empty) или пользователя; значение хранит PSDBParamManager.
    /// </summary>
    [DMRecord("param", "Параметры")]
    [DMIndex("user")]
    public class PSDBParam : PSDBRecord
    {
        [DMDataField("id", "Имя", null, 255, false, true)]
        [DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
        public string ID { get; set; }

        [DMDataField("user", "Пользователь")]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public Guid User { get; set; }

        /// <summary>
        /// Raw bytes only; the record itself does no encoding or decoding of the value.
        /// </summary>
        [DMDataField("data", "Значение", null, 0, true)]
        [DMColumn(visualization_level: DMVisualizationLevel.System)]
        public byte[] Data { get; set; }

        /// <summary>
        /// No defaults are set: ID and Data start null and User starts as Guid.Empty, which marks a
        /// common parameter.
        /// </summary>
        public PSDBParam(EntityRecord<PSDBParam> wrapper)
            : base(wrapper)
        {
        }
    }
}
