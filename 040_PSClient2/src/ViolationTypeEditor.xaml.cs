/*
 * An editor for a violation type record whose parameters live in a serialized settings object.
 * Setting Record creates that object from the type named in the record's Assembly and Type fields
 * and fills it from the record's Data. It then builds one grouped value control for each property
 * marked with both the config and the control-generation attributes. Control edits are written
 * back into the object, re-serialized into Data and reported through Changed. Refresh then saves
 * the record and, if parameters changed, asks the server to update scenarios.
 */
using PS3Intrf;
using PSBase;
using PSClientBase;
using TORDENO.DataModel;
using PSSDB;
using LORSAVIO;
using LANVETRO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data.SqlClient;

namespace PSClient2
{
    /// <summary>
    /// Редактор типов нарушений
    /// </summary>
    public partial class ViolationTypeEditor : UserControl, IPSRecordEditor
    {
        /// <summary>
        /// One group box per generated control: Tag holds the PropertyInfo it edits and Content
        /// holds the IPSValueControl.
        /// </summary>
        private List<GroupBox> f_group_boxes = new List<GroupBox>();

        private PSDBViolationType f_violation_type;
        private SELRABEXDatabase f_db;

        /// <summary>
        /// Set while controls or the risk combo are being filled, so the change events this raises
        /// are not taken as user edits.
        /// </summary>
        private bool f_addon_value_changed_lock;
        private bool f_risk_combo_lock;
        /// <summary>
        /// Set by parameter and on/off edits and cleared by Refresh; it decides whether the server
        /// is told to update scenarios.
        /// </summary>
        private bool f_is_param_changed;
        /// <summary>
        /// Settings object created from the record's assembly and type; null until a record with an
        /// Assembly has been set.
        /// </summary>
        private object f_active_scenario;
        private object ActiveScenario
        {
            get { return f_active_scenario; }
        }

        public ViolationTypeEditor()
        {
            InitializeComponent();
            f_db = PSClientStatic.Database;
        }

        /// <summary>
        /// Accepts only null or a PSDBViolationType; any other type throws InvalidCastException.
        /// Setting it rebinds the view and builds the parameter controls.
        /// </summary>
        public object Record
        {
            get
            {
                return f_violation_type;
            }

            set
            {
                if (value == null || value is PSDBViolationType)
                {
                    f_violation_type = (PSDBViolationType)value;
                    DataContext = f_violation_type;
                    CreateParamControls();
                }
                else
                    throw new InvalidCastException("Ожидалось PSDBViolationType");
            }
        }

        private void ChangedHandler(object sender, EventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }

        public event EventHandler Changed;

        /// <summary>
        /// Saves the record first. The server is then notified only if parameters changed, any
        /// error from that call is ignored, and the flag is cleared either way.
        /// </summary>
        public void Refresh()
        {
            PSClientStatic.ClientContent.InsertOrUpdate(f_violation_type);

            try
            {
                if (f_is_param_changed)
                    MainWindow.Current.Server.SetScenarioUpdateFlag();
            }
            catch {}

            f_is_param_changed = false;
        }

        /// <summary>
        /// Returns early for a null record or an empty Assembly. The parameter panel is shown only
        /// when at least one property qualifies. Initial values are copied into the controls under
        /// the lock, so vc_ValueChanged does not write them back.
        /// </summary>
        private void CreateParamControls()
        {
            if (f_violation_type == null || string.IsNullOrEmpty(f_violation_type.Assembly)) return;

            LoadDBViolationType();
            foreach (PropertyInfo pi in GetControlProperties())
            {
                GroupBox scp = CreateAddonControlGroupBox(pi);
                f_group_boxes.Add(scp);
            }

            foreach (GroupBox scp in f_group_boxes)
            {
                sp_property.Children.Add(scp);
            }
            if (f_group_boxes.Count > 0)
            {
                bd_params.Visibility = Visibility.Visible;
                f_addon_value_changed_lock = true;
                try
                {
                    foreach (GroupBox scp in f_group_boxes.Where(i => i.Tag is PropertyInfo))
                    {
                        ((IPSValueControl)scp.Content).Value = ((PropertyInfo)scp.Tag).GetValue(ActiveScenario);
                    }
                }
                finally
                {
                    f_addon_value_changed_lock = false;
                }
            }
        }

        private void LoadDBViolationType()
        {
            // Loads the assembly named by the record, creates the named type with its
            // parameterless constructor and overlays the stored Data when present. A type that is
            // not found makes GetType return null, and CreateInstance then throws.
            object po = Activator.CreateInstance(Assembly.LoadFrom(f_violation_type.Assembly).GetType(f_violation_type.Type, false));
            if (f_violation_type.Data != null)
                PSBinaryConfig.Load(f_violation_type.Data, po);
            f_active_scenario = po;
        }

