using System;
using System.Linq;

namespace SOLLERO
{
	/// <summary>
	/// Общий класс права доступа пользователя. Должен быть унаследован.
	/// </summary>
	[Serializable()]
	public abstract class PSACRight
	{
		/// <summary>
		/// Поле Flags.
		/// </summary>
		public PSACRightTypes f_flags;

		/// <summary>
		/// Роль, владеющая правом.
		/// </summary>
		public PSACRole Role { get; private set; }

		/// <summary>
		/// Имя права.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Поддерживаемые типы прав доступа.
		/// </summary>
		public PSACRightTypes SupportedTypes { get; private set; }

		/// <summary>
		/// Представленные права.
		/// </summary>
		public PSACRightTypes Flags
		{
			get { return f_flags; }
			set
			{
				// Checked before the equality test, so even a no-op assignment on a read-only role
				// throws.
				CheckWritable();
				if (f_flags == value) return;
				// All is the default of PSACRightStdAttribute and means every supported type. For
				// example, on a PSACShownRight All becomes Show (0x1).
				if (value == PSACRightTypes.All) value = this.SupportedTypes;
				// Rejects bits outside SupportedTypes. Setting Execute (0x2) on a right that
				// supports only Show (0x1) gives 0x2 & 0x1 = 0, which differs from 0x2.
				if ((value & this.SupportedTypes) != value) throw new ArgumentOutOfRangeException("value", "PSARight: Неподдерживаемое сочетание флагов.");
				f_flags = value;
			}
		} // Flags
		/// <summary>
		/// Может ли право быть изменено. Следует смотреть в свойство PSACRole.
		/// </summary>
		public bool IsWritable { get { return this.Role.IsWritable; } }

		/// <summary>
		/// Создает право доступа пользователя.
		/// </summary>
		/// <param name="name">Имя права.</param>
		/// <param name="role">Роль, владеющая правом.</param>
		/// <param name="supported_types">Поддерживаемые типы прав.</param>
		protected PSACRight(string name, PSACRole role, PSACRightTypes supported_types)
		{
			if (string.IsNullOrWhiteSpace(name)) throw new ArgumentOutOfRangeException("name");
			if (role == null) throw new ArgumentNullException("role");
			if (supported_types == PSACRightTypes.None) throw new ArgumentOutOfRangeException("supported_types");
			this.Name = name;
			this.Role = role;
			this.SupportedTypes = supported_types;
		} // PSACRight

		/// <summary>
		/// Проверить наличие прав доступа.
		/// </summary>
		/// <param name="types">Типы прав для проверки.</param>
		/// <returns>Возвращает true, если все представленные в types права некоторой роли представлены. Иначе false.</returns>
		public bool Check(PSACRightTypes types)
		{
			// Without this check, None would always pass, since 0 & Flags == 0. All requested bits
			// must be set: with Flags = Read, Check(Read | Write) is false.
			if (types == PSACRightTypes.None) throw new ArgumentOutOfRangeException("types");
			return (types & this.Flags) == types;
		} // CheckAccess

		/// <summary>
		/// Выполняет проверку на запись. Если свойство IsWritable = true, метод не выполняет действий. Иначе выбрасывает исключение.
		/// </summary>
		public void CheckWritable()
		{
			this.Role.CheckWritable();
		} // CheckWritable

		/// <summary>
		/// Создает и возвращает копию права доступа пользователя с иным владельцем.
		/// </summary>
		/// <param name="new_role">Новый владелец прав доступа.</param>
		/// <returns>Копия права доступа пользователя с иным владельцем.</returns>
		public virtual PSACRight MakeCopy(PSACRole new_role) // override-able
		{
			if (new_role == null) throw new ArgumentNullException("new_role");
			// Requires the runtime type to have a public (string, PSACRole) constructor. The copy
			// is not added to new_role's rights list or properties.
			var copy = (PSACRight)Activator.CreateInstance(GetType(), new object[] { this.Name, new_role });
			copy.SupportedTypes = this.SupportedTypes;
			// Written to the field directly, so neither new_role's writability nor the subset rule
			// is checked.
			copy.f_flags = f_flags;
			return copy;
		} // MakeCopy

		/// <summary>
		/// Преобразует право в строку.
		/// </summary>
		/// <returns>Результат преобразования.</returns>
		public override string ToString()
		{
			// Lists each set named flag and skips None and All. For example, Read | Write gives
			// "Name=Read,Write", and no flags gives "Name=".
			return string.Format("{0}={1}", this.Name, string.Join(",", from i in (PSACRightTypes[])Enum.GetValues(typeof(PSACRightTypes)) where i != PSACRightTypes.All && i != PSACRightTypes.None && (this.Flags & i) != 0 select i.ToString()));
		} // ToString
	} // PSACRight
} // SOLLERO
