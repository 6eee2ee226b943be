namespace PS3Intrf
{
	public interface IPSRecordEditor
	{
		object Record { get; set; }

		event System.EventHandler Changed;

		/// <summary>
		/// Проверяет введенные пользователем данные.
		/// </summary>
		void CheckValues();

		void Refresh();
	}
}
