using PS3Intrf;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the filters that put data into the graph. Its children are its Destination.
	/// </summary>
	public abstract class PSSourceFilter : PSFilter, IPSSourceFilter
	{
		protected PSSourceFilter(string name)
			: base(name)
		{
		}

		/// <summary>
		/// The attribute stands here as well as on the interface: PSObject reads it from the class.
		/// </summary>
		[PSObjectConfigField(true)]
		public IPSDestinationFilter Destination { get; set; }

		public override PSFilterDirection Direction
		{
			get { return PSFilterDirection.Source; }
		}

		/// <summary>
		/// Hands the data to the Destination; without one the data is dropped.
		/// </summary>
		protected void SendData(PSData data)
		{
			var destination = Destination;
			if (destination != null)
				destination.PushData(data);
			else
				LogDebug("Не подключен к приемнику.");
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
