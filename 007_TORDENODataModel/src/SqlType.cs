using System;

namespace TORDENO.DataModel {
	/// <summary>
	/// Класс представляет информацию о типе данных для CLR в стиле БД.
	/// </summary>
	public sealed class SqlType : IEquatable<SqlType> {
		/// <summary>
		/// Тип CLR.
		/// </summary>
		public Type Type { get; private set; }

		/// <summary>
		/// Название типа.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Максимальная длина символьного типа в символах или 0, для остальных.
		/// </summary>
		public int MaxLength { get; private set; }

		/// <summary>
		/// Ёмкость типа.
		/// </summary>
		public SqlTypeCaps Caps { get; private set; }

		/// <summary>
		/// Делегат, возвращающий следующее значение по-умолчанию, либо null.
		/// </summary>
		public Func<object> DefaultValueGenerator { get; private set; }

		/// <summary>
		/// Инициализирует новый экземпляр этого класса.
		/// </summary>
		/// <param name="type">Тип CLR.</param>
		/// <param name="name">Название типа.</param>
		/// <param name="caps">Ёмкость типа.</param>
		/// <param name="default_value_generator">Делегат, возвращающий следующее значение по-умолчанию, либо null.</param>
		/// <param name="max_lenth">Максимальная длина символьного типа в символах или 0, для остальных.</param>
		internal SqlType(Type type, string name, SqlTypeCaps caps,
				Func<object> default_value_generator = null, int max_lenth = 0) {
			#region Защита
			if (type == null) throw new ArgumentNullException("type");
			// Fields are set as each argument passes its check, so a failing check leaves the
			// half-built instance unused.
			Type = type;
			if (name == null) throw new ArgumentNullException("name");
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentException("Название типа не может быть пустым.", "name");
			Name = name;
			Caps = caps;
			if (max_lenth < 0) throw new ArgumentOutOfRangeException("max_length");
			MaxLength = max_lenth;
			#endregion
			DefaultValueGenerator = default_value_generator;
		}

		/// <summary>
		/// Возвращает значение по-умолчанию для данного типа.
		/// </summary>
		/// <returns>Новое значение типа</returns>
		public object GetDefaultValue() {
			// Types built without a generator throw here instead of returning null; a generator
			// itself may still return null, as Xml's does.
			if (DefaultValueGenerator != null) return DefaultValueGenerator();
			throw new DataModelException("Данный тип не поддерживает генерацию значения по-умолчанию.");
		}

		#region Реализация IEquatable<SqlType>
		/// <summary>
		/// Определяет, равен ли данный экземпляр указанному объекту того же типа. 
		/// </summary>
		/// <param name="other">Объект, с которым необходимо сравнить данный экземпляр</param>
		/// <returns>Результат сравнения.</returns>
		public bool Equals(SqlType other) {
			if (object.ReferenceEquals(other, null)) return false;
			// Equality uses the CLR type and name only; MaxLength, Caps and the generator are
			// ignored, so types differing only in those compare equal.
			if (Type != other.Type) return false;
			if (Name != other.Name) return false;
			return true;
		}
		#endregion
		#region Операторы Equals, ==, !=
		/// <summary>
		/// Определяет, равен ли a b.
		/// </summary>
		/// <param name="a">SqlType.</param>
		/// <param name="b">SqlType</param>
		/// <returns>Результат сравнения.</returns>
		public static bool operator ==(SqlType a, SqlType b) {
			// Handles a null left side so that comparing against null does not call Equals on a
			// null reference.
			if (object.ReferenceEquals(a, null)) return object.ReferenceEquals(b, null);
			return a.Equals(b);
		}

		/// <summary>
		/// Определяет, не равен ли a b.
		/// </summary>
		/// <param name="a">SqlType.</param>
		/// <param name="b">SqlType</param>
		/// <returns>Результат сравнения.</returns>
		public static bool operator !=(SqlType a, SqlType b) {
			if (object.ReferenceEquals(a, null)) return !object.ReferenceEquals(b, null);
			return !a.Equals(b);
		}

		/// <summary>
		/// Определяет, равен ли данный экземпляр указанному объекту того же типа.
		/// </summary>
		/// <param name="obj">Объект, с которым необходимо сравнить данный экземпляр</param>
		/// <returns>Результат сравнения.</returns>
		public override bool Equals(object obj) {
			if (object.ReferenceEquals(null, obj)) return false;
			if (!(obj is SqlType)) return false;
			return Equals((SqlType)obj);
		}
		#endregion
		#region Реализация Object
		/// <summary>
		/// Возвращает хэш-код текущего экземпляра.
		/// </summary>
		/// <returns>Хэш-код текущего экземпляра</returns>
		public override int GetHashCode() {
			// Built from the same two members Equals compares, so equal instances give equal hash
			// codes; the sum may wrap around, which unchecked arithmetic allows.
			return Type.GetHashCode() + Name.GetHashCode();
		}

		/// <summary>
		/// Возвращает название типа.
		/// </summary>
		/// <returns>Название типа.</returns>
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
