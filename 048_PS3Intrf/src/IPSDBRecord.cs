/*
 * Common base for the database records: an untyped wrapper object and an untyped key.
 */
namespace PS3Intrf
{
	public interface IPSDBRecord
	{
		object Wrapper { get; }
		object Key { get; }
	}
}
