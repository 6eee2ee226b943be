/*
 * Buffer variant that also exposes its contents directly as a byte array.
 */
namespace PS3Intrf
{
	public interface IPSManagedBuffer : IPSBuffer
	{
		byte[] Data { get; }
	}
}
