namespace PSSDB
{
	/// <summary>
	/// ЭТО ИНТЕРФЕЙС СЦЕНАРИЕВ, ГДЕ ОТСЛЕЖИВАЮТСЯ ОПЕРАЦИИ КАССИРОВ
	/// И ДВИЖЕНИЕ ПАРТИЙ В АЛКО.
	/// ТО ЕСТЬ МОЖНО ЭТО ИСПОЛЬЗОВАТЬ ДЛЯ ВВЕДЕНИЯ И РЕДАКТИРОВАНИЯ
	/// ПРАВИЛ ПРОВЕРОК.
	/// else - Точка входа для создания сценария.
	/// </summary>
	public interface IPSScenario
	{
		/// <summary>
		/// Checks a single transaction against the given violation type. The returned violation or
		/// the sender is how a hit is reported.
		/// </summary>
		PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender);

		/// <summary>
		/// Document-level counterpart of ProcessTransaction, with the same inputs apart from the
		/// document.
		/// </summary>
		PSDBViolation ProcessDocument(PSDBViolationType vtype, PSDBDocument document, IPSViolationSender sender);

		/// <summary>
		/// Start and Stop bracket the scenario's active period.
		/// </summary>
		void Start();

		void Stop();
	}

}
