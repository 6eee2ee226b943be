using System;

namespace SOLLERO
{
	/// <summary>
	/// Возможные типы прав доступа пользователей.
	/// </summary>
	[Flags()]
	public enum PSACRightTypes : uint
	{
		/// <summary>
		/// Нет прав.
		/// </summary>
		None = 0,
		/// <summary>
		/// Права на просмотр.
		/// </summary>
		Show = 0x00000001,
		/// <summary>
		/// Права на выполнение.
		/// </summary>
		Execute = 0x00000002,
		/// <summary>
		/// Права на чтение.
		/// </summary>
		Read = 0x00000004,
		/// <summary>
		/// Права на запись.
		/// </summary>
		Write = 0x00000008,
		/// <summary>
		/// Права на удаление.
		/// </summary>
		Delete = 0x00000010,
		/// <summary>
		/// Права на создание.
		/// </summary>
		Create = 0x00000020,
		/// <summary>
		/// Права на подтверждения, устранения нарушений.
		/// </summary>
		Approve = 0x00000040,
		/// <summary>
		/// Права на администрирование.
		/// </summary>
		Administration = 0x0000080,
		/// <summary>
		/// Права на экспорт.
		/// </summary>
		Export = 0x00000100,
		/// <summary>
		/// Права на Импорт.
		/// </summary>
		Import = 0x00000200,
		/// <summary>
		/// Права на действия с раскладками.
		/// </summary>
		LayoutAdmin = 0x00000400,
		/// <summary>
		/// Все права. Префиксная обработка.
		/// </summary>
		All = 0xFFFFFFFF
	} // PSACRightTypes
} // SOLLERO
