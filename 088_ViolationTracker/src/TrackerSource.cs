/*
 * Pipeline entry point: Push wraps each stored transaction in PSData, tagged with a source ID
 * built from its cash number, and sends it on. Start and stop do nothing.
 */
using PSServerBase;
using PSServerIntrf;

namespace ViolationTracker
{
    internal sealed class TrackerSource : PSSourceFilter
    {
        public TrackerSource()
            : base("TrackerSource")
        {
        }

        public void Push(PSSDB.PSDBTransaction trans)
        {
            PSSourceIDIdent id = new PSSourceIDIdent(
                trans.CashNo, this, null);
            PSData data = new PSData(trans, id);

            SendData(data);
        }

        protected override void FilterStart() { /* Nop */ }
        protected override void FilterAskStop() { /* Nop */ }
        protected override void FilterStop() { /* Nop */ }
    }
}
