using System.Collections.Generic;
using System.IO;

using PSBase;
using PSServerIntrf;
using TORDENO.DataModel;

namespace PSServerBase
{
	/// <summary>
	/// Base of the filter graphs: LoadGraph makes the filters, joins them and adds the heads of the
	/// chains with AddFilter; Start and Stop start and stop those (each head starts its chain first).
	/// </summary>
	public abstract class PSFilterGraph : PSObject
	{
		/// <summary>
		/// Конфигурация БД, установленная клиентом (InstallDbInfo), в рабочей папке сервера.
		/// </summary>
		public const string DB_INFO_FILE = "PSSDBInfo.xml";

		private readonly List<IPSFilter> f_filters;

		protected PSFilterGraph(string name)
			: base(name)
		{
			f_filters = new List<IPSFilter>();
		}

		public abstract void LoadGraph();

		/// <summary>
		/// The database configuration the clients apply: the installed one, or an empty one.
		/// </summary>
		public static PSDBInfo.Storage GetCurrentDbInfo()
		{
			return File.Exists(DB_INFO_FILE) ? PSDBInfo.Load(DB_INFO_FILE) : new PSDBInfo();
		}

		protected void AddFilter(IPSFilter filter)
		{
			f_filters.Add(filter);
		}

		public void Start()
		{
			foreach (var filter in f_filters)
				filter.Start();
		}

		/// <summary>
		/// Asks every chain to stop before stopping any, so they wind down together.
		/// </summary>
		public void Stop()
		{
			foreach (var filter in f_filters)
				filter.AskStop();
			foreach (var filter in f_filters)
				filter.Stop();
		}
	}
}
