using System.Collections.Generic;

namespace PSClientIntrf
{
    /// <summary>
    /// Owner of the parameters a client shows, in their order.
    /// </summary>
    public interface IPSParameterHost
    {
        IEnumerable<IPSParameter> Parameters { get; }
    }
}
