namespace SOLLERO
{
	/// <summary>
	/// Перечисление идентификаторов стандартных ролей.
	/// </summary>
	public enum PSACStdRole : byte
	{
		/// <summary>
		/// Администратор.
		/// </summary>
		Administrator = 1,
		/// <summary>
		/// Аналитик.
		/// </summary>
		Analitik = 2,
		/// <summary>
		/// Оператор.
		/// </summary>
		Operator = 3,
	} // PSACStdRole
} // SOLLERO
