/*
 * Receives pushed data items and is told when a channel's context dies.
 */
using PS3Intrf;

namespace PSServerIntrf
{
    public interface IPSDestinationFilter : IPSFilter
    {
        void PushData(PSData data);
        void NotifyContextDead(PSChannelIdent ident);
    }
}
