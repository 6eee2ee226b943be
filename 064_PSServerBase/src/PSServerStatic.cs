using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

using LORSAVIO;
using PSBase;
using PSSDB;
using SOLLERO;

namespace PSServerBase
{
	/// <summary>
	/// Общее состояние сервера: пользователи и роли (users.dat в рабочей папке), лицензия, активность
	/// касс и отправка записей глобальному серверу. Доступно и модулям, загружаемым сервером.
	/// </summary>
	public static class PSServerStatic
	{
		public const string USERS_FILE = "users.dat";

		private static readonly object f_lic_lock = new object();
		private static PSLic f_lic;

		public static PSACRoleManager RoleManager { get; private set; }
		public static PSACUserManager UserManager { get; private set; }

		/// <summary>
		/// Стандартные роли; пользователи из users.dat, без файла - стандартные пользователи (тогда
		/// true).
		/// </summary>
		public static bool LoadUsers()
		{
			var roles = new PSACRoleManager();
			roles.CreateStdRoles();
			PSACUserManager users;
			bool created = !File.Exists(USERS_FILE);
			if (!created)
				users = (PSACUserManager)PSBinary.Deserialize(USERS_FILE);
			else
			{
				users = new PSACUserManager();
				users.CreateStdUsers(roles);
			}
			foreach (PSACUser user in users)
				user.RoleManager = roles;

			RoleManager = roles;
			UserManager = users;
			return created;
		}

		/// <summary>
		/// Лицензия, прочитанная из ключа при первом вызове; reload - прочитать заново.
		/// </summary>
		public static PSLic GetLicense(bool reload)
		{
			lock (f_lic_lock)
			{
				if (f_lic == null || reload)
					f_lic = PSLic.Read();
				return f_lic;
			}
		}

		/// <summary>
		/// Касса активна, если за последние interval минут от неё есть транзакции.
		/// </summary>
		public static bool CashIsActive(int cash_no, int interval)
		{
			DateTime from = DateTime.Now.AddMinutes(-interval);
			return PSStatic.GetDatabase(false).Transactions.Select(i => i.CashNo == cash_no && i.Date >= from).Any();
		}

		/// <summary>
		/// Число касс, активных за последние interval минут.
		/// </summary>
		public static int ActiveCashCount(int interval)
		{
			DateTime from = DateTime.Now.AddMinutes(-interval);
			return PSStatic.GetDatabase(false).Transactions.Select(i => i.Date >= from).Select(i => i.CashNo).Distinct().Count();
		}

		/// <summary>
		/// Отправляет запись (BinaryFormatter) датаграммой UDP глобальному серверу.
		/// </summary>
		public static void SendRecord(IPEndPoint end_point, PSDBRecord record)
		{
			byte[] data;
			using (var stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, record);
				data = stream.ToArray();
			}
			using (var client = new UdpClient())
				client.Send(data, data.Length, end_point);
		}
	}
}
