/*
 * Extends a filter with a settable destination filter it is linked to.
 */
using PS3Intrf;

namespace PSServerIntrf
{
    public interface IPSSourceFilter : IPSFilter
    {
        #region Properties
        [PSObjectConfigField(true)]
        IPSDestinationFilter Destination { get; set; }

        #endregion
    }
}
