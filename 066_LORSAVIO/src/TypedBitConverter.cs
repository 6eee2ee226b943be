/*
 * Converts values of the built-in primitive types, plus TimeSpan and Guid, to and from a binary
 * stream, putting the value's TypeCode as a 32-bit integer before each value so the reader knows
 * how to decode it. The static constructor builds a table once that maps each TypeCode to a pair
 * of delegates, one that writes the value and one that reads it back. Write and Read look up that
 * table. Null, TimeSpan and Guid are handled inline before the lookup. GetBytes and ToObject run
 * the same pair over an in-memory stream, and both sides use UTF-8 so strings and chars read back
 * as they were written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LORSAVIO {
	/// <summary>
	/// Преобразователь в бинарный вид с сохранением типа объекта.
	/// </summary>
	public sealed class TypedBitConverter {
		/// <summary>
		/// Тип, для которого выполняются преобразования.
		/// </summary>
		public TypeCode TypeCode { get; private set; }

		/// <summary>
		/// Получение обработчика преобразований.
		/// </summary>
		/// <param name="tc">Тип.</param>
		/// <returns>Обработчик преобразований.</returns>
		public static TypedBitConverter GetConvertor (TypeCode tc) {
			TypedBitConverter result;
			// Only codes registered in the static constructor are found, so Empty and Object throw
			// here; Write and Read deal with those two before they call this.
			if (!f_conv_map.TryGetValue(tc, out result)) {
				throw new KeyNotFoundException(string.Format("Бинарный преобразователь для {0} не найден.", tc));
			}
			return result;
		}

		/// <summary>
		/// Конвертер в своей секваренции байт.
		/// </summary>
		public Action<BinaryWriter, object> ToConverter { get; private set; }

		/// <summary>
		/// Конвертер в массив байт.
		/// </summary>
		public Func<BinaryReader, object> FromConverter { get; private set; }

		/// <summary>
		/// Создание обработчика преобразований.
		/// </summary>
		/// <param name="type_code">Тип.</param>
		/// <param name="to_converter">Уонвертер в своей секваренции байт.</param>
		/// <param name="from_converter">Конвертер в массив байт.</param>
		public TypedBitConverter (TypeCode type_code, Action<BinaryWriter, object> to_converter, Func<BinaryReader, object> from_converter) {
			// Rejecting null delegates means Write and Read can invoke the stored converters
			// without checks.
			if (to_converter == null) { throw new ArgumentNullException("to_converter"); }
			if (from_converter == null) { throw new ArgumentNullException("from_converter"); }
			TypeCode = type_code;
			ToConverter = to_converter;
			FromConverter = from_converter;
		}

		/// <summary>
		/// Filled only by the static constructor and only read afterwards.
		/// </summary>
		private static Dictionary<TypeCode, TypedBitConverter> f_conv_map;
		/// <summary>
		/// Кодировка с которой работает TypedBitConverter.
		/// </summary>
		public static readonly Encoding DefaultEncoding;

		static TypedBitConverter () {
			// двоичный писатель сам прокручивает позицию в потоке
			DefaultEncoding = Encoding.UTF8;
			f_conv_map = new Dictionary<TypeCode, TypedBitConverter>();
			Add(TypeCode.Boolean, (writer, value) => writer.Write((bool)value), reader => reader.ReadBoolean());
			Add(TypeCode.Byte, (writer, value) => writer.Write((byte)value), reader => reader.ReadByte());
			Add(TypeCode.Char, (writer, value) => writer.Write((char)value), reader => reader.ReadChar());
			// ToBinary packs ticks and DateTimeKind into one Int64, so FromBinary restores the
			// kind as well as the time.
			Add(TypeCode.DateTime, (writer, value) => writer.Write(((DateTime)value).ToBinary()), reader => DateTime.FromBinary(reader.ReadInt64()));
			// DBNull carries no payload: only its type code is in the stream, and reading returns
			// the shared DBNull.Value.
			Add(TypeCode.DBNull, (writer, value) => { }, reader => DBNull.Value);
			Add(TypeCode.Decimal, (writer, value) => writer.Write((decimal)value), reader => reader.ReadDecimal());
			Add(TypeCode.Double, (writer, value) => writer.Write((double)value), reader => reader.ReadDouble());
			Add(TypeCode.Int16, (writer, value) => writer.Write((short)value), reader => reader.ReadInt16());
			Add(TypeCode.Int32, (writer, value) => writer.Write((int)value), reader => reader.ReadInt32());
			Add(TypeCode.Int64, (writer, value) => writer.Write((long)value), reader => reader.ReadInt64());
			Add(TypeCode.SByte, (writer, value) => writer.Write((sbyte)value), reader => reader.ReadSByte());
			Add(TypeCode.Single, (writer, value) => writer.Write((float)value), reader => reader.ReadSingle());
			Add(TypeCode.String, (writer, value) => writer.Write((string)value), reader => reader.ReadString());
			Add(TypeCode.UInt16, (writer, value) => writer.Write((ushort)value), reader => reader.ReadUInt16());
			Add(TypeCode.UInt32, (writer, value) => writer.Write((uint)value), reader => reader.ReadUInt32());
			Add(TypeCode.UInt64, (writer, value) => writer.Write((ulong)value), reader => reader.ReadUInt64());
		}

		private static void Add (TypeCode type_code, Action<BinaryWriter, object> to_converter, Func<BinaryReader, object> from_converter) {
			// Dictionary.Add throws on a duplicate key, so registering one TypeCode twice makes
			// type initialization fail.
			f_conv_map.Add(type_code, new TypedBitConverter(type_code, to_converter, from_converter));
		}

		/// <summary>
		/// Записать типизированое значения.
		/// </summary>
		/// <param name="writer">Двоичный писатель.</param>
		/// <param name="value">Значение.</param>
		public static void Write (BinaryWriter writer, object value) {
			if (writer == null) { throw new ArgumentNullException("writer"); }
			// Null maps to TypeCode.Empty, which Read turns back into null.
			var type_code = value != null ? Type.GetTypeCode(value.GetType()) : TypeCode.Empty;
			var type_code_raw = (int)type_code;
			// The code always comes first; for example an int is written as the Int32 code
			// followed by four value bytes, eight bytes in all.
			writer.Write(type_code_raw);
			if (type_code == TypeCode.Empty) { return; }
			if (type_code == TypeCode.Object) {
				// Only the short type name is stored, and Read compares against that same short
				// name.
				writer.Write(value.GetType().Name);
				if (value is TimeSpan) {
					// The recursive call writes the milliseconds as a Double with its own type
					// code, which is what Read expects when it decodes a TimeSpan.
					Write(writer, ((TimeSpan)value).TotalMilliseconds);
				}
				else if (value is Guid) {
					// BinaryWriter writes the array without a length prefix; Read depends on a
					// Guid always being 16 bytes.
					writer.Write(((Guid)value).ToByteArray());
				} else {
					// Any other Object type is rejected, and by this point the type code and the
					// name are already in the stream.
					throw new KeyNotFoundException(string.Format("TypedBitConverter не поддерживает {0}.", value.GetType().Name));
				}
			} else {
				GetConvertor(type_code).ToConverter(writer, value);
			}
		}

		/// <summary>
		/// Прочитать типизированное значения.
		/// </summary>
		/// <param name="reader">Двоичный читатель.</param>
		/// <returns>Значение.</returns>
		public static object Read (BinaryReader reader) {
			if (reader == null) { throw new ArgumentNullException("reader"); }
			var type_code = (TypeCode)reader.ReadInt32();
			if (type_code == TypeCode.Empty) { return null; }
			if (type_code == TypeCode.Object) {
				var full_name = reader.ReadString();
				if (typeof(TimeSpan).Name == full_name) {
					// The cast holds because the writer stored the milliseconds as a Double.
					return TimeSpan.FromMilliseconds((double)Read(reader));
				}
				if (typeof(Guid).Name == full_name) {
					return new Guid(reader.ReadBytes(16));
				}
				throw new KeyNotFoundException(string.Format("TypedBitConverter не поддерживает {0}.", full_name));
			}
			// A type code that is not in the table throws KeyNotFoundException from GetConvertor.
			var conv = GetConvertor(type_code);
			return conv.FromConverter(reader);
		}

		/// <summary>
		/// Получить бинарное представление объекта.
		/// </summary>
		public static byte[] GetBytes (object value) {
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream, DefaultEncoding);
			Write(writer, value);
			// Flushing pushes any buffered bytes into the stream before ToArray copies it.
			writer.Flush();
			return stream.ToArray();
		}

		/// <summary>
		/// Создание объекта из бинарного представления.
		/// </summary>
		/// <param name="data">Двоичное представление.</param>
		/// <returns>Объект.</returns>
		public static object ToObject (byte[] data) {
			if (data == null) { throw new ArgumentNullException("data"); }
			var reader = new BinaryReader(new MemoryStream(data, false), DefaultEncoding);
			// Only the first value is decoded, and any bytes after it are ignored.
			return Read(reader);
		}
	}
}
