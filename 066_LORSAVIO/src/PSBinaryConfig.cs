using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace LORSAVIO {
	/// <summary>
	/// Поле конфигурации для сохранения/загрузки.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class PSBinaryConfigFieldAttribute : Attribute { }


	/// <summary>
	/// Загрузка/сохранение конфигурации.
	/// Для стабильности работы конфигурация сохраняется/загружается ТОЛЬКО для помеченных полей-свойств - PSBinaryConfigField
	/// </summary>
	public static class PSBinaryConfig {

		/// <summary>
		/// Сохранить конфигурацию.
		/// </summary>
		/// <param name="writer">Типизированный двоичный писатель.</param>
		/// <param name="obj">Объект конфигурации.</param>
		public static void Save (TypedBinaryWriter writer, object obj) {
			if (writer == null) { throw new ArgumentNullException("writer"); }
			if (obj == null) { throw new ArgumentNullException("obj"); }
			var properties = GetProperties(obj).ToArray();
			// Layout is the property count, then a name and typed value pair for each property.
			// Names, not positions, tie values to properties, so reordering or adding marked
			// properties keeps older data loadable.
			writer.Write(properties.Length);
			foreach (var prop in properties) {
				writer.Write(prop.Name);
				// Each value goes through TypedBitConverter, so a marked property must hold null
				// or a type it supports. Any other value throws in the middle of the output.
				writer.Write(prop.GetValue(obj));
			}
		}

		/// <summary>
		/// Сохранить конфигурацию.
		/// </summary>
		/// <param name="writer">Двоичный писатель.</param>
		/// <param name="obj">Объект конфигурации.</param>
		public static void Save (BinaryWriter writer, object obj) {
			var obj_writer = new TypedBinaryWriter(writer);
			Save(obj_writer, obj);
			// Flush pushes the buffered bytes out without disposing the caller's writer, so the
			// caller's stream stays open.
			obj_writer.Flush();
		}

		/// <summary>
		/// Сохранить конфигурацию.
		/// </summary>
		/// <param name="stream">Поток для записи.</param>
		/// <param name="obj">Объект конфигурации.</param>
		public static void Save (Stream stream, object obj) {
			var writer = new TypedBinaryWriter(stream);
			Save(writer, obj);
			writer.Flush();
		}

		/// <summary>
		/// Сохранить конфигурацию.
		/// </summary>
		/// <param name="obj">Объект конфигурации.</param>
		/// <returns>Массив байт для записи.</returns>
		public static byte[] Save (object obj) {
			using (var stream = new MemoryStream()) {
				Save(stream, obj);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Загрузить конфигурацию.
		/// </summary>
		/// <param name="reader">Типизированный двоичный читатель.</param>
		/// <param name="obj">Объект конфигурации.</param>
		public static void Load (TypedBinaryReader reader, object obj) {
			if (reader == null) { throw new ArgumentNullException("reader"); }
			if (obj == null) { throw new ArgumentNullException("obj"); }
			var properties = GetProperties(obj).ToDictionary(i => i.Name);
			// Every saved pair is read in full, even when no marked property has that name, so the
			// position stays aligned for the next pair. Properties absent from the data keep their
			// current values.
			var count = (int)reader.Read();
			for (var i = 0; i < count; i++) {
				var name = (string)reader.Read();
				var value = reader.Read();
				PropertyInfo prop;
				if (properties.TryGetValue(name, out prop)) {
					// SetValue throws when the stored value cannot be assigned to the property,
					// for example after the property's type has changed.
					prop.SetValue(obj, value);
				}
			}
		}

		/// <summary>
		/// Загрузить конфигурацию.
		/// </summary>
		/// <param name="reader">Двоичный читатель.</param>
		/// <param name="obj">Объект конфигурации.</param>
		public static void Load (BinaryReader reader, object obj) {
			Load(new TypedBinaryReader(reader), obj);
		}

		/// <summary>
		/// Загрузить конфигурацию.
		/// </summary>
		/// <param name="stream">Поток для чтения.</param>
		/// <param name="obj">Объект конфигурации.</param>
		public static void Load (Stream stream, object obj) {
			Load(new TypedBinaryReader(stream), obj);
		}

		/// <summary>
		/// Загрузить конфигурацию.
		/// </summary>
		/// <param name="data">Массив байт для чтения.</param>
		/// <param name="obj">Объект конфигурации.</param>
		public static void Load (byte[] data, object obj) {
			using (var stream = new MemoryStream(data, false)) {
				Load(stream, obj);
			}
		}

		/// <summary>
		/// Non-public instance properties count as well; only those marked with PSBinaryConfigField
		/// are used. Two marked properties with the same name make ToDictionary in Load throw.
		/// </summary>
		private static IEnumerable<PropertyInfo> GetProperties (object obj) {
			return obj.GetType()
				.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Where(i => i.GetCustomAttribute<PSBinaryConfigFieldAttribute>() != null);
		}
	}
}
