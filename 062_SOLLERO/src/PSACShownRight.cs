using System;
using System.Windows;

namespace SOLLERO
{
	/// <summary>
	/// Класс права доступа пользователя на видимость вида.
	/// </summary>
	[Serializable()]
	public sealed class PSACShownRight : PSACRight
	{
		/// <summary>
		/// Отображение вида.
		/// </summary>
		public Visibility Visibility
		{
			// Only Visible sets Show; Hidden and Collapsed both clear it. The getter reports a
			// missing Show as Collapsed, so Hidden reads back as Collapsed.
			get { return this.Check(PSACRightTypes.Show) ? Visibility.Visible : Visibility.Collapsed; }
			set
			{
				if (value == Visibility.Visible) this.Flags |= PSACRightTypes.Show;
				else this.Flags &= ~PSACRightTypes.Show;
			}
		} // Visibility

		/// <summary>
		/// Создает право доступа пользователя на видимость вида.
		/// </summary>
		/// <param name="name">Имя права.</param>
		/// <param name="role">Роль, владеющая правом.</param>
		public PSACShownRight(string name, PSACRole role)
			: base(name, role, PSACRightTypes.Show)
		{ } // PSARightShown
	} // PSACShownRight
} // SOLLERO
