using System;

namespace SOLLERO
{
	/// <summary>
	/// Класс права доступа пользователя на выполнение действий.
	/// </summary>
	[Serializable()]
	public sealed class PSACExecuteRight : PSACRight
	{
		/// <summary>
		/// Доступность выполнения.
		/// </summary>
		public bool CanExecute
		{
			// Goes through the Flags setter, so it throws when the owning role is read-only, even
			// if the bit already has the requested state.
			get { return this.Check(PSACRightTypes.Execute); }
			set
			{
				if (value) this.Flags |= PSACRightTypes.Execute;
				else this.Flags &= ~PSACRightTypes.Execute;
			}
		} // CanExecute

		/// <summary>
		/// Создает право доступа пользователя на выполнение действия.
		/// </summary>
		/// <param name="name">Имя права.</param>
		/// <param name="role">Роль, владеющая правом.</param>
		public PSACExecuteRight(string name, PSACRole role)
			: base(name, role, PSACRightTypes.Execute)
		{ } // PSACSelectRight
	} // PSACExecuteRight
} // SOLLERO
