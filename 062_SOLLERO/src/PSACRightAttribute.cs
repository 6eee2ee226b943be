using System;

namespace SOLLERO
{
	/// <summary>
	/// Атрибут определения свойства аутентификации как универсального права.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public sealed class PSACRightAttribute : Attribute
	{
		/// <summary>
		/// Имя права.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Создает атрибут определения свойства аутентификации как универсального права.
		/// </summary>
		/// <param name="name">Имя права.</param>
		public PSACRightAttribute(string name)
		{
			// A blank name is also rejected by the PSACRight constructor, which receives this name
			// when PSACRole builds its rights.
			if (string.IsNullOrWhiteSpace(name)) throw new ArgumentOutOfRangeException("name");
			this.Name = name;
		} // PSACRightAttribute
	} // PSACRightAttribute
} // SOLLERO
