/*
 * Base for named report data sources, each producing its data through CreateDataObject. ToString
 * shows NO_NAME until a name is set.
 */
using TORDENO.DataModel;

namespace PSReport {
    public abstract class PSReportSource : PSReportChild {
        public PSReportSource(string name = null)
            : base(name) {
        }

        public abstract object CreateDataObject();

        public override string ToString() {
            return string.Format("PSDS:{0}", string.IsNullOrEmpty(Name) ? "NO_NAME" : Name);
        }
    }
}
