namespace SelteVex
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Web.Script.Serialization;

	/// <summary>
	/// One archive frame: "time" [year, month, day, hour, minute, second, ms], "format" (content
	/// type), "type" (I/P/B) and "data".
	/// </summary>
	public sealed class ArchivePack
	{
		public DateTime Timestamp { get; private set; }
		public string ContentType { get; private set; }
		public string FrameType { get; private set; }
		public byte[] Data { get; private set; }

		public ArchivePack(Dictionary<string, object> reply)
		{
			var t = (List<int>)reply["time"];
			Timestamp = new DateTime(t[0], t[1], t[2], t[3], t[4], t[5], t[6], DateTimeKind.Local);
			ContentType = (string)reply["format"];
			FrameType = reply.ContainsKey("type") ? (string)reply["type"] : null;
			Data = (byte[])reply["data"];
		}
	}

	/// <summary>
	/// Reads the recorder's archive frame by frame: each call POSTs a JSON FrameRequest to the
	/// archive URL and gets a MessagePack map back. "open" (with start and reserve in the query) gives
	/// the session "id", "next" the next frame of the session (an empty map at its end), "close" ends it.
	/// </summary>
	public sealed class ArchiveFrameReader : IDisposable
	{
		private int f_channel;
		private Uri f_url;
		private NetworkCredential f_credential;
		private string f_id;

		public ArchiveFrameReader(int channel, Uri url, NetworkCredential credential)
		{
			f_channel = channel;
			f_url = url;
			f_credential = credential;
		}

		private Dictionary<string, object> Call(string method, string query = null)
		{
			var url = query == null ? f_url : new UriBuilder(f_url) { Query = query }.Uri;
			var request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = "POST";
			request.ContentType = "application/json";
			request.Timeout = 15000;
			var cache = new CredentialCache();
			cache.Add(url, "Digest", f_credential);
			request.Credentials = cache;
			var body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(new FrameRequest
			{
				method = method,
				@params = new FrameRequestParams { channel = f_channel, stream = "main", id = f_id }
			}));
			using (var stream = request.GetRequestStream())
				stream.Write(body, 0, body.Length);
			using (var response = request.GetResponse())
			using (var data = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(data);
				var reply = MsgPackWrapper.ParseMsgPack(data.ToArray());
				if (reply.ContainsKey("error"))
					throw new Exception(String.Format("Архив канала {0}: {1}", f_channel, reply["error"]));
				return reply;
			}
		}

		/// <summary>
		/// Starts reading at position; reserve is how many seconds of archive to read, 0 up to its end.
		/// </summary>
		public void Open(DateTime position, int reserve)
		{
			f_id = (string)Call("open", String.Format("start={0}&reserve={1}", new DateTimeOffset(position).ToUnixTimeMilliseconds(), reserve))["id"];
		}

		/// <summary>
		/// The next frame, or null at the end of the asked archive.
		/// </summary>
		public ArchivePack NextPack()
		{
			var reply = Call("next");
			return reply.ContainsKey("data") ? new ArchivePack(reply) : null;
		}

		public void Dispose()
		{
			if (f_id == null)
				return;
			try
			{
				Call("close");
			}
			catch (Exception)
			{
				// the session ends on the recorder by itself
			}
			f_id = null;
		}
	}
}
