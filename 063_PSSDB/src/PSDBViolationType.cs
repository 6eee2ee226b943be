/*
 * Defines a data-model record for a type of alarm-event scenario. Attributes map the record's
 * properties to table columns, to master references (category and risk) and to lookup columns read
 * through those references. Colors come either from the record's own columns or from the looked-up
 * risk colors, depending on UseSpecialColors. A processor class is loaded by reflection from a
 * stored assembly path and type name. PSLookup caches a value taken from a referenced record and
 * drops the cache whenever the reference raises PropertyChanged. InitRecord must run before
 * RiskName is read, because it creates the lookup that RiskName uses.
 */
using System;
using System.Data.SqlClient;
using TORDENO.DataModel;
using PS3Intrf;
using System.Reflection;
using System.Windows.Media;
using System.ComponentModel;

namespace PSSDB
{
    /// <summary>
    /// The record is keyed by int and has a unique index on name. It exposes itself as a named
    /// item, a colored record and a risk record, all through members of this class.
    /// </summary>
    [PS3Intrf.PSRefEditorAttribute( PS3Intrf.PSRefShowType.Grid, true,
        "PSClient2.ViolationTypeEditor" )]
    [TORDENO.DataModel.DMRecordAttribute( "violation_type", "Сценарии тревожных событий" )]
    [DMIndex( "name", true )]
    public class PSDBViolationType : PSDBIntRecord, PS3Intrf.IPSNamedItem, IDMColorRecord, PS3Intrf.IPSDBRiskRecord
    {
        /// <summary>Категория тревожного события.</summary>
        [DMMasterReferenceAttribute( "violation_category", "category", "Категория" )]
        [DMColumn( visualization_level: DMVisualizationLevel.Standart, friendly_name: "Категория(Код)" )]
        public EntityMasterReference<int, PSDBViolationCategory> Category { get; private set; }

        /// <summary>Категория тревожного события.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.Standart )]
        [DMLookup( "category->name", "category_name", "Категория" )]
        public string CategoryName { get; private set; }

        /// <summary>Наименование типа тревожного события.</summary>
        [DMColumn]
        [DMDataField( "name", "Наименование", length: 255, allow_nulls: false )]
        public string Name { get; set; }

        /// <summary>Включен ли тип сценария.</summary>
        [DMColumn]
        [DMDataField( "is_on", "Включено" )]
        public bool IsOn { get; set; }
        
        /// <summary>Создавать ли скриншот.</summary>
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        [DMDataField("is_screen", "Скриншот" )]
        public bool IsScreen { get; set; }

        /// <summary>Комментарий к типу тревожного события.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.Standart )]
        [DMDataField( "comment", "Комментарий", length: 4086, allow_nulls: true )]
        public string Comment { get; set; }

        /// <summary>Сборка обрабатывающего события класса.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.Standart )]
        [DMDataField( "assembly", "Сборка", length: 1024, allow_nulls: true )]
        public string Assembly { get; set; }

        /// <summary>Класс обрабатывающий тревожное событие.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.Standart )]
        [DMDataField( "type", "Тип", length: 1024, allow_nulls: true )]
        public string Type { get; set; }

        /// <summary>Данные обработчика нарушения.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.Standart )]
        [DMDataField( "data", "Данные", length: 8000, allow_nulls: true )]
        public byte[] Data { get; set; }

        //  использует спец. цвета
        [DMColumn]
        [DMDataField( "special_colors", "Спец. цвета" )]
        public bool UseSpecialColors { get; set; }

        /// <summary>Цвет фона типа сбоя (целочисленный).</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.System )]
        [DMDataField( "back_color", "Цвет фона(целочисленный)", allow_nulls: false )]
        public int _BackColor { get; private set; }

        /// <summary>Цвет фона типа события.</summary>
        [DMColumn( friendly_name: "Цвет фона", name: "typed_back_color", visualization_level: DMVisualizationLevel.Standart )]
        public Color BackColor
        {
            // With UseSpecialColors false, the color of the linked risk is shown even if
            // _BackColor holds another value. With it true, the record's own column is used.
            get { return UseSpecialColors ? ColorTools.ToColor( _BackColor ) : ColorTools.ToColor( DB_RiskBackColor ); }
            set
            {
                // Both integers are written so that reading BackColor right after a set returns
                // the assigned color, whichever branch UseSpecialColors selects.
                _BackColor = ColorTools.ToInt32( value );
                DB_RiskBackColor = ColorTools.ToInt32( value );
            }
        }

