/*
 * A DirectShow source filter that turns a video channel's frame source into a single RGB32 output
 * pin. The constructor asks the channel for a source, requires that source to be a frame source,
 * and waits for a first frame through a DSFrameFetcher. That frame and the driver caps set the
 * default size and frame interval, and the fetcher is then handed to the DSStream pin. All of the
 * format negotiation methods take their limits from GetDefaultCaps, which allows only that one
 * size and frame intervals from 60 fps down to 1 fps. Stop disposes the stream's fetcher and
 * raises Stopped, and ProcessBitmap lets OnProcessBitmap subscribers replace a bitmap.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DirectShow;
using DirectShow.BaseClasses;
using Sonic;

namespace DShowExporter
{	
    [ComVisible(false)]
    public class DSFilter : BaseSourceFilter, IAMFilterMiscFlags
	{
		//С досады раскопировал загадочный BitmapInfo
        protected struct BitmapInfo
        {
            /// <summary>
            /// Only bmiHeader is ever filled in this class, first empty in the constructor and then
            /// by SetMediaType; bmiColors is never assigned here.
            /// </summary>
            public BitmapInfoHeader bmiHeader;
            public int[] bmiColors;
        }

		/// <summary>
		/// Set once in the constructor, from the driver caps or from the first frame;
		/// GetDefaultCaps offers them as the only size allowed.
		/// </summary>
		private int c_iDefaultWidth;
		private int c_iDefaultHeight;
		private const int c_nDefaultBitCount = 32;
        /// <summary>
        /// These start equal to the defaults and are overwritten by SetMediaType with the
        /// negotiated values.
        /// </summary>
        protected int m_nWidth;
        protected int m_nHeight;
        /// <summary>
        /// Average frame duration in DirectShow 100-ns units, so 333333 is about 30 fps.
        /// </summary>
        protected long m_nAvgTimePerFrame;
        protected BitmapInfo m_bmi;
        internal PSVideoIntrf.IPSMediaSource f_source;
        internal PSVideoIntrf.IPSMediaFrameSource f_frame_source;
        internal PSVideoIntrf.IPSMediaChannel f_channel;

		public DSStream Stream
		{
			get;
			private set;
		}
		public event ProcessBitmapHandler OnProcessBitmap;
		/// <summary>
		/// Handlers share one args object, so each sees any Bitmap set by the one before it.
		/// Whatever is left in args.Bitmap, even null, is written back through the ref parameter.
		/// </summary>
		protected void RaiseProcessBitmapHandler( ref Bitmap bmp , DateTime position )
		{
			if ( OnProcessBitmap != null )
			{
				var args = new ProcessBitmapHandlerArgs( bmp , position );
				OnProcessBitmap( this , args );
				bmp = args.Bitmap;
			}
		}
		public int Width
		{
			get {return m_nWidth;}
		}

		public int Height
		{
			get { return m_nHeight; }
		}		

		public event EventHandler EndStream;
		internal void RaiseEndStream( )
		{
			if ( EndStream != null )
				EndStream( this , new EventArgs( ) );
		}

		public event EventHandler Stopped;
		internal void RaiseStopped()
		{
			if ( Stopped != null )
				Stopped( this , new EventArgs( ) );
		}
		/// <summary>
		/// Only RequireStop sets this in this class, and nothing here clears it.
		/// </summary>
		internal bool f_stop_required;
		/// <summary>
		/// Stays at 32 until SetMediaType stores the negotiated BitCount; GetMediaType copies it
		/// into the type it offers.
		/// </summary>
		protected int m_nBitCount = 32;

		public DSFilter(string name , PSVideoIntrf.IPSMediaChannel channel , DateTime position , TimeSpan time_offset ) : base(name)
        {
			if ( channel == null )
				throw new ArgumentNullException( "channel" );

			this.f_channel = channel;
			f_source = f_channel.CreateSource( );
			if ( !( f_source is PSVideoIntrf.IPSMediaFrameSource ) )
				throw new ArgumentOutOfRangeException( "channel" , "Драйвер не поддерживает IPSVideoFrameSource." );

			this.f_frame_source = (PSVideoIntrf.IPSMediaFrameSource)f_source;

			// Who owns the fetcher: if setup fails, the catch closes it; if setup succeeds, it
			// passes to DSStream, and Stop disposes it there.
			var fetcher = new DSFrameFetcher( f_frame_source , position , time_offset );
			try
			{
				//генерим поток 
				PSVideoIntrf.PSVideoCaps caps;
				// Waits up to 30 seconds for a first frame; a null result fails the constructor.
				var frame = fetcher.Peek( TimeSpan.FromSeconds( 30 ) );
				if ( frame == null )
					throw new Exception( "Ошибка получения первого кадра потока." );

				// The driver's resolution is preferred, but either side grows to the first frame's
				// size if the frame is larger. For example, caps of 640x480 with a 704x576 frame
				// give 704x576, while a 320x240 frame keeps 640x480.
				if ( f_channel.GetVideoCaps( out caps ) && caps.ResolutionX > 0 && caps.ResolutionY > 0 )
				{
					c_iDefaultWidth = caps.ResolutionX;
					c_iDefaultHeight = caps.ResolutionY;
					m_nWidth = caps.ResolutionX;
					m_nHeight = caps.ResolutionY;
					// For example, 25 fps gives 10000000/25 = 400000; a zero or negative fps falls
					// back to 30, which gives 333333.
					m_nAvgTimePerFrame = 10000000 / ( caps.AverageFPS > 0 ? caps.AverageFPS : 30 );
					if ( frame.Width > caps.ResolutionX )
					{
						c_iDefaultWidth = frame.Width;
						m_nWidth = frame.Width;
					}
					if ( frame.Height > caps.ResolutionY )
					{
						c_iDefaultHeight = frame.Height;
						m_nHeight = frame.Height;
					}
				}
				else 
				{
					c_iDefaultWidth = frame.Width;
					c_iDefaultHeight = frame.Height;
					m_nWidth = frame.Width;
					m_nHeight = frame.Height;
					m_nAvgTimePerFrame = 333333;//30 fps 
				}				
			}
			catch
			{
				// No stream will own the fetcher yet, so it is closed here before the exception is
				// rethrown.
				fetcher.Close( );
				throw;
			}

			m_bmi.bmiHeader = new BitmapInfoHeader();			

			// The one pin is added here, which is why OnInitializePins adds none.
			Stream = new DSStream(@"Capture" , this , fetcher );
			AddPin( Stream );			
		}

		protected override int OnInitializePins()
		{
			return NOERROR;
		}

		public override int Pause()
		{
			var res = base.Pause( );
			return res;
		}
		public override int Stop()
		{
			// Clearing f_fetcher makes a repeated Stop skip the dispose and skip raising Stopped a
			// second time.
			if ( Stream != null && Stream.f_fetcher != null )
			{
				Stream.f_fetcher.Dispose();
				Stream.f_fetcher = null;
				RaiseStopped( );
			}
			return base.Stop();
		}
		public int CheckMediaType( AMMediaType pmt)
		{
			if (pmt == null)
				return E_POINTER;

			if (pmt.formatPtr == IntPtr.Zero)
				return VFW_E_INVALIDMEDIATYPE;

			if (pmt.majorType != MediaType.Video)
				return VFW_E_INVALIDMEDIATYPE;

			if (pmt.subType != MediaSubType.RGB32)
				return VFW_E_INVALIDMEDIATYPE;

			// A null header is treated as unexpected, not as an invalid type.
			var pBmi = (BitmapInfoHeader)pmt;
			if (pBmi == null)
			{
				return E_UNEXPECTED;
			}

			if (pBmi.Compression != (int)BI_RGB)
				return VFW_E_TYPE_NOT_ACCEPTED;

            if (pBmi.BitCount != c_nDefaultBitCount)
                return VFW_E_TYPE_NOT_ACCEPTED;

			VideoStreamConfigCaps _caps;
			GetDefaultCaps(0, out _caps);
            // The minimum and maximum width are both the default width, so any other width is
            // rejected; height is not checked here.
            if ((pBmi.Width < _caps.MinOutputSize.Width) || (pBmi.Width > _caps.MaxOutputSize.Width))
				return VFW_E_INVALIDMEDIATYPE;


			// A VideoInfoHeader2 value overrides a VideoInfoHeader one; if neither is present, 0
			// stays and fails the 166666 minimum below.
			long avgPerFrame = 0;
			var pVih = (VideoInfoHeader)pmt;
			if (pVih !=null )
			{
				avgPerFrame = pVih.AvgTimePerFrame;
			}

			var pVih2 = (VideoInfoHeader2)pmt;
			if (pVih2 != null)
			{
				avgPerFrame = pVih2.AvgTimePerFrame;
			}

			// Accepts 166666 to 10000000 (60 fps to 1 fps); for example 400000 (25 fps) passes.
			if ((avgPerFrame < _caps.MinFrameInterval) || (avgPerFrame > _caps.MaxFrameInterval))
				return VFW_E_INVALIDMEDIATYPE;									

			return NOERROR;
		}

		public int SetMediaType(AMMediaType pmt)
		{
		    lock(m_Lock)			
			{
                var pBmi = (BitmapInfoHeader)pmt;

				m_bmi.bmiHeader.BitCount = pBmi.BitCount;
                // A zero height keeps the previous value, and a negative (top-down) height keeps
                // its sign; width changes only when positive.
                if ( pBmi.Height != 0 )
				    m_bmi.bmiHeader.Height = pBmi.Height;
                if (pBmi.Width > 0)
                    m_bmi.bmiHeader.Width = pBmi.Width;
                m_bmi.bmiHeader.Compression = BI_RGB;
                m_bmi.bmiHeader.Planes = 1;
                m_bmi.bmiHeader.ImageSize = ALIGN16(m_bmi.bmiHeader.Width) * 
                                            ALIGN16(Math.Abs(m_bmi.bmiHeader.Height)) 
                                            * m_bmi.bmiHeader.BitCount / 8;

				// Unlike the header above, these copy the values as given, including zero.
				m_nWidth = pBmi.Width;
                m_nHeight = pBmi.Height;
                m_nBitCount = pBmi.BitCount;

                var pVih = (VideoInfoHeader)pmt;
				if (pVih !=null )
				{
					m_nAvgTimePerFrame = pVih.AvgTimePerFrame;
				}

				var pVih2 = (VideoInfoHeader2)pmt;
				if (pVih2 !=null)
				{
					m_nAvgTimePerFrame = pVih2.AvgTimePerFrame;
				}				
			}
			return NOERROR;
		}

		public int GetMediaType(int iPosition, ref AMMediaType pMediaType)
		{						
			if (iPosition < 0) 
				return E_INVALIDARG;
									
			VideoStreamConfigCaps _caps;				
			GetDefaultCaps(0, out _caps);
            int width = 0, height = 0;
            // Only position 0 exists; every other non-negative position gives VFW_S_NO_MORE_ITEMS.
            if (iPosition == 0)
			{
                // Once the pin holds a video type, that type is offered as is, so the offer
                // matches the current connection.
                if ( ( Pins.Count > 0 ) && Pins[ 0 ].CurrentMediaType.majorType == MediaType.Video )
                {
                    pMediaType.Set( ( Pins[ 0 ].CurrentMediaType ) );
                    return NOERROR;
                }
                width = _caps.InputSize.Width;
                height = _caps.InputSize.Height;
			}							
			else 
			{
				return 	VFW_S_NO_MORE_ITEMS;
			}
			
			pMediaType.majorType = MediaType.Video;

			pMediaType.formatType = FormatType.VideoInfo;

			VideoInfoHeader vih = new VideoInfoHeader();

            vih.AvgTimePerFrame  = m_nAvgTimePerFrame;
			vih.BmiHeader.Compression = BI_RGB;
			vih.BmiHeader.BitCount = (short)m_nBitCount;
            vih.BmiHeader.Width = width;
            vih.BmiHeader.Height = height;
			vih.BmiHeader.Planes = 1;
			// For example, 640x480 at 32 bits gives 640*480*32/8 = 1228800 bytes.
			vih.BmiHeader.ImageSize = vih.BmiHeader.Width * Math.Abs(vih.BmiHeader.Height) * vih.BmiHeader.BitCount / 8;
			// The subtype is only set to RGB32 for 32 bits; any other bit count leaves it
			// unchanged.
			if (vih.BmiHeader.BitCount == c_nDefaultBitCount)
			{
				pMediaType.subType = MediaSubType.RGB32;
			}

			AMMediaType.SetFormat(ref pMediaType, ref vih);

			pMediaType.fixedSizeSamples = true;
			pMediaType.sampleSize = vih.BmiHeader.ImageSize;

			return NOERROR;		
		}

		public int DecideBufferSize(ref IMemAllocatorImpl pAlloc, ref AllocatorProperties prop)
		{
			var actual = new AllocatorProperties();
			// The buffer size is the largest of the header's GetBitmapSize, its ImageSize and the
			// ImageSize stored by SetMediaType.
			var pBmpInDS = ((BitmapInfoHeader)Pins[0].CurrentMediaType);

			prop.cbBuffer = pBmpInDS.GetBitmapSize();
			if (prop.cbBuffer < pBmpInDS.ImageSize)
			{
				prop.cbBuffer = pBmpInDS.ImageSize;
			}
			// Check if our output bitmap is larger				
			if (prop.cbBuffer < m_bmi.bmiHeader.ImageSize )
			{
				prop.cbBuffer = m_bmi.bmiHeader.ImageSize;
			}
			prop.cBuffers = 1;
			prop.cbAlign = 1;
			prop.cbPrefix = 0;


			// actual receives what the allocator granted, but only the HRESULT is passed back.
			var code = pAlloc.SetProperties(prop, actual);			
			return code; 
		}


		
		public int GetLatency(out long prtLatency)
		{
			prtLatency = 0;
			return NOERROR;
		}

		public int GetNumberOfCapabilities(out int iCount, out int iSize)
        {
            iCount = 0;
			AMMediaType _mt = new AMMediaType();

			// NOERROR equals S_OK and only position 0 returns it, so the count ends at 1; each
			// type is freed because _mt is reused.
			while (GetMediaType(iCount, ref _mt) == S_OK)
			{
				_mt.Free();
				iCount++;
			}
            iSize = Marshal.SizeOf(typeof(VideoStreamConfigCaps));
            return NOERROR;
        }

		public int GetStreamCaps(int iIndex , out AMMediaType ppmt, out VideoStreamConfigCaps _caps)
		{
			ppmt = null;
			_caps = null;

            if (iIndex < 0)
			{
				return E_INVALIDARG;
			}

			// Create the media type container
			ppmt = new AMMediaType();


			// VFW_S_NO_MORE_ITEMS is a success code that FAILED does not catch, so it is tested on
			// its own and mapped to S_FALSE.
			var hr = (HRESULT)GetMediaType(iIndex, ref ppmt);
			if (COMHelper.FAILED((int)hr))
			{							
				return (int)hr;
			}
						
			if (hr == VFW_S_NO_MORE_ITEMS)
			{			
				return S_FALSE; 
			}

			hr = (HRESULT)GetDefaultCaps(iIndex , out _caps);
			if (COMHelper.FAILED((int)hr))
			{										
				return (int)hr;
			}

			return (int)hr;
		}

		public int SuggestAllocatorProperties(AllocatorProperties pprop)
		{                               
            var request = new AllocatorProperties();

			var hr = (HRESULT)GetAllocatorProperties(request);
			if (COMHelper.FAILED((int)hr))
			{				
				return (int)hr;
			}
                        
			// A field of -1 means no preference. Otherwise the buffer must be at least the
			// required size, alignment and prefix must match exactly, and there must be at least
			// one buffer.
			if ((pprop.cbBuffer != -1) && (pprop.cbBuffer < request.cbBuffer))
			{				
				return E_FAIL;
			}
			if ((pprop.cbAlign != -1) && (pprop.cbAlign != request.cbAlign))
			{				
				return E_FAIL;
			}
			if ((pprop.cbPrefix != -1) && (pprop.cbPrefix != request.cbPrefix))
			{				
				return E_FAIL;
			}
			if ((pprop.cBuffers != -1) && (pprop.cBuffers < 1))
			{				
				return E_FAIL;
			}
			return NOERROR;
		}

		public int GetAllocatorProperties(AllocatorProperties pprop)
		{
			// If the current type is not video, pprop is left untouched and NOERROR is still
			// returned.
			var type = Pins[0].CurrentMediaType;
			if (type.majorType == MediaType.Video)
			{
				// The size is the largest of sampleSize, GetBitmapSize and ImageSize.
				int size = type.sampleSize;
				var pbmi = (BitmapInfoHeader)type;
				if (pbmi !=null)
				{
					if (size < pbmi.GetBitmapSize())
					{
						size = pbmi.GetBitmapSize();
					}
					if (size < pbmi.ImageSize)
					{
						size = pbmi.ImageSize;
					}
				}
				pprop.cbBuffer = size;
				pprop.cBuffers = 1;
				pprop.cbAlign = 1;
				pprop.cbPrefix = 0;
			}
			return NOERROR;
		}

		/// <summary>
		/// nIndex is ignored, so every index gets the same caps.
		/// </summary>
		public int GetDefaultCaps(int nIndex, out VideoStreamConfigCaps _caps)
		{
			_caps = new VideoStreamConfigCaps();

			// Get the IO sizes
			{
				_caps.guid = FormatType.VideoInfo;
				_caps.VideoStandard = AnalogVideoStandard.None;
				_caps.InputSize.Width = c_iDefaultWidth;
				_caps.InputSize.Height = c_iDefaultHeight;
				_caps.MinCroppingSize.Width = c_iDefaultWidth;
				_caps.MinCroppingSize.Height = c_iDefaultHeight;
				_caps.MaxCroppingSize.Width = c_iDefaultWidth;
				_caps.MaxCroppingSize.Height = c_iDefaultHeight;
				// Granularity equals the full size and the minimum equals the maximum, so exactly
				// one size is offered.
				_caps.CropGranularityX = c_iDefaultWidth; 
				_caps.CropGranularityY = c_iDefaultHeight;
				_caps.CropAlignX = 0; 
				_caps.CropAlignY = 0;
				_caps.MinOutputSize.Width = _caps.MinCroppingSize.Width;
				_caps.MinOutputSize.Height = _caps.MinCroppingSize.Height;
				_caps.MaxOutputSize.Width = _caps.MaxCroppingSize.Width;
				_caps.MaxOutputSize.Height = _caps.MaxCroppingSize.Height;
				_caps.OutputGranularityX = _caps.CropGranularityX;
				_caps.OutputGranularityY = _caps.CropGranularityY;
				_caps.StretchTapsX = 0;
				_caps.StretchTapsY = 0;
				_caps.ShrinkTapsX = 0;
				_caps.ShrinkTapsY = 0;
				_caps.MinFrameInterval = 166666; // 60 fps
				_caps.MaxFrameInterval = 10000000; // 1 fps
				// Bit rates assume 30 fps; for example 640x480 gives 640*480*32*30 = 294912000
				// bits per second.
				_caps.MinBitsPerSecond = _caps.MinOutputSize.Width * _caps.MinOutputSize.Height * c_nDefaultBitCount * 30;
				_caps.MaxBitsPerSecond = _caps.MaxOutputSize.Width * _caps.MaxOutputSize.Height * c_nDefaultBitCount * 30;
            }

			return NOERROR;
		}

		public int GetMiscFlags()
		{
			// Tells the graph that this filter is a source.
			return (int)AMFilterMiscFlags.IsSource;
		}


		internal void ProcessBitmap( ref Bitmap bmp , DateTime position )
		{						
			RaiseProcessBitmapHandler( ref bmp , position );
		}

		/// <summary>
		/// Only sets a flag; it does not stop the graph itself.
		/// </summary>
		public void RequireStop( )
		{
			this.f_stop_required = true;
		}
	}

}
