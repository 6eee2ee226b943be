/*
 * Each class adapts a WPF or Xceed toolkit control to IPSValueControl. Value reads and writes the
 * control's own value converted to or from object. The interface's ValueChanged is raised from the
 * base control's own change notification and carries the old and new values. Where the base
 * control already has a ValueChanged event, the interface event is implemented explicitly under
 * the same name: subscribers through the interface get PSValueChangedEventArgs, while code using
 * the class directly sees the base event.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PSBase;

namespace PSClient2
{
    // Editors of single values (IPSValueControl) that ViolationTypeEditor builds for the settings of
    // a scenario, one per PSControlType. Each raises ValueChanged on every change of its value.

    /// <summary>
    /// Duration within a day, as a time picker (hh:mm:ss).
    /// </summary>
    public class TimeSpanControl : Xceed.Wpf.Toolkit.TimePicker, IPSValueControl
    {
        public TimeSpanControl()
        {
            // LongTime includes seconds, so hh:mm:ss is edited.
            Format = Xceed.Wpf.Toolkit.DateTimeFormat.LongTime;
            // Translates the picker's DateTime change into TimeSpan old and new values.
            base.ValueChanged += (s, e) =>
            {
                if (f_value_changed != null)
                    f_value_changed(this, new PSValueChangedEventArgs(ToTimeSpan(e.OldValue), ToTimeSpan(e.NewValue)));
            };
        }

        static object ToTimeSpan(object value)
        {
            // Keeps only the time of day; for example, a DateTime at 14:30:00 gives 14:30:00, and
            // any non-DateTime value, including null, gives null.
            return value is DateTime ? (object)((DateTime)value).TimeOfDay : null;
        }

        PSValueChangedEvent f_value_changed;

        event PSValueChangedEvent IPSValueControl.ValueChanged
        {
            add { f_value_changed += value; }
            remove { f_value_changed -= value; }
        }

        public string Caption { get; set; }

        object IPSValueControl.Value
        {
            get { return ToTimeSpan(Value); }
            // The span is put on today's date, so a span of a day or more rolls over: 1.02:00:00
            // reads back as 02:00:00.
            set { Value = value is TimeSpan ? DateTime.Today + (TimeSpan)value : (DateTime?)null; }
        }

        public IEnumerable SelectionSource { get; set; }

        public void Init()
        {
        }
    }

    public class DecimalControl : DecimalBox, IPSValueControl
    {
        public DecimalControl()
        {
            // ValueBox raises its event only when the value really changes.
            base.ValueChanged += (s, e) => RaiseValueChanged();
        }

        /// <summary>
        /// Holds the previous value, because ValueBox's event carries none; it starts null, which
        /// matches an empty box.
        /// </summary>
        object f_last_value;
        PSValueChangedEvent f_value_changed;

        void RaiseValueChanged()
        {
            var old_value = f_last_value;
            f_last_value = Value;
            if (f_value_changed != null) f_value_changed(this, new PSValueChangedEventArgs(old_value, f_last_value));
        }

        event PSValueChangedEvent IPSValueControl.ValueChanged
        {
            add { f_value_changed += value; }
            remove { f_value_changed -= value; }
        }

        public string Caption { get; set; }

        object IPSValueControl.Value
        {
            get { return Value; }
            // Convert.ToDecimal accepts any numeric type; a string is read in the current culture.
            set { Value = value != null ? Convert.ToDecimal(value) : (decimal?)null; }
        }

        public IEnumerable SelectionSource { get; set; }

        public void Init()
        {
        }
    }

    public class IntegerControl : Xceed.Wpf.Toolkit.IntegerUpDown, IPSValueControl
    {
        public IntegerControl()
        {
            base.ValueChanged += (s, e) =>
            {
                // IntegerUpDown's event already carries the old and new values, so they are passed
                // through as they are.
                if (f_value_changed != null) f_value_changed(this, new PSValueChangedEventArgs(e.OldValue, e.NewValue));
            };
        }

        PSValueChangedEvent f_value_changed;

        event PSValueChangedEvent IPSValueControl.ValueChanged
        {
            add { f_value_changed += value; }
            remove { f_value_changed -= value; }
        }

        public string Caption { get; set; }

        object IPSValueControl.Value
        {
            get { return Value; }
            // Convert.ToInt32 rounds fractional values to the nearest even number, so 2.5 becomes
            // 2.
            set { Value = value != null ? Convert.ToInt32(value) : (int?)null; }
        }

        public IEnumerable SelectionSource { get; set; }

        public void Init()
        {
        }
    }

    /// <summary>
    /// Yes/no; the caption is the box's text.
    /// </summary>
    public class CheckBoxControl : CheckBox, IPSValueControl
    {
        public event PSValueChangedEvent ValueChanged;

        public CheckBoxControl()
        {
            Checked += (s, e) => OnChanged(false, true);
            // Each toggle reports a pair of opposite booleans.
            Unchecked += (s, e) => OnChanged(true, false);
        }

        void OnChanged(bool old_value, bool new_value)
        {
            if (ValueChanged != null) ValueChanged(this, new PSValueChangedEventArgs(old_value, new_value));
        }

        public string Caption
        {
            get { return Content as string; }
            set { Content = value; }
        }

        public object Value
        {
            // An indeterminate (null) state reads as false.
            get { return IsChecked == true; }
            set { IsChecked = value != null && Convert.ToBoolean(value); }
        }

        public IEnumerable SelectionSource { get; set; }

        public void Init()
        {
        }
    }

    /// <summary>
    /// Path of a file, typed in or chosen with "...".
    /// </summary>
    public class FileDialogControl : UserControl, IPSValueControl
    {
        readonly TextBox f_path = new TextBox { MinWidth = 200, Margin = new Thickness(2) };
        /// <summary>
        /// Starts empty like the box, so the first typed character reports "" as the old value.
        /// </summary>
        string f_last_value = "";

        public event PSValueChangedEvent ValueChanged;

        public FileDialogControl()
        {
            var select = new Button { Content = "...", MinWidth = 22, Margin = new Thickness(2) };
            select.Click += select_Click;
            // Fires on every keystroke, and also when Value or the dialog sets the text.
            f_path.TextChanged += (s, e) =>
            {
                var old_value = f_last_value;
                f_last_value = f_path.Text;
                if (ValueChanged != null) ValueChanged(this, new PSValueChangedEventArgs(old_value, f_last_value));
            };
            var panel = new DockPanel();
            DockPanel.SetDock(select, Dock.Right);
            panel.Children.Add(select);
            panel.Children.Add(f_path);
            Content = panel;
        }

        void select_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts at the current path and accepts only an existing file.
            var dialog = new Microsoft.Win32.OpenFileDialog { FileName = f_path.Text, CheckFileExists = true };
            // Only OK (true) replaces the path; cancel keeps it.
            if (dialog.ShowDialog(Window.GetWindow(this)) == true) f_path.Text = dialog.FileName;
        }

        public string Caption { get; set; }

        public object Value
        {
            get { return f_path.Text; }
            set { f_path.Text = value != null ? value.ToString() : ""; }
        }

        public IEnumerable SelectionSource { get; set; }

        public void Init()
        {
        }
    }

    /// <summary>
    /// One of the values given to the constructor (or of SelectionSource).
    /// </summary>
    public class Combo : ComboBox, IPSValueControl
    {
        public event PSValueChangedEvent ValueChanged;

        public Combo(object[] values)
        {
            // A null array leaves the list empty until SelectionSource is set.
            ItemsSource = values != null ? values.ToList() : null;
            SelectionChanged += (s, e) =>
            {
                // Stops the routed SelectionChanged from reaching enclosing selectors.
                e.Handled = true;
                if (ValueChanged != null)
                    ValueChanged(this, new PSValueChangedEventArgs(e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null, SelectedItem));
            };
        }

        public string Caption { get; set; }

        public object Value
        {
            get { return SelectedItem; }
            set { SelectedItem = value; }
        }

        public IEnumerable SelectionSource
        {
            get { return ItemsSource; }
            // A null source is ignored, so the constructor's values stay.
            set { if (value != null) ItemsSource = value; }
        }

        public void Init()
        {
        }
    }

    public class TextBoxControl : TextBox, IPSValueControl
    {
        string f_last_value = "";

        public event PSValueChangedEvent ValueChanged;

        public TextBoxControl()
        {
            // Same tracking as FileDialogControl: every text change reports the previous and the
            // new text.
            TextChanged += (s, e) =>
            {
                var old_value = f_last_value;
                f_last_value = Text;
                if (ValueChanged != null) ValueChanged(this, new PSValueChangedEventArgs(old_value, f_last_value));
            };
        }

        public string Caption { get; set; }

        public object Value
        {
            get { return Text; }
            // Null clears the box.
            set { Text = value != null ? value.ToString() : ""; }
        }

        public IEnumerable SelectionSource { get; set; }

        public void Init()
        {
        }
    }
}
