/*
 * Holds the configuration for a filter that runs an externally loaded driver: the name of the
 * driver and the names of the packet fields used for event, source and date.
 */
using SELRABEX;

using PSBase;
using PSServerBase;
using PSServerIntrf;
using PS3Intrf;

namespace OldPSServerSupport
{
    public sealed class PSOldDriver:PSCDTransformFilter
    {
        [PSObjectConfigFieldAttribute(true)]
        public string Driver { get; set; }
        [PSObjectConfigFieldAttribute(true)]
        public string EventField { get; set; }
        [PSObjectConfigFieldAttribute(true)]
        public string SourceField { get; set; }
        [PSObjectConfigFieldAttribute(true)]
        public string DateField { get; set; }

        /// <summary>
        /// The channel ident is ignored, so every call gets a fresh PSOldDriverContext bound to
        /// this owner.
        /// </summary>
        protected override IPSDestinationFilter CreateChild(PSChannelIdent ident)
        {
            return new PSOldDriverContext(this);
        }

        public PSOldDriver() : base("PSOldDriver") { }
    }
}