        private IEnumerable<PropertyInfo> GetControlProperties()
        {
            // Both attributes are required, so a saved property without the control-generation
            // attribute gets no control.
            return ActiveScenario.GetType().GetProperties().Where(pi => pi.GetCustomAttribute<PSBinaryConfigFieldAttribute>() != null && pi.GetCustomAttribute<PSControlGenerateAttribute>() != null);
        }

        private GroupBox CreateAddonControlGroupBox(PropertyInfo pi)
        {
            PSControlGenerateAttribute cga = pi.GetCustomAttribute<PSControlGenerateAttribute>();
            IPSValueControl vc = CreateValueControl(cga);
            if (vc is Xceed.Wpf.Toolkit.TimePicker)
                (vc as Xceed.Wpf.Toolkit.TimePicker).Foreground = Brushes.Black;
            return new GroupBox
            {
                Header = cga.Caption,
                Content = vc,
                Tag = pi
            };
        }

        /// <summary>
        /// Maps the attribute's ControlType to a control class, and Combo also receives the
        /// attribute's Parameters. An unsupported ControlType throws, so every generated property
        /// must use one of the listed types.
        /// </summary>
        private IPSValueControl CreateValueControl(PSControlGenerateAttribute cga)
        {
            IPSValueControl result;
            switch (cga.ControlType)
            {
                case PSControlType.ReferenceCombo:
                    result = new ReferenceCombo();
                    break;
                case PSControlType.TimeSpan:
                    result = new TimeSpanControl();
                    break;
                case PSControlType.DecimalBox:
                    result = new DecimalControl();
                    break;
                case PSControlType.IntegerBox:
                    result = new IntegerControl();
                    break;
                case PSControlType.CheckBox:
                    result = new CheckBoxControl();
                    break;
                case PSControlType.FileSelector:
                    result = new FileDialogControl();
                    break;
                case PSControlType.Combo:
                    result = new Combo(cga.Parameters);
                    break;
                case PSControlType.TextBox:
                    result = new TextBoxControl();
                    break;
                default:
                    result = null;
                    break;
            }
            if (result == null)
                throw new Exception(string.Format("Невозможно создать элемент управления для {0}.", cga.ControlType));

            if (result != null)
            {
                result.Caption = "";
                // When the attribute names a table, the control's choices are that database
                // table's records, sorted.
                if (!string.IsNullOrEmpty(cga.Table))
                    result.SelectionSource = GetSource((BaseEntityTable)f_db.Tables[cga.Table]);

                result.ValueChanged += vc_ValueChanged;
                result.Init();
            }

            // An explicit empty Style replaces any implicit style for the control's type.
            if (result is FrameworkElement)
                ((FrameworkElement)result).Style = new Style();

            return result;
        }

        /// <summary>
        /// On any control change, copies every control's value back into the settings object, not
        /// only the sender's. It then serializes the whole object into Data, so the record always
        /// holds the full current parameter set.
        /// </summary>
        void vc_ValueChanged(object sender, PSValueChangedEventArgs args)
        {
            if (f_addon_value_changed_lock)
                return;

            foreach (GroupBox scp in f_group_boxes)
            {
                ((PropertyInfo)scp.Tag).SetValue(ActiveScenario, ((IPSValueControl)scp.Content).Value);
            }
            f_violation_type.Data = PSBinaryConfig.Save(ActiveScenario);
            f_is_param_changed = true;
            Changed?.Invoke(this, args);
        }

        private IEnumerable GetSource(BaseEntityTable table)
        {
            return table.TypedSelectWithAutoSort();
        }

        /// <summary>
        /// Fills the combo with operational risks sorted by Code and selects the record's current
        /// risk; the lock keeps that selection from counting as an edit.
        /// </summary>
        private void risk_combo_Loaded(object sender, RoutedEventArgs e)
        {
            f_risk_combo_lock = true;
            try
            {
                risk_combo.Items.Clear();
                foreach (PSDBOperRisk or in (f_db.OperRisks.Select(new SortFieldIdentInfo(f_db.OperRisks.GetFieldIdent((PSDBOperRisk i) => i.Code), SortOrder.Ascending))))
                    risk_combo.Items.Add(or);
                risk_combo.SelectedItem = f_violation_type._OperRisk;
            }
            finally
            {
                f_risk_combo_lock = false;
            }
        }

        /// <summary>
        /// Writes the chosen risk into the record and reports the change.
        /// </summary>
        private void risk_combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (f_risk_combo_lock)
                return;

            f_violation_type._OperRisk = (PSDBOperRisk)risk_combo.SelectedItem;
            Changed(this, e);
        }

        /// <summary>
        /// Raised after the on/off check box binding updates the record; it marks parameters as
        /// changed so Refresh notifies the server.
        /// </summary>
        private void is_on_chb_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            Changed?.Invoke(this, e);
            f_is_param_changed = true;
        }

        /// <summary>
        /// Performs no checks, so every value is accepted.
        /// </summary>
        public void CheckValues()
        {
        }

    }
}
