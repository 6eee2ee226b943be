using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the per-channel contexts a context distributor makes. What follows a context belongs
	/// to its owner, so a context has no children of its own to start or stop.
	/// </summary>
	public abstract class PSChildFilter : PSFilter
	{
		protected PSChildFilter(PSContextDistributor owner, string name)
			: base(name)
		{
			Owner = owner;
		}

		public PSContextDistributor Owner { get; private set; }

		public override PSFilterDirection Direction
		{
			get { return Owner.Direction; }
		}

		protected override void StartChildren() { }

		protected override void AskStopChildren() { }

		protected override void StopChildren() { }
	}
}
