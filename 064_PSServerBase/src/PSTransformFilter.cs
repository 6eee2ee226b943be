using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the filters in the middle of a chain: data pushed in goes to ProcessData while the
	/// filter runs; the data ProcessData declines goes on to the Destination unchanged.
	/// </summary>
	public abstract class PSTransformFilter : PSSourceFilter, IPSTransformFilter
	{
		protected PSTransformFilter(string name)
			: base(name)
		{
		}

		public override PSFilterDirection Direction
		{
			get { return PSFilterDirection.Transform; }
		}

		public void PushData(PSData data)
		{
			using (GetReaderStateLock())
			{
				if (State != PSFilterState.Running)
					return;

				if (!ProcessData(data))
					SendData(data);
			}
		}

		/// <summary>
		/// Passes the notice on to the Destination.
		/// </summary>
		public virtual void NotifyContextDead(PSChannelIdent ident)
		{
			if (Destination != null)
				Destination.NotifyContextDead(ident);
		}

		/// <summary>
		/// true: the filter takes the data (and sends what it makes of it itself); false: it declines
		/// it. The base declines everything.
		/// </summary>
		protected virtual bool ProcessData(PSData input)
		{
			return false;
		}
	}
}
