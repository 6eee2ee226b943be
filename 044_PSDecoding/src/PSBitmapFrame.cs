using PS3Intrf;
using PSBase;
using PSVideoIntrf;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PSDecoding
{
	/// <summary>
	/// Кадр представления 32-битового растра. [PSM1]
	/// </summary>
	public sealed unsafe class PSBitmapFrame : IPSMediaFrame, IPSUnmanagedBuffer, IPSBuffer, IDisposable, IPSBufferFrame
	{
		/// <summary>
		/// Written by SetProcessed without taking f_lock, so volatile keeps readers of IsProcessed
		/// from seeing a stale value.
		/// </summary>
		private volatile bool f_processed;
		private object f_lock = new object();
		/// <summary>
		/// Volatile because ReleaseData clears f_bmp and f_bmp_data under f_lock, while members
		/// such as Stride and IPSBufferFrame.Buffer read them without the lock.
		/// </summary>
		private volatile Bitmap f_bmp;
		private volatile BitmapData f_bmp_data;

		#region Доработка

		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true)]
		public static extern void CopyMemory(IntPtr destination, IntPtr source, uint length);

		#endregion

		/// <summary>
		/// Every buffer member calls this first. After ReleaseData, or while the constructor has
		/// the bitmap unlocked to flip it, f_bmp_data is null and access must throw instead of
		/// reading Scan0.
		/// </summary>
		private void CheckAccess()
		{
			if (f_bmp_data == null)
			{
				throw new InvalidOperationException("PSBitmapFrame уже освобожден.");
			}
		}

		/// <summary>
		/// Источник-владелец кадра.
		/// </summary>
		public IPSMediaFrameSource Source { get; private set; }

		/// <summary>
		/// Сырой исходный кадр, по которому был получен данный кадр.
		/// </summary>
		public IPSMediaFrame SourceFrame { get; private set; }

		/// <summary>
		/// Задача формата.
		/// </summary>
		public PSMediaTask Task =>
			SourceFrame.Task;

		/// <summary>
		/// Первичный тип форматов, который может обработать источник.
		/// </summary>
		public PSFrameMajorType MajorType =>
			PSFrameMajorType.Video;

		/// <summary>
		/// Формат подкадра/типа данных на внутреннем поточном уровне.
		/// </summary>
		public PSFrameFormat Format =>
			PSFrameFormat.RGB32;

		/// <summary>
		/// Тип данных внутренних кадров.
		/// </summary>
		public PSFrameType Type =>
			PSFrameType.Unknown;

		/// <summary>
		/// Указывает, должен данный кадр в обязательном порядке быть отобржен как перевернутый вертикально.
		/// </summary>
		public bool NeedRotate { get; private set; }

		/// <summary>
		/// Позиция кадра в потоке.
		/// </summary>
		public DateTime? Position { get; private set; }

		/// <summary>
		/// Неуправляемый буфер кадра.
		/// </summary>
		public IPSBuffer Data => this;

		/// <summary>
		/// Ширина растра.
		/// </summary>
		public int Width { get; private set; }

		/// <summary>
		/// Высота растра.
		/// </summary>
		public int Height { get; private set; }

		/// <summary>
		/// Длина строки в байтах.
		/// </summary>
		public int Stride => f_bmp_data.Stride;

		/// <summary>
		/// Определяет, включён ли заголовок изображения в <see cref="Data"/>.
		/// </summary>
		public bool IsHeadIncluded => false;

		/// <summary>
		/// Размер заголовка изображения. Может быть равен нулю при том, что есть заголовок по формату кадра.
		/// </summary>
		public int HeadSize => 0;

		/// <summary>
		/// Определяет, обработан ли данный кадр для отображения.
		/// </summary>
		public bool IsProcessed => f_processed;

		/// <summary>
		/// Создает рисунок из указанных параметров.
		/// </summary>
		/// <param name="decoder">Декодер.</param>
		/// <param name="width">Ширина рисунка.</param>
		/// <param name="height">Высота рисунка.</param>
		/// <param name="data">Данные рисунка.</param>
		public PSBitmapFrame(IPSMediaFrameSource decoder, int width, int height, IntPtr data, IPSMediaFrame source_frame, bool rotate_y)
		{
			if (decoder == null)
			{
				throw new ArgumentNullException(nameof(decoder));
			}

			if (width <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(width));
			}

			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(height));
			}

			if (data == IntPtr.Zero)
			{
				throw new ArgumentNullException(nameof(data));
			}

			if (source_frame == null)
			{
				throw new ArgumentNullException(nameof(source_frame));
			}

			// The bitmap is created at exactly this size, so the frame owns its pixels and does
			// not keep a reference to the caller's data pointer.
			Width = width;
			Height = height;

			f_bmp = new Bitmap(width, height, PixelFormat.Format32bppRgb);
			// The bitmap stays locked for the frame's whole life, so Scan0 remains a fixed pointer
			// that the copy methods and IPSBufferFrame.Buffer can hand out. ReleaseData undoes the
			// lock.
			f_bmp_data = f_bmp.LockBits(new Rectangle(0, 0, f_bmp.Width, f_bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
			// Reads Stride * Height bytes from data. GDI+ pads each row to a multiple of 4 bytes,
			// and at 32 bits per pixel a row is already 4 * width bytes, so the source must hold
			// at least 4 * width * height bytes, e.g. 640x480 needs 1 228 800.
			Data.CopyFrom(0, data, 0, f_bmp_data.Stride * f_bmp_data.Height);
			// The source rows are bottom-up. RotateFlip refuses to work on a locked bitmap, so the
			// lock is dropped first and taken again afterwards. Rotate180FlipX works out to a
			// plain vertical flip.
			if (rotate_y)
			{
				f_bmp.UnlockBits(f_bmp_data);
				// While the bitmap is unlocked, the null makes CheckAccess reject any concurrent
				// use of the buffer.
				f_bmp_data = null;
				f_bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
				f_bmp_data = f_bmp.LockBits(new Rectangle(0, 0, f_bmp.Width, f_bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
			}

			Source = decoder;
			SourceFrame = source_frame;
			// The rows are already stored top-down, whether the source was flipped here or not, so
			// consumers never have to rotate this frame.
			NeedRotate = false;
			Position = source_frame.Position;
		}

		/// <summary>
		/// Создает рисунок из указанных параметров.
		/// </summary>
		/// <param name="decoder">Декодер.</param>
		/// <param name="img">Данные рисунка.</param>
		public PSBitmapFrame(IPSMediaFrameSource decoder, Image img, IPSMediaFrame source_frame)
		{
			if (decoder == null)
			{
				throw new ArgumentNullException(nameof(decoder));
			}

			if (img == null)
			{
				throw new ArgumentNullException(nameof(img));
			}

			if (source_frame == null)
			{
				throw new ArgumentNullException(nameof(source_frame));
			}

			Width = img.Width;
			Height = img.Height;

			// The picture is redrawn into a fresh Format32bppRgb bitmap so that any source pixel
			// format ends up in the single layout this frame exposes. The caller keeps ownership
			// of img.
			f_bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppRgb);
			using (Graphics gr = Graphics.FromImage(f_bmp))
			{
				// Draws at the origin at the picture's pixel size, whatever its resolution. The
				// target has the same size, so every pixel is covered.
				gr.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));
			}
			f_bmp_data = f_bmp.LockBits(new Rectangle(0, 0, f_bmp.Width, f_bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);

			Source = decoder;
			SourceFrame = source_frame;
			NeedRotate = false;
			Position = source_frame.Position;
		}

		/// <summary>
		/// Обеспечивает освобождение ресурсов кадра.
		/// </summary>
		public void ReleaseData()
		{
			// The bitmap must be unlocked before Dispose. Setting both fields to null makes a
			// second call, whether through Dispose or IPSBuffer.Release, do nothing.
			lock (f_lock)
			{
				if (f_bmp != null)
				{
					if (f_bmp_data != null)
					{
						f_bmp.UnlockBits(f_bmp_data);
						f_bmp_data = null;
					}

					f_bmp.Dispose();
					f_bmp = null;
				}
			}
		}

        /// <summary>
        /// Устанавливает данный кадр в состояние 'обработанный'.
        /// </summary>
		public void SetProcessed()
		{
			f_processed = true;
		}

		#region IPSUnmanagedBuffer Members

		/// <summary>
		/// Представляет указатель на неуправляемый буфер.
		/// </summary>
		IntPtr IPSUnmanagedBuffer.Pointer
		{
			get
			{
				lock (f_lock)
				{
					CheckAccess();
					return f_bmp_data.Scan0;
				}
			}
		}

		#endregion

		#region IPSBuffer Members

		/// <summary>
		/// Аллокатор памяти.
		/// </summary>
		IPSAllocator IPSBuffer.Allocator => null;

		/// <summary>
		/// Показывает, что буфер освобождён и является недоступным.
		/// </summary>
		bool IPSBuffer.IsReleased => f_bmp_data == null;

		/// <summary>
		/// Заполненный размер буфера.
		/// </summary>
		public int DataSize
		{
			get
			{
				lock (f_lock)
				{
					CheckAccess();
					return f_bmp_data.Stride * f_bmp_data.Height;
				}
			}
		}

		/// <summary>
		/// Полный размер буфера.
		/// </summary>
		int IPSBuffer.FullSize => (this as IPSBuffer).DataSize;

        /// <summary>
        /// Копирует данные буфера в байтовый массив.
        /// </summary>
        /// <param name="dest">Назначение.</param>
        /// <param name="dest_offset">Смещение назначения в байтах.</param>
        /// <param name="src_offset">Смещение данных в байтах.</param>
        /// <param name="size">Размер данных в байтах.</param>
        public void CopyTo(byte[] dest, int dest_offset, int src_offset, int size)
		{
			lock (f_lock)
			{
				CheckAccess();

				// Only the end of the range is checked. Callers must pass non-negative offsets and
				// size, because a negative value gets past this check.
				if (src_offset + size > DataSize)
				{
					throw new ArgumentOutOfRangeException("src_offset,size");
				}

				Marshal.Copy(f_bmp_data.Scan0 + src_offset, dest, dest_offset, size);
			}
		}

		/// <summary>
		/// Копирует данные буфера в неуправляемый буфер.
		/// </summary>
		/// <param name="dest">Назначение.</param>
		/// <param name="dest_offset">Смещение назначения в байтах.</param>
		/// <param name="src_offset">Смещение данных в байтах.</param>
		/// <param name="size">Размер данных в байтах.</param>
		public void CopyTo(IntPtr dest, int dest_offset, int src_offset, int size)
		{
			lock (f_lock)
			{
				CheckAccess();

				if (src_offset + size > DataSize)
				{
					throw new ArgumentOutOfRangeException("src_offset,size");
				}

				// Each CopyMemory call is cast to uint, so a negative size turns into a very large
				// length.
				CopyMemory(dest + dest_offset, f_bmp_data.Scan0 + src_offset, (uint)size);
			}
		}

		/// <summary>
		/// Копирует данные из байтового массива в буфер.
		/// </summary>
		/// <param name="dest_offset">Смещение назначения в байтах.</param>
		/// <param name="src">Источник.</param>
		/// <param name="src_offset">Смещение в источнике в байтах.</param>
		/// <param name="size">Размер данных в байтах.</param>
		public void CopyFrom(int dest_offset, byte[] src, int src_offset, int size)
		{
			lock (f_lock)
			{
				CheckAccess();

				// Writes land directly in the locked bitmap memory, so the range has to stay
				// within Stride * Height bytes.
				if (dest_offset + size > DataSize)
				{
					throw new ArgumentOutOfRangeException("dest_offset,size");
				}

				Marshal.Copy(src, src_offset, f_bmp_data.Scan0 + dest_offset, size);
			}
		}

		/// <summary>
		/// Копирует данные из неуправляемого буфера в буфер.
		/// </summary>
		/// <param name="dest_offset">Смещение назначения в байтах.</param>
		/// <param name="src">Источник.</param>
		/// <param name="src_offset">Смещение в источнике в байтах.</param>
		/// <param name="size">Размер данных в байтах.</param>
		public void CopyFrom(int dest_offset, IntPtr src, int src_offset, int size)
		{
			lock (f_lock)
			{
				CheckAccess();

				if (dest_offset + size > DataSize)
				{
					throw new ArgumentOutOfRangeException("dest_offset,size");
				}

				CopyMemory(f_bmp_data.Scan0 + dest_offset, src + src_offset, (uint)size);
			}
		}

		/// <summary>
		/// Освобождает ресурсы, занимаемые буфером.
		/// </summary>
		void IPSBuffer.Release() =>
			ReleaseData();

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Обеспечивает освобождение буфера.
		/// </summary>
		void IDisposable.Dispose() =>
			ReleaseData();

		#endregion

		#region PSIProcessFrame Members

		/// <summary>
		/// Заголовок с информацией о данных. Может быть null.
		/// </summary>
		DirectShow.BitmapInfoHeader IPSBufferFrame.Header =>
			new DirectShow.BitmapInfoHeader
			{
				BitCount = 32,
				Height = f_bmp_data.Height,
				ImageSize = f_bmp_data.Stride * f_bmp_data.Height,
				Width = f_bmp_data.Width
			};

		/// <summary>
		/// Блокирует кадр от разрушения Сборщиком мусора.
		/// </summary>
		bool IPSBufferFrame.Lock() =>
			true;

		/// <summary>
		/// Разрушает блокировку с кадра, сделанную прежде.
		/// </summary>
		void IPSBufferFrame.Unlock()
		{
		}

		/// <summary>
		/// Неуправляемый буфер кадра.
		/// </summary>
		IntPtr IPSBufferFrame.Buffer =>
			f_bmp_data.Scan0;

		#endregion

		#region IPSMediaFrame Members

		/// <summary>
		/// Источник-владелец кадра.
		/// </summary>
		IPSMediaFrameSource IPSMediaFrame.Source => Source;

		/// <summary>
		/// Сырой исходный кадр, по которому был получен данный кадр.
		/// </summary>
		IPSMediaFrame IPSMediaFrame.SourceFrame => SourceFrame;

		/// <summary>
		/// Задача формата.
		/// </summary>
		PSMediaTask IPSMediaFrame.Task => Task;

		/// <summary>
		/// Первичный тип форматов, который может обработать источник.
		/// </summary>
		PSFrameMajorType IPSMediaFrame.MajorType => MajorType;

		/// <summary>
		/// Формат подкадра/типа данных на внутреннем поточном уровне.
		/// </summary>
		PSFrameFormat IPSMediaFrame.Format => Format;

		/// <summary>
		/// Тип данных внутренних кадров.
		/// </summary>
		PSFrameType IPSMediaFrame.Type => Type;

		/// <summary>
		/// Указывает, должен данный кадр в обязательном порядке быть отобржен как перевернутый вертикально.
		/// </summary>
		bool IPSMediaFrame.NeedRotate => NeedRotate;

		/// <summary>
		/// Позиция кадра в потоке.
		/// </summary>
		DateTime? IPSMediaFrame.Position => Position;

		/// <summary>
		/// Неуправляемый буфер кадра.
		/// </summary>
		IPSBuffer IPSMediaFrame.Data => Data;

		/// <summary>
		/// Ширина растра.
		/// </summary>
		int IPSMediaFrame.Width => Width;

		/// <summary>
		/// Высота растра.
		/// </summary>
		int IPSMediaFrame.Height => Height;

		/// <summary>
		/// Длина строки в байтах.
		/// </summary>
		int IPSMediaFrame.Stride => Stride;

		/// <summary>
		/// Определяет, включён ли заголовок изображения в <see cref="Data"/>.
		/// </summary>
		bool IPSMediaFrame.IsHeadIncluded => IsHeadIncluded;

		/// <summary>
		/// Размер заголовка изображения. Может быть равен нулю при том, что есть заголовок по формату кадра.
		/// </summary>
		int IPSMediaFrame.HeadSize => HeadSize;

		/// <summary>
		/// Определяет, обработан ли данный кадр для отображения.
		/// </summary>
		bool IPSMediaFrame.IsProcessed => IsProcessed;

		/// <summary>
		/// Обеспечивает освобождение ресурсов кадра.
		/// </summary>
		void IPSMediaFrame.ReleaseData() =>
			ReleaseData();

		/// <summary>
		/// Устанавливает данный кадр в состояние 'обработанный'.
		/// </summary>
		void IPSMediaFrame.SetProcessed()
			=> SetProcessed();

		#endregion
	}

	/// <summary>
	/// Кадр представления 32-битового растра. [PSM1]
	/// </summary>
	internal sealed unsafe class PSBitmapFrame2 : IPSMediaFrame
	{
		private bool f_processed;
		private object f_lock = new object();
		private IPSBuffer f_data;

		#region Доработка

		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true)]
		public static extern void CopyMemory(IntPtr destination, IntPtr source, uint length);

		#endregion

		private void CheckAccess()
		{
			if (f_data == null)
			{
				throw new InvalidOperationException("PSBitmapFrame уже освобожден.");
			}
		}

		/// <summary>
		/// Источник-владелец кадра.
		/// </summary>
		public IPSMediaFrameSource Source { get; private set; }

		/// <summary>
		/// Сырой исходный кадр, по которому был получен данный кадр.
		/// </summary>
		public IPSMediaFrame SourceFrame { get; private set; }

		/// <summary>
		/// Задача формата.
		/// </summary>
		public PSMediaTask Task =>
			SourceFrame.Task;

		/// <summary>
		/// Первичный тип форматов, который может обработать источник.
		/// </summary>
		public PSFrameMajorType MajorType =>
			PSFrameMajorType.Video;

		/// <summary>
		/// Формат подкадра/типа данных на внутреннем поточном уровне.
		/// </summary>
		public PSFrameFormat Format =>
			PSFrameFormat.RGB32;

		/// <summary>
		/// Тип данных внутренних кадров.
		/// </summary>
		public PSFrameType Type =>
			PSFrameType.Unknown;

		/// <summary>
		/// Указывает, должен данный кадр в обязательном порядке быть отобржен как перевернутый вертикально.
		/// </summary>
		public bool NeedRotate { get; private set; }

		/// <summary>
		/// Позиция кадра в потоке.
		/// </summary>
		public DateTime? Position { get; private set; }

		/// <summary>
		/// Неуправляемый буфер кадра.
		/// </summary>
		public IPSBuffer Data
		{
			get
			{
				lock (f_lock)
				{
					CheckAccess();
					return f_data;
				}
			}
		}

		/// <summary>
		/// Ширина растра.
		/// </summary>
		public int Width { get; private set; }

		/// <summary>
		/// Высота растра.
		/// </summary>
		public int Height { get; private set; }

		/// <summary>
		/// Длина строки в байтах.
		/// </summary>
		public int Stride { get; private set; }

		/// <summary>
		/// Определяет, включён ли заголовок изображения в <see cref="Data"/>.
		/// </summary>
		public bool IsHeadIncluded => false;

		/// <summary>
		/// Размер заголовка изображения. Может быть равен нулю при том, что есть заголовок по формату кадра.
		/// </summary>
		public int HeadSize => 0;

		/// <summary>
		/// Определяет, обработан ли данный кадр для отображения.
		/// </summary>
		public bool IsProcessed
		{
			get
			{
				lock (f_lock)
				{
					return f_processed;
				}
			}
		}

		/// <summary>
		/// Создает рисунок из указанных параметров.
		/// </summary>
		/// <param name="decoder">Декодер.</param>
		/// <param name="width">Ширина рисунка.</param>
		/// <param name="height">Высота рисунка.</param>
		/// <param name="data">Данные рисунка.</param>
		public PSBitmapFrame2(IPSMediaFrameSource decoder, int width, int height, IntPtr data, int header_size, int bitmap_size, IPSMediaFrame source_frame, bool rotate_y)
		{
			if (decoder == null)
			{
				throw new ArgumentNullException(nameof(decoder));
			}

			if (data == IntPtr.Zero)
			{
				throw new ArgumentNullException(nameof(data));
			}

			if (width <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(width));
			}

			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(height));
			}
			
			if (bitmap_size <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(bitmap_size));
			}

			if (header_size < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(header_size));
			}

			if (source_frame == null)
			{
				throw new ArgumentNullException(nameof(source_frame));
			}

			Width = width;
			Height = height;
			// Assumes tightly packed 4-byte pixels with no row padding, e.g. width 641 gives
			// stride 2564.
			Stride = width * 32 / 8;
			// The new buffer comes from the same allocator as the source frame's data when it has
			// one, and otherwise from unmanaged memory.
			IPSAllocator alloc = source_frame.Data?.Allocator;
			if (alloc == null)
			{
				alloc = PSAllocator.Unmanaged;
			}

			// If the allocator is of neither kind, f_data stays null and the copy below throws a
			// NullReferenceException.
			if (alloc is IPSUnmanagedAllocator)
			{
				f_data = (alloc as IPSUnmanagedAllocator).Alloc(bitmap_size);
			}
			else if (alloc is IPSManagedAllocator)
			{
				f_data = (alloc as IPSManagedAllocator).Alloc(bitmap_size);
			}
			if (rotate_y)
			{
				// Copies Height * Stride bytes starting after the header and ignores bitmap_size,
				// so bitmap_size must be at least Height * Stride.
				CopyInverted(data + header_size, f_data, height, Stride);
			}
			else
			{
				// Copies the pixels as they are. The header bytes before them are skipped through
				// the source offset.
				f_data.CopyFrom(0, data, header_size, bitmap_size);
			}

			Source = decoder;
			SourceFrame = source_frame;
			NeedRotate = false;
			Position = source_frame.Position;
		}

		/// <summary>
		/// Reverses the row order: source row i goes to destination row height - 1 - i. For
		/// example, with height 3, row 0 goes to offset 2 * stride.
		/// </summary>
		private static void CopyInverted(IntPtr src, IPSBuffer dest, int height, int stride)
		{
			for (int i = 0; i < height; ++i)
			{
				IntPtr src_ptr = src + stride * i;
				int dest_Offset = stride * (height - i - 1);
				
				dest.CopyFrom(dest_Offset, src_ptr, 0, stride);
			}
		}
		
		/// <summary>
		/// Обеспечивает освобождение ресурсов кадра.
		/// </summary>
		public void ReleaseData()
		{
			lock (f_lock)
			{
				if (f_data != null)
				{
					f_data.Release();
					f_data = null;
				}
			}
		}

		/// <summary>
		/// Устанавливает данный кадр в состояние 'обработанный'.
		/// </summary>
		public void SetProcessed()
		{
			lock (f_lock)
			{
				f_processed = true;
			}
		}

		/// <summary>
		/// Заполненный размер буфера.
		/// </summary>
		public int DataSize
		{
			get
			{
				lock (f_lock)
				{
					CheckAccess();
					return f_data.DataSize;
				}
			}
		}
	}
}
