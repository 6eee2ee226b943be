/*
 * Receives the end of the processing pipeline and writes it to the database: violations are
 * inserted, and record updates are logged and applied to the database fetched at construction. Any
 * other data is ignored, and the start and stop hooks do nothing.
 */
using PSServerBase;
using PSServerIntrf;
using TORDENO.DataModel;
using PSSDB;

namespace ViolationTracker
{
    internal sealed class TrackerDestination : PSDestinationFilter
    {
        private readonly object f_lock = new object();

        private readonly PSSDB.SELRABEXDatabase f_db;

        public TrackerDestination()
            : base("TrackerDestination")
        {
            f_db = PSBase.PSStatic.GetDatabase(false);
        }

        protected override void InternalPushData(PSData data)
        {
            if (data.Data is PSDBViolation)
            {
                PSDBViolation violation = (PSDBViolation)data.Data;

                // The lock keeps inserts and updates from overlapping if pushes arrive on several
                // threads.
                lock (f_lock)
                    violation.Insert();
            }
            else if (data.Data is RecordUpdate)
            {
                RecordUpdate update = (RecordUpdate)data.Data;

                Log(update.ToString());
                lock (f_lock)
                    update.Update(f_db);
            }
        }

        protected override void StartChildren() { /* Nop */ }
        protected override void FilterStart() { /* Nop */ }
        protected override void FilterAskStop() { /* Nop */ }
        protected override void FilterStop() { /* Nop */ }
    }
}
