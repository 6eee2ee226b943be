using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace LORSAVIO {
	/// <summary>
	/// Бинарная сериализация.
	/// </summary>
	public static class PSBinary {

		/// <summary>
		/// Создать экземпляр бинарного форматтера.
		/// </summary>
		/// <returns>Бинарный форматтер.</returns>
		public static IFormatter CreateBinaryFormatter () {
			// Simple assembly format lets deserialization load assemblies by simple name, and the
			// binder falls back to matching loaded assemblies by short name. A changed assembly
			// version therefore does not by itself stop data from being read.
			return new BinaryFormatter {
				AssemblyFormat = FormatterAssemblyStyle.Simple,
				Binder = new PSNonExactSerializationBinder()
			};
		}


		/// <summary>
		/// Выполняет бинарную сериализацию объекта в переданный поток.
		/// </summary>
		/// <param name="stream">Поток для записи сериализованного объекта.</param>
		/// <param name="obj">Сериализуемый объект.</param>
		public static void Serialize (Stream stream, object obj) {
			if (stream == null) { throw new ArgumentNullException("stream"); }
			if (obj == null) { throw new ArgumentNullException("obj"); }
			// Every call creates a new formatter, so no formatter state is shared between calls.
			var formatter = CreateBinaryFormatter();
			formatter.Serialize(stream, obj);
		}

		/// <summary>
		/// Выполняет бинарную сериализацию объекта в переданный поток.
		/// </summary>
		/// <param name="file_name">Имя файла для записи сериализованного объекта.</param>
		/// <param name="obj">Сериализуемый объект.</param>
		public static void Serialize (string file_name, object obj) {
			// FileMode.Create truncates an existing file, and FileShare.None keeps other openers
			// out until writing ends.
			using (var file = new FileStream(file_name, FileMode.Create, FileAccess.Write, FileShare.None)) {
				Serialize(file, obj);
			}
		}

		/// <summary>
		/// Выполняет бинарную сериализацию объекта в массив.
		/// </summary>
		/// <param name="obj">Сериализуемый объект.</param>
		/// <returns>Сериализованный объект в виде массива байт.</returns>
		public static byte[] Serialize (object obj) {
			using (var stream = new MemoryStream()) {
				Serialize(stream, obj);
				// ToArray copies only the written bytes, not the buffer's spare capacity.
				var data = stream.ToArray();
				return data;
			}
		}

		/// <summary>
		/// Выполняет десериализацию объекта из переданного потока.
		/// </summary>
		/// <param name="stream">Поток из которого будет выполнено чтение.</param>
		/// <returns>Десериализованный объект.</returns>
		public static object Deserialize (Stream stream) {
			if (stream == null) { throw new ArgumentNullException("stream"); }
			var formatter = CreateBinaryFormatter();
			var obj = formatter.Deserialize(stream);
			return obj;
		}

		/// <summary>
		/// Выполняет десериализацию объекта из переданного файла.
		/// </summary>
		/// <param name="file_name">Имя файла из которого будет выполнено чтение.</param>
		/// <returns>Десериализованный объект.</returns>
		public static object Deserialize (string file_name) {
			// Read sharing lets other readers open the same file at the same time.
			using (var file = new FileStream(file_name, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				return Deserialize(file);
			}
		}

		/// <summary>
		/// Выполняет десериализацию объекта из переданного массива.
		/// </summary>
		/// <param name="data">Массив данных из которого будет выполнено чтение.</param>
		/// <returns>Десериализованный объект.</returns>
		public static object Deserialize (byte[] data) {
			using (var stream = new MemoryStream(data, false)) {
				return Deserialize(stream);
			}
		}
	}
}
