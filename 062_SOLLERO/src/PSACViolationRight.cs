using System;

namespace SOLLERO
{
	/// <summary>
	/// Класс права доступа пользователя на доступ к нарушениям.
	/// </summary>
	[Serializable()]
	public sealed class PSACViolationRight : PSACReferenceRight
	{
		/// <summary>
		/// Доступность подтверждения, устранения нарушений.
		/// </summary>
		public bool CanApprove
		{
			get { return this.Check(PSACRightTypes.Approve); }
			set
			{
				// Supported types are the six reference flags plus Approve, so this setter fails
				// only when the owning role is read-only.
				if (value) this.Flags |= PSACRightTypes.Approve;
				else this.Flags &= ~PSACRightTypes.Approve;
			}
		} // CanApprove

		/// <summary>
		/// Создает право доступа пользователя на доступ к нарушениям.
		/// </summary>
		/// <param name="name">Имя права.</param>
		/// <param name="role">Роль, владеющая правом.</param>
		public PSACViolationRight(string name, PSACRole role)
			: base(name, role, PSACRightTypes.Approve)
		{ } // PSACViolationRights
	} // PSACViolationRight
} // SOLLERO
