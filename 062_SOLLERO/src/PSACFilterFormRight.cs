using System;

namespace SOLLERO
{
	/// <summary>
	/// Класс права доступа пользователя на готовую форму фильтра.
	/// </summary>
	[Serializable()]
	public sealed class PSACFilterFormRight : PSACReferenceRight
	{
		/// <summary>
		/// Доступность формы фильтра.
		/// </summary>
		public bool CanExecute
		{
			get { return Check(PSACRightTypes.Execute); }
			set
			{
				// Supported types are the six reference flags plus Execute, so this setter fails
				// only when the owning role is read-only.
				if (value) Flags |= PSACRightTypes.Execute;
				else Flags &= ~PSACRightTypes.Execute;
			}
		} // CanExecute

		/// <summary>
		/// Создает право доступа пользователя на готовую форму фильтра.
		/// </summary>
		/// <param name="name">Имя права.</param>
		/// <param name="role">Роль, владеющая правом.</param>
		public PSACFilterFormRight(string name, PSACRole role)
			: base(name, role, PSACRightTypes.Execute)
		{ } // PSACFilterFormRight
	} // PSACFilterFormsRight
} // SOLLERO
