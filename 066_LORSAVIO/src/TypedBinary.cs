using System;
using System.IO;

namespace LORSAVIO {
	/// <summary>
	/// Двоичный читатель для типов которые поддерживает TypedBitConverter.
	/// </summary>
	public sealed class TypedBinaryReader : IDisposable {
		/// <summary>
		/// Двоичный читатель.
		/// </summary>
		public BinaryReader Reader { get; private set; }

		/// <summary>
		/// Создание типизированного читателя.
		/// </summary>
		/// <param name="reader">Двоичный читатель.</param>
		public TypedBinaryReader (BinaryReader reader) {
			if (reader == null) { throw new ArgumentNullException("reader"); }
			// The reader is kept as given; Close and Dispose pass through to it.
			Reader = reader;
		}

		/// <summary>
		/// Создание типизированного читателя.
		/// </summary>
		/// <param name="stream">Поток из которого будет произведено чтение.</param>
		public TypedBinaryReader (Stream stream)
			: this(new BinaryReader(stream, TypedBitConverter.DefaultEncoding)) {
		}

		/// <summary>
		/// Чтение типа.
		/// </summary>
		/// <returns>Значение.</returns>
		public object Read () {
			// This reads one value as written by TypedBinaryWriter.Write: a type code followed by
			// its payload.
			return TypedBitConverter.Read(Reader);
		}

		/// <summary>
		/// Закрытие.
		/// </summary>
		public void Close () {
			// Closing a BinaryReader also closes its underlying stream.
			Reader.Close();
		}

		/// <summary>
		/// Освобождение ресурсов.
		/// </summary>
		public void Dispose () {
			Reader.Dispose();
		}
	}

	/// <summary>
	/// Двоичный писатель для типов которые поддерживает TypedBitConverter.
	/// </summary>
	public sealed class TypedBinaryWriter : IDisposable {

		/// <summary>
		/// Двоичный писатель.
		/// </summary>
		public BinaryWriter Writer { get; private set; }

		/// <summary>
		/// Создание типизированного писателя.
		/// </summary>
		/// <param name="writer">Двоичный писатель.</param>
		public TypedBinaryWriter (BinaryWriter writer) {
			if (writer == null) { throw new ArgumentNullException("writer"); }
			Writer = writer;
		}

		/// <summary>
		/// Создание типизированного писателя.
		/// </summary>
		/// <param name="stream">Поток в который будет произведена запись.</param>
		public TypedBinaryWriter (Stream stream)
			: this(new BinaryWriter(stream, TypedBitConverter.DefaultEncoding)) {
		}

		/// <summary>
		/// Запись типа.
		/// </summary>
		/// <param name="value">Значение.</param>
		public void Write (object value) {
			// For an unsupported Object-typed value, the type code and name are written before the
			// exception, so those bytes stay in the stream.
			TypedBitConverter.Write(Writer, value);
		}

		/// <summary>
		/// Сброс.
		/// </summary>
		public void Flush () {
			// Flush keeps the stream open, so it remains usable after saving.
			Writer.Flush();
		}
		/// <summary>
		/// Закрытие.
		/// </summary>
		public void Close () {
			Writer.Close();
		}
		/// <summary>
		/// Освобождение ресурсов.
		/// </summary>
		public void Dispose () {
			Writer.Dispose();
		}
	}
}
