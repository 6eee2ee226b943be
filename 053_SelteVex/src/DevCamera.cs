namespace SelteVex
{
	using System;
	using System.Threading.Tasks;
	using System.Web;
	using PSDeviceIntrf;
	using PSVideoIntrf;

	/// <summary>
	/// One channel of the recorder. Ident: http://login:password@host:port/?channel=N (https for a
	/// secured recorder); the login goes by HTTP Digest authentication.
	/// </summary>
	public sealed class DevCamera : IPSMediaChannel
	{
		public DevDriver Driver { get; private set; }
		public Uri Address { get; private set; }
		public string Login { get; private set; }
		public string Password { get; private set; }
		public int ChannelNum { get; private set; }

		public DevCamera(DevDriver driver, Uri uri)
		{
			if (uri == null)
				throw new ArgumentNullException("uri");
			Driver = driver;
			try
			{
				Address = new UriBuilder(uri.Scheme, uri.Host, uri.Port).Uri;
				string[] user = uri.UserInfo.Split(new[] { ':' }, 2);
				Login = Uri.UnescapeDataString(user[0]);
				Password = user.Length > 1 ? Uri.UnescapeDataString(user[1]) : String.Empty;
				ChannelNum = Int32.Parse(HttpUtility.ParseQueryString(uri.Query)["channel"]);
			}
			catch
			{
				throw new FormatException(String.Format("Неверный формат строки соединения {0}.", uri));
			}
			if (ChannelNum <= 0)
				throw new ArgumentOutOfRangeException("uri", "Неверно указан номер канала.");
		}

		/// <summary>
		/// Live multipart stream of the channel, the sub stream when low quality is asked.
		/// </summary>
		public Uri CreateLiveUrl(bool low_quality)
		{
			return new UriBuilder(Address) { Path = "live", Query = String.Format("channel={0}&stream={1}", ChannelNum, low_quality ? "sub" : "main") }.Uri;
		}

		/// <summary>
		/// Where ArchiveFrameReader sends its requests.
		/// </summary>
		public Uri CreateArchiveUrl()
		{
			return new UriBuilder(Address) { Path = "archive" }.Uri;
		}

		#region IPSMediaChannel

		IPSDeviceDriver IPSDevice.Driver
		{
			get { return Driver; }
		}

		public IPSDeviceServer Server
		{
			get { return null; }
		}

		public bool CanCheckTypes
		{
			get { return false; }
		}

		public string Ident
		{
			get
			{
				var builder = new UriBuilder(Address) { UserName = Uri.EscapeDataString(Login), Password = Uri.EscapeDataString(Password) };
				builder.Query = "channel=" + ChannelNum;
				return builder.Uri.ToString();
			}
		}

		public string Name
		{
			get { return String.Format("{0} Канал {1}", Address.Host, ChannelNum); }
		}

		public Guid[] GetPossibleTypes()
		{
			return new Guid[] { PSVideoType.ID };
		}

		public Task<Guid[]> GetTypes()
		{
			throw new NotSupportedException();
		}

		public bool PossiblySupportsType(Guid type)
		{
			return type == PSVideoType.ID;
		}

		public Task<bool> SupportsType(Guid type)
		{
			throw new NotSupportedException();
		}

		public IPSMediaSource CreateSource()
		{
			return new DevSource(this);
		}

		public IPSMediaExport[] GetExporters()
		{
			return new IPSMediaExport[] { };
		}

		/// <summary>
		/// The format is known only from the frames themselves.
		/// </summary>
		public bool GetVideoCaps(out PSVideoCaps caps)
		{
			caps = default(PSVideoCaps);
			return false;
		}

		#endregion
	}
}