        /// <summary>Цвет записи типа сбоя (целочисленный).</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.System )]
        [DMDataField( "fore_color", "Цвет(целочисленный)", allow_nulls: false )]
        public int _ForeColor { get; private set; }

        /// <summary>Цвет записи типа события.</summary>
        [DMColumn( friendly_name: "Цвет", name: "typed_fore_color", visualization_level: DMVisualizationLevel.Standart )]
        public Color ForeColor
        {
            // Same selection as BackColor: the own column when UseSpecialColors is true, otherwise
            // the risk's looked-up color.
            get { return UseSpecialColors ? ColorTools.ToColor( _ForeColor ) : ColorTools.ToColor( DB_RiskForeColor ); }
            set
            {
                _ForeColor = ColorTools.ToInt32( value );
                DB_RiskForeColor = ColorTools.ToInt32( value );
            }
        }

        /// <summary>Приведенный к числу цвет фона по риску.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.System )]
        [DMLookup( "risk->back_color", "risk_back_color", "Цвет фона по риску(целочисленный)" )]
        public int DB_RiskBackColor { get; private set; }

        /// <summary>Приведенный к числу цвет по риску.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.System )]
        [DMLookup( "risk->fore_color", "risk_fore_color", "Цвет по риску(целочисленный)" )]
        public int DB_RiskForeColor { get; private set; }

        /// <summary>Опасность, назначенная для типа нарушения.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.Standart )]
        [DMMasterReference( "oper_risk", "risk", "Степень опасности" )]
        public EntityMasterReference<int, PSDBOperRisk> Risk { get; private set; }

        /// <summary>
        /// Reads and replaces the risk through the Risk reference itself, so the key and the record
        /// stay in one place.
        /// </summary>
        public PSDBOperRisk _OperRisk { get { return Risk.TypedRecord; } set { Risk.SetRecord( value ); } }

        /// <summary>Наименование опасности, назначенной для типа нарушения.</summary>
        [DMColumn( visualization_level: DMVisualizationLevel.Standart )]
        [DMLookup( "risk->name", "risk_name", "Опасность(название)" )]
        public string RiskName { get { return f_lookup_risk_name.Value; } private set { f_lookup_risk_name.Value = value; } }

        /// <summary>Список обрабатываемых нарушений.</summary>
        [DMNestedTable( nested_table: "violation", reference_field: "type" )]
        public EntityTable<PSDBViolation> Violations { get; private set; }

        /// <summary>
        /// Created in InitRecord. Until then it is null and reading RiskName fails.
        /// </summary>
        private PSLookup<int, PSDBOperRisk, String> f_lookup_risk_name;

        public bool HasProcessorType
        {
            // Both the assembly path and the class name must be non-empty. A name with no assembly
            // counts as no processor.
            get { return !String.IsNullOrEmpty( Assembly ) && !String.IsNullOrEmpty( Type ); }
        }

        public PSDBViolationType( EntityRecord<PSDBViolationType> wrapper )
            : base( wrapper )
        {
            // Defaults for a new record. Setting the colors through the properties writes both the
            // own and the risk integers, so UseDefaultBackColor and UseDefaultForeColor start out
            // true.
            Name = "Новый тип нарушения";
            IsOn = true;
            BackColor = Colors.White;
            ForeColor = Colors.Black;
        }

        public Type GetProcessorType()
        {
            // Calling this without checking HasProcessorType gives an InvalidOperationException
            // that names the record.
            if( !HasProcessorType )
                throw new InvalidOperationException( string.Format( "В {0} не задан тип процессора.", Name ) );

            // LoadFrom treats Assembly as a file path. Passing true to GetType makes a missing
            // class throw instead of returning null, so callers never get a null Type.
            return System.Reflection.Assembly.LoadFrom( Assembly ).GetType( Type, true );
        }

        public IPSScenario CreateProcessor()
        {
            // The class needs a public parameterless constructor. If it does not implement
            // IPSScenario, the cast throws InvalidCastException.
            return (IPSScenario) Activator.CreateInstance( GetProcessorType() );
        }

        public override void InitRecord()
        {
            // The base initialization runs first because the lookup below is built on the Risk
            // reference.
            base.InitRecord();

            f_lookup_risk_name = new PSLookup<int, PSDBOperRisk, String>( Risk, r => r.Name );
            Risk.TypedKey = 2; //  средний уровень риска
        }

        public override string ToString()
        {
            return Name;
        }

