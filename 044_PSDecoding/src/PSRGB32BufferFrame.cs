/*
 * Wraps an RGB32 buffer that is supplied from outside and exposes it as a media frame and a
 * read-only buffer, without copying the pixels. Width and height come from the header, and the
 * stride is derived from the header's width and bit depth. A release flag that is set only once is
 * read through Interlocked, while a separate lock guards the pointer itself. Copy calls,
 * ReleaseData and the Lock/Unlock pair all use that lock, so the pointer cannot be cleared while a
 * copy or a lock holder is using it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using PS3Intrf;
using PSBase;
using PSVideoIntrf;

namespace PSDecoding
{
	/// <summary>
	/// Кадр 32 битного растра в формате RGB, который может хранить сырые данные,
	/// преобразованный кадр.
	/// </summary>
	internal sealed unsafe class PSRGB32BufferFrame : IPSBufferFrame, IPSMediaFrame, IPSUnmanagedBuffer, IPSBuffer, IDisposable
	{
		#region Доработка

		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true)]
		public static extern void CopyMemory(IntPtr destination, IntPtr source, uint length);

		#endregion

		#region × Members

		/// <summary>
		/// Release flag: 0 while the frame is live, 1 after ReleaseData. It is only read and
		/// written through Interlocked.
		/// </summary>
		private int f_is_realeased;
		/// <summary>
		/// Points at the caller's memory. Releasing only sets this to zero and frees nothing.
		/// </summary>
		private IntPtr f_buffer;
		private object f_release_lock = new object();
		private volatile bool f_is_processed;

		/// <summary>
		/// Инициализирует новый RGB32-растровый кадр.
		/// </summary>
		/// <param name="source">Источник.</param>
		/// <param name="source_frame">Исходный кадр.</param>
		/// <param name="header">Заголовок кадра.</param>
		/// <param name="buffer">Буфер.</param>
		public PSRGB32BufferFrame(IPSMediaFrameSource source, IPSMediaFrame source_frame, DirectShow.BitmapInfoHeader header, IntPtr buffer)
		{
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}

			if (source_frame == null)
			{
				throw new ArgumentNullException(nameof(source_frame));
			}

			if (header == null)
			{
				throw new ArgumentNullException(nameof(header));
			}

			if (buffer == IntPtr.Zero)
			{
				throw new ArgumentNullException(nameof(buffer));
			}

			f_buffer = buffer;	
			Header = header;
			Source = source;
			SourceFrame = source_frame;
			// Rounds the bit depth before dividing by 8. For example, with BitCount 32 the
			// remainder is 0, so Width 640 gives 640*32/8 = 2560 bytes. With BitCount 12 the value
			// becomes 12+4 = 16, giving 2 bytes per pixel.
			Stride = header.Width * (header.BitCount + (header.BitCount % 8)) / 8;
		}

		/// <summary>
		/// Возвращает указатель на сырой буфер кадра (возможно <see cref="IntPtr.Zero"/>),который
		/// содержит заголовок и данные растра.
		/// </summary>
		public IntPtr Buffer =>
			(Interlocked.CompareExchange(ref f_is_realeased, 0, 0) == 0) ? f_buffer : IntPtr.Zero;

		#endregion

		#region PSM7 Members

		public PSFrameFormat Format => PSFrameFormat.RGB32;

		#region IPSProceesFrame Members

		public DirectShow.BitmapInfoHeader Header { get; }

		#endregion

		#region IPSUnmanagedBuffer Members

		IntPtr IPSUnmanagedBuffer.Pointer =>
			Buffer;

		#endregion

		#region IPSBuffer Members

		IPSAllocator IPSBuffer.Allocator => null;

		/// <summary>
		/// Compare-exchanging 1 with 1 reads the flag atomically without changing it.
		/// </summary>
		bool IPSBuffer.IsReleased =>
			(Interlocked.CompareExchange(ref f_is_realeased, 1, 1) == 1);

		/// <summary>
		/// HeadSize is always 0 here, so this equals the bitmap size the header reports.
		/// </summary>
		int IPSBuffer.DataSize => HeadSize + Header.GetBitmapSize();

		int IPSBuffer.FullSize => HeadSize + Header.GetBitmapSize();
		#endregion

		#region IPSMediaFrame Members

		public IPSMediaFrameSource Source { get; }

		public IPSMediaFrame SourceFrame { get; }

		public PSMediaTask Task => SourceFrame.Task;

		public PSFrameMajorType MajorType => PSFrameMajorType.Video;

		public PSFrameType Type => PSFrameType.Unknown;

		public bool NeedRotate => true;

		public DateTime? Position => SourceFrame.Position;

		public IPSBuffer Data => this;

		public int Width => Header.Width;

		public int Height => Header.Height;

		public int Stride { get; }

		public bool IsHeadIncluded => false;

		public int HeadSize => 0;

		public bool IsProcessed => f_is_processed;

		#endregion

		public void ReleaseData()
		{
			// Only the first call moves the flag from 0 to 1, so later calls do nothing. Taking
			// the lock makes this wait for any copy or Lock holder to finish before the pointer is
			// cleared.
			if (Interlocked.CompareExchange(ref f_is_realeased, 1, 0) == 0)
			{
				lock (f_release_lock)
				{
					f_buffer = IntPtr.Zero;
				}
			}
		}

		public void SetProcessed() =>
			f_is_processed = true;

		#endregion

		#region IPSDataSegment Members

		void IPSBuffer.CopyTo(byte[] dest, int dest_offset, int src_offset, int size)
		{
			lock (f_release_lock)
			{
				if (f_buffer == IntPtr.Zero)
				{
					throw new InvalidOperationException($"{nameof(PSRGB32BufferFrame)}: Already released.");
				}
				// Offsets and size are used as given, so the caller keeps them within DataSize.
				Marshal.Copy((IntPtr)f_buffer + src_offset, dest, dest_offset, size);
			}
		}

		void IPSBuffer.CopyTo(IntPtr dest, int dest_offset, int src_offset, int size)
		{
			lock (f_release_lock)
			{
				if (f_buffer == IntPtr.Zero)
				{
					throw new InvalidOperationException($"{nameof(PSRGB32BufferFrame)}: Already released.");
				}
				CopyMemory(dest + dest_offset, (IntPtr)f_buffer + src_offset, (uint)size);
			}
		}

		void IPSBuffer.CopyFrom(int dest_offset, byte[] src, int src_offset, int size)
		{
			// Writing into the frame is refused, which keeps the wrapped memory read-only through
			// this interface.
			throw new NotSupportedException();
		}

		void IPSBuffer.CopyFrom(int dest_offset, IntPtr src, int src_offset, int size)
		{
			throw new NotSupportedException();
		}

		void IPSBuffer.Release() =>
			ReleaseData();

		#endregion

		#region IDisposable Members

		void IDisposable.Dispose() =>
			ReleaseData();

		#endregion

		/// <summary>
		/// On true the monitor stays held, which blocks ReleaseData until Unlock is called. Call
		/// Unlock only after a true result and on the same thread, as Monitor.Exit requires.
		/// </summary>
		public bool Lock()
		{
			Monitor.Enter(f_release_lock);
			var result = f_buffer != IntPtr.Zero;
			if (!result)
			{
				// A frame that is already released returns false with the monitor freed, so no
				// Unlock is needed.
				Monitor.Exit(f_release_lock);
			}
			return result;
		}

		public void Unlock() =>
			Monitor.Exit(f_release_lock);
	}
}
