namespace SelteVex
{
	using System;
	using System.Threading;
	using MHttp;
	using PS3Intrf;
	using PSVideoIntrf;

	/// <summary>
	/// One frame, live from a multipart part ("Content-Type", "Frame-Type" I/P/B for H264,
	/// "Timestamp" in Unix milliseconds) or from an archive pack. It counts as unprocessed at the
	/// source until SetProcessed.
	/// </summary>
	internal sealed class DevFrame : IPSMediaFrame
	{
		private int f_processed;
		private int f_released;

		public DevSource Source { get; private set; }
		public PSMediaTask Task { get; private set; }
		public IPSManagedBuffer Data { get; private set; }
		public DateTime Date { get; private set; }
		public PSFrameFormat Format { get; private set; }
		public PSFrameType Type { get; private set; }

		public DevFrame(DevSource source, PSMediaTask task, MHttpPacket packet)
		{
			Source = source;
			Task = task;
			SetKind(packet.Header.ContentType, packet.Header.TryGetHeader("Frame-Type"));
			Date = DateTimeOffset.FromUnixTimeMilliseconds(Int64.Parse(packet.Header["Timestamp"])).LocalDateTime;
			Data = packet.Data;
			Interlocked.Increment(ref Source.f_unprocessed_frames);
		}

		public DevFrame(DevSource source, PSMediaTask task, ArchivePack pack, IPSManagedAllocator allocator)
		{
			Source = source;
			Task = task;
			SetKind(pack.ContentType, pack.FrameType);
			Date = pack.Timestamp;
			Data = allocator.Alloc(pack.Data.Length);
			Data.CopyFrom(0, pack.Data, 0, pack.Data.Length);
			Interlocked.Increment(ref Source.f_unprocessed_frames);
		}

		private void SetKind(string content_type, string frame_type)
		{
			content_type = content_type ?? String.Empty;
			if (content_type.Contains("jpeg"))
				Format = PSFrameFormat.MJPEG;
			else if (content_type.Contains("h264"))
			{
				Format = PSFrameFormat.H264;
				switch (frame_type)
				{
					case "I": Type = PSFrameType.I; break;
					case "P": Type = PSFrameType.P; break;
					case "B": Type = PSFrameType.B; break;
				}
			}
			else
				throw new Exception("DevFrame: Невозможно определить тип кадра.");
		}

		IPSMediaFrameSource IPSMediaFrame.Source { get { return Source; } }
		public IPSMediaFrame SourceFrame { get { return null; } }
		IPSBuffer IPSMediaFrame.Data { get { return Data; } }
		DateTime? IPSMediaFrame.Position { get { return Date; } }
		public PSFrameMajorType MajorType { get { return PSFrameMajorType.Video; } }

		public int Width { get { return 0; } }
		public int Height { get { return 0; } }
		public int Stride { get { return 0; } }
		public bool NeedRotate { get { return false; } }
		public bool IsHeadIncluded { get { return false; } }
		public int HeadSize { get { return 0; } }
		public bool IsProcessed { get { return f_processed != 0; } }

		public void ReleaseData()
		{
			if (Interlocked.CompareExchange(ref f_released, 1, 0) == 0)
			{
				Data.Release();
				Data = null;
			}
		}

		public void SetProcessed()
		{
			if (Interlocked.CompareExchange(ref f_processed, 1, 0) == 0)
				Interlocked.Decrement(ref Source.f_unprocessed_frames);
		}
	}
}
