/*
 * Enum with two values, Global (0) and User (1).
 */
namespace PSSDB
{
	public enum PSPublicParamType
	{
		Global,
		User
	}
}
