namespace PSServerIntrf
{
    /// <summary>
    /// A filter in the middle of a chain: it takes data as a destination and hands it on as a source.
    /// </summary>
    public interface IPSTransformFilter : IPSSourceFilter, IPSDestinationFilter
    {
    }
}
