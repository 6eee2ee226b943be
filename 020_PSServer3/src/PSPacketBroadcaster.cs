/*
 * Forwards the payload of each data item that reaches this destination filter to
 * PSServer3Host.SendObject. Its start, stop and child hooks are empty, so it keeps no state of its
 * own.
 */
using PSSDB;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net.Sockets;
using PSServerIntrf;
using PSServerBase;
using TORDENO.DataModel;
using PSBase;
using SELRABEX;
using static SELRABEX.SendersClass;

namespace PSServer3
{
    sealed internal class PSPacketBroadcaster : PSDestinationFilter
    {
        public PSPacketBroadcaster()
            : base("Broadcaster")
        {
        }

        protected override void InternalPushData(PSData data)
        {
            // Only the Data payload is passed on; the PSData wrapper is not.
            PSServer3Host.SendObject(data.Data);
        }

        protected override void StartChildren()
        {
        }

        protected override void FilterStart()
        {
        }

        protected override void FilterAskStop()
        {
        }

        protected override void FilterStop()
        {
        }
    }
}
