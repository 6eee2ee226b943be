using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using PS3Intrf;
using PSVideoIntrf;

namespace PSUtils
{
	/// <summary>
	/// Pixels of a 32-bit frame (its Data, HeadSize bytes of head first, then Height rows of Stride bytes, blue-green-red
	/// order): enumerates every point and reads the colour at one. The pixels are copied out of the frame's data when the
	/// wrapper is made.
	/// </summary>
	public sealed class ImageWrapper : IEnumerable<Point>, IDisposable
	{
		#region Private data members
		readonly IPSMediaFrame f_frame;
		byte[] f_pixels;
		#endregion

		#region Constructors
		public ImageWrapper(IPSMediaFrame frame)
		{
			if (frame == null) throw new ArgumentNullException(nameof(frame));
			f_frame = frame;
			int head = frame.IsHeadIncluded ? frame.HeadSize : 0;
			f_pixels = new byte[frame.Stride * frame.Height];
			frame.Data.CopyTo(f_pixels, 0, head, f_pixels.Length);
		}
		#endregion

		#region Public members
		public int Width { get { return f_frame.Width; } }
		public int Height { get { return f_frame.Height; } }

		public Color this[Point point]
		{
			get
			{
				if (f_pixels == null) throw new ObjectDisposedException(nameof(ImageWrapper));
				int offset = point.Y * f_frame.Stride + point.X * 4;
				return Color.FromArgb(f_pixels[offset + 2], f_pixels[offset + 1], f_pixels[offset]);
			}
		}

		public IEnumerator<Point> GetEnumerator()
		{
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					yield return new Point(x, y);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Dispose()
		{
			f_pixels = null;
		}
		#endregion
	}
}
