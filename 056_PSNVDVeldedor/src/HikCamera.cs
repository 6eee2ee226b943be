/*
 * Represents one numbered channel of a server as a video media channel and device, and converts it
 * to and from a connection URI. The URI is the server's URI with the channel number as its path
 * and FragmentFailedFromLiveAdvanceS as a query argument. The URI constructor reverses this,
 * taking the server from HikServer.GetServer and the channel and threshold from the path and
 * query. Ident returns that same URI, so a device can be rebuilt from its identity string.
 */
using PS3Intrf;
using PSDeviceIntrf;
using PSVideoIntrf;
using System;
using System.Threading.Tasks;
using SELRABEX;

namespace PSNVDVeldedor
{
	/// <summary>
	/// Камера/Регистратор VeldeDor.
	/// </summary>
	public sealed class HikCamera: IPSMediaChannel, IPSDevice
	{
		/// <summary>
		/// Сервер.
		/// </summary>
		public HikServer Server
		{
			get;
			private set;
		}

		/// <summary>
		/// Канал (нумерация начинается с 1).
		/// </summary>
		public int Channel
		{
			get;
			private set;
		}

		/// <summary>
		/// Строка соединения.
		/// </summary>
		public Uri URI
		{
			get
			{
				// The channel number replaces the server's path, so channel 3 gives a path of "3".
				UriBuilder uri = new UriBuilder(Server.URI) { Path = Channel.ToString() };
				// The threshold is written even when it is the default of 600, so parsing the URI
				// always restores it.
				UriQueryEditor args = new UriQueryEditor() { ["FragmentFailedFromLiveAdvanceS"] = FragmentFailedFromLiveAdvanceS.ToString() };
				uri.Query = args.ToString();
				return uri.Uri;
			}
		}

		/// <summary>
		/// Последний фрагмент записи, длина которого больше указанной, не учитывается.
		/// </summary>
		public int FragmentFailedFromLiveAdvanceS
		{
			get;
			private set;
		} = 600;

		/// <summary>
		/// Создает новый экземпляр.
		/// </summary>
		/// <param name="server">Сервер.</param>
		/// <param name="channel">Номер канала (нумерация начинается с 1).</param>
		public HikCamera(HikServer server, int channel, int? fragment_failed_from_live_advance_s)
		{
			if (server == null) throw new ArgumentNullException(nameof(server));
			if (channel <= 0) throw new ArgumentOutOfRangeException(nameof(channel), "Неверно указан номер канала.");

			Server = server;
			Channel = channel;

			// A null argument keeps the default of 600 seconds.
			if (fragment_failed_from_live_advance_s != null)
				FragmentFailedFromLiveAdvanceS = fragment_failed_from_live_advance_s.Value;
		}

		/// <summary>
		/// Создает новый экземпляр.
		/// </summary>
		/// <param name="driver">Драйвер.</param>
		/// <param name="uri">Строка соединения.</param>
		public HikCamera(HikDriver driver, Uri uri)
		{
			if (uri == null) throw new ArgumentNullException(nameof(uri));
			// Clearing the path leaves only the server part of the address, which is what
			// GetServer receives.
			UriBuilder server_uri = new UriBuilder(uri) { Path = "" };
			Server = HikServer.GetServer(driver, server_uri.Uri);
			try
			{
				// Substring(1) drops the leading slash, so "/3" gives 3; an empty or non-numeric
				// path throws, and the catch turns that into a FormatException.
				Channel = int.Parse(uri.AbsolutePath.Substring(1));
				if (!string.IsNullOrEmpty(uri.Query))
				{
					string flpas = new UriQueryEditor(uri.Query)["FragmentFailedFromLiveAdvanceS"];
					if (!string.IsNullOrEmpty(flpas))
						FragmentFailedFromLiveAdvanceS = int.Parse(flpas);
				}
			}
			catch
			{
				throw new FormatException(string.Format("Неверный формат строки соединения {0}.", uri));
			}
			// This check sits outside the try, so a parsed zero or negative channel is reported as
			// out of range rather than as a format error.
			if (Channel <= 0) throw new ArgumentOutOfRangeException(nameof(uri), "Неверно указан номер канала.");
		}

		public IPSMediaSource CreateSource()
		{
			return new HikSource(Server.Driver, this);
		}

		public IPSMediaExport[] GetExporters()
		{
			return new IPSMediaExport[0];
		}

		public bool GetVideoCaps(out PSVideoCaps caps)
		{
			caps = new PSVideoCaps();
			// caps gets a default value only to satisfy the out parameter; false reports that no
			// capabilities are given.
			return false;
		}

		#region IPSDevice Members

		public IPSDeviceDriver Driver
		{
			get { return Server.Driver; }
		}

		public bool CanCheckTypes
		{
			get { return false; }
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

		public string Ident
		{
			// The identity is the full URI, which the editor passes back to CreateDeviceFromIdent.
			get { return URI.ToString(); }
		}

		public string Name
		{
			get { return string.Format("{0} Канал {1}", Server, Channel); }
		}

		IPSDeviceServer IPSDevice.Server
		{
			get { return Server; }
		}

		#endregion
	}
}
