using System;

namespace SOLLERO
{
	/// <summary>
	/// Класс права доступа пользователя на действия с раскладками.
	/// </summary>
	[Serializable()]
	public sealed class PSACLayoutRight : PSACRight
	{
		/// <summary>
		/// Является ли пользователь администратором раскладок.
		/// </summary>
		public bool IsAdmin
		{
			get { return this.Check(PSACRightTypes.LayoutAdmin); }
			set
			{
				// LayoutAdmin is the only supported type, so Flags is either None or LayoutAdmin;
				// assigning All through Flags also yields LayoutAdmin.
				if (value) this.Flags |= PSACRightTypes.LayoutAdmin;
				else this.Flags &= ~PSACRightTypes.LayoutAdmin;
			}
		} // IsAdmin

		/// <summary>
		/// Создает право доступа пользователя на действия с раскладками.
		/// </summary>
		/// <param name="name">Имя права.</param>
		/// <param name="role">Роль, владеющая правом.</param>
		public PSACLayoutRight(string name, PSACRole role)
			: base(name, role, PSACRightTypes.LayoutAdmin)
		{ } // PSACLayoutRights
	} // PSACLayoutRight
} // SOLLERO
