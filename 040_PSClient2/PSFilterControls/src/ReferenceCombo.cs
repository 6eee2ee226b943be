/*
 * Wraps a ComboBox, with an optional clear button, and keeps the selected item and the key in
 * Value in step. Items come from ItemsSource: a BaseEntityCompiledQuery is copied into a list
 * once, other sequences are used as given. Picking an item stores its key, from
 * ReferenceItems.GetKey, in Value; setting Value selects the item ReferenceItems.FindItem matches
 * to it, and each Value change raises ValueChanged. Item text comes from ReferenceItems.GetText
 * through a converter that reads IsCodeShown, and the shared f_updating flag stops the two
 * directions from feeding each other.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PSBase;
using TORDENO.DataModel;

namespace PSClient2
{
    /// <summary>
    /// Choice of one item of a list (records of a table, or code/name pairs); its value is the key
    /// of the chosen item. Serves as a search filter (v1 = the key), as a value editor of scenario
    /// settings and, bound through Value, in settings forms.
    /// </summary>
    public class ReferenceCombo : FilterControlBase, IPSValueControl
    {
        /// <summary>
        /// Holds its owner so IsCodeShown is read each time an item is drawn, not when the
        /// converter is made. ConvertBack is refused because the template only displays text.
        /// </summary>
        sealed class ItemTextConverter : IValueConverter
        {
            readonly ReferenceCombo f_owner;

            public ItemTextConverter(ReferenceCombo owner)
            {
                f_owner = owner;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ReferenceItems.GetText(value, f_owner.IsCodeShown);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        readonly ComboBox f_combo = new ComboBox { MinWidth = 120, Margin = new Thickness(2) };
        readonly Button f_clear = new Button { Content = "X", MinWidth = 22, Margin = new Thickness(2), Visibility = Visibility.Collapsed };
        IEnumerable f_items_source;
        bool f_is_code_shown;
        bool f_updating;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ReferenceCombo),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Key of the chosen item, or null.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event PSValueChangedEvent ValueChanged;

        public ReferenceCombo()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            // Binding(".") binds to the item itself, so the converter gets the whole item.
            text.SetBinding(TextBlock.TextProperty, new Binding(".") { Converter = new ItemTextConverter(this) });
            f_combo.ItemTemplate = new DataTemplate { VisualTree = text };
            f_combo.SelectionChanged += combo_SelectionChanged;
            // Clearing goes through Value, so the selection empties and ValueChanged fires as for
            // any other change.
            f_clear.Click += (s, e) => Value = null;
            AddEditor(f_combo);
            AddEditor(f_clear);
        }

        /// <summary>
        /// The items; a query is run once here.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return f_items_source; }
            set
            {
                f_items_source = value;
                f_updating = true;
                try
                {
                    // A compiled query is copied into a list, so it runs once here and the combo
                    // and FindItem work on the list.
                    f_combo.ItemsSource = value is BaseEntityCompiledQuery ? value.Cast<object>().ToList() : value;
                    // The current Value is matched in the new items; the flag keeps this selection
                    // change from writing a key back into Value.
                    f_combo.SelectedItem = ReferenceItems.FindItem(f_combo.ItemsSource, Value);
                }
                finally
                {
                    f_updating = false;
                }
            }
        }

        public bool IsClearShown
        {
            get { return f_clear.Visibility == Visibility.Visible; }
            set { f_clear.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsCodeShown
        {
            get { return f_is_code_shown; }
            set
            {
                f_is_code_shown = value;
                // Refresh redraws the items, so their text follows the new flag.
                f_combo.Items.Refresh();
            }
        }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ReferenceCombo)d;
            // When the change came from the combo, the flag is set and the selection is left as it
            // is; ValueChanged is raised either way.
            if (!c.f_updating)
            {
                c.f_updating = true;
                try { c.f_combo.SelectedItem = ReferenceItems.FindItem(c.f_combo.ItemsSource, e.NewValue); }
                finally { c.f_updating = false; }
            }
            if (c.ValueChanged != null) c.ValueChanged(c, new PSValueChangedEventArgs(e.OldValue, e.NewValue));
        }

        void combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marked handled so this SelectionChanged does not bubble up to containers that react
            // to selection changes of their own.
            e.Handled = true;
            if (f_updating) return;
            f_updating = true;
            // The key of the picked item goes into Value; OnValueChanged then skips reselecting it
            // because of the flag.
            try { Value = ReferenceItems.GetKey(f_combo.SelectedItem); }
            finally { f_updating = false; }
        }

        #region IFilterControl
        public override void Init(string caption, string negate_caption, IEnumerable items_source)
        {
            base.Init(caption, negate_caption, items_source);
            // The base keeps the captions and ignores the items; the items are set here after the
            // caption.
            ItemsSource = items_source;
        }

        public override void ValuesFromControl(out object v1, out object v2)
        {
            v1 = Value;
            v2 = null;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            Value = v1;
        }
        #endregion

        #region IPSValueControl
        IEnumerable IPSValueControl.SelectionSource
        {
            get { return ItemsSource; }
            set { ItemsSource = value; }
        }

        /// <summary>
        /// Shows the value given before the items came.
        /// </summary>
        void IPSValueControl.Init()
        {
            // The flag lets the reselection go through without combo_SelectionChanged writing the
            // key back into Value and raising ValueChanged.
            f_updating = true;
            try { f_combo.SelectedItem = ReferenceItems.FindItem(f_combo.ItemsSource, Value); }
            finally { f_updating = false; }
        }
        #endregion
    }
}
