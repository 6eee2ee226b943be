/*
 * Pulls decoded video frames from a DSFrameFetcher, turns each into a 32bpp RGB bitmap, lets the
 * owning DSFilter post-process it and copies the pixels into DirectShow media samples, with
 * timestamps taken from the frames' own positions. FillBuffer drives each sample: it checks the
 * filter's stop flag, calls GetImage, computes times, copies pixels and releases the frame.
 * Format, capability, allocator and latency queries are mostly passed to the owning filter, which
 * the code casts to DSFilter everywhere. Stream-control times and stream offsets are stored under
 * m_csPinLock and reported back. Allocator suggestions are cached and reapplied on SetMediaType
 * and DecideBufferSize.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Diagnostics;
using System.IO;
using DirectShow;
using DirectShow.BaseClasses;
using Sonic;

#endregion

namespace DShowExporter
{
	#region Stream
	/// <summary>
	/// Output stream of a DSFilter that also answers the stream-control, pin-property, push-source,
	/// latency, format and buffer-negotiation interfaces on the same object.
	/// </summary>
	[ComVisible(false)]
	public class DSStream : SourceStream, IAMStreamControl, IKsPropertySet, IAMPushSource,
		IAMLatency, IAMStreamConfig, IAMBufferNegotiation
	{
		/// <summary>
		/// Копирование блока неуправляемой памяти
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
		private static extern void CopyMemory(IntPtr dest, IntPtr src, int count);

		#region Definitions

		/// <summary>
		/// Returned by the IKsPropertySet methods below when the property set or the property ID is
		/// not the pin category.
		/// </summary>
		public static HRESULT E_PROP_SET_UNSUPPORTED { get { return (HRESULT)0x80070492; } }
		public static HRESULT E_PROP_ID_UNSUPPORTED { get { return (HRESULT)0x80070490; } }

		#endregion

		#region Members
		/// <summary>
		/// Guards the start and stop settings and the stream offset, which the IAMStreamControl and
		/// IAMLatency calls change.
		/// </summary>
		protected object m_csPinLock = new object();
		protected object m_csTimeLock = new object();

		/// <summary>
		/// Compared with m_rtStartAt in GetInfo to decide whether to report Discarding.
		/// </summary>
		protected long m_rtStart = 0;
		protected long m_rtStreamOffset = 0;
		/// <summary>
		/// -1 means the maximum offset is not known yet; GetMaxStreamOffset then fills it from
		/// GetLatency.
		/// </summary>
		protected long m_rtStreamOffsetMax = -1;

		/// <summary>
		/// -1 means no start or stop time is set; StartAt and StopAt restore -1 when given null or
		/// long.MaxValue.
		/// </summary>
		protected long m_rtStartAt = -1;
		protected long m_rtStopAt = -1;
		/// <summary>
		/// The stop cookie is passed back with every StreamControlStopped event sent from
		/// FillBuffer.
		/// </summary>
		protected int m_dwStopCookie = 0;
		protected int m_dwStartCookie = 0;

		/// <summary>
		/// Holds the bSendExtra flag from StopAt, reported as SendExtra by GetInfo.
		/// </summary>
		protected bool m_bShouldFlush = false;
		protected bool m_bStartNotified = false;
		protected bool m_bStopNotified = false;

		/// <summary>
		/// Cached allocator suggestion; null until SuggestAllocatorProperties succeeds, and reset
		/// to null when the filter rejects a suggestion.
		/// </summary>
		protected AllocatorProperties m_pProperties = null;
		#endregion

		/// <summary>
		/// Uses the filter's media type at index 0 as the initial format, so the base constructor
		/// must already have set m_Filter to a DSFilter.
		/// </summary>
		public DSStream(string _name, BaseSourceFilter _filter, DSFrameFetcher fetcher)
			: base(_name, _filter)
		{
			State = StreamState.NotStarted;

			m_mt.majorType = Guid.Empty;
			GetMediaType(0, ref m_mt);

			DSFilter filter = (DSFilter)_filter;
			f_fetcher = fetcher;
		}

		#region Media types stuff

		/// <summary>
		/// Validates the type, stores it through the base class, reapplies any cached allocator
		/// suggestion, then tells the filter. The reapplied suggestion is refused with
		/// VFW_E_ALREADY_CONNECTED when the pin is connected, and that result is ignored here.
		/// </summary>
		public override int SetMediaType(AMMediaType mt)
		{
			if (mt == null)
				return (int)COMHelper.E_POINTER;
			if (mt.formatPtr == IntPtr.Zero)
				return (int)COMHelper.VFW_E_INVALIDMEDIATYPE;

			HRESULT hr = (HRESULT)CheckMediaType(mt);
			if (hr.Failed)
				return (int)hr;

			hr = (HRESULT)base.SetMediaType(mt);
			if (hr.Failed)
				return (int)hr;

			if (m_pProperties != null)
				SuggestAllocatorProperties(m_pProperties);

			return (m_Filter as DSFilter).SetMediaType(mt);
		}

		/// <summary>
		/// So the filter can know the CheckMediaType has failed
		/// </summary>
		public override int CheckMediaType(AMMediaType pmt)
		{
			return (m_Filter as DSFilter).CheckMediaType(pmt);
		}

		public override int GetMediaType(int iPosition, ref AMMediaType pMediaType)
		{
			return (m_Filter as DSFilter).GetMediaType(iPosition, ref pMediaType);
		}

		/// <summary>
		/// The downstream proposal is set on the allocator only if it is at least as large as the
		/// stream's own preferred properties in buffer count and size and has the same alignment.
		/// Example: preferred 1 buffer of 1 MB, proposed 2 buffers of 2 MB at the same alignment
		/// gives SetProperties(2, 2 MB). The filter then makes the final decision, using the
		/// possibly updated properties.
		/// </summary>
		public override int DecideBufferSize(ref IMemAllocatorImpl pAlloc, ref AllocatorProperties pProperties)
		{
			if (!this.IsConnected)
				return (int)COMHelper.VFW_E_NOT_CONNECTED;

			AllocatorProperties propInputRequest = new AllocatorProperties();
			if ((COMHelper.SUCCEEDED((int)GetAllocatorProperties(propInputRequest))) &&
				((propInputRequest.cBuffers <= pProperties.cBuffers) &&
				 (propInputRequest.cbBuffer <= pProperties.cbBuffer) &&
				 (propInputRequest.cbAlign == pProperties.cbAlign)))
			{
				AllocatorProperties propActual = new AllocatorProperties();
				if (COMHelper.SUCCEEDED((int)pAlloc.SetProperties(pProperties, propActual)))
				{
					pProperties.cbAlign = propActual.cbAlign;
					pProperties.cbBuffer = propActual.cbBuffer;
					pProperties.cbPrefix = propActual.cbPrefix;
					pProperties.cBuffers = propActual.cBuffers;
				}
			}
			return (m_Filter as DSFilter).DecideBufferSize(ref pAlloc, ref pProperties);
		}
		#endregion

		#region Decode

		internal DSFrameFetcher f_fetcher;
		/// <summary>
		/// End time of the previous sample in 100 ns units; it becomes the start time of the next
		/// one.
		/// </summary>
		private long f_time;

		/// <summary>
		/// Position of the last frame that GetImage read; reads and writes go through
		/// f_position_lock.
		/// </summary>
		public DateTime Position
		{
			get { lock (f_position_lock) { return f_position; } }
			private set { lock (f_position_lock) { f_position = value; } }
		}

		private DateTime f_position = DateTime.MinValue;
		private object f_position_lock = new object();

		/// <summary>
		/// Updated in FillBuffer by averaging it with each accepted frame gap, and used in place of
		/// gaps that look wrong.
		/// </summary>
		private long f_avg_delta = 400000; // 0.04 sec = 400000 * 100ns
		/// <summary>
		/// Position of the first timed frame; MinValue means none has been seen yet, and all sample
		/// times are measured from it.
		/// </summary>
		private DateTime f_start_pos = DateTime.MinValue;

		/// <summary>
		/// Waits up to five seconds for the next frame. It returns null with out_frame null when
		/// there is no fetcher or no frame, and null with out_frame set when the frame has no
		/// position, so the caller can still release it. Any exception is traced, sets State to
		/// Stopped and also yields null, which FillBuffer treats as end of stream.
		/// </summary>
		private Bitmap GetImage(out PSVideoIntrf.IPSMediaFrame out_frame)
		{
			DSFilter filter = this.m_Filter as DSFilter;
			int width = filter.Width, height = filter.Height;

			out_frame = null;

			try
			{
				if (f_fetcher == null)
					return null;

				// Read first possible frame
				var frame = f_fetcher.Next(TimeSpan.FromSeconds(5));
				if (frame == null)
					return null;
				out_frame = frame;

				if (!frame.Position.HasValue)
					return null;
				DateTime time_pos = frame.Position.Value;
				// Update stream position
				var f = (DSFilter)this.Filter;
				Position = time_pos;

				// Make bitmap
				Bitmap bmp = null;

				if (frame.Data is PS3Intrf.IPSManagedBuffer)
				{
					// With the header included, the whole buffer is decoded as an image file, and
					// anything other than 32bpp RGB raises a FormatException that the catch below
					// turns into a stop.
					if (frame.IsHeadIncluded)
					{	// Если standard header есть в кадре, то декодер не пожелал 
						// вырубать его и передал нам целиком...
						// будем тогда разбирать.
						bmp = (Bitmap)Image.FromStream(
							new MemoryStream(((PS3Intrf.IPSManagedBuffer)frame.Data).Data, false));
						if (bmp.PixelFormat != PixelFormat.Format32bppRgb)
							throw new FormatException("Формат входного изображения не 32bppRgb");
					}
					else
					{
						// Raw pixels start after HeadSize, and Height*Stride bytes are copied.
						// Example: 640x480 at 4 bytes per pixel gives 2560*480 = 1228800 bytes.
						bmp = new Bitmap(frame.Width, frame.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
						System.Drawing.Imaging.BitmapData dst = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
						try
						{
							System.Runtime.InteropServices.Marshal.Copy(((PS3Intrf.IPSManagedBuffer)frame.Data).Data, frame.HeadSize, dst.Scan0, dst.Height * dst.Stride);
						}
						finally
						{
							bmp.UnlockBits(dst);
						}
					}
				}
				else if (frame.Data is PS3Intrf.IPSUnmanagedBuffer)
				{
					// This bitmap wraps the frame's own memory rather than a copy, so the frame
					// must stay alive until FillBuffer has copied the pixels; FillBuffer releases
					// it only in its finally block.
					bmp = new Bitmap(frame.Width, frame.Height, frame.Stride, System.Drawing.Imaging.PixelFormat.Format32bppRgb, ((PS3Intrf.IPSUnmanagedBuffer)frame.Data).Pointer + frame.HeadSize);
				}

				// Поддомандываем...
				ProcessBitmap(ref bmp, time_pos);

				// Rotating 180 degrees and then mirroring horizontally amounts to a vertical flip,
				// so the rows reach the sample bottom row first.
				bmp.RotateFlip(RotateFlipType.Rotate180FlipX);

				return bmp;

			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("Stopped in GetImage \r\n{0}\r\n{1}", e.Message, e.StackTrace));
				State = StreamState.Stopped;
			}
			return null;
		}

		private void ProcessBitmap(ref Bitmap bmp, DateTime position)
		{
			(m_Filter as DSFilter).ProcessBitmap(ref bmp, position);
		}

		#endregion

		#region Handling state changes and commands between main thread and data thread

		/// <summary>
		/// Set to NotStarted by the constructor and to Stopped when GetImage fails.
		/// </summary>
		public StreamState State
		{
			get;
			private set;
		}

		/// <summary>
		/// With this attribute, the catch below can see an AccessViolationException raised by
		/// CopyMemory.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		public override int FillBuffer(ref IMediaSampleImpl _sample)
		{
			#region Выдача формата, если попросят

			AMMediaType pMediaType;
			HRESULT hr = (HRESULT)_sample.GetMediaType(out pMediaType);
			// When downstream attaches a new media type to the sample, the stream adopts it; if it
			// is refused, the sample's type is cleared. The retrieved type is freed in both cases.
			if ((int)COMHelper.S_OK == hr)
			{
				hr = (HRESULT)this.SetMediaType(pMediaType);
				if (hr.Failed)
				{
					COMHelper.ASSERT(false);
					_sample.SetMediaType(null);
				}
				pMediaType.Free();
			}

			#endregion

			// The filter's stop request ends the stream before any frame is read, returning
			// S_FALSE just as the end-of-data path below does.
			if ((this.Filter as DSFilter).f_stop_required)
			{
				// time to stop...
				m_Filter.NotifyEvent(EventCode.StreamControlStopped, Marshal.GetIUnknownForObject(this), new IntPtr(m_dwStopCookie));
				(this.Filter as DSFilter).RaiseStopped();
				return (int)COMHelper.S_FALSE;
			}

			long time_of_start = 0;
			Bitmap bmp;
			PSVideoIntrf.IPSMediaFrame frame;
			// Получаем образец...
			bmp = GetImage(out frame);
			try
			{
				#region Делаем подсчет времени в зависимости от времени файла

				// Worked case: the first frame only sets f_start_pos and gets time 0. A frame 0.04
				// s later gets 400000, and its gap of 400000 is averaged into f_avg_delta. A jump
				// of 2 s (gap 20000000) or a gap of zero or less is replaced by f_time +
				// f_avg_delta.
				if (frame != null && frame.Position.HasValue)
				{
					if (f_start_pos > DateTime.MinValue)
					{
						TimeSpan span = frame.Position.Value - f_start_pos;
						// Seconds times 10^7 gives 100 ns units, e.g. 0.5 s becomes 5000000.
						time_of_start = (long)(span.TotalSeconds * 10000000);

						long delta = time_of_start - f_time;
						if (delta <= 0 ||
							 delta >= 5000000 //0.5sec = 5000000 * 100ns
							)
						{
							time_of_start = f_time + f_avg_delta;
							Trace.WriteLine(string.Format("Frame stamp fixed: {0} (avg_delta={1})", time_of_start - f_time, f_avg_delta));
						}
						else
						{
							f_avg_delta = (f_avg_delta + delta) / 2;
						}
					}
					else
					{
						f_start_pos = frame.Position.Value;
					}
				}

				#endregion

				// Записываем сэмпл...
				_sample.SetTime(new DsLong(f_time), new DsLong(time_of_start));
                // A frame with no position leaves time_of_start at 0, which resets f_time;
                // GetImage has returned null in that case, so the stream ends right after.
                f_time = time_of_start;

				#region Заполняем data при помощи CopyMemory из mst'вского сэмпла

				if (bmp == null)
				{
					Trace.WriteLine("bmp = null EndStream and Stopped");
					// Дошли до конца файла...
					m_Filter.NotifyEvent(EventCode.StreamControlStopped, Marshal.GetIUnknownForObject(this), new IntPtr(m_dwStopCookie));
					(this.Filter as DSFilter).RaiseEndStream();
					return (int)COMHelper.S_FALSE;
				}

				using (bmp)
				{
					IntPtr destPtr;
					_sample.GetPointer(out destPtr);
					System.Drawing.Imaging.BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
					try
					{
						// Format32bppRgb uses 4 bytes per pixel, so the size for 1920x1080 is
						// 7680*1080 = 8294400 bytes.
						int size = Math.Abs(data.Stride) * bmp.Height;

						_sample.SetActualDataLength(size);
						CopyMemory(destPtr, data.Scan0, size);
					}
					catch (Exception e)
					{
						// An access violation is only traced and the sample is still delivered.
						// Any other error is traced and rethrown, and the finally still unlocks
						// the bitmap.
						if (e is AccessViolationException)
							Trace.WriteLine("Error in CopyMemory()");
						else
						{
							Trace.WriteLine("Ошибка! " + e.Message);
							throw;
						}
					}
					finally
					{
						bmp.UnlockBits(data);
					}
					// Each sample is a whole uncompressed frame, so every one is marked as a sync
					// point.
					_sample.SetSyncPoint(true);
				}

				#endregion
			}
			finally
			{
				// вот здесь нам надо передать модуль декодирования об 
				// освобождении буфера.

				if (frame != null)
					frame.ReleaseData();
			}
			return (int)COMHelper.NOERROR;
		}

		#endregion

		#region AMStreamConfig Members

		/// <summary>
		/// Accepted only before connection, after the filter approves. The cache is seeded from the
		/// filter's defaults the first time, then each field not equal to -1 overrides it. Example:
		/// cBuffers 3 with every other field at -1 changes only the buffer count.
		/// </summary>
		public int SuggestAllocatorProperties(AllocatorProperties pprop)
		{
			if (this.IsConnected)
				return (int)COMHelper.VFW_E_ALREADY_CONNECTED;

			HRESULT hr = (HRESULT)(m_Filter as DSFilter).SuggestAllocatorProperties(pprop);
			if (COMHelper.FAILED((int)hr))
			{
				m_pProperties = null;
				return (int)hr;
			}

			if (m_pProperties == null)
			{
				m_pProperties = new AllocatorProperties();
				(m_Filter as DSFilter).GetAllocatorProperties(m_pProperties);
			}

			if (pprop.cbBuffer != -1)
				m_pProperties.cbBuffer = pprop.cbBuffer;

			if (pprop.cbAlign != -1)
				m_pProperties.cbAlign = pprop.cbAlign;

			if (pprop.cbPrefix != -1)
				m_pProperties.cbPrefix = pprop.cbPrefix;

			if (pprop.cBuffers != -1)
				m_pProperties.cBuffers = pprop.cBuffers;

			return (int)COMHelper.NOERROR;
		}

		/// <summary>
		/// Order of preference: the cached suggestion, then the connected allocator's values if
		/// both the count and the size are positive, then the filter's defaults.
		/// </summary>
		public int GetAllocatorProperties(AllocatorProperties pprop)
		{
			if (pprop == null)
				return (int)COMHelper.E_POINTER;

			if (m_pProperties != null)
			{
				pprop.cbAlign = m_pProperties.cbAlign;
				pprop.cbBuffer = m_pProperties.cbBuffer;
				pprop.cbPrefix = m_pProperties.cbPrefix;
				pprop.cBuffers = m_pProperties.cBuffers;
				return (int)COMHelper.NOERROR;
			}
			else if (this.IsConnected)
			{
				HRESULT hr = (HRESULT)this.Allocator.GetProperties(pprop);
				if (COMHelper.SUCCEEDED((int)hr) && pprop.cBuffers > 0 && pprop.cbBuffer > 0)
					return (int)hr;
			}

			return (m_Filter as DSFilter).GetAllocatorProperties(pprop);
		}

		/// <summary>
		/// Refused while the filter is active. The new type becomes m_mt while the peer is asked to
		/// accept it and the pin is reconnected. If the reconnect fails, the saved type is restored
		/// and reconnected. When unconnected, only the filter is told.
		/// </summary>
		public int SetFormat(AMMediaType pmt)
		{
			if (this.m_Filter.IsActive)
				return (int)COMHelper.VFW_E_WRONG_STATE;

			HRESULT hr;
			AMMediaType pmtOld = new AMMediaType(pmt);
			AMMediaType mtSaved = new AMMediaType(this.m_mt);

			hr = (HRESULT)CheckMediaType(pmtOld);
			if (COMHelper.FAILED((int)hr))
				return (int)hr;

			// Set the preferred type while we test
			this.m_mt.Set(pmtOld);

			if (this.IsConnected)
			{
				hr = (HRESULT)this.Connected.QueryAccept(pmtOld);
				if (COMHelper.SUCCEEDED((int)hr))
				{
					hr = (HRESULT)this.m_Filter.ReconnectPin(this, pmtOld);
					if (COMHelper.SUCCEEDED((int)hr))
					{
						hr = (HRESULT)(m_Filter as DSFilter).SetMediaType(pmtOld);
					}
					else
					{
						this.m_mt.Set(mtSaved);
						this.m_Filter.ReconnectPin(this, mtSaved);
					}
				}
			}
			else
			{
				hr = (HRESULT)(m_Filter as DSFilter).SetMediaType(pmtOld);
			}

			return (int)hr;
		}

		public int GetFormat(out AMMediaType pmt)
		{
			// A copy is returned, so the caller owns it and later changes to m_mt do not affect
			// it.
			pmt = new AMMediaType(this.m_mt);
			return (int)COMHelper.NOERROR;
		}

		/// <summary>
		/// Either pointer may be zero; each non-zero one receives a 32-bit value.
		/// </summary>
		public int GetNumberOfCapabilities(IntPtr piCount, IntPtr piSize)
		{
			int iCount, iSize;
			HRESULT hr = (HRESULT)(m_Filter as DSFilter).GetNumberOfCapabilities(out iCount, out iSize);
			if (hr.Failed)
				return (int)hr;

			if (piCount != IntPtr.Zero)
				Marshal.WriteInt32(piCount, iCount);
			if (piSize != IntPtr.Zero)
				Marshal.WriteInt32(piSize, iSize);

			return (int)hr;
		}

		public int GetStreamCaps(int iIndex, IntPtr ppmt, IntPtr pSCC)
		{
			AMMediaType mt;
			VideoStreamConfigCaps scc;
			HRESULT hr = (HRESULT)(m_Filter as DSFilter).GetStreamCaps(iIndex, out mt, out scc);
			// Anything other than S_OK, including S_FALSE, is returned without writing the
			// outputs.
			if (hr != COMHelper.S_OK)
				return (int)hr;

			if (ppmt != IntPtr.Zero)
			{
				// The media type is marshalled into a COM task-memory block whose address is
				// written to ppmt, so the caller must free it.
				IntPtr ip = Marshal.AllocCoTaskMem(Marshal.SizeOf(mt));
				Marshal.StructureToPtr(mt, ip, true);
				Marshal.WriteIntPtr(ppmt, ip);
			}

			if (pSCC != IntPtr.Zero)
			{
				Marshal.StructureToPtr(scc, pSCC, false);
			}

			return (int)hr;
		}

		#endregion

		#region IAMPushSource Members

		/// <summary>
		/// Reports no push-source flags; changing them is not supported.
		/// </summary>
		public int GetPushSourceFlags(out AMPushSourceFlags pFlags)
		{
			pFlags = 0;
			return (int)COMHelper.NOERROR;
		}

		public int SetPushSourceFlags(AMPushSourceFlags Flags)
		{
			return (int)COMHelper.E_NOTIMPL;
		}

		#endregion

		#region IAMLatency Members

		/// <summary>
		/// Raising the offset above the known maximum also raises the maximum.
		/// </summary>
		public int SetStreamOffset(long rtOffset)
		{
			lock (m_csPinLock)
			{
				this.m_rtStreamOffset = rtOffset;
				if (this.m_rtStreamOffset > this.m_rtStreamOffsetMax)
				{
					this.m_rtStreamOffsetMax = this.m_rtStreamOffset;
				}
			}
			return (int)COMHelper.NOERROR;
		}

		public int GetStreamOffset(out long prtOffset)
		{
			prtOffset = this.m_rtStreamOffset;
			return (int)COMHelper.NOERROR;
		}

		/// <summary>
		/// The maximum is derived lazily from the filter's latency the first time and never
		/// reported below the current offset.
		/// </summary>
		public int GetMaxStreamOffset(out long prtMaxOffset)
		{
			prtMaxOffset = 0;

			if (m_rtStreamOffsetMax == -1)
			{
				HRESULT hr = (HRESULT)this.GetLatency(out m_rtStreamOffsetMax);
				if (COMHelper.FAILED((int)hr))
					return (int)hr;

				if (m_rtStreamOffsetMax < m_rtStreamOffset)
					m_rtStreamOffsetMax = m_rtStreamOffset;
			}
			prtMaxOffset = m_rtStreamOffsetMax;
			return (int)COMHelper.NOERROR;
		}

		/// <summary>
		/// Rejects a maximum below the current offset.
		/// </summary>
		public int SetMaxStreamOffset(long rtMaxOffset)
		{
			if (rtMaxOffset < this.m_rtStreamOffset)
			{
				return (int)COMHelper.E_INVALIDARG;
			}
			this.m_rtStreamOffsetMax = rtMaxOffset;
			return (int)COMHelper.NOERROR;
		}

		#endregion

		#region IKsPropertySet Members

		public int Set(Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData)
		{
			// Set: Cannot set any properties.
			return (int)COMHelper.E_NOTIMPL;
		}

		/// <summary>
		/// The only property is the pin category. pcbReturned (the size of a Guid, 16 bytes) is set
		/// before any check, so a caller passing a null buffer still learns the size it needs.
		/// </summary>
		public int Get(Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData, out int pcbReturned)
		{
			// Get: Return the pin category (our only property). 
			pcbReturned = Marshal.SizeOf(typeof(Guid));
			if (guidPropSet != PropSetID.Pin)
				return (int)E_PROP_SET_UNSUPPORTED;
			if (dwPropID != 0)
				return (int)E_PROP_ID_UNSUPPORTED;
			if (pPropData == IntPtr.Zero)
				return (int)COMHelper.NOERROR;

			if (cbPropData < pcbReturned)
				return (int)COMHelper.E_UNEXPECTED;

			// Reports the pin as a capture pin.
			Marshal.StructureToPtr(PinCategory.Capture, pPropData, false);
			return (int)COMHelper.NOERROR;
		}

		/// <summary>
		/// Reports that the pin category can be read but not set.
		/// </summary>
		public int QuerySupported(Guid guidPropSet, int dwPropID, out KSPropertySupport pTypeSupport)
		{
			// QuerySupported: Query whether pin property is supported.
			pTypeSupport = KSPropertySupport.Get;
			// We support getting this property, but not setting it.
			if (guidPropSet != PropSetID.Pin)
				return (int)E_PROP_SET_UNSUPPORTED;
			if (dwPropID != 0)
				return (int)E_PROP_ID_UNSUPPORTED;
			return (int)COMHelper.S_OK;
		}

		#endregion

		#region IAMStreamControl Members

		public int StartAt(DsLong ptStart, int dwCookie)
		{
			lock (this.m_csPinLock)
			{
				if (ptStart != null && (long)ptStart != long.MaxValue)
				{
					m_rtStartAt = (long)ptStart;
					m_dwStartCookie = dwCookie;
				}
				else
				{
					m_rtStartAt = -1;
					m_dwStartCookie = 0;
				}
			}
			return (int)COMHelper.NOERROR;
		}

		public int StopAt(DsLong ptStop, bool bSendExtra, int dwCookie)
		{
			lock (this.m_csPinLock)
			{
				if (ptStop != null && (long)ptStop != long.MaxValue)
				{
					m_rtStopAt = (long)ptStop;
					m_bShouldFlush = bSendExtra;
					m_dwStopCookie = dwCookie;
				}
				else
				{
					m_rtStopAt = -1;
					m_bShouldFlush = false;
					m_dwStopCookie = 0;
				}
			}
			return (int)COMHelper.NOERROR;
		}

		/// <summary>
		/// Discarding is reported while m_rtStart is below a set start time; with no start time
		/// (-1) it is never reported.
		/// </summary>
		public int GetInfo(out AMStreamInfo pInfo)
		{
			lock (this.m_csPinLock)
			{
				pInfo = new AMStreamInfo();
				pInfo.dwFlags = 0;
				if (this.m_rtStart < this.m_rtStartAt)
				{
					pInfo.dwFlags = pInfo.dwFlags | AMStreamInfoFlags.Discarding;
				}
				if (this.m_rtStartAt != -1)
				{
					pInfo.dwFlags = pInfo.dwFlags | AMStreamInfoFlags.StartDefined;
					pInfo.tStart = this.m_rtStartAt;
					pInfo.dwStartCookie = this.m_dwStartCookie;
				}
				if (this.m_rtStopAt != -1)
				{
					pInfo.dwFlags = pInfo.dwFlags | AMStreamInfoFlags.StopDefined;
					pInfo.tStop = this.m_rtStopAt;
					pInfo.dwStopCookie = this.m_dwStopCookie;
				}
				if (this.m_bShouldFlush)
				{
					pInfo.dwFlags = pInfo.dwFlags | AMStreamInfoFlags.SendExtra;
				}
			}
			return (int)COMHelper.NOERROR;
		}

		#endregion

		#region IAMLatency Members

		/// <summary>
		/// Answered by the filter; GetMaxStreamOffset uses it to seed the maximum offset.
		/// </summary>
		public int GetLatency(out long prtLatency)
		{
			return (m_Filter as DSFilter).GetLatency(out prtLatency);
		}

		#endregion

	}
	#endregion
}
