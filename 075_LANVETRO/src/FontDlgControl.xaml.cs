/*
 * Edits one font held in three synchronized dependency properties: a System.Drawing.Font, an
 * equivalent WPF Typeface and a float size. Writing any of them rebuilds the others. The
 * f_gdi_font_lock flag stops the chain from cycling: while GDIFont pushes its value into WPFFont
 * and ValueFontSize, their callbacks skip writing GDIFont back. A button opens the Windows Forms
 * font dialog, a text box shows the current GDI font as a string, and the change callbacks throw
 * on null fonts and non-positive sizes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LANVETRO
{
    public partial class FontDlgControl : UserControl
    {
        /// <summary>
        /// Static initializers run in textual order, so these defaults must stay above the
        /// registrations that use DEFAULT_GDI_FONT as default metadata. If they were moved below,
        /// those registrations would see null.
        /// </summary>
        public static readonly float DEFAULT_FONT_SIZE = 10;
        public static readonly string DEFAULT_FONT_FAMILY = "Arial";
        public static readonly System.Drawing.Font DEFAULT_GDI_FONT =
            new System.Drawing.Font(DEFAULT_FONT_FAMILY, DEFAULT_FONT_SIZE);
        /// <summary>
        /// Maps a GDI font to a Typeface using the family name plus Bold and Italic only. A
        /// Typeface has no size, and underline and strikeout are dropped. For example, Arial 12pt
        /// Bold Italic becomes Arial with Italic style, Bold weight and Normal stretch.
        /// </summary>
        public static System.Windows.Media.Typeface GDIFontToTypeface(System.Drawing.Font font)
        {
            FontFamily ffw = new FontFamily(font.Name);
            FontStyle fsw = FontStyles.Normal;
            FontWeight fww = FontWeights.Regular;
            FontStretch fst = FontStretches.Normal;

            if (font.Bold) {
                fww = FontWeights.Bold;
            }
            if (font.Italic)
            {
                fsw = FontStyles.Italic;
            }

            return new System.Windows.Media.Typeface(ffw, fsw, fww, fst);
        }
        /// <summary>
        /// Bold is set when the weight is bold or heavier, or when WPF simulates it. Both Italic and Oblique map to GDI Italic.
        /// </summary>
        public static System.Drawing.Font TypefaceToGDIFont(System.Windows.Media.Typeface face, float size)
        {
            System.Drawing.FontFamily gffw = new System.Drawing.FontFamily(face.FontFamily.Source);
            System.Drawing.FontStyle fs = System.Drawing.FontStyle.Regular;
            if (face.IsBoldSimulated || face.Weight >= FontWeights.Bold)
            {
                fs |= System.Drawing.FontStyle.Bold;
            }
            if (face.Style.Equals(FontStyles.Italic) || face.Style.Equals(FontStyles.Oblique))
            {
                fs |= System.Drawing.FontStyle.Italic;
            }

            // This Font constructor reads size in points.
            return new System.Drawing.Font(gffw, size, fs);
        }

        /// <summary>
        /// The default metadata shares one static Arial 10 font among all instances, and a default
        /// value never runs OnGDIFontChanged.
        /// </summary>
        public static readonly DependencyProperty GDIFontProperty =
           DependencyProperty.Register("GDIFont", typeof(System.Drawing.Font), typeof(FontDlgControl),
               new PropertyMetadata(DEFAULT_GDI_FONT, OnGDIFontChanged));

        public System.Drawing.Font GDIFont
        {
            get { return (System.Drawing.Font)GetValue(GDIFontProperty); }
            set { SetValue(GDIFontProperty, value); }
        }
        public event DependencyPropertyChangedEventHandler GDIFontChanged;
        private static void OnGDIFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FontDlgControl).OnGDIFontChanged(e);
        }


        /// <summary>
        /// Defaults to the Typeface converted from the same Arial 10 font, so GDIFont and WPFFont
        /// agree before anything is set.
        /// </summary>
        public static readonly DependencyProperty WPFFontProperty =
         DependencyProperty.Register("WPFFont",
         typeof(Typeface), typeof(FontDlgControl),
     new PropertyMetadata(GDIFontToTypeface(FontDlgControl.DEFAULT_GDI_FONT), OnTypefaceChanged));

        public System.Windows.Media.Typeface WPFFont
        {
            get
            {
                return (System.Windows.Media.Typeface)GetValue(WPFFontProperty);
            }
            set
            {
                SetValue(WPFFontProperty, value);
            }
        }
        public event DependencyPropertyChangedEventHandler WPFFontChanged;
        private static void OnTypefaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FontDlgControl).OnWPFFontChanged(e);
        }


        /// <summary>
        /// Defaults to 10, which matches the default GDI font's size.
        /// </summary>
        public static readonly DependencyProperty ValueFontSizeProperty =
            DependencyProperty.Register("ValueFontSize", typeof(float), typeof(FontDlgControl),
            new PropertyMetadata(DEFAULT_FONT_SIZE, OnValueFontSizeChanged));
        public float ValueFontSize
        {
            get => (float)GetValue(ValueFontSizeProperty);
            set => SetValue(ValueFontSizeProperty, value);
        }
        public event DependencyPropertyChangedEventHandler ValueFontSizeChanged;
        private static void OnValueFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FontDlgControl).OnValueFontSizeChanged(e);
        }


        /// <summary>
        /// The default GDIFont raises no change callback, so the text box is filled here directly.
        /// </summary>
        public FontDlgControl()
        {
            InitializeComponent();
            UpdateTB(this.GDIFont);
        }
        /// <summary>
        /// Takes the lock, then sets WPFFont and ValueFontSize from the new font, whose callbacks
        /// skip writing GDIFont back. The finally block releases the lock even if a setter throws.
        /// Afterwards the text is refreshed and GDIFontChanged is raised.
        /// </summary>
        private void OnGDIFontChanged(DependencyPropertyChangedEventArgs e)
        {
            if(f_gdi_font_lock == false)
            {
                var font = (System.Drawing.Font)e.NewValue;
                if (font == null)
                    throw new InvalidOperationException("FontDlgControl: Can not assign zero to GDIFont.");

                try
                {
                    f_gdi_font_lock = true;
                    this.WPFFont = FontDlgControl.GDIFontToTypeface(font);
                    this.ValueFontSize = font.Size;
                }
                finally { f_gdi_font_lock = false; }

                UpdateTB(font);
                GDIFontChanged?.Invoke(this, e);
            }
        }
        /// <summary>
        /// When WPFFont is set from outside, GDIFont is rebuilt from the typeface and the current
        /// ValueFontSize. That GDIFont write then pushes values back into WPFFont and ValueFontSize
        /// under the lock. WPFFontChanged is raised in both cases.
        /// </summary>
        private void OnWPFFontChanged(DependencyPropertyChangedEventArgs e)
        {
            Typeface wpf_font = (Typeface)e.NewValue;
            if (wpf_font == null)
                throw new InvalidOperationException("FontDlgControl: Can not assign zero to WPFFont.");

            if (!f_gdi_font_lock)
            {
                float font_size = this.ValueFontSize;
                this.GDIFont = FontDlgControl.TypefaceToGDIFont(wpf_font, font_size);
            }

            WPFFontChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Sizes of zero or below throw. Outside the lock, GDIFont is rebuilt with the same family
        /// and style at the new size: Arial Bold 10 set to 12 becomes Arial Bold 12, which then
        /// writes 12 back into ValueFontSize under the lock.
        /// </summary>
        private void OnValueFontSizeChanged(DependencyPropertyChangedEventArgs e)
        {
            float v = (float)e.NewValue;
            if (v <= 0)
                throw new InvalidOperationException("FontDlgControl: Invalid font size.");

            if (!f_gdi_font_lock)
            {
                this.GDIFont = new System.Drawing.Font(GDIFont.FontFamily, v, GDIFont.Style);
            }
            ValueFontSizeChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Shows the font as the string produced by the System.Drawing.Font type converter.
        /// </summary>
        private void UpdateTB(System.Drawing.Font new_font)
        {
            var c = System.ComponentModel.TypeDescriptor.GetConverter(typeof(System.Drawing.Font));
            tb.Text = c.ConvertToString(new_font);
        }
        /// <summary>
        /// Opens the font dialog preset to the current GDIFont, with the apply, color, effects and
        /// help options hidden. Only OK assigns the chosen font, which then flows through
        /// OnGDIFontChanged into the other properties.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FontDialog();
            dlg.Font = GDIFont;
            dlg.ShowApply = false;
            dlg.ShowColor = false;
            dlg.ShowEffects = false;
            dlg.ShowHelp = false;

            var dlg_res = dlg.ShowDialog();
            if (dlg_res == System.Windows.Forms.DialogResult.OK)
            {
                this.GDIFont = dlg.Font;
            }
        }


        /// <summary>
        /// True only inside the try block of OnGDIFontChanged while it writes WPFFont and
        /// ValueFontSize. The callbacks of those two properties check it so they do not write
        /// GDIFont again.
        /// </summary>
        bool f_gdi_font_lock = false;
    }
}
