using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base class for custom object stream dispatching
	/// </summary>
	public abstract class PSCDDestinationFilter : PSContextDistributor
	{
		/// <summary>
		/// Fixes the direction to Destination; subclasses supply only the name.
		/// </summary>
		protected PSCDDestinationFilter(string name) : base(name, PSFilterDirection.Destination){}

		/// <summary>
		/// Has no children to ask to stop, so both overrides do nothing.
		/// </summary>
		protected override void AskStopChildren() { }

		protected override void StopChildren() { }
	}
}
