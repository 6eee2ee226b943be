using System;

namespace PSSDB
{
	/// <summary>
	/// Введен для того, чтобы не зависеть при отображении сценариев на
	/// клиенте от реального создания объекта-сценария, где могут быть
	/// использованы ресурсы сервера (диалапа, базы данных, например).
	/// </summary>
	public interface IPSScenarioPresentation
	{
		/// <summary>
		/// Presentation defaults that can be read without creating the scenario object itself.
		/// </summary>
		int DefaultCode { get; }
		int DefaultCategoryCode { get; }
		String DefaultCategory { get; }
		String DefaultName { get; }
		String DefaultDescription { get; }
	}
}
