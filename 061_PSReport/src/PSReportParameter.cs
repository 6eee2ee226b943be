/*
 * Base for a named report parameter whose storage subclasses provide through GetValue and
 * SetValue. Assigning Value first converts the input to DataType. HasValue treats an empty range
 * as missing, and StringValue formats the value with an alignment, a format string and a null
 * text. Field, FieldWay and Destination tie the parameter to a column of a table source, so
 * PSReportBaseTableSource can turn it into a filter, and Check validates that wiring. The
 * interface members expose the same data to client code, with the named-item setters blocked.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using PS3Intrf;
using PSClientIntrf;
using System.ComponentModel;
using System.Windows.Controls;
using TORDENO.DataModel;
using System.Text;
using LORSAVIO;
using System.Windows;

namespace PSReport {
    public abstract class PSReportParameter : PSReportChild, IPSParameter, PS3Intrf.IPSNamedItem {
        string f_friendly_name;
        object f_selection_source;
        bool f_allow_multiple_selection;
        FieldDef f_field;
        JoinWay f_field_way;
        PSReportSource f_destination;

        protected abstract object GetValue();
        protected abstract void SetValue(object value);

        public bool IsHidden { get; set; }

        public string FriendlyName {
            get {
                if (string.IsNullOrWhiteSpace(f_friendly_name)) return Name;
                return f_friendly_name;
            }
            set {
                f_friendly_name = value;
            }
        }

        public string Description { get; set; }

        public Type DataType { get; set; }

        public bool IsRequired { get; set; }

        /// <summary>
        /// An explicitly set source wins. Otherwise, a field with a join path selects from the
        /// field's own table, and a reference field selects from its master table. These lookups
        /// need Report and its DB to be set.
        /// </summary>
        public object SelectionSource {
            get {
                if (f_selection_source != null) return f_selection_source;
                if (f_field != null && f_field_way != null) return Report.DB.Tables[f_field.TableDef.Name];
                if (f_field != null && f_field.IsReference) return Report.DB.Tables[f_field.MasterTableDef.Name];
                return null;
            }
            set {
                f_selection_source = value;
            }
        }

        public bool AllowMultipleSelection {
            get { return f_allow_multiple_selection; }
            set { f_allow_multiple_selection = value; }
        }

        public FieldDef Field {
            get {
                return f_field;
            }
            set {
                f_field = value;
            }
        }

        public JoinWay FieldWay {
            get {
                return f_field_way;
            }
            set {
                f_field_way = value;
            }
        }

        public PSReportSource Destination {
            get {
                return f_destination;
            }
            set {
                f_destination = value;
            }
        }

        public object Value {
            get {
                return GetValue();
            }
            set {
                // Conversion runs only when the runtime type differs from DataType. For example,
                // with DataType Int32 the string "5" becomes 5, while "abc" raises
                // InvalidCastException naming the parameter. Null skips conversion entirely.
                if (value != null && !value.GetType().Equals(DataType)) {
                    try {
                        value = Convert.ChangeType(value, DataType);
                    } catch (Exception ex) {
                        throw new InvalidCastException(string.Format("Невозможно привести {0} к требуемому типу {1} в параметре {2}.", value, DataType, Name), ex);
                    }
                }

                SetValue(value);
            }
        }

        /// <summary>
        /// A null value or an empty IPSRange counts as unset. Anything else counts as set,
        /// including an empty string.
        /// </summary>
        public virtual bool HasValue {
            get {
                var value = GetValue();
                if (value == null) return false;
                if (value is IPSRange)
                    return !((IPSRange)value).IsEmpty;
                return true;
            }
        }

        public virtual string StringValue {
            get {
                var value = GetValue();

                if (value != null) {
                    string str;

                    // Builds a composite format item from the settings. For example, alignment 10
                    // and format "N2" give "{0,10:N2}", so 3.5 prints as "3.50" right-aligned in
                    // ten characters, using the current culture.
                    var sb = new StringBuilder("{0");

                    if (StringAlignment != 0) {
                        sb.Append(',');
                        sb.Append(StringAlignment);
                    }

                    if (!string.IsNullOrWhiteSpace(StringFormat)) {
                        sb.Append(':');
                        sb.Append(StringFormat);
                    }

                    sb.Append('}');

                    // A bad format string does not throw. The exception type and message are
                    // returned as the text instead.
                    try {
                        str = string.Format(sb.ToString(), value);
                    } catch (Exception ex) {
                        return string.Format("{0}: {1}", ex.GetType(), ex.Message);
                    }

                    // An empty result, or no value at all, falls back to StringNullValue. Only
                    // when that is null does an unset value yield an empty string.
                    if (string.IsNullOrEmpty(str)) return StringNullValue;
                    else return str;
                } else if (StringNullValue != null) return StringNullValue;
                return "";
            }
        }

        public virtual object PassingValue {
            get {
                return Value;
            }
        }

        public string StringFormat { get; set; }
        public int StringAlignment { get; set; }
        public string StringNullValue { get; set; }

        public override void Check() {
            base.Check();

            // PSReportPropertyParameter fills DataType in Initialize, so this fails only for
            // parameters built without a type that never get one.
            if (DataType == null) throw new PSReportException("Параметру не задан тип данных.");

            if (IsRequired && !HasValue) throw new PSReportException(string.Format("Обязательному параметру \"{0}\" не задано значение.", FriendlyName));

            // A destination must belong to this same report.
            if (Destination != null && Destination.Report != Report) throw new PSReportException(string.Format("Для параметра указано поле, но не указан источник назначения (параметр {0}).", Name));

            // A field requires a destination. With a join path as well, the destination must be a
            // table source whose table the path starts from, and the path must be non-empty. The
            // field must also be among the fields of the master table the path ends at.
            if (Field != null) {
                if (Destination == null) throw new PSReportException(string.Format("Путь для поля не может быть пустым (параметр {0}).", Name));

                if (FieldWay != null) {
                    if (!(Destination is PSReportBaseTableSource)) throw new PSReportException(string.Format("Путь поля указан, но источник назначения не является таблицой (параметр {0}).", Name));
                    if (FieldWay.Length == 0) throw new PSReportException(string.Format("Путь для поля не может быть пустым (параметр {0}).", Name));
                    if ((Destination as PSReportBaseTableSource).Table.Defination != FieldWay.From.TableDef) throw new PSReportException(string.Format("Начало пути поля не соотвествует назначению (параметр {0}).", Name));
                    if (!FieldWay.Till.ReferenceFieldDef.MasterTableDef.FieldDefs.OrderedList.Contains(Field)) throw new PSReportException(string.Format("Окончание пути не содержит указанное поле (параметр {0}).", Name));
                }
            }
        }

        public PSReportParameter(string name = null, Type data_type = null)
            : base(name) {
            DataType = data_type;
            // Unset parameters show this default text in StringValue and ToString until it is
            // changed.
            StringNullValue = "Не задано";
        }

        public override string ToString() {
            if (!string.IsNullOrWhiteSpace(Name))
                return string.Format("{0}={1}", Name, StringValue);
            else
                return base.ToString();
        }

        IPSParameterHost IPSParameter.Host {
            get { return Report; }
        }

        System.Type IPSParameter.DataType {
            get { return DataType; }
        }

        /// <summary>
        /// Interface consumers see the parameter as nullable exactly when it is not required.
        /// </summary>
        bool IPSParameter.IsNullable {
            get { return !IsRequired; }
        }

        object IPSParameter.Value {
            get {
                return Value;
            }
            set {
                Value = value;
            }
        }

        bool IPSParameter.HasValue {
            get { return HasValue; }
        }

        public virtual Control CreateSpecialControl() {
            return null;
        }


        /// <summary>
        /// The name is fixed through SetName, so setting it via the interface throws.
        /// </summary>
        string PS3Intrf.IPSNamedItem.Name {
            get {
                return this.Name;
            }
            set {
                throw new InvalidOperationException();
            }
        }

        string PS3Intrf.IPSNamedItem.FriendlyName {
            get {
                return this.FriendlyName;
            }
            set {
                throw new InvalidOperationException();
            }
        }

        string PS3Intrf.IPSNamedItem.Description {
            get {
                return this.Description;
            }
            set {
                throw new NotSupportedException();
            }
        }

        object PSClientIntrf.IPSParameter.SelectionSource {
            get { return this.SelectionSource; }
        }

        bool PSClientIntrf.IPSParameter.AllowMultipleSelection {
            get { return this.AllowMultipleSelection; }
        }
    }
}
