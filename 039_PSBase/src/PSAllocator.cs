/*
 * Hands out byte buffers from two sources: managed arrays and unmanaged memory taken with
 * Marshal.AllocHGlobal. A single static instance serves both IPSManagedAllocator and
 * IPSUnmanagedAllocator. The allocator keeps no state of its own, and each buffer tracks its own
 * release. A managed buffer only marks itself released and keeps its array. An unmanaged buffer
 * frees its memory on Release, Dispose or finalization, and after that every copy call throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using PS3Intrf;

namespace PSBase
{
    /// <summary>
    /// Both Alloc overloads are explicit interface members, so callers choose the kind of buffer
    /// through the interface or through the Managed and Unmanaged properties.
    /// </summary>
    public sealed class PSAllocator : IPSManagedAllocator, IPSUnmanagedAllocator
    {
        public static PSAllocator Current { get; private set; }
        public static IPSManagedAllocator Managed { get { return Current; } }
        public static IPSUnmanagedAllocator Unmanaged { get { return Current; } }

        /// <summary>
        /// The type initializer creates the shared instance. Managed and Unmanaged both return this
        /// same object, cast to a different interface.
        /// </summary>
        static PSAllocator()
        {
            Current = new PSAllocator();
        }

        public void Close()
        {
            // пустышка.
        }

        public void Dispose()
        {
            // пустышка.
        }

        IPSManagedBuffer IPSManagedAllocator.Alloc(int size)
        {
            // The size is not checked here, so 0 gives an empty array and a negative size makes
            // the array creation throw.
            return new PSManagedBuffer(this, size);
        }

        IPSUnmanagedBuffer IPSUnmanagedAllocator.Alloc(int size)
        {
            return new PSUnmanagedBuffer(this, size);
        }

        /// <summary>
        /// Wraps the caller's array as it is, so writes through the buffer are seen in the original
        /// array. FullSize comes from its length.
        /// </summary>
        public IPSManagedBuffer Assign(byte[] data)
        {
            return new PSManagedBuffer(this, data);
        }

        /// <summary>
        /// The buffer takes ownership of the pointer. Release passes it to Marshal.FreeHGlobal, so
        /// the memory must come from AllocHGlobal and must not be freed anywhere else.
        /// </summary>
        public IPSUnmanagedBuffer Assign(IntPtr ptr, int size)
        {
            return new PSUnmanagedBuffer(this, ptr, size);
        }
    }

    /// <summary>
    /// Backs a buffer with a managed array. DataSize always equals FullSize, because the whole
    /// array is usable.
    /// </summary>
    sealed class PSManagedBuffer : IPSManagedBuffer
    {
        public byte[] Data { get; private set; }
        public PSAllocator Allocator { get; private set; }
        public bool IsReleased { get; private set; }
        public int DataSize { get { return FullSize; } }
        public int FullSize { get; private set; }
        IPSAllocator IPSBuffer.Allocator { get { return Allocator; } }

        public PSManagedBuffer(PSAllocator allocator, int size)
        {
            if (allocator == null)
                throw new ArgumentNullException("allocator");

            Allocator = allocator;
            Data = new byte[size];
            FullSize = size;
            IsReleased = false;
        }

        public PSManagedBuffer(PSAllocator allocator, byte[] data)
        {
            if (allocator == null)
                throw new ArgumentNullException("allocator");
            if (data == null)
                throw new ArgumentNullException("data");

            Allocator = allocator;
            Data = data;
            FullSize = data.Length;
            IsReleased = false;
        }

        /// <summary>
        /// Only sets the flag and keeps the array, so Data stays readable through the property, but
        /// CopyTo and CopyFrom refuse to run. Calling it again has no further effect.
        /// </summary>
        public void Release()
        {
            IsReleased = true;
        }

        public void Dispose()
        {
            Release();
        }

        /// <summary>
        /// There is no bounds check of its own, so Array.Copy throws ArgumentException when offset
        /// plus size runs past either array.
        /// </summary>
        public void CopyTo(byte[] dest, int dest_offset, int src_offset, int size)
        {
            CheckAccess();
            Array.Copy(Data, src_offset, dest, dest_offset, size);
        }

        public void CopyTo(IntPtr dest, int dest_offset, int src_offset, int size)
        {
            CheckAccess();
            // The destination address is the pointer plus dest_offset. Only the source array's
            // range is checked.
            Marshal.Copy(Data, src_offset, dest + dest_offset, size);
        }

        public void CopyFrom(int dest_offset, byte[] src, int src_offset, int size)
        {
            CheckAccess();
            Array.Copy(src, src_offset, Data, dest_offset, size);
        }

        public void CopyFrom(int dest_offset, IntPtr src, int src_offset, int size)
        {
            CheckAccess();
            Marshal.Copy(src + src_offset, Data, dest_offset, size);
        }

        private void CheckAccess()
        {
            if (Data == null || IsReleased)
                throw new InvalidOperationException("PSManagedBuffer: Буфер уже освобожден.");
        }
    }

    /// <summary>
    /// Wraps a block of unmanaged memory whose size is fixed at construction. The lock makes
    /// Release and all copies run one at a time, so memory cannot be freed while a copy is using
    /// it.
    /// </summary>
    sealed class PSUnmanagedBuffer : IPSUnmanagedBuffer
    {
        /// <summary>
        /// A pointer of zero is what marks the buffer as released, and IsReleased and CheckAccess
        /// both read this value.
        /// </summary>
        private volatile IntPtr f_pointer;

        public IntPtr Pointer { get { return f_pointer; } }
        public PSAllocator Allocator { get; private set; }
        public bool IsReleased { get { return f_pointer == IntPtr.Zero; } }
        public int DataSize { get { return FullSize; } }
        public int FullSize { get; private set; }
        IPSAllocator IPSBuffer.Allocator { get { return Allocator; } }
        private object f_lock = new object();

        public PSUnmanagedBuffer(PSAllocator allocator, int size)
        {
            if (allocator == null)
                throw new ArgumentNullException("allocator");
            if (size <= 0)
                throw new ArgumentOutOfRangeException("size");

            Allocator = allocator;
            f_pointer = Marshal.AllocHGlobal(size);
            FullSize = size;
        }

        /// <summary>
        /// Rejects a null pointer and sizes of zero or less before it takes ownership.
        /// </summary>
        public PSUnmanagedBuffer(PSAllocator allocator, IntPtr ptr, int size)
        {
            if (allocator == null)
                throw new ArgumentNullException("allocator");
            if (ptr == IntPtr.Zero)
                throw new ArgumentNullException("ptr");
            if (size <= 0)
                throw new ArgumentOutOfRangeException("size");

            Allocator = allocator;
            f_pointer = ptr;
            FullSize = size;
        }

        /// <summary>
        /// The finalizer frees the memory if the owner never called Release or Dispose. When a
        /// constructor threw before a pointer was stored, the pointer is still zero and nothing is
        /// freed.
        /// </summary>
        ~PSUnmanagedBuffer()
        {
            Release();
        }

        public void Release()
        {
            if (f_lock != null)
                Monitor.Enter(f_lock);

            // Setting the pointer to zero makes a second Release, or the finalizer that follows,
            // do nothing.
            if (f_pointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(f_pointer);
                f_pointer = IntPtr.Zero;
            }

            if (f_lock != null)
                Monitor.Exit(f_lock);
        }

        public void Dispose()
        {
            Release();
        }

        public void CopyTo(byte[] dest, int dest_offset, int src_offset, int size)
        {
            lock (f_lock)
            {
                CheckAccess();
                // Checks that the range fits inside the block. For example, with FullSize 16,
                // src_offset 10 and size 8, the range ends at 18, which is past 16, so it throws.
                // The destination side is left for Marshal.Copy to check.
                if (src_offset + size > DataSize)
                    throw new ArgumentOutOfRangeException("src_offset,size");
                Marshal.Copy(f_pointer + src_offset, dest, dest_offset, size);
            }
        }

        public void CopyTo(IntPtr dest, int dest_offset, int src_offset, int size)
        {
            lock (f_lock)
            {
                CheckAccess();
                if (src_offset + size > DataSize)
                    throw new ArgumentOutOfRangeException("src_offset,size");
                CopyMemory(dest + dest_offset, f_pointer + src_offset, (uint)size);
            }
        }

        public void CopyFrom(int dest_offset, byte[] src, int src_offset, int size)
        {
            lock (f_lock)
            {
                CheckAccess();
                // For example, dest_offset 12 with size 4 ends exactly at 16 and is allowed, but
                // size 5 throws.
                if (dest_offset + size > DataSize)
                    throw new ArgumentOutOfRangeException("dest_offset,size");
                Marshal.Copy(src, src_offset, f_pointer + dest_offset, size);
            }
        }

        public void CopyFrom(int dest_offset, IntPtr src, int src_offset, int size)
        {
            lock (f_lock)
            {
                CheckAccess();
                if (dest_offset + size > DataSize)
                    throw new ArgumentOutOfRangeException("dest_offset,size");
                // Only the range inside this buffer is checked. The source pointer plus src_offset
                // must have at least size readable bytes.
                CopyMemory(f_pointer + dest_offset, src + src_offset, (uint)size);
            }
        }

        private void CheckAccess()
        {
            if (f_pointer == IntPtr.Zero)
                throw new InvalidOperationException("PSManagedBuffer: Буфер уже освобожден.");
        }

        /// <summary>
        /// Buffer.MemoryCopy is given length as the destination size too, so it never refuses a
        /// copy because of size. Overlapping ranges are handled by that method.
        /// </summary>
        public static unsafe void CopyMemory(IntPtr destination, IntPtr source, uint length)
        {
            // kernel32 exports no CopyMemory (it is a macro), and Mono has no kernel32: copy in managed code.
            Buffer.MemoryCopy((void*)source, (void*)destination, length, length);
        }
    }
}
