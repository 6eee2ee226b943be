/*
 * Keeps a chosen key and the record found for it in the query, and shows that record's code and
 * name. Every way of choosing goes through the SelectedKey setter: typing a code and pressing
 * Enter or leaving the box, F4 or "...", "X", ValuesToControl, or a parameter's value. That setter
 * looks the record up by primary key, refreshes both boxes and raises SelectedKeyChanged. Setting
 * Query looks the record up again for the current key. As a parameter editor, Init(IPSParameter)
 * sets the query and the field the parameter holds; ValueToControl and ControlToValue then turn
 * that field's value into a key and back, and both need Init first.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LANVETRO;
using PSClientIntrf;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;

namespace PSClient2
{
    /// <summary>
    /// Choice of one record of a query, for tables too large for a list: the code can be typed in,
    /// and "..." opens the table window. The value is the key of the chosen record. Serves as a
    /// search filter (v1 = the key) and as the editor of report parameters that select from a
    /// table.
    /// </summary>
    public class ReferenceLookup : FilterControlBase, IPSParameterControl
    {
        readonly TextBox f_code = new TextBox { MinWidth = 60, Margin = new Thickness(2) };
        /// <summary>
        /// Read-only and not focusable, so keyboard focus passes from the code box straight to the
        /// buttons.
        /// </summary>
        readonly TextBox f_name = new TextBox { MinWidth = 150, Margin = new Thickness(2), IsReadOnly = true, Focusable = false };
        readonly Button f_select = new Button { Content = "...", MinWidth = 22, Margin = new Thickness(2) };
        /// <summary>
        /// Hidden until IsClearShown is set, which parameter Init does for nullable parameters.
        /// </summary>
        readonly Button f_clear = new Button { Content = "X", MinWidth = 22, Margin = new Thickness(2), Visibility = Visibility.Collapsed };
        BaseEntityCompiledQuery f_query;
        /// <summary>
        /// May be set while f_selected_record stays null, when there is no query or no record has
        /// this key; ShowSelected then shows the bare key.
        /// </summary>
        object f_selected_key;
        object f_selected_record;
        IPSParameter f_parameter;
        /// <summary>
        /// Field whose value a report parameter holds; null when the control is used as a filter.
        /// </summary>
        FieldDef f_value_field;

        /// <summary>
        /// Raised when another key (or none) is chosen.
        /// </summary>
        public event EventHandler SelectedKeyChanged;

        public ReferenceLookup()
        {
            f_code.KeyDown += code_KeyDown;
            // Leaving the code box commits the text as Enter does, so a code typed before tabbing
            // away still chooses a record.
            f_code.LostKeyboardFocus += (s, e) => CommitCode();
            f_select.Click += (s, e) => SelectInWindow();
            // Goes through SelectedKey so the boxes are emptied and SelectedKeyChanged fires.
            f_clear.Click += (s, e) => SelectedKey = null;
            AddEditor(f_code);
            AddEditor(f_name);
            AddEditor(f_select);
            AddEditor(f_clear);
        }

        #region Properties
        /// <summary>
        /// The records to choose from.
        /// </summary>
        public BaseEntityCompiledQuery Query
        {
            get { return f_query; }
            set
            {
                f_query = value;
                // The key is kept even when the new query has no record with it; the record is
                // then null and only the key is shown.
                f_selected_record = FindByKey(f_selected_key);
                ShowSelected();
            }
        }

        public object SelectedKey
        {
            get { return f_selected_key; }
            set
            {
                // The static Equals compares by value, so setting the same boxed key again runs no
                // query and raises no event; a long 5 is not equal to an int 5, so that case does
                // look the record up again.
                if (Equals(f_selected_key, value)) return;
                f_selected_key = value;
                f_selected_record = FindByKey(value);
                ShowSelected();
                if (SelectedKeyChanged != null) SelectedKeyChanged(this, EventArgs.Empty);
            }
        }

        public object SelectedRecord
        {
            get { return f_selected_record; }
        }

        public bool IsCodeShown
        {
            get { return f_code.Visibility == Visibility.Visible; }
            set { f_code.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsClearShown
        {
            get { return f_clear.Visibility == Visibility.Visible; }
            set { f_clear.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion

        /// <summary>
        /// The name shown for the chosen record; empty when there is none.
        /// </summary>
        public override string ToString()
        {
            return f_name.Text;
        }

        object FindByKey(object key)
        {
            if (key == null || f_query == null) return null;
            // Goes through Narrow, so the record must also pass the query's own filter to be
            // found.
            return ReferenceItems.FindRecord(f_query, f_query.Table.Defination.PrimaryKey, key);
        }

        void ShowSelected()
        {
            if (f_selected_record == null)
            {
                // An unmatched key stays visible in the code box so the choice is not silently
                // lost.
                f_code.Text = f_selected_key != null ? f_selected_key.ToString() : "";
                f_name.Text = "";
                return;
            }
            var table_def = f_query.Table.Defination;
            // The code comes from the table's code field, or from the primary key when the table
            // has none.
            var code = ReferenceItems.GetFieldValue(f_selected_record, ReferenceItems.GetCodeField(table_def));
            f_code.Text = code != null ? code.ToString() : "";
            f_name.Text = table_def.NameField != null
                ? Convert.ToString(ReferenceItems.GetFieldValue(f_selected_record, table_def.NameField))
                : f_selected_record.ToString();
        }

        void code_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) CommitCode();
            else if (e.Key == Key.F4) SelectInWindow();
        }

        /// <summary>
        /// A typed code chooses the record that has it; an unknown code opens the table window, an
        /// empty one clears the choice.
        /// </summary>
        void CommitCode()
        {
            if (f_query == null) return;
            var text = f_code.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                SelectedKey = null;
                return;
            }
            var code_field = ReferenceItems.GetCodeField(f_query.Table.Defination);
            // When the text is the chosen record's code, nothing is done. For example, with code
            // 17 chosen, a text of " 17 " trims to "17", so tabbing away runs no query and opens
            // no window.
            var current = f_selected_record != null ? ReferenceItems.GetFieldValue(f_selected_record, code_field) : null;
            if (current != null && current.ToString() == text.Trim()) return;

            // The filter is null when the text does not parse as the code field's type; for
            // example, "abc" for an integer code opens the window.
            var filter = ReferenceItems.CreateFieldFilter(code_field, text);
            var record = filter != null ? ReferenceItems.Narrow(f_query, filter).Cast<object>().FirstOrDefault() : null;
            // The key is the found record's primary key, not the typed text.
            if (record != null) SelectedKey = DMVRecords.GetKey(record);
            else SelectInWindow();
        }

        void SelectInWindow()
        {
            if (f_query == null) return;
            // The window opens positioned on the current key and titled with the control's
            // caption.
            var record = TableWindow.SelectRecord(f_query, f_selected_key, Caption, Window.GetWindow(this), this);
            if (record != null) SelectedKey = DMVRecords.GetKey(record);
            else ShowSelected();
        }

        #region IFilterControl
        public override void Init(string caption, string negate_caption, IEnumerable items_source)
        {
            base.Init(caption, negate_caption, items_source);
            // Items that are not a BaseEntityCompiledQuery leave Query null, and typing or "..."
            // then does nothing.
            Query = items_source as BaseEntityCompiledQuery;
        }

        public override void ValuesFromControl(out object v1, out object v2)
        {
            v1 = SelectedKey;
            // Only v1 is used; v2 is always null.
            v2 = null;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            SelectedKey = v1;
        }
        #endregion

        #region IPSParameterControl
        public IPSParameter Parameter
        {
            get { return f_parameter; }
        }

        /// <summary>
        /// The parameter selects from the table of its SelectionSource. Its value is the chosen
        /// record's key, or the value of the parameter's field when that field is of this table.
        /// </summary>
        public void Init(IPSParameter parameter)
        {
            if (parameter == null) throw new ArgumentNullException("parameter");
            var table = parameter.SelectionSource as BaseEntityTable;
            if (table == null)
                throw new ArgumentOutOfRangeException("parameter", string.Format("Параметр {0} не имеет таблицы выбора.", parameter.FriendlyName));
            // Clears first, so a reused control drops the previous parameter's key before the new
            // query is set.
            Clear();
            f_parameter = parameter;
            // When the parameter's field belongs to the selection table, its value is stored;
            // otherwise the chosen record's primary key is stored.
            f_value_field = parameter.Field != null && parameter.Field.TableDef == table.Defination ? parameter.Field : table.Defination.PrimaryKey;
            IsClearShown = parameter.IsNullable;
            Init(parameter.FriendlyName + ":", null, table.TypedSelectWithAutoSort());
        }

        public void Clear()
        {
            f_parameter = null;
            f_value_field = null;
            // Calls the override, which also sets Query to null.
            Init(null, null, null);
            SelectedKey = null;
        }

        public void ValueToControl()
        {
            if (f_parameter == null) throw new InvalidOperationException("Элемент не задан.");
            var value = f_parameter.Value;
            // With the primary key as value field, the parameter's value is the key itself;
            // otherwise the record holding that value is found and its key is taken.
            if (f_value_field == f_query.Table.Defination.PrimaryKey) SelectedKey = value;
            else SelectedKey = DMVRecords.GetKey(ReferenceItems.FindRecord(f_query, f_value_field, value));
        }

        public void ControlToValue()
        {
            if (f_parameter == null) throw new InvalidOperationException("Элемент не задан.");
            // Null also when the key matched no record of the query.
            f_parameter.Value = f_selected_record != null ? ReferenceItems.GetFieldValue(f_selected_record, f_value_field) : null;
        }
        #endregion
    }
}
