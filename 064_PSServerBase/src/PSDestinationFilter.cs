using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the filters that end a chain: data pushed in goes to InternalPushData while the filter
	/// runs.
	/// </summary>
	public abstract class PSDestinationFilter : PSFilter, IPSDestinationFilter
	{
		protected PSDestinationFilter(string name)
			: base(name)
		{
		}

		public override PSFilterDirection Direction
		{
			get { return PSFilterDirection.Destination; }
		}

		public void PushData(PSData data)
		{
			using (GetReaderStateLock())
			{
				if (State != PSFilterState.Running)
					return;

				InternalPushData(data);
			}
		}

		public virtual void NotifyContextDead(PSChannelIdent ident)
		{
		}

		protected abstract void InternalPushData(PSData data);

		/// <summary>
		/// Nothing follows a destination, so there is nothing to stop after it.
		/// </summary>
		protected override void AskStopChildren() { }

		protected override void StopChildren() { }
	}
}
