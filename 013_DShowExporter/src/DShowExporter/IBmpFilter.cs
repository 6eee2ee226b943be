/*
 * Declares the event delegates and their argument type, plus a stream state enum. The Bitmap in
 * ProcessBitmapHandlerArgs can be set, so a handler can replace the frame, which DSFilter reads
 * back.
 */
using System;
using System.Drawing;
using DirectShow.BaseClasses;
using DirectShow;
using Sonic;

namespace DShowExporter
{
	public delegate void FrameReceivedHandler( object sender , PSVideoIntrf.PSMediaFrameReceivedArgs args );
	public enum StreamState
	{
		NotStarted,
		Running,
		Stopped,		
	}

	public class ProcessBitmapHandlerArgs : EventArgs
	{
		public DateTime Position
		{
			get;
			private set;
		}
		public Bitmap Bitmap
		{
			get;
			set;
		}			

		public ProcessBitmapHandlerArgs( Bitmap bmp, DateTime position )
		{
			Bitmap = bmp;			
			Position = position;
		}

	}
	public delegate void ProcessBitmapHandler( object sender , ProcessBitmapHandlerArgs args );

}
