using System;

namespace SOLLERO
{
	/// <summary>
	/// Атрибут определения свойства аутентификации как универсального права стандартной роли. Несколько атрибутов могут быть применены.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public sealed class PSACRightStdAttribute : Attribute
	{
		/// <summary>
		/// Идентификатор стандартной роли, к которой относится атрибут.
		/// </summary>
		public PSACStdRole StdRole { get; private set; }
		/// <summary>
		/// Представленные типы прав доступа.
		/// </summary>
		public PSACRightTypes Flags { get; private set; }

		/// <summary>
		/// Создает атрибут определения свойства аутентификации как универсального права стандартной роли.
		/// </summary>
		/// <param name="std_role">Идентификатор стандартной роли.</param>
		/// <param name="flags">Представленные типы прав доступа.</param>
		public PSACRightStdAttribute(PSACStdRole std_role, PSACRightTypes flags = PSACRightTypes.All)
		{
			this.StdRole = std_role;
			// Not validated here. CreateStdRole assigns it through PSACRight.Flags, which maps All
			// to the right's supported types and throws for bits the right does not support.
			this.Flags = flags;
		} // PSACRightStdAttribute
	} // PSACARightStdAttribute
} // SOLLERO
