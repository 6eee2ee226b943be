/*
 * Table source whose table is given to the constructor and held in a protected field that
 * subclasses can assign.
 */
using TORDENO.DataModel;

namespace PSReport {
    public class PSReportTableSource : PSReportBaseTableSource {
        protected Table f_table;

        public override Table Table {
            get {
                return f_table;
            }
        }

        public PSReportTableSource(string name = null, Table table = null)
            : base(name) {
            f_table = table;
        }
    }
}
