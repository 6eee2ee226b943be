using System.ComponentModel;

namespace PSSDB
{
	/// <summary>
	/// Kind of monitored element. The numeric values are explicit, so new kinds must take unused
	/// numbers.
	/// </summary>
	public enum ElementType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Видеоканал
		/// </summary>
		VideoCh = 1,

		/// <summary>
		/// Видеодекодер
		/// </summary>
		VideoDecoder = 2,

		/// <summary>
		/// Касса
		/// </summary>
		Cash = 3,

		/// <summary>
		/// Прибор Болид
		/// </summary>
		BolidDevice = 4,

		/// <summary>
		/// Прибор Болид
		/// </summary>
		BolidElement = 5,

		/// <summary>
		/// Серверный параметр
		/// </summary>
		SrvDiagnostic = 6

	}

	/// <summary>
	/// Состояние оборудования.
	/// </summary>
	public enum StateType
	{
		/// <summary>
		/// Исправно.
		/// </summary>
		[Description("Исправно")]
		Normal = 0,

		/// <summary>
		/// Не работает.
		/// </summary>
		[Description("Не работает")]
		Crash = 1,

		/// <summary>
		/// Обслуживается.
		/// </summary>
		[Description("Обслуживается")]
		Repair = 2
	}

	/// <summary>
	/// Состояние заявки.
	/// </summary>
	public enum TicketState
	{
		/// <summary>
		/// Создана.
		/// </summary>
		[Description("Создана")]
		Created = 0,

		/// <summary>
		/// Отправлена.
		/// </summary>
		[Description("Отправлена")]
		Send = 1,

		/// <summary>
		/// Получена.
		/// </summary>
		[Description("Получена")]
		SendConfirm = 2,

		/// <summary>
		/// В работе.
		/// </summary>
		[Description("В работе")]
		InWork = 3,

		/// <summary>
		/// Исполнена.
		/// </summary>
		[Description("Исполнена")]
		Completed = 4,

		/// <summary>
		/// Закрыта.
		/// </summary>
		[Description("Закрыта")]
		Closed = 5,

		/// <summary>
		/// Переоткрыта.
		/// </summary>
		[Description("Переоткрыта")]
		ReOpened = 6
	}

	/// <summary>
	/// Тип заявки.
	/// </summary>
	public enum TicketType
	{
		/// <summary>
		/// Автоматические.
		/// </summary>
		[Description("Автоматические")]
		Automatic = 0,

		/// <summary>
		/// Ручные.
		/// </summary>
		[Description("Ручные")]
		Manual = 1,

		/// <summary>
		/// Регламентные.
		/// </summary>
		[Description("Регламентные")]
		Reglament = 2
	}
}
