using System;

using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Per-channel context of a PSCDTransformFilter: it processes the data of its channel and sends
	/// the result to its owner's Destination; the data ProcessData declines goes there unchanged.
	/// </summary>
	public abstract class PSContextTransformFilter : PSChildFilter, IPSTransformFilter
	{
		private readonly PSCDTransformFilter f_owner;

		protected PSContextTransformFilter(PSCDTransformFilter owner, string name)
			: base(owner, name)
		{
			f_owner = owner;
		}

		public IPSDestinationFilter Destination
		{
			get { return f_owner.Destination; }
			// Output always goes to the owner's destination.
			set { throw new NotSupportedException(); }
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
		/// The owner drops the context and tells its Destination itself.
		/// </summary>
		public void NotifyContextDead(PSChannelIdent ident)
		{
		}

		protected void SendData(PSData data)
		{
			var destination = Destination;
			if (destination != null)
				destination.PushData(data);
			else
				LogDebug("Не подключен к приемнику.");
		}

		/// <summary>
		/// true: the context takes the data; false: it declines it.
		/// </summary>
		protected abstract bool ProcessData(PSData input);
	}
}
