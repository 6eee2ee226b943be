/*
 * Base contract for the buffer allocators, which can be closed as well as disposed.
 */
using System;

namespace PS3Intrf
{
	public interface IPSAllocator : IDisposable
	{
		void Close();
	}
}
