using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace LORSAVIO {
	/// <summary>
	/// Сериализатор в бинарный вид шрифтов.
	/// </summary>
	public static class FontSerializer {

		/// <summary>
		/// Версия.
		/// </summary>
		public const int VERSION = 1;

		/// <summary>
		/// Сериализация в поток.
		/// </summary>
		/// <param name="type_face">Шрифт.</param>
		/// <param name="writer">Двоичный писатель.</param>
		public static void Serialize (this Typeface type_face, BinaryWriter writer) {
			// The version goes first so DeserializeTypeface can reject data from a newer format
			// before it reads any other field.
			writer.Write(VERSION);
			type_face.FontFamily.Serialize(writer);
			// The field order must match DeserializeTypeface: family, stretch, style, weight.
			// Stretch and weight are stored as OpenType integers, and family and style as
			// converter strings.
			writer.Write(type_face.Stretch.ToOpenTypeStretch());
			type_face.Style.Serialize(writer);
			writer.Write(type_face.Weight.ToOpenTypeWeight());
		}

		/// <summary>
		/// Сериализация в поток.
		/// </summary>
		/// <param name="font_style">Стиль шрифта.</param>
		/// <param name="writer">Двоичный писатель.</param>
		public static void Serialize (this FontStyle font_style, BinaryWriter writer) {
			// The style is stored as the string from its TypeConverter, and DeserializeFontStyle
			// parses it back with the same converter.
			var conv = TypeDescriptor.GetConverter(font_style);
			writer.Write(conv.ConvertToString(font_style));
		}

		/// <summary>
		/// Сериализация в поток.
		/// </summary>
		/// <param name="font_family">Фаимилия шрифта.</param>
		/// <param name="writer">Двоичный писатель.</param>
		public static void Serialize (this FontFamily font_family, BinaryWriter writer) {
			var conv = TypeDescriptor.GetConverter(font_family);
			writer.Write(conv.ConvertToString(font_family));
		}

		/// <summary>
		/// Сериализация.
		/// </summary>
		/// <param name="type_face">Шрифт.</param>
		/// <returns>Сериализованный шрифт.</returns>
		public static byte[] Serialize (this Typeface type_face) {
			var stream = new MemoryStream();
			// The writer leaves the stream open, so the memory stream is still usable for ToArray.
			type_face.Serialize(new BinaryWriter(stream, Encoding.UTF8, true));
			return stream.ToArray();
		}

		/// <summary>
		/// Десериализация.
		/// </summary>
		/// <param name="reader">Двоичный читатель.</param>
		/// <returns>Шрифт.</returns>
		public static Typeface DeserializeTypeface (this BinaryReader reader) {
			var version = reader.ReadInt32();
			// Only newer versions are rejected. Equal or older versions are read with the current
			// layout.
			if (version > VERSION) { throw new FormatException("FontSerializer: Версия не поддерживается."); }
			var font_family = DeserializeFontFamily(reader);
			var font_stretch = FontStretch.FromOpenTypeStretch(reader.ReadInt32());
			var font_style = DeserializeFontStyle(reader);
			var font_weight = FontWeight.FromOpenTypeWeight(reader.ReadInt32());
			return new Typeface(font_family, font_style, font_weight, font_stretch);
		}

		/// <summary>
		/// Десериализация.
		/// </summary>
		/// <param name="reader">Двоичный читатель.</param>
		/// <returns>Стиль шрифта.</returns>
		public static FontStyle DeserializeFontStyle (this BinaryReader reader) {
			var conv = TypeDescriptor.GetConverter(typeof(FontStyle));
			return (FontStyle)conv.ConvertFromString(reader.ReadString());
		}

		/// <summary>
		/// Десериализация.
		/// </summary>
		/// <param name="reader">Двоичный читатель.</param>
		/// <returns>Фамилия шрифта.</returns>
		public static FontFamily DeserializeFontFamily (this BinaryReader reader) {
			var conv = TypeDescriptor.GetConverter(typeof(FontFamily));
			return (FontFamily)conv.ConvertFromString(reader.ReadString());
		}

		/// <summary>
		/// Десериализация.
		/// </summary>
		/// <param name="data">Шрифт в бинарном виде.</param>
		/// <returns>Шрифт.</returns>
		public static Typeface DeserializeTypeface (this byte[] data) {
			using (var reader = new BinaryReader(new MemoryStream(data, false), Encoding.UTF8)) {
				return reader.DeserializeTypeface();
			}
		}
	}
}
