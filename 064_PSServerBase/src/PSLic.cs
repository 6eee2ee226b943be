using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using ProtectionKey;

namespace PSServerBase
{
	/// <summary>
	/// Модули, включаемые лицензией.
	/// </summary>
	public enum LicModuleType
	{
		/// <summary>
		/// Реле NetPing/Rodos по нарушениям (ModCount - число касс).
		/// </summary>
		DeviceNetPing,
		/// <summary>
		/// Анализ очередей (ModCount - число касс).
		/// </summary>
		qa_queue,
		/// <summary>
		/// Состояние полок (ModCount - число полок).
		/// </summary>
		qa_shelf,
		/// <summary>
		/// Распознавание сотрудников.
		/// </summary>
		qa_staff,
	}

	/// <summary>
	/// Модуль лицензии и его количество.
	/// </summary>
	public sealed class LicModuleInfo
	{
		public LicModuleInfo(LicModuleType type, int mod_count)
		{
			Type = type;
			ModCount = mod_count;
		}

		public LicModuleType Type { get; private set; }
		public int ModCount { get; private set; }
	}

	/// <summary>
	/// Лицензия сервера. Её условия хранятся в ключе электронной защиты: строки "имя=значение"
	/// (Demo, Cash, RemoteClients, EndDate yyyy-MM-dd и модули LicModuleType с их количеством).
	/// Без ключа лицензия не подтверждена и не включает ни одного модуля.
	/// </summary>
	public sealed class PSLic
	{
		private readonly Dictionary<LicModuleType, LicModuleInfo> f_modules = new Dictionary<LicModuleType, LicModuleInfo>();

		private PSLic()
		{
		}

		/// <summary>
		/// Ключ электронной защиты подключен.
		/// </summary>
		public bool KeyConnected { get; private set; }
		/// <summary>
		/// Лицензия подтверждена ключом и не истекла.
		/// </summary>
		public bool IsApproved { get; private set; }
		public bool IsDemo { get; private set; }
		public bool IsExpired { get; private set; }
		public DateTime? EndDate { get; private set; }
		/// <summary>
		/// Число касс.
		/// </summary>
		public int CashCount { get; private set; }
		/// <summary>
		/// Число удаленных клиентов.
		/// </summary>
		public int RemoteClientCount { get; private set; }

		public bool CheckActiveModule(LicModuleType type)
		{
			return IsApproved && f_modules.ContainsKey(type);
		}

		/// <summary>
		/// Модуль без лицензии имеет количество 0.
		/// </summary>
		public LicModuleInfo GetModuleInfo(LicModuleType type)
		{
			LicModuleInfo info;
			return CheckActiveModule(type) && f_modules.TryGetValue(type, out info) ? info : new LicModuleInfo(type, 0);
		}

		/// <summary>
		/// Читает лицензию из ключа электронной защиты.
		/// </summary>
		public static PSLic Read()
		{
			var lic = new PSLic();
			string terms = PSKey.ReadLicense();
			if (terms == null)
				return lic;

			lic.KeyConnected = true;
			using (var reader = new StringReader(terms))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] pair = line.Split(new[] { '=' }, 2);
					if (pair.Length != 2)
						continue;
					string name = pair[0].Trim();
					string value = pair[1].Trim();
					LicModuleType module;
					if (name == "Demo")
						lic.IsDemo = bool.Parse(value);
					else if (name == "Cash")
						lic.CashCount = int.Parse(value, CultureInfo.InvariantCulture);
					else if (name == "RemoteClients")
						lic.RemoteClientCount = int.Parse(value, CultureInfo.InvariantCulture);
					else if (name == "EndDate")
						lic.EndDate = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
					else if (Enum.TryParse(name, out module))
						lic.f_modules[module] = new LicModuleInfo(module, int.Parse(value, CultureInfo.InvariantCulture));
				}
			}
			lic.IsExpired = lic.EndDate != null && lic.EndDate.Value < DateTime.Today;
			lic.IsApproved = !lic.IsExpired;
			return lic;
		}
	}
}
