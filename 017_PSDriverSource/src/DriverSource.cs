using PSServerBase;

namespace PSDriverSource
{
    public sealed class DriverSource : PSSourceFilter
    {
        public DriverSource() : base("DriverSource")
        {
        }

        /// <summary>
        /// Left empty, so start, stop and stop requests do no work here.
        /// </summary>
        protected override void FilterAskStop()
        {
        }

        protected override void FilterStart()
        {
        }

        protected override void FilterStop()
        {
        }
    }
}
