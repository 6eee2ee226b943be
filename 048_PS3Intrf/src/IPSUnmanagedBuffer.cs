/*
 * Buffer variant that exposes its memory as a raw pointer.
 */
using System;

namespace PS3Intrf
{
	public interface IPSUnmanagedBuffer : IPSBuffer
	{
		IntPtr Pointer { get; }
	}
}
