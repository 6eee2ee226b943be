using PS3Intrf;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Context distributor in the middle of a chain: its contexts send to its Destination.
	/// </summary>
	public abstract class PSCDTransformFilter : PSContextDistributor, IPSTransformFilter
	{
		protected PSCDTransformFilter(string name)
			: base(name, PSFilterDirection.Transform)
		{
		}

		[PSObjectConfigField(true)]
		public IPSDestinationFilter Destination { get; set; }

		/// <summary>
		/// Drops the channel's context and passes the notice on to the Destination.
		/// </summary>
		public override void NotifyContextDead(PSChannelIdent ident)
		{
			base.NotifyContextDead(ident);
			if (Destination != null)
				Destination.NotifyContextDead(ident);
		}

		protected override void StartChildren()
		{
			if (Destination != null)
				Destination.Start();
		}

		protected override void AskStopChildren()
		{
			if (Destination != null)
				Destination.AskStop();
		}

		protected override void StopChildren()
		{
			if (Destination != null)
				Destination.Stop();
		}
	}
}
