/*
 * Lets the user pick a font family, size and color, and exposes each choice as a dependency
 * property, with a text block that previews the result. The family combo box lists families whose
 * typefaces contain every Russian Cyrillic letter, sorted by name, and starts on Arial at size 10.
 * Changes flow both ways: the selection, size and color handlers write the properties, and each
 * property callback writes the value back into its control. Equality checks on both sides end each
 * round trip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LANVETRO
{
    public partial class FontControl2 : UserControl
    {
        public FontControl2()
        {
            InitializeComponent();
            // Sorting by Source orders the families by their family-name string, so the list is
            // alphabetical.
            this.cb_family.ItemsSource =
               GetValidFontFamilies()
                  .OrderBy(i => i.Source);
            // SingleOrDefault yields null when no system family has exactly this Source, and the
            // combo box is then left without a selection.
            this.cb_family.SelectedItem =
                Fonts.SystemFontFamilies.SingleOrDefault(o => o.Source == "Arial");
            // SelectedSize keeps the int default of 0 until font_size_ValueChanged copies a picker
            // value into it.
            this.font_size.Value = 10;
        }
        /// <summary>
        /// Returns the system families usable for Cyrillic text. If the Windows fonts folder is
        /// missing, the filter is skipped and every system family is returned unchecked. Otherwise
        /// a family is dropped as soon as one of its typefaces lacks a glyph for any letter in the
        /// Cyrillic string.
        /// </summary>
        private List<FontFamily> GetValidFontFamilies()
        {
            // check if font directory exists
            if (!System.IO.Directory.Exists("C:\\WINDOWS\\Fonts\\"))
            {
                return Fonts.SystemFontFamilies.ToList();
            }
            else
            {
                bool isValid;
                List<FontFamily> validFamilies = new List<FontFamily>();
                foreach (FontFamily fontFamily in Fonts.SystemFontFamilies)
                {
                    isValid = true;
                    // A family passes only if all of its typefaces pass, and the first failing
                    // typeface ends this loop through break.
                    foreach (Typeface typeface in fontFamily.GetTypefaces())
                    {
                        GlyphTypeface glyph;
                        // The bool result is ignored. glyph stays null when no GlyphTypeface could
                        // be obtained, and the check below relies on that.
                        typeface.TryGetGlyphTypeface(out glyph);

                        //Ignore typefaces that lack a true GlyphTypeface
                        //(Vector fonts seem to do this).
                        if (glyph != null)
                        {
                            var dic = glyph.CharacterToGlyphMap;
                            // Every lowercase and uppercase letter, including ё and Ё, must map to
                            // a glyph, so one missing key fails the whole typeface.
                            bool valid = "абвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ"
                                        .All(ch => dic.ContainsKey(ch));
                            if (!valid)
                            {
                                isValid = false;
                                break;
                            }
                        }

                    }
                    // A family with no typefaces, or whose typefaces all lack a GlyphTypeface,
                    // keeps isValid true and is kept.
                    if (isValid) validFamilies.Add(fontFamily);
                }
                return validFamilies;
            }
        }

        #region Events - SelectedTypeface
        /// <summary>
        /// Holds the chosen typeface, and its callback syncs the combo box and the preview.
        /// Typeface is a reference type, so the value can be null, which stands for no chosen
        /// family.
        /// </summary>
        public static readonly DependencyProperty SelectedTypefaceProperty =
            DependencyProperty.Register("SelectedTypeface", typeof(Typeface),
            typeof(FontControl2), new PropertyMetadata(StaticOnSelectedTypefaceChanged));

        /// <summary>
        /// Forwards to the instance handler. d is the FontControl2 whose property changed, because
        /// the property is registered with this owner type.
        /// </summary>
        private static void StaticOnSelectedTypefaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FontControl2).OnSelectedTypefaceChanged(e);
        }

        public Typeface SelectedTypeface
        {
            get { return (Typeface)GetValue(SelectedTypefaceProperty); }
            set { SetValue(SelectedTypefaceProperty, value); }
        }

        /// <summary>
        /// Bubbling routed event whose handlers receive the old and new Typeface, so ancestors of
        /// the control can handle it.
        /// </summary>
        public static readonly RoutedEvent SelectedTypefaceChangedEvent =
           EventManager.RegisterRoutedEvent("SelectedTypefaceChanged", RoutingStrategy.Bubble,
           typeof(RoutedPropertyChangedEventHandler<Typeface>), typeof(FontControl2));

        /// <summary>
        /// The accessors keep handlers in the element's routed-event store through AddHandler and
        /// RemoveHandler, not in a delegate field.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Typeface> SelectedTypefaceChanged
        {
            add { AddHandler(SelectedTypefaceChangedEvent, value); }
            remove { RemoveHandler(SelectedTypefaceChangedEvent, value); }
        }
        #endregion

        #region Events - SelectedColor
        /// <summary>
        /// Holds the preview color. Its callback pushes the value into the color picker and
        /// rebuilds the preview brush.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
         DependencyProperty.Register("SelectedColor", typeof(System.Windows.Media.Color),
         typeof(FontControl2), new PropertyMetadata(StaticOnSelectedColorChanged));

        private static void StaticOnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FontControl2).OnSelectedColorChanged(e);
        }

        public System.Windows.Media.Color SelectedColor
        {
            get { return (System.Windows.Media.Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly RoutedEvent SelectedColorChangedEvent =
           EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
           typeof(RoutedPropertyChangedEventHandler<System.Windows.Media.Color>), typeof(FontControl2));

        public event RoutedPropertyChangedEventHandler<System.Windows.Media.Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }
        #endregion

        #region Events - SelectedSize
        /// <summary>
        /// Holds the font size as a whole number, and its callback copies the value into the size
        /// picker.
        /// </summary>
        public static readonly DependencyProperty SelectedSizeProperty =
        DependencyProperty.Register("SelectedSize", typeof(int),
        typeof(FontControl2), new PropertyMetadata(StaticOnSelectedSizeChanged));

        private static void StaticOnSelectedSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FontControl2).OnSelectedSizeChanged(e);
        }

        public int SelectedSize
        {
            get { return (int)GetValue(SelectedSizeProperty); }
            set { SetValue(SelectedSizeProperty, value); }
        }

        public static readonly RoutedEvent SelectedSizeChangedEvent =
           EventManager.RegisterRoutedEvent("SelectedSizeChanged", RoutingStrategy.Bubble,
           typeof(RoutedPropertyChangedEventHandler<int>), typeof(FontControl2));

        public event RoutedPropertyChangedEventHandler<int> SelectedSizeChanged
        {
            add { AddHandler(SelectedSizeChangedEvent, value); }
            remove { RemoveHandler(SelectedSizeChangedEvent, value); }
        }
        #endregion

        /// <summary>
        /// Turns a combo box selection into SelectedTypeface. A new typeface is built only when the
        /// family differs from the current one. Because of this, the write-back from
        /// OnSelectedTypefaceChanged, which selects the same family, ends here instead of
        /// recursing. A cleared selection clears SelectedTypeface.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sel_ff = (FontFamily)cb_family.SelectedItem;
            if (sel_ff != null)
            {
                if (SelectedTypeface == null || !SelectedTypeface.FontFamily.Equals(sel_ff))
                {
                    //Create a typeface from the selected fontfamily
                    CreateFace();
                }
            }
            else if (sel_ff == null && SelectedTypeface != null)
            {
                SelectedTypeface = null;
            }
        }
        /// <summary>
        /// Always builds normal style, weight and stretch, so bold or italic from an earlier
        /// typeface is not carried over.
        /// </summary>
        private void CreateFace()
        {
            SelectedTypeface = new Typeface((FontFamily)cb_family.SelectedItem,
                FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        }
        /// <summary>
        /// A null typeface leaves the combo box and preview as they are. Otherwise the family is
        /// selected and shown in tb_test, and the selection handler then sees an equal family and
        /// creates nothing.
        /// </summary>
        private void OnSelectedTypefaceChanged(DependencyPropertyChangedEventArgs e)
        {
            var new_val = (Typeface)e.NewValue;
            if (new_val != null)
            {
                //Force a selection change update
                cb_family.SelectedItem = new_val.FontFamily;
                tb_test.FontFamily = new_val.FontFamily;
            }
        }
        /// <summary>
        /// Writing the picker leads back to font_size_ValueChanged, which assigns the same number.
        /// A dependency property set to an equal value raises no change callback, so the loop stops
        /// there.
        /// </summary>
        private void OnSelectedSizeChanged(DependencyPropertyChangedEventArgs e)
        {
            font_size.Value = (int)e.NewValue;
        }
        /// <summary>
        /// The brush is built from SelectedColor, which already holds the new value when this
        /// callback runs.
        /// </summary>
        private void OnSelectedColorChanged(DependencyPropertyChangedEventArgs e)
        {
            color.SelectedColor = (System.Windows.Media.Color)e.NewValue;
            tb_test.Foreground = new SolidColorBrush(this.SelectedColor);
        }

        /// <summary>
        /// Copies the picker color into SelectedColor only when the two differ, so the write-back
        /// from OnSelectedColorChanged ends here.
        /// </summary>
        private void color_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            var now = SelectedColor;
            if (!SelectedColor.Equals(color.SelectedColor))
            {
                SelectedColor = color.SelectedColor;
            }
        }

        /// <summary>
        /// Copies the picker number into SelectedSize. Picking 14, for example, sets SelectedSize
        /// to 14, and its callback writes 14 back to the picker, which causes no further change.
        /// </summary>
        private void font_size_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared picker holds no number and leaves SelectedSize as it was.
            if (font_size.Value.HasValue)
                SelectedSize = font_size.Value.Value;
        }
    }
}
