/*
 * Exposes an integer risk level; unlike the database records, it does not extend IPSDBRecord.
 */
namespace PS3Intrf
{
	public interface IPSDBRiskRecord
	{
		int RiskLevel { get; }
	}
}
