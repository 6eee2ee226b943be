/*
 * Pools managed byte arrays so they can be used again instead of being allocated fresh. Alloc
 * takes the smallest pooled array that is big enough, or makes an exact-size one, and hands it out
 * with DataSize set to the size requested. Release on a buffer calls Pool, which puts the buffer
 * back into a list kept in ascending order of array length. Dispose on a buffer removes it from
 * the pool for good. Every change to the pool and to a buffer's state happens under a lock on the
 * pool list. A timer traces pool statistics every five seconds until Close stops it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using PS3Intrf;

namespace PSBase
{
    public sealed class PSBufferManager : IPSManagedAllocator
    {
        private volatile bool f_closed;
        private Timer f_timer;
        /// <summary>
        /// This list is kept sorted by array length from smallest to largest, and it also serves as
        /// the lock object for the whole manager.
        /// </summary>
        private List<Buffer> f_pool = new List<Buffer>();

        public PSBufferManager()
        {
            // The first statistics trace runs 5 seconds after construction and then every 5
            // seconds.
            f_timer = new Timer(Service, null, 5000, 5000);
        }

        #region IPSAllocator

        public IPSManagedBuffer Alloc(int size)
        {
            if (size <= 0)
                throw new ArgumentOutOfRangeException("size");
            
            lock (f_pool)
            {
                if (f_closed)
                    throw new InvalidOperationException("Buffer manager is closed.");
                
                // Because the list is sorted, the first match is the smallest array that fits. For
                // example, with a pool of 64, 256 and 1024 and a request for 100, the 256 array is
                // taken, giving DataSize 100 and FullSize 256.
                var buffer = f_pool.FirstOrDefault(i => i.FullSize >= size);
                if (buffer == null)
                    buffer = new Buffer(this, size, size);
                else
                {
                    f_pool.Remove(buffer);
                    buffer.f_state = Buffer.State.Allocated;
                    // A reused buffer's DataSize is set to the new request, and its array is not
                    // cleared, so it may still hold bytes from its earlier use.
                    buffer.f_data_size = size;
                }
                
                return buffer;
            }            
        }

        /// <summary>
        /// Stops the timer and empties the pool. Buffers already handed out keep working, but
        /// releasing them after this no longer puts them back in the pool.
        /// </summary>
        public void Close()
        {
            lock (f_pool)
            {
                if (!f_closed)
                {
                    f_closed = true;
                    f_timer.Dispose();
                    f_pool.Clear();
                }
            }
        }

        public void Dispose()
        {
            Close();
        }

        #endregion

        private void Pool(Buffer buffer)
        {
            lock (f_pool)
            {
                // The state is set before checking whether the manager is closed, so a buffer
                // released after Close still reports IsReleased.
                buffer.f_state = Buffer.State.Pooled;

                // Не делаем пул при закрытом менеджере.
                if (f_closed)
                    return;

                buffer.f_idle_tick = Environment.TickCount;
                int i = 0;
                // Finds the first entry that is not shorter than this buffer and inserts in front
                // of it, which keeps the order. For example, inserting 256 into 64, 256 puts it at
                // index 1, in front of the existing 256.
                while(i < f_pool.Count && buffer.f_data.Length > f_pool[i].f_data.Length)
                    ++i;
                f_pool.Insert(i, buffer);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It takes the pool lock so the counts it traces match a
        /// single state of the list.
        /// </summary>
        private void Service(object state)
        {
            lock (f_pool)
            {
                if (f_closed)
                    return;
                Trace.WriteLine(String.Format("Buffer manager: count={0}", f_pool.Count));
                if (f_pool.Count > 0)
                    Trace.WriteLine(String.Format("Buffer manager: size={0}, min={1}, max={2}", f_pool.Sum(i => i.FullSize), f_pool.Min(i => i.FullSize), f_pool.Max(i => i.FullSize)));
            }
        }

        private sealed class Buffer : IPSManagedBuffer
        {
            public enum State { Allocated, Pooled, Disposed }

            public PSBufferManager Allocator { get; private set; }
            public byte[] Data { get { return f_data; } }
            public int DataSize { get { return f_data_size; } }
            public int FullSize { get { return f_data.Length; } }
            /// <summary>
            /// Both Pooled and Disposed count as released.
            /// </summary>
            public bool IsReleased { get { return f_state != State.Allocated; } }
            IPSAllocator IPSBuffer.Allocator { get { return Allocator; } }

            internal volatile State f_state;
            internal int f_idle_tick = Int32.MaxValue;
            internal int f_data_size;
            internal byte[] f_data;

            internal Buffer(PSBufferManager allocator, int size, int full_size)
            {
                Allocator = allocator;
                f_state = State.Allocated;
                f_data = new byte[full_size];
                f_data_size = size;
            }

            #region Copy from/to

            /// <summary>
            /// Bounds are checked against DataSize, the size that was requested, and not against
            /// the length of the array. For example, a 256 array handed out for 100 rejects 50
            /// bytes at offset 60, because the range ends at 110, which is past 100.
            /// </summary>
            public void CopyFrom(int dest_offset, IntPtr src, int src_offset, int size)
            {
                if ((dest_offset + size) > f_data_size)
                    throw new ArgumentOutOfRangeException("size");
                Marshal.Copy(src + src_offset, f_data, dest_offset, size);
            }

            public void CopyFrom(int dest_offset, byte[] src, int src_offset, int size)
            {
                if ((dest_offset + size) > f_data_size)
                    throw new ArgumentOutOfRangeException("size");
                Array.Copy(src, src_offset, f_data, dest_offset, size);
            }

            public void CopyTo(IntPtr dest, int dest_offset, int src_offset, int size)
            {
                if ((src_offset + size) > f_data_size)
                    throw new ArgumentOutOfRangeException("size");
                Marshal.Copy(f_data, src_offset, dest + dest_offset, size);
            }

            public void CopyTo(byte[] dest, int dest_offset, int src_offset, int size)
            {
                if ((src_offset + size) > f_data_size)
                    throw new ArgumentOutOfRangeException("size");
                Array.Copy(f_data, src_offset, dest, dest_offset, size);
            }

            #endregion

            /// <summary>
            /// Marks the buffer for good and takes it out of the pool, so Alloc can never hand it
            /// out again. The inner lock is on the same object and is allowed because Monitor locks
            /// are reentrant. Calling Dispose again does nothing.
            /// </summary>
            public void Dispose()
            {
                lock (Allocator.f_pool)
                {
                    if (f_state != State.Disposed)
                    {
                        f_state = State.Disposed;
                        lock (Allocator.f_pool)
                            Allocator.f_pool.Remove(this);
                    }
                }
            }

            /// <summary>
            /// Puts the buffer back in the pool. A second Release before the next Alloc throws, and
            /// so does a Release after Dispose.
            /// </summary>
            public void Release()
            {
                lock (Allocator.f_pool)
                {
                    if (f_state == State.Disposed)
                        throw new ObjectDisposedException("Buffer");
                    if (f_state == State.Pooled)
                        throw new InvalidOperationException("Buffer is already in pool.");
                    Allocator.Pool(this);
                }
            }
        }
    }
}
