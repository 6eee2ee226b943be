/*
 * Converts WPF colors to and from a packed int, with alpha in the top byte, then red, green and
 * blue; a null color maps to -1.
 */
using System.Windows.Media;

namespace PSSDB
{
	public static class ColorTools
	{
		public static int ToInt32(this Color value)
		{
			return (value.A << 24) | (value.R << 16) | (value.G << 8) | value.B;
		}

		public static int ToInt32(this Color? value)
		{
			if (value.HasValue)
				return value.Value.ToInt32();
			else
				return -1;
		}

		public static Color ToColor(this int value)
		{
			return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
		}
	}
}