        #region IPS3Interfaces

        public Brush BackColorBrush
        {
            // Each read allocates a new brush from the resolved color, so it follows the
            // UseSpecialColors setting.
            get { return new SolidColorBrush( BackColor ); }
        }

        public Brush ForeColorBrush
        {
            get { return new SolidColorBrush( ForeColor ); }
        }

        public int RiskLevel
        {
            // The risk level is the reference's key itself; with the constructor default it is 2.
            get { return Risk.TypedKey; }
        }

        string IPSNamedItem.FriendlyName
        {
            get { return Name; }
            set { Name = value; }
        }

        string PS3Intrf.IPSNamedItem.Description
        {
            get { return Comment; }
            set { Comment = value; }
        }

        /// <summary>Флаг - используется ли фон по-умолчанию.</summary>
        public bool UseDefaultBackColor
        {
            // Compares the resolved color. With UseSpecialColors false, this reflects the risk's
            // background rather than the record's own.
            get { return BackColor == Colors.White; }
        }

        /// <summary>Флаг - используется ли текст по-умолчанию.</summary>
        public bool UseDefaultForeColor
        {
            get { return ForeColor == Colors.Black; }
        }

        #endregion
    }

    /// <summary>
    /// Lazily caches one value selected from the record behind a master reference. Reads, writes
    /// and invalidation share one lock, so the flag and the value change together.
    /// </summary>
    [Serializable]
    public class PSLookup<TField, TRecord, TValue> where TRecord : PSDBRecord
    {
        private EntityMasterReference<TField, TRecord> f_refrenece;
        private object f_lock = new object();

        private bool f_has_value;
        private TValue f_value;
        private Func<TRecord, TValue> f_field_selector;

        public TValue Value
        {
            get
            {
                lock( f_lock )
                {
                    if( f_has_value )
                        return f_value;
                    else
                    {
                        // With no reference, the default is returned but not cached, so a later
                        // read tries again once a reference is set.
                        if( !( (MasterReference) f_refrenece ).HasReference )
                            return CreateDefault();
                        else
                        {
                            try
                            {
                                // The cached flag is set only after the selector succeeds, so a
                                // failed read never leaves a stale cached value.
                                var new_value = f_field_selector( f_refrenece.TypedRecord );
                                f_has_value = true;
                                return ( f_value = new_value );
                            }
                            catch
                            {
                                // Any exception from loading the record or from the selector is
                                // swallowed. The default is returned and the next read retries.
                                f_has_value = false;
                                return ( f_value = CreateDefault() );
                            }
                        }
                    }
                }
            }
            set
            {
                lock( f_lock )
                {
                    // A value assigned from outside, such as one filled in from a lookup column,
                    // is treated as cached and served without loading the referenced record. It
                    // stays until the reference changes.
                    f_has_value = true;
                    f_value = value;
                }
            }
        }

        /// <summary>
        /// Both arguments are required, because every uncached read uses them.
        /// </summary>
        public PSLookup( EntityMasterReference<TField, TRecord> reference, Func<TRecord, TValue> field_selector )
        {
            if( reference == null )
                throw new ArgumentNullException( "reference" );

            if( field_selector == null )
                throw new ArgumentNullException( "field_selector" );

            f_refrenece = reference;
            f_field_selector = field_selector;

            // The lookup subscribes for its whole life. Any property change on the reference, not
            // only a key change, clears the cache.
            f_refrenece.PropertyChanged += new PropertyChangedEventHandler( f_refrenece_PropertyChanged );
        }

        /// <summary>
        /// The value returned when there is no reference or the selector fails. Subclasses override
        /// it to replace default(TValue).
        /// </summary>
        protected virtual TValue CreateDefault()
        {
            return default( TValue );
        }

        void f_refrenece_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            lock( f_lock )
            {
                // The next read of Value goes back to the referenced record.
                f_has_value = false;
                f_value = default( TValue );
            }
        }
    }

    /// <summary>
    /// A string lookup fixed to the referenced record's Name.
    /// </summary>
    [Serializable]
    public sealed class PSReferenceLookup<TField, TRecord> : PSLookup<TField, TRecord, String>
        where TRecord : PSDBReferenceRecord
    {
        public PSReferenceLookup( EntityMasterReference<TField, TRecord> reference )
            : base( reference, r => r.Name )
        {
        }

        protected override string CreateDefault()
        {
            // Callers get an empty string instead of null when the name can't be read.
            return "";
        }
    }
}
