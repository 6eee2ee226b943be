// Stands in for WPF's PresentationCore (Windows only) under Mono: colours and brushes as the data model uses them, the visibility state of the access rights.
using System;

namespace System.Windows.Media
{
    public struct Color : IEquatable<Color>
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return FromArgb(255, r, g, b);
        }

        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public static bool operator ==(Color a, Color b) { return a.Equals(b); }
        public static bool operator !=(Color a, Color b) { return !a.Equals(b); }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromRgb(0x00, 0x00, 0x00); } }
        public static Color Blue { get { return Color.FromRgb(0x00, 0x00, 0xFF); } }
        public static Color Brown { get { return Color.FromRgb(0xA5, 0x2A, 0x2A); } }
        public static Color DeepSkyBlue { get { return Color.FromRgb(0x00, 0xBF, 0xFF); } }
        public static Color Orange { get { return Color.FromRgb(0xFF, 0xA5, 0x00); } }
        public static Color Red { get { return Color.FromRgb(0xFF, 0x00, 0x00); } }
        public static Color White { get { return Color.FromRgb(0xFF, 0xFF, 0xFF); } }
    }

    public static class ColorConverter
    {
        /// <summary>
        /// Reads "#AARRGGBB", "#RRGGBB" (as Color.ToString writes them) or a colour name of Colors.
        /// </summary>
        public static object ConvertFromString(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            var text = value.Trim();
            // WPF also reads #RGB, #ARGB, sc# forms and all its known colour names; here only
            // these two forms and the names in Colors are read.
            if (text.StartsWith("#") && (text.Length == 9 || text.Length == 7))
            {
                uint argb = Convert.ToUInt32(text.Substring(1), 16);
                if (text.Length == 7)
                    argb |= 0xFF000000;
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            var named = typeof(Colors).GetProperty(text, Reflection.BindingFlags.Public | Reflection.BindingFlags.Static | Reflection.BindingFlags.IgnoreCase);
            if (named == null)
                throw new FormatException(string.Format("Unknown colour {0}.", value));
            return named.GetValue(null);
        }
    }

    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public Color Color { get; set; }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }
    }

    public static class Brushes
    {
        /// <summary>
        /// Each call gives a new brush whose colour can be changed; WPF's Brushes give shared
        /// frozen brushes that throw when changed.
        /// </summary>
        public static SolidColorBrush Black { get { return new SolidColorBrush(Colors.Black); } }
        public static SolidColorBrush White { get { return new SolidColorBrush(Colors.White); } }
    }

    public class FontFamily
    {
        public string Source { get; private set; }

        public FontFamily(string source)
        {
            Source = source;
        }

        public override string ToString()
        {
            return Source;
        }
    }

    public class Typeface
    {
        public FontFamily FontFamily { get; private set; }
        public FontStyle Style { get; private set; }
        public FontWeight Weight { get; private set; }
        public FontStretch Stretch { get; private set; }

        public Typeface(string typeface_name)
            : this(new FontFamily(typeface_name), new FontStyle(), FontWeight.FromOpenTypeWeight(400), FontStretch.FromOpenTypeStretch(5))
        {
        }

        public Typeface(FontFamily font_family, FontStyle style, FontWeight weight, FontStretch stretch)
        {
            FontFamily = font_family;
            Style = style;
            Weight = weight;
            Stretch = stretch;
        }
    }
}

namespace System.Windows
{
    public struct FontStyle
    {
    }

    public struct FontWeight
    {
        int f_weight;

        /// <summary>
        /// No range check here, unlike WPF, which throws for weights outside 1 to 999.
        /// </summary>
        public static FontWeight FromOpenTypeWeight(int weight)
        {
            return new FontWeight { f_weight = weight };
        }

        public int ToOpenTypeWeight()
        {
            return f_weight;
        }
    }

    public struct FontStretch
    {
        int f_stretch;

        public static FontStretch FromOpenTypeStretch(int stretch)
        {
            return new FontStretch { f_stretch = stretch };
        }

        public int ToOpenTypeStretch()
        {
            return f_stretch;
        }
    }
}

namespace System.Windows
{
    /// <summary>
    /// The shown/collapsed state the access rights (062 PSACShownRight) give a screen.
    /// </summary>
    public enum Visibility : byte
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2
    }
}
