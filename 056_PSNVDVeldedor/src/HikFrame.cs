using PS3Intrf;
using PSVideoIntrf;
using System;
using System.Threading;

namespace PSNVDVeldedor
{
	/// <summary>
	/// Кадр.
	/// </summary>
	public sealed class HikFrame: IPSMediaFrame
	{
		/// <summary>
		/// Источник.
		/// </summary>
		public HikSource Source
		{
			get;
			private set;
		}

		public IPSMediaFrame SourceFrame
		{
			get { return null; }
		}

		IPSMediaFrameSource IPSMediaFrame.Source
		{
			get { return Source; }
		}

		/// <summary>
		/// Задача получения кадра.
		/// </summary>
		public PSMediaTask Task
		{
			get;
			private set;
		}

		DateTime? IPSMediaFrame.Position
		{
			get { return Position; }
		}

		/// <summary>
		/// Позиция кадра.
		/// </summary>
		public DateTime Position
		{
			get;
			private set;
		}

		/// <summary>
		/// Содержит <see langword="true"/> если в поле <see cref="Data"/> заголовок включен.
		/// </summary>
		public bool IsHeadIncluded
		{
			get { return true; }
		}

		/// <summary>
		/// Длина заголовка.
		/// </summary>
		public int HeadSize
		{
			// Data begins with this fixed 54-byte header, so pixel rows start at offset 54 and
			// each row takes Stride bytes.
			get { return 54; }
		}

		/// <summary>
		/// Необработанный фрейм.
		/// </summary>
		public IPSUnmanagedBuffer Data
		{
			get;
			private set;
		}

		IPSBuffer IPSMediaFrame.Data
		{
			get { return Data; }
		}

		/// <summary>
		/// Ширина (px).
		/// </summary>
		public int Width
		{
			get;
			private set;
		}

		/// <summary>
		/// Высота (px).
		/// </summary>
		public int Height
		{
			get;
			private set;
		}

		/// <summary>
		/// Длина стоки (байт).
		/// </summary>
		public int Stride
		{
			get;
			private set;
		}

		/// <summary>
		/// Содержит можно <see langword="true"/> если кадр был обработан.
		/// </summary>
		public bool IsProcessed
		{
			// Nonzero once SetProcessed has run; the counter never returns to zero.
			get { return f_processed > 0; }
		}
		private int f_processed = 0;

		/// <summary>
		/// Освобождает занимаемые <see cref="Data"/> кадром ресурсы.
		/// </summary>
		public void ReleaseData()
		{
			// Releases the buffer only; the frame still counts as unprocessed until SetProcessed.
			Data.Release();
		}

		/// <summary>
		/// Помечает кадр как обработанный.
		/// </summary>
		public void SetProcessed()
		{
			// Only the first call moves the flag from 0 to 1, so repeated calls decrement the
			// source counter once per frame.
			if (Interlocked.CompareExchange(ref f_processed, 1, 0) == 0)
				Interlocked.Decrement(ref Source.f_unprocessed_frames);
		}

		/// <summary>
		/// Создает новый экземпляр.
		/// </summary>
		/// <param name="source">Источник.</param>
		/// <param name="task">Задача, в которой получен кадр.</param>
		/// <param name="data">Буфер с данными.</param>
		/// <param name="position">Позиция кадра.</param>
		/// <param name="width">Ширина (px).</param>
		/// <param name="height">Высота (px).</param>
		/// <param name="stride">Длина строки (байт).</param>
		public HikFrame(HikSource source, PSMediaTask task, IPSUnmanagedBuffer data, DateTime position, int width, int height, int stride)
		{
			this.Source = source;
			this.Task = task;
			this.Data = data;
			this.Position = position;
			this.Width = width;
			this.Height = height;
			this.Stride = stride;
			// Every frame adds one to the source's unprocessed count at creation; SetProcessed
			// removes it, so a frame never marked processed stays counted.
			Interlocked.Increment(ref source.f_unprocessed_frames);
		}

		#region IPSMediaFrame

		public PSFrameFormat Format
		{
			get { return PSFrameFormat.RGB32; }
		}

		public bool NeedRotate
		{
			get { return false; }
		}

		public PSFrameType Type
		{
			get { return PSFrameType.Unknown; }
		}

		public PSFrameMajorType MajorType
		{
			get { return PSFrameMajorType.Video; }
		}

		#endregion
	}
}
