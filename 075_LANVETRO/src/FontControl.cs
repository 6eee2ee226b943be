/*
 * Lets the user pick a WPF typeface from a family combo box, style, weight and stretch list boxes,
 * and a text box that selects the first family whose name starts with the typed text. List
 * selection changes go through OnSelectionChanged, which rebuilds the SelectedTypeface dependency
 * property only when some part differs. Setting that property pushes its parts back into the lists
 * and raises a bubbling SelectedTypefaceChanged routed event. Two boolean flags stop the text box
 * and combo box from feeding back into each other.
 */
namespace LANVETRO
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for FontControl.xaml
    /// </summary>
    public partial class FontControl : UserControl
    {
        /// <summary>
        /// Every change of this property runs OnSelectedTypefaceChanged, which syncs the lists and
        /// then raises the routed event.
        /// </summary>
        public readonly static DependencyProperty SelectedTypefaceProperty =
            DependencyProperty.Register(
                "SelectedTypeface",
                typeof(Typeface),
                typeof(FontControl),
                new PropertyMetadata(new PropertyChangedCallback(OnSelectedTypefaceChanged)));

        public readonly static RoutedEvent SelectedTypefaceChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedTypefaceChanged",
                                             RoutingStrategy.Bubble,
                                             typeof(RoutedPropertyChangedEventHandler<Typeface>),
                                             typeof(FontControl));

        /// <summary>
        /// Handlers go through the routed event system, so elements above this control can also
        /// receive the bubbling event.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Typeface> SelectedTypefaceChanged
        {
            add { AddHandler(SelectedTypefaceChangedEvent, value); }
            remove { RemoveHandler(SelectedTypefaceChangedEvent, value); }
        }

        static void OnSelectedTypefaceChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnSelectedTypefaceChanged(e);
        }

        public Typeface SelectedTypeface
        {
            get { return (Typeface)GetValue(SelectedTypefaceProperty); }
            set { SetValue(SelectedTypefaceProperty, value); }
        }

        /// <summary>
        /// Set while family_tb_TextChanged selects a family, so OnSelectionChanged does not
        /// overwrite the text the user is still typing.
        /// </summary>
        bool f_on_selection_changed_lock;

        /// <summary>
        /// Set while UpdateFamilyName rewrites the text box, so the prefix search does not run on
        /// that rewritten text.
        /// </summary>
        bool f_family_tb_TextChanged_lock;

        /// <summary>
        /// Initializes a new instance of the <see cref="FontControl"/> class.
        /// </summary>
        public FontControl()
        {
            this.InitializeComponent();

            // set up style, weight, and stretch selections
            this.style_lb.ItemsSource = EnumerateStatic<FontStyle>(typeof(FontStyles));
            // Style uses the first value returned by EnumerateStatic rather than a named default.
            this.style_lb.SelectedIndex = 0;

            this.weight_lb.ItemsSource = EnumerateStatic<FontWeight>(typeof(FontWeights));
            this.weight_lb.SelectedItem = FontWeights.Normal;

            this.stretch_lb.ItemsSource = EnumerateStatic<FontStretch>(typeof(FontStretches));
            this.stretch_lb.SelectedItem = FontStretches.Normal;

            // set up family selection
            FontFamily[] families = Fonts.SystemFontFamilies
                                         .OrderBy(i => i.ToString())
                                         .ToArray();

            // Families are sorted by display name, and family_tb_TextChanged casts ItemsSource
            // back to FontFamily[], so this must stay an array. Its prefix search returns the
            // alphabetically first match.
            this.family_combo.ItemsSource = families;
        }

        void OnSelectedTypefaceChanged(DependencyPropertyChangedEventArgs e)
        {
            Typeface tf = (Typeface)e.NewValue;

            // A null typeface resets the lists to defaults: no family, first style, and Normal
            // weight and stretch.
            if (tf != null)
            {
                this.family_combo.SelectedItem = tf.FontFamily;
                // Scrolls the combo box so the chosen family is visible.
                this.family_combo.ScrollIntoView(tf.FontFamily);

                this.style_lb.SelectedItem = tf.Style;

                this.weight_lb.SelectedItem = tf.Weight;

                this.stretch_lb.SelectedItem = tf.Stretch;
            }
            else
            {
                this.family_combo.SelectedItem = null;

                this.style_lb.SelectedIndex = 0;

                this.weight_lb.SelectedItem = FontWeights.Normal;

                this.stretch_lb.SelectedItem = FontStretches.Normal;
            }

            // The event is raised after the lists are updated and carries both the old and new
            // values.
            this.RaiseEvent(new RoutedPropertyChangedEventArgs<Typeface>(
                (Typeface)e.OldValue,
                (Typeface)e.NewValue,
                SelectedTypefaceChangedEvent));
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontFamily fam = (FontFamily)this.family_combo.SelectedItem;
            FontStyle style = (FontStyle)this.style_lb.SelectedItem;
            // Nullable casts let an empty weight or stretch selection read as no value, and that
            // part is then left out of the comparison below.
            FontWeight? wgt = (FontWeight?)this.weight_lb.SelectedItem;
            FontStretch? str = (FontStretch?)this.stretch_lb.SelectedItem;

            if (fam != null)
            {
                if (! this.f_on_selection_changed_lock)
                {
                    this.family_tb.Text = fam.ToString();
                }

                // The typeface is rebuilt only when the family or style differs, or when a
                // selected weight or stretch differs. Matching selections therefore leave the
                // property and event untouched.
                if ( this.SelectedTypeface == null ||
                     (! this.SelectedTypeface.FontFamily.Equals(fam)) ||
                     (! this.SelectedTypeface.Style.Equals(style)) ||
                     (wgt.HasValue && (! this.SelectedTypeface.Weight.Equals(wgt.Value))) ||
                     (str.HasValue && (! this.SelectedTypeface.Stretch.Equals(str.Value))))
                {
                    this.CreateFace();
                }
            }
            else if (fam == null)
            {
                if (! this.f_on_selection_changed_lock)
                {
                    this.family_tb.Text = "";
                }

                // Clears the typeface only when one is set.
                if (this.SelectedTypeface != null)
                {
                    this.SelectedTypeface = null;
                }
            }
        }

        private void CreateFace()
        {
            // All four casts need a selection. An empty weight or stretch list box would make
            // these value-type casts throw.
            this.SelectedTypeface = new Typeface(
                (FontFamily)this.family_combo.SelectedItem,
                (FontStyle)this.style_lb.SelectedItem,
                (FontWeight)this.weight_lb.SelectedItem,
                (FontStretch)this.stretch_lb.SelectedItem);
        }

        void family_tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.f_family_tb_TextChanged_lock)
            {
                return;
            }

            string text = this.family_tb.Text;

            // Empty text keeps the current family selection.
            if (text.Length == 0)
            {
                return;
            }

            // Case-insensitive invariant prefix match over the sorted array, taking the first hit.
            // If nothing matches, the selection stays as it was.
            FontFamily fam = ((FontFamily[])this.family_combo.ItemsSource)
                                .FirstOrDefault(i => i.ToString().StartsWith(
                                                        text,
                                                        StringComparison.InvariantCultureIgnoreCase));
            if (fam != null)
            {
                // The flag is raised only around this assignment, so the text the user is typing
                // survives.
                this.f_on_selection_changed_lock = true;

                this.family_combo.SelectedItem = fam;

                this.f_on_selection_changed_lock = false;
            }
        }

        void family_tb_KeyDown(object sender, KeyEventArgs e)
        {
            // Return is marked handled so it goes no further, and focus moves to the combo box.
            if (e.Key == Key.Return)
            {
                e.Handled = true;

                this.family_combo.Focus();
            }
        }

        void UpdateFamilyName()
        {
            // The finally block clears the flag even if setting the text throws.
            this.f_family_tb_TextChanged_lock = true;
            try
            {
                FontFamily fam = (FontFamily)this.family_combo.SelectedItem;

                if (fam != null)
                {
                    this.family_tb.Text = fam.ToString();
                }
                else
                {
                    this.family_tb.Text = "";
                }

            }
            finally
            {
                this.f_family_tb_TextChanged_lock = false;
            }
        }

        /// <summary>
        /// On leaving the text box, any partial text is replaced by the full name of the selected
        /// family, or by empty text if none is selected.
        /// </summary>
        void family_tb_LostFocus(object sender, RoutedEventArgs e)
        {
            this.UpdateFamilyName();
        }

        /// <summary>
        /// Reads every public static property of the given type whose type is exactly TValue.
        /// Distinct then drops repeated values, because several properties can return equal values.
        /// </summary>
        static TValue[] EnumerateStatic<TValue>(Type static_type)
        {
            return static_type
                .GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty)
                .Where(i => i.PropertyType.Equals(typeof(TValue)))
                .Select(i => (TValue)i.GetValue(null))
                .Distinct()
                .ToArray();
        }
    }
}
