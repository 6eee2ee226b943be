namespace PSSDB
{
	/// <summary>
	///Хост нарушений.
	/// </summary>
	public interface IPSViolationSender
	{
		/// <summary>
		/// Receives violations produced by a scenario through the sender argument of the
		/// IPSScenario methods.
		/// </summary>
		void SendViolation(PSDBViolation violation);
	}
}
