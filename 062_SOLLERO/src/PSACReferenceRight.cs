using System;

namespace SOLLERO
{
	/// <summary>
	/// Класс права доступа пользователя на редактирование и доступ к справочнику.
	/// </summary>
	[Serializable()]
	public class PSACReferenceRight : PSACRight
	{
		/// <summary>
		/// Доступность чтения.
		/// </summary>
		public bool CanRead
		{
			// A plain reference right supports Read|Write|Delete|Create|Export|Import = 0x33C.
			// Derived classes widen this through the protected constructor's addon_types: Execute
			// for filter forms, Approve for violations.
			get { return this.Check(PSACRightTypes.Read); }
			set
			{
				// Every Can* setter routes through Flags. It throws InvalidOperationException when
				// the owning role is read-only, even when the bit already has the requested value.
				if (value) this.Flags |= PSACRightTypes.Read;
				else this.Flags &= ~PSACRightTypes.Read;
			}
		} // CanRead
		/// <summary>
		/// Доступность записи.
		/// </summary>
		public bool CanWrite
		{
			get { return this.Check(PSACRightTypes.Write); }
			set
			{
				if (value) this.Flags |= PSACRightTypes.Write;
				else this.Flags &= ~PSACRightTypes.Write;
			}
		} // CanWrite
		/// <summary>
		/// Доступность удаления.
		/// </summary>
		public bool CanDelete
		{
			get { return this.Check(PSACRightTypes.Delete); }
			set
			{
				if (value) this.Flags |= PSACRightTypes.Delete;
				else this.Flags &= ~PSACRightTypes.Delete;
			}
		} // CanDelete
		/// <summary>
		/// Доступность создания записи.
		/// </summary>
		public bool CanCreate
		{
			get { return this.Check(PSACRightTypes.Create); }
			set
			{
				if (value) this.Flags |= PSACRightTypes.Create;
				else this.Flags &= ~PSACRightTypes.Create;
			}
		} // CanCreate
		/// <summary>
		/// Доступность экспорта записей.
		/// </summary>
		public bool CanExport
		{
			get { return this.Check(PSACRightTypes.Export); }
			set
			{
				if (value) this.Flags |= PSACRightTypes.Export;
				else this.Flags &= ~PSACRightTypes.Export;
			}
		} // CanExport
		/// <summary>
		/// Доступность импорта записей.
		/// </summary>
		public bool CanImport
		{
			get { return this.Check(PSACRightTypes.Import); }
			set
			{
				if (value) this.Flags |= PSACRightTypes.Import;
				else this.Flags &= ~PSACRightTypes.Import;
			}
		} // CanImport

		/// <summary>
		/// Создает право доступа пользователя на редактирование и доступ к справочнику.
		/// </summary>
		/// <param name="name">Имя права.</param>
		/// <param name="addon_types">Дополнительные типы поддерживаемых прав.</param>
		/// <param name="role">Роль, владеющая правом.</param>
		protected PSACReferenceRight(string name, PSACRole role, PSACRightTypes addon_types)
			: base(name, role, PSACRightTypes.Read | PSACRightTypes.Write | PSACRightTypes.Delete | PSACRightTypes.Create | PSACRightTypes.Export | PSACRightTypes.Import | addon_types)
		{ } // PSACReferenceRight
		/// <summary>
		/// Создает право доступа пользователя на редактирование и доступ к справочнику.
		/// </summary>
		/// <param name="name">Имя права.</param>
		/// <param name="role">Роль, владеющая правом.</param>
		public PSACReferenceRight(string name, PSACRole role)
			: this(name, role, PSACRightTypes.None)
		{ } // PSACReferenceRight
	} // PSACReferenceRight
} // SOLLERO
