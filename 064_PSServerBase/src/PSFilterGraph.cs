using System.Collections.Generic;

using PSBase;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the filter graphs: LoadGraph makes the filters, joins them and adds the heads of the
	/// chains with AddFilter; Start and Stop start and stop those (each head starts its chain first).
	/// </summary>
	public abstract class PSFilterGraph : PSObject
	{
		private readonly List<IPSFilter> f_filters;

		protected PSFilterGraph(string name)
			: base(name)
		{
			f_filters = new List<IPSFilter>();
		}

		public abstract void LoadGraph();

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
