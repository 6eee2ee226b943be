/*
 * Contract for a disposable byte buffer that reports the allocator it belongs to, its data size
 * and full size, and whether it has been released. Data is copied in and out by offset and size,
 * to or from managed arrays or raw pointers.
 */
using System;

namespace PS3Intrf
{
	public interface IPSBuffer : IDisposable
	{
		IPSAllocator Allocator { get; }

		bool IsReleased { get; }

		int DataSize { get; }

		int FullSize { get; }

		void CopyTo(byte[] dest, int dest_offset, int src_offset, int size);
		void CopyTo(IntPtr dest, int dest_offset, int src_offset, int size);
		void CopyFrom(int dest_offset, byte[] src, int src_offset, int size);
		void CopyFrom(int dest_offset, IntPtr src, int src_offset, int size);

		void Release();
	}
}
