/*
 * Allocator producing unmanaged buffers, either newly allocated or assigned over an existing
 * pointer and size.
 */
using System;

namespace PS3Intrf
{
	public interface IPSUnmanagedAllocator : IPSAllocator
	{
		IPSUnmanagedBuffer Alloc(int size);
		IPSUnmanagedBuffer Assign(IntPtr ptr, int size);
	}
}
