using PSServerBase;
using PSServerIntrf;

namespace PSServer3
{
    /// <summary>
    /// Stands in the common chain before the DB writer: every datum goes on to the Destination and to
    /// the server's own destinations (the clients' push, the notices), which get the records themselves
    /// (after the writer only their notices of update go on). They start and stop with it.
    /// </summary>
    internal sealed class PSBroadcastTee : PSTransformFilter
    {
        private readonly IPSDestinationFilter[] f_destinations;

        public PSBroadcastTee(params IPSDestinationFilter[] destinations)
            : base("BroadcastTee")
        {
            f_destinations = destinations;
        }

        protected override bool ProcessData(PSData input)
        {
            foreach (IPSDestinationFilter destination in f_destinations)
                destination.PushData(input);
            return false;
        }

        protected override void StartChildren()
        {
            base.StartChildren();
            foreach (IPSDestinationFilter destination in f_destinations)
                destination.Start();
        }

        protected override void AskStopChildren()
        {
            base.AskStopChildren();
            foreach (IPSDestinationFilter destination in f_destinations)
                destination.AskStop();
        }

        protected override void StopChildren()
        {
            base.StopChildren();
            foreach (IPSDestinationFilter destination in f_destinations)
                destination.Stop();
        }

        protected override void FilterStart() { }

        protected override void FilterAskStop() { }

        protected override void FilterStop() { }
    }
}
