using System;
using System.Collections.Generic;
using System.Threading;
using PSDeviceIntrf;
using PSVideoIntrf;

namespace PSNVDVeldedor
{
	/// <summary>
	/// Регистратор VeldeDor: адрес и учетная запись. Its sources share one SDK login: the first NET_DVR_Login logs in,
	/// each NET_DVR_Logout gives one back and the last one logs out. A login waits while cleanups of this server run.
	/// </summary>
	public sealed class HikServer : IPSDeviceServer
	{
		#region Class members
		public const string Scheme = "hik";

		static readonly Dictionary<string, HikServer> s_servers = new Dictionary<string, HikServer>();

		/// <summary>
		/// The server of the address and account of the URI (its path and query ignored), one per driver and URI.
		/// </summary>
		public static HikServer GetServer(HikDriver driver, Uri uri)
		{
			if (driver == null) throw new ArgumentNullException(nameof(driver));
			if (uri == null) throw new ArgumentNullException(nameof(uri));
			string[] user = uri.UserInfo.Split(new[] { ':' }, 2);
			var server = new HikServer(driver, uri.Host, uri.Port, Uri.UnescapeDataString(user[0]), user.Length > 1 ? Uri.UnescapeDataString(user[1]) : "");
			lock (s_servers)
			{
				string key = server.URI.ToString();
				if (s_servers.TryGetValue(key, out HikServer known) && known.Driver == driver)
					return known;
				s_servers[key] = server;
				return server;
			}
		}
		#endregion

		#region Private data members
		readonly object f_login_lock = new object();
		int f_user_id = -1;
		int f_logins;
		#endregion

		#region Internal data members
		/// <summary>Cleanups running on this server (HikSource.SDKHandles.Cleanup); f_clean_event is set when there are none.</summary>
		internal int f_clean_count;
		internal ManualResetEvent f_clean_event = new ManualResetEvent(true);
		#endregion

		#region Constructors
		public HikServer(HikDriver driver, string host, int port, string login, string password)
		{
			if (driver == null) throw new ArgumentNullException(nameof(driver));
			if (string.IsNullOrWhiteSpace(host)) throw new FormatException("Не задан сервер.");
			if (port <= 0 || port > 65535) throw new ArgumentOutOfRangeException(nameof(port), "Неверно указан порт.");
			Driver = driver;
			Host = host;
			Port = port;
			Login = login ?? "";
			Password = password ?? "";
		}
		#endregion

		#region Properties
		public HikDriver Driver { get; private set; }
		public string Host { get; private set; }
		public int Port { get; private set; }
		public string Login { get; private set; }
		public string Password { get; private set; }

		public Uri URI
		{
			get { return new UriBuilder(Scheme, Host, Port) { UserName = Login, Password = Password }.Uri; }
		}
		#endregion

		#region SDK
		/// <summary>The user id of the shared login, or -1 with the SDK's error.</summary>
		public int NET_DVR_Login(out Exception error)
		{
			error = null;
			f_clean_event.WaitOne(TimeSpan.FromSeconds(30));
			lock (f_login_lock)
			{
				if (f_logins == 0)
				{
					var info = new CHCNetSDK.NET_DVR_DEVICEINFO_V30();
					f_user_id = CHCNetSDK.NET_DVR_Login_V30(Host, Port, Login, Password, ref info);
					if (f_user_id == -1)
					{
						error = HikException.GetLastError(true);
						return -1;
					}
				}
				f_logins++;
				return f_user_id;
			}
		}

		public bool NET_DVR_Logout()
		{
			lock (f_login_lock)
			{
				if (f_logins == 0)
					return false;
				if (--f_logins > 0)
					return true;
				int user_id = f_user_id;
				f_user_id = -1;
				return CHCNetSDK.NET_DVR_Logout(user_id);
			}
		}
		#endregion

		#region IPSDeviceServer
		IPSDeviceDriver IPSDeviceServer.Driver { get { return Driver; } }

		public Guid[] SupportedTypes { get { return new Guid[] { PSVideoType.ID }; } }

		public string Ident { get { return URI.ToString(); } }

		public string Name { get { return ToString(); } }

		public bool IsDeviceEnumSupported { get { return false; } }

		public IEnumerable<IPSDevice> EnumDevices(Guid[] device_types = null)
		{
			throw new NotSupportedException();
		}
		#endregion

		public override string ToString()
		{
			return string.Format("{0}:{1}", Host, Port);
		}
	}
}
