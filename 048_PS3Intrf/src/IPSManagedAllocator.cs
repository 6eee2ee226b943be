/*
 * Allocator whose Alloc returns managed buffers of the requested size.
 */
namespace PS3Intrf
{
	public interface IPSManagedAllocator : IPSAllocator
	{
		IPSManagedBuffer Alloc(int size);
	}
}
