using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PSVideoIntrf;

namespace DShowExporter
{
	/// <summary>
	/// Reads a source's archive from a position for export: sends the export task, passes the frames through the
	/// PSDecoding decoders to RGB32 and hands the pictures out in order. Peek shows the next picture, Next takes it;
	/// a picture taken belongs to the caller, who releases it. Null means nothing came in time or the archive ended.
	/// </summary>
	public class DSFrameFetcher : IDisposable
	{
		/// <summary>
		/// Pictures kept ready: while this many are unread the source's thread waits, so an archive read faster than
		/// it is written does not fill the memory.
		/// </summary>
		private const int c_max_queue = 25;

		private readonly object f_lock = new object( );
		private readonly Queue<IPSMediaFrame> f_queue = new Queue<IPSMediaFrame>( );
		private readonly IPSMediaFrameSource f_frame_source;
		private readonly IPSMediaSource f_source;
		private IPSMediaDecoder f_decoder;
		private bool f_ended;
		private bool f_closed;

		/// <summary>
		/// The task reads the archive from position in export mode; time_offset is the server's time zone the
		/// driver gives positions in.
		/// </summary>
		public DSFrameFetcher( IPSMediaFrameSource source , DateTime position , TimeSpan time_offset )
		{
			if ( source == null )
				throw new ArgumentNullException( "source" );
			f_source = source as IPSMediaSource;
			if ( f_source == null )
				throw new ArgumentOutOfRangeException( "source" , "Источник кадров не является источником видео." );
			f_frame_source = source;

			f_source.StateChanged += Source_StateChanged;
			f_frame_source.Received += Source_Received;
			f_source.SendTask( PSMediaTask.CreateArchive( f_source , position , 1 , false , true , false , time_offset ) );
		}

		/// <summary>
		/// The next picture, left in place for Next.
		/// </summary>
		public IPSMediaFrame Peek( TimeSpan timeout )
		{
			lock ( f_lock )
			{
				return WaitFrame( timeout ) ? f_queue.Peek( ) : null;
			}
		}

		public IPSMediaFrame Next( TimeSpan timeout )
		{
			lock ( f_lock )
			{
				if ( !WaitFrame( timeout ) )
					return null;
				var frame = f_queue.Dequeue( );
				Monitor.PulseAll( f_lock );
				return frame;
			}
		}

		/// <summary>
		/// Under f_lock: waits until a picture is ready, the archive ended or the time is out.
		/// </summary>
		private bool WaitFrame( TimeSpan timeout )
		{
			var until = DateTime.UtcNow + timeout;
			while ( f_queue.Count == 0 && !f_ended && !f_closed )
			{
				var left = until - DateTime.UtcNow;
				if ( left <= TimeSpan.Zero )
					break;
				Monitor.Wait( f_lock , left );
			}
			return f_queue.Count > 0 && !f_closed;
		}

		private void Source_StateChanged( object sender , PSMediaSourceStateChangedArgs args )
		{
			if ( args.NewState != PSMediaSourceState.Error && args.NewState != PSMediaSourceState.Disconnected )
				return;
			if ( args.NewState == PSMediaSourceState.Error )
				Trace.WriteLine( string.Format( "DSFrameFetcher: source error {0}" , f_source.Error ) );
			End( );
		}

		private void Source_Received( object sender , PSMediaFrameReceivedArgs args )
		{
			var frame = args.Frame;
			if ( frame.MajorType != PSFrameMajorType.Video )
			{
				Release( frame );
				return;
			}

			IPSMediaDecoder decoder;
			lock ( f_lock )
			{
				while ( f_queue.Count >= c_max_queue && !f_closed )
					Monitor.Wait( f_lock );
				if ( f_closed )
				{
					Release( frame );
					return;
				}
				if ( frame.Format == PSFrameFormat.RGB32 )
				{
					Enqueue( frame );
					return;
				}
				decoder = f_decoder;
			}

			try
			{
				if ( decoder == null || decoder.InputFormat != frame.Format )
				{
					if ( decoder != null )
						decoder.Dispose( );
					decoder = PSDecoding.PSDecoders.GetDecoder( frame.Format );
					decoder.Received += Decoder_Received;
					bool closed;
					lock ( f_lock )
					{
						closed = f_closed;
						if ( !closed )
							f_decoder = decoder;
					}
					if ( closed )
					{
						decoder.Dispose( );
						Release( frame );
						return;
					}
				}
				decoder.PushInputFrame( frame );
			}
			catch ( KeyNotFoundException e )
			{
				// No decoder for the format: no picture will come.
				Trace.WriteLine( "DSFrameFetcher: " + e.Message );
				Release( frame );
				End( );
			}
			catch ( Exception e )
			{
				Trace.WriteLine( "DSFrameFetcher: " + e.Message );
				Release( frame );
			}
		}

		private void Decoder_Received( object sender , PSMediaFrameReceivedArgs args )
		{
			var frame = args.Frame;
			lock ( f_lock )
			{
				// A picture of a decoder already dropped, or after the end.
				if ( f_closed || frame.Source != f_decoder )
				{
					Release( frame );
					return;
				}
				Enqueue( frame );
			}
		}

		/// <summary>
		/// Under f_lock.
		/// </summary>
		private void Enqueue( IPSMediaFrame frame )
		{
			f_queue.Enqueue( frame );
			Monitor.PulseAll( f_lock );
		}

		private void End( )
		{
			lock ( f_lock )
			{
				f_ended = true;
				Monitor.PulseAll( f_lock );
			}
		}

		private static void Release( IPSMediaFrame frame )
		{
			frame.SetProcessed( );
			frame.ReleaseData( );
		}

		/// <summary>
		/// Stops reading: the source is disconnected, the decoder dropped and the pictures not taken released.
		/// </summary>
		public void Close( )
		{
			IPSMediaDecoder decoder;
			lock ( f_lock )
			{
				if ( f_closed )
					return;
				f_closed = true;
				decoder = f_decoder;
				f_decoder = null;
				while ( f_queue.Count > 0 )
					Release( f_queue.Dequeue( ) );
				Monitor.PulseAll( f_lock );
			}

			f_frame_source.Received -= Source_Received;
			f_source.StateChanged -= Source_StateChanged;
			f_source.Disconnect( );
			if ( decoder != null )
			{
				decoder.Received -= Decoder_Received;
				decoder.Dispose( );
			}
		}

		public void Dispose( )
		{
			Close( );
		}
	}
}
